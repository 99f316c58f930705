/*
 * Runs one powerup slot button. Awake first repairs the stored slot assignments, then picks slot 1
 * or 2 from the object's name and loads that slot's powerup number. SetPowerup must come before
 * Initialize, because Initialize deactivates the object when no powerup is set. Otherwise
 * Initialize finds the MovieClip, wires the hit area, loads the owned quantity and shows the icon.
 * Each Update maps the powerup's active, charging or ready status to a button state and a progress
 * frame. A click on a ready powerup notifies listeners and stores the reduced quantity.
 */
using UnityEngine;
using UnityEngine.Events;

public class PowerupButton : MonoBehaviour {
	/// <summary>
	/// Each transform with this name under the MovieClip becomes a clickable area.
	/// </summary>
	private const string HITAREA_NAME = "hit_area";
	
	/// <summary>
	/// These labels are the sequence names that the State setter plays on the MovieClip.
	/// </summary>
	private const string LABEL_FULL = "full";
	private const string LABEL_IN_USE = "in_use";
	private const string LABEL_CHARGING = "charging";
	private const string LABEL_DOWN = "down";
	private const string LABEL_EMPTY = "empty";

	/// <summary>
	/// Serializable lets Unity show and store the listener list in the inspector.
	/// </summary>
	[System.Serializable]
	public class OnClickEvent : UnityEvent<PowerupButton> {}
	public OnClickEvent OnClick;

	private SimplePowerup powerup;
	private int slotNumber;
	private int powerupNumber;
	private MovieClip useProgressMc;
	private MovieClip chargeProgressMc;
	private PowerupButtonState state;

	private MovieClip movieClip; 

	public PowerupButtonState State{
		get{
			return state;
		}
		set{
			// Each enum member sets its own label, so this default matters only for values outside
			// the enum.
			string stateStr = LABEL_FULL;
			switch(value){
			case PowerupButtonState.Full:
				stateStr = LABEL_FULL;
				break;
			case PowerupButtonState.InUse:
				stateStr = LABEL_IN_USE;
				break;
			case PowerupButtonState.Charging:
				stateStr = LABEL_CHARGING;
				break;
			case PowerupButtonState.Down:
				stateStr = LABEL_DOWN;
				break;
			case PowerupButtonState.Empty:
				stateStr = LABEL_EMPTY;
				//there is no empty button. it just show a image with moving a little.
				this.SetIcon("empty");
				break;
			}

			this.state = value;
			// Update assigns State every frame, so the chosen sequence is replayed through this
			// call each time.
			this.movieClip.setSequence(stateStr, false, true);
		}
	}

	public MovieClip MovieClip{
		get{
			return this.movieClip;
		}
	}

	public int SlotNumber{
		get{
			return this.slotNumber;
		}
	}

	public int PowerupNumber{
		get{
			return powerupNumber;
		}
	}

	public SimplePowerup Powerup{
		get{
			return this.powerup;
		}
	}

	void Awake(){
		this.ReorganizeOwnedPowerupsIfNecessary();

		// Matching ignores case, so "LeftButton" gives slot 1 and any name without "left" gives
		// slot 2.
		this.slotNumber = this.name.ToLower().Contains("left")? 1: 2;

		// A value of 0 marks an empty slot, and Initialize turns it into a quantity of 0.
		powerupNumber = Persistence.Instance.GetIntInSlot("powerupSlot_"+this.slotNumber, -1, 0);
	}

	/// <summary>
	/// Keeps each slot on a distinct powerup with a positive owned quantity and fills slot 1 before
	/// slot 2. For example, if slot 1 holds 2 with quantity 0, slot 2 holds 4 with quantity 1, and
	/// no other powerup is owned, slot 1 finds no replacement, so 4 moves into slot 1 and slot 2 is
	/// cleared.
	/// </summary>
	void ReorganizeOwnedPowerupsIfNecessary(){
		int p1 = Persistence.Instance.GetIntInSlot("powerupSlot_"+1, -1, 0);
		int p2 = Persistence.Instance.GetIntInSlot("powerupSlot_"+2, -1, 0);

		int p1qty = 0;
		int p2qty = 0;

		// Replacement candidates are scanned in this order, and the first one with a positive
		// quantity wins.
		string[] powNumbers = new string[]{"1","2","3","4","5"};

		// When both slots hold the same powerup, slot 2 is cleared, so slot 1 keeps it.
		if(p2 == p1){
			p2 = 0;
			Persistence.Instance.DeleteKeyInSlot("powerupSlot_"+2, -1);
		}

		if(p2 > 0){
			p2qty = Persistence.Instance.GetIntInSlot("levelowned_powerup_"+p2, -1, 0);
		}

		if(p1 > 0){
			p1qty = Persistence.Instance.GetIntInSlot("levelowned_powerup_"+p1, -1, 0);
		}

		// If no other candidate is owned, p2 keeps its number and p2qty stays at or below 0.
		if(p2 > 0 && p2qty <= 0){//em caso de quantidade invalida no slot 2
			foreach(string powNumber in powNumbers){
				int pNumInt = int.Parse(powNumber);
				if(pNumInt != p1 && pNumInt != p2){

					int powQty = Persistence.Instance.GetIntInSlot("levelowned_powerup_"+powNumber, -1, 0);

					if(powQty > 0){//tente os outros.
						p2 = pNumInt;
						p2qty = powQty;
						Persistence.Instance.SetIntInSlot("powerupSlot_"+2, pNumInt, -1);
						break;
					}
				}
			}
		}

		// Slot 1 is repaired after slot 2, so the candidate test also skips the replacement just
		// placed in slot 2.
		if(p1 > 0 && p1qty <= 0){//em caso de quantidade invalida no slot 1
			foreach(string powNumber in powNumbers){
				int pNumInt = int.Parse(powNumber);
				if(pNumInt != p1 && pNumInt != p2){

					int powQty = Persistence.Instance.GetIntInSlot("levelowned_powerup_"+powNumber, -1, 0);
					
					if(powQty > 0){//tente os outros.
						p1 = pNumInt;
						p1qty = powQty;
						Persistence.Instance.SetIntInSlot("powerupSlot_"+1, pNumInt, -1);
						break;
					}
				}
			}
		}

		// Moves the only usable powerup into slot 1, even when p1 was 0 (an empty slot).
		if(p2qty > 0 && p1qty <= 0){
			Persistence.Instance.SetIntInSlot("powerupSlot_"+1, p2, -1);
			Persistence.Instance.DeleteKeyInSlot("powerupSlot_"+2, -1);
		}
	}

	public void Initialize(){
		if(this.Powerup != null){
			GetMovieClip();
			this.SetHitArea(HITAREA_NAME);
			// InitialQty keeps the starting count that DisableIfEmpty compares against for
			// single-use powerups.
			this.Powerup.Qty = powerupNumber == 0? 0: Persistence.Instance.GetIntInSlot("levelowned_powerup_"+powerupNumber, -1, 0);
			this.Powerup.InitialQty = this.Powerup.Qty;
			Debug.Log("Powerup @slot "+slotNumber+": " + powerupNumber+ " x"+Powerup.Qty);

			this.SetIcon("powerup_"+powerupNumber);

			// ToIdle must come before DisableIfEmpty, because DisableIfEmpty may set the powerup
			// to null.
			this.ToIdle();

			this.DisableIfEmpty();

		}else{
			this.gameObject.SetActive(false);
		}
	}

	private void Update(){
		if(this.Powerup != null){

			// Immediate powerups never show the in-use state or the use progress.
			if(this.Powerup.Active && !this.Powerup.Immediate){
				this.State = PowerupButtonState.InUse;

				float progress = (this.Powerup.ActiveTimeLeft) / this.Powerup.TotalActiveTime;
				// Maps the remaining fraction to frames 1 to 101. A fraction of 1 gives frame 1,
				// 0.25 gives 100 - 25 + 1 = 76, and 0 gives 101.
				int frame = 100 - Mathf.RoundToInt(progress*100f) + 1;
				useProgressMc.setSequence(frame.ToString(), false, true);
			}else if(!this.Powerup.Ready){
				this.State = PowerupButtonState.Charging;
				float progress = (this.Powerup.ChargeTimeLeft) / this.Powerup.TotalChargeTime;
				int frame = 100 - Mathf.RoundToInt(progress*100f) + 1;
				chargeProgressMc.setSequence(frame.ToString(), false, true);

				// The check runs while charging so the button hides right after its last unit is
				// used.
				this.DisableIfEmpty();
			}else{
				this.State = PowerupButtonState.Full;
				this.DisableIfEmpty();
			}

		}else{
			// This branch also handles the powerup being cleared by DisableIfEmpty.
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Searches children (which include this object), then this object, then its parents. The two
	/// progress clips are then found by child name under the MovieClip that was located.
	/// </summary>
	void GetMovieClip(){
		if(this.movieClip == null){
			this.movieClip = this.gameObject.GetComponentInChildren<MovieClip>();
		}

		if(this.movieClip == null){
			this.movieClip = this.gameObject.GetComponent<MovieClip>();
		}
		
		if(this.movieClip == null){
			this.movieClip = this.gameObject.GetComponentInParent<MovieClip>();
		}

		this.useProgressMc = global::MovieClip.Create(this.movieClip.gameObject.FindChild("use_progress"));
		this.chargeProgressMc = global::MovieClip.Create(this.movieClip.gameObject.FindChild("charge_progress"));
	}

	private void DisableIfEmpty(){
		// A single-use powerup hides once any unit has been used. For example, InitialQty 3 and
		// Qty 2 hides it. Clearing powerup makes the next Update deactivate the object.
		if(this.Powerup.Qty == 0 || (this.Powerup.UseOnlyOnce && this.Powerup.Qty < this.Powerup.InitialQty)){
			this.gameObject.SetActive(false);
			this.powerup = null;
		}
	}

	public void SetIcon(string iconStr){
		// Both symbols get the same icon, so the full view and the empty view match.
		this.movieClip.setSymbol("powerupIcon", iconStr, false, null);
		this.movieClip.setSymbol("powerupEmptyIcon", iconStr, false, null);
	}

	/// <summary>
	/// Adds a HitAreaScript and a BoxCollider to a matching transform that lacks the script, then
	/// attaches the three callbacks.
	/// </summary>
	private void SetHitArea(string hitAreaName){
		Transform[] childrenAndMe = this.movieClip.GetComponentsInChildren<Transform>();
		foreach(Transform t in childrenAndMe){
			if(t.name.Equals(hitAreaName)){
				HitAreaScript hitAreaScript;
				if(t.gameObject.GetComponent<HitAreaScript>() == null){
					hitAreaScript = t.gameObject.AddComponent<HitAreaScript>();
						
					t.gameObject.AddComponent<BoxCollider>();
				}else{
					hitAreaScript = t.gameObject.GetComponentInChildren<HitAreaScript>();
				}
				hitAreaScript.AddOnClickCallback(OnHitAreaClick);
				hitAreaScript.AddOnExitCallback(OnHitAreaExit);
				hitAreaScript.AddOnDownCallback(OnHitAreaDown);
				BoxCollider col = hitAreaScript.GetComponent<BoxCollider>();
				// The left slot reports its collider's minimum x and the right slot its maximum x
				// to LevelController.
				if(SlotNumber == 1){
					LevelController.Instance.SetLeftActionXLimit(col.bounds.min.x);
				}else{
					LevelController.Instance.SetRightActionXLimit(col.bounds.max.x);
				}
			}
		}
	}

	private void OnHitAreaClick(){
		Debug.Log("CLICK!");
		// Listeners run before the decrement, so they still see the quantity from before this use.
		// A click on a powerup that is not ready does nothing.
		if(this.Powerup.Ready){
			if(OnClick != null){
				OnClick.Invoke(this);
			}
			this.Powerup.Qty--;
			Persistence.Instance.SetIntInSlot("levelowned_powerup_"+this.powerupNumber, this.Powerup.Qty, -1);
		}
	}
	
	private void OnHitAreaExit(){
		this.ToIdle();
	}

	private void OnHitAreaDown(){
		// Update sets State again on the next frame, so Down shows only until then.
		this.State = PowerupButtonState.Down;
	}

	private void ToIdle(){
		this.State = PowerupButtonState.Full;
	}

	public void AddOnClickCallback(UnityAction<PowerupButton> call){
		// Creates the event when none was assigned in the inspector, so listeners can be added
		// from code.
		if(this.OnClick == null){
			this.OnClick = new OnClickEvent();
		}
		this.OnClick.AddListener(call);
	}

	public void SetPowerup(SimplePowerup powerup){
		this.powerup = powerup;
		// Reactivates the object, which Initialize or Update may have deactivated earlier.
		this.gameObject.SetActive(true);
	}

	public enum PowerupButtonState{
		Full,
		InUse,
		Charging,
		Down,
		Empty
	}

}

/// <summary>
/// One power-up in a HUD slot. Activate starts it: it stays Active for TotalActiveTime seconds,
/// then charges for TotalChargeTime seconds and is Ready again. The stock (Qty) is kept and spent
/// by its users (PowerupButton on a click, LevelController for the extra life).
/// </summary>
public class SimplePowerup {

	private int powerupNumber;
	private bool immediate;
	private bool useOnlyOnce;
	private float totalActiveTime;
	private float totalChargeTime;

	private int qty;
	private int initialQty;
	private bool active;
	private float activeTimeLeft;
	private float chargeTimeLeft;

	public SimplePowerup(int powerupNumber, bool immediate, bool useOnlyOnce, float totalActiveTime, float totalChargeTime) {
		this.powerupNumber = powerupNumber;
		this.immediate = immediate;
		this.useOnlyOnce = useOnlyOnce;
		this.totalActiveTime = totalActiveTime;
		this.totalChargeTime = totalChargeTime;

		active = false;
		activeTimeLeft = 0f;
		chargeTimeLeft = 0f;
	}

	public int Qty {
		get { return qty; }
		set { qty = value; }
	}

	/// <summary>
	/// The stock the level started with.
	/// </summary>
	public int InitialQty {
		get { return initialQty; }
		set { initialQty = value; }
	}

	public int PowerupNumber {
		get { return powerupNumber; }
	}

	public virtual bool Active {
		get { return active; }
	}

	/// <summary>
	/// Works without a timed period, so the button never shows it in use.
	/// </summary>
	public bool Immediate {
		get { return immediate; }
	}

	/// <summary>
	/// Neither in its active period nor charging.
	/// </summary>
	public bool Ready {
		get { return !active && chargeTimeLeft <= 0f; }
	}

	/// <summary>
	/// Once a unit is spent, the button goes away for the rest of the level.
	/// </summary>
	public bool UseOnlyOnce {
		get { return useOnlyOnce; }
	}

	public float ActiveTimeLeft {
		get { return activeTimeLeft; }
	}

	public float TotalActiveTime {
		get { return totalActiveTime; }
	}

	public float ChargeTimeLeft {
		get { return chargeTimeLeft; }
	}

	public float TotalChargeTime {
		get { return totalChargeTime; }
	}

	public virtual void Activate() {
		active = true;
		activeTimeLeft = totalActiveTime;
	}

	/// <summary>
	/// Advances the active and charge timers by deltaTime seconds.
	/// </summary>
	public void Update(float deltaTime) {
		if (active) {
			activeTimeLeft -= deltaTime;
			if (activeTimeLeft <= 0f) {
				activeTimeLeft = 0f;
				active = false;
				chargeTimeLeft = totalChargeTime;
			}
		}
		else if (chargeTimeLeft > 0f) {
			chargeTimeLeft -= deltaTime;
			if (chargeTimeLeft < 0f) {
				chargeTimeLeft = 0f;
			}
		}
	}
}

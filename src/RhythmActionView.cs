using UnityEngine;

public class RhythmActionView : MonoBehaviour {

	public enum ActionViewType
	{
		/// <summary>
		/// Action view hit by Tap input.
		/// </summary>
		TAP,
		/// <summary>
		/// Action view hit by Swipe Right input.
		/// </summary>
		SWIPE_R,
		/// <summary>
		/// Action view hit by Swipe Left input.
		/// </summary>
		SWIPE_L,
		/// <summary>
		/// Action view hit by Swipe Up input.
		/// </summary>
		SWIPE_U,
		/// <summary>
		/// Action hit by hold start.
		/// </summary>
		HOLD_START,
		/// <summary>
		/// Action hit by hold holding.
		/// </summary>
		HOLD_HOLD,
		/// <summary>
		/// Action hit by  hold end.
		/// </summary>
		HOLD_END,
		/// <summary>
		/// The rest name supporting views, not player input.
		/// </summary>
		PLAYER_ACTION_INDICATOR,
		HOLD_INDICATOR,
		FEEDBACK,
		CLOSING_CIRCLE,
		SWIPE_DIRECTION,
	};

	/// <summary>
	/// What kind of action the game expects on this timing of the song
	/// </summary>
	public ActionViewType type;

	/// <summary>
	/// Here a reset only hides the view.
	/// </summary>
	public virtual void Reset()
	{
		this.Deactivate();
	}
	
	public virtual void Deactivate(){
		this.gameObject.SetActive(false);
	}

	public virtual void Activate()
	{
		this.gameObject.SetActive(true);
	}

	public virtual bool IsActive()
	{
		// activeSelf reads only this object's own flag, so it stays true while an inactive parent
		// hides the view.
		return this.gameObject.activeSelf;
	}
}

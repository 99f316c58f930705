/// <summary>
/// Power-up 1: one revive after a fall. It needs no click: it is on while the slot still holds the
/// stock the level started with, and LevelController spends a unit when it revives the player.
/// </summary>
public class SimplePowerup_ExtraLife : SimplePowerup {

	public SimplePowerup_ExtraLife(int powerupNumber) : base(powerupNumber, true, true, 0f, 0f) {
	}

	public override bool Active {
		get { return Qty > 0 && Qty >= InitialQty; }
	}
}

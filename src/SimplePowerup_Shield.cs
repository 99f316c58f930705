/// <summary>
/// Power-up 2: while active, missed and wrong notes cost neither meter nor combo
/// (RhythmGameController).
/// </summary>
public class SimplePowerup_Shield : SimplePowerup {

	// Atributos.json gives no durations for power-ups.
	private const float ACTIVE_TIME = 10f;
	private const float CHARGE_TIME = 20f;

	public SimplePowerup_Shield(int powerupNumber) : base(powerupNumber, false, false, ACTIVE_TIME, CHARGE_TIME) {
	}
}

/// <summary>
/// Power-up 3: while active, right and perfect notes fill the rhythm meter twice as fast
/// (RhythmGameController).
/// </summary>
public class SimplePowerup_ExtraMeterGain : SimplePowerup {

	// Atributos.json gives no durations for power-ups.
	private const float ACTIVE_TIME = 10f;
	private const float CHARGE_TIME = 20f;

	public SimplePowerup_ExtraMeterGain(int powerupNumber) : base(powerupNumber, false, false, ACTIVE_TIME, CHARGE_TIME) {
	}
}

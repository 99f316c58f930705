/*
 * Tuning values for the rhythm meter. ActionMC samples each curve at meter divided by 100 and uses
 * it to scale a base delta for each judgement.
 */
using UnityEngine;

public class FusionGameConfig : MonoBehaviour
{
	public AnimationCurve meterGainOnRight;
	public AnimationCurve meterGainOnPerfect;
	public AnimationCurve meterDrainOnWrong;

	public float startingRhythmMeterPct = 10;

	public float baseMeterDeltaPctHoldStart = 1f;
	public float baseMeterDeltaPctHoldHold = 1f;
	public float baseMeterDeltaPctHoldEnd = 1f;

	public float baseMeterDeltaPctWrongAction = 1f;
}

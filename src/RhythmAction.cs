/*
 * Base class for a timed rhythm input with start and end times, type, side and coin value.
 * Subclasses override Initialize, Update, EvaluateInput, OnEvaluated and Destroy. The base
 * versions do nothing, report not initialized and evaluate as Inconclusive. Initialize calls
 * DetermineSpecialType, which defaults to Regular. The tolerance helpers test a time against
 * windows around startTime taken from RhythmGameConfig.
 */
using UnityEngine;

public class RhythmAction
{
	public enum ActionType { Tap = 0, Hold, SwipeHorizontal, SwipeVertical };
	public enum Side { Left = 0, Right };
	public enum CoinValue { None = 0, Coin };
	public enum Result { Inconclusive = 0, Wrong, Right, Missed, Perfect, Finished };
	public enum SpecialType { Regular = 0, Large, Special };

	public float startTime;
	public float endTime;
	public ActionType type;
	public Side side;
	public CoinValue coinValue;
	public SpecialType specialType;
	public bool evaluated;
	public bool passed;
	/// <summary>
	/// Meter change for this action, set by subclass constructors from the config; the base
	/// constructor leaves it at 0.
	/// </summary>
	protected float baseMeterDeltaPct;
	public int idx;

	protected RhythmActionView_SingleMC closingCircleView;
	protected float timeToShowCircleMs = 1500;
	protected float circleMaxScale = 9f;
	protected float circleMinScale = 1f;

	/// <summary>
	/// Outcome of the latest evaluation, starting as Inconclusive.
	/// </summary>
	protected Result lastResult;

	public RhythmAction(float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig)
	{
		this.startTime = startTime;
		this.endTime = endTime;
		this.type = type;
		this.side = side;
		this.coinValue = coinValue;
		this.evaluated = false;
		this.passed = false;
		this.lastResult = Result.Inconclusive;
	}

	public float BaseMeterDeltaPct { get { return baseMeterDeltaPct; } }

	public virtual string GetSpecialTypeSuffix()
	{
		return string.Empty;
	}

	public virtual void DetermineSpecialType()
	{
		specialType = SpecialType.Regular;
	}

	public override string ToString()
	{
		return "{Action " + type + " - " + side + " - " + coinValue + " - @" + startTime + "}";
	}

	protected bool IsWithinRightStartTolerance(float timeMs, RhythmGameConfig rhythmGameConfig)
	{
		// Both ends are inclusive: with startTime 1000, 100 ms before-tolerance and 150 ms
		// after-tolerance, times 900 through 1150 pass.
		return timeMs >= startTime - rhythmGameConfig.actionRightToleranceBeforeMs && timeMs <= startTime + rhythmGameConfig.actionRightToleranceAfterMs;
	}

	protected bool IsWithinPerfectStartTolerance(float timeMs, RhythmGameConfig rhythmGameConfig)
	{
		return timeMs >= startTime - rhythmGameConfig.actionPerfectToleranceBeforeMs && timeMs <= startTime + rhythmGameConfig.actionPerfectToleranceAfterMs;
	}

	public virtual void Update(float currentAudioPositionMs, RhythmGameConfig rhythmGameConfig, SideRhythmController sideRhythmController)
	{
	}

	public virtual void Destroy()
	{
	}

	public virtual Result EvaluateInput(IndividualTouchAction touchAction, IndividualTouchAction prevTouchAction, float currentTimeMs, RhythmGameConfig rhythmGameConfig, bool forceInput = false)
	{
		return Result.Inconclusive;
	}

	public virtual void OnEvaluated(Result result)
	{
	}

	public virtual bool Initialized()
	{
		return false;
	}

	public virtual void Initialize(SideRhythmController sideRhythmController)
	{
		DetermineSpecialType();
	}
}

/*
 * A hold action. On first Update it takes start-mark, end-mark and line views from
 * RhythmGameController, then each frame moves them from the side's StartMark toward TargetMark by
 * time, bent onto a circular guide. EvaluateInput follows one touch through Down, Hold and Up
 * against start and end tolerance windows and keeps the grade in lastResult. OnEvaluated reads
 * that grade to pick the animations and the visible line. Destroy resets and drops the views.
 */
using UnityEngine;

public class RhythmAction_Hold : RhythmAction
{
	/// <summary>
	/// Number of points written to the active LineRenderer each Update, at indices 0 to 29.
	/// </summary>
	const int NUM_LINE_POINTS = 30;

	protected RhythmActionView_SingleMC startActionView;
	protected RhythmActionView_SingleMC endActionView;
	protected RhythmActionView_HoldLines holdActionView;

	/// <summary>
	/// Whether the accepted press began in the perfect window; it is kept through Hold and Up so
	/// the hold can end as Perfect.
	/// </summary>
	bool perfect;
	bool validStart;
	/// <summary>
	/// The start mark's last x on the guide, reused to pin both marks once they drop below the
	/// guide circle.
	/// </summary>
	float lastXOnCurvedPath;

	public RhythmAction_Hold (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue,rhythmGameConfig)
	{
		baseMeterDeltaPct = rhythmGameConfig.baseMeterDeltaPctHoldHold;
	}

	public override bool Initialized ()
	{
		return startActionView != null;
	}

	public override void Initialize (SideRhythmController sideRhythmController)
	{
		base.Initialize (sideRhythmController);

		// These casts require the pool to return these view classes for each type.
		startActionView = (RhythmActionView_SingleMC)RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.HOLD_START);
		startActionView.Activate();

		holdActionView = (RhythmActionView_HoldLines)RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.HOLD_HOLD);
		holdActionView.Activate();
		holdActionView.ShowLine(holdActionView.LineIdle);

		endActionView = (RhythmActionView_SingleMC)RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.HOLD_END);
		endActionView.Activate();

		string animationName = (coinValue == CoinValue.Coin) ? "idle_coin" : "idle_nocoin";
		SetActionMarksSequence(animationName, false, true);
		
		validStart = false;
	}

	public override void Update(float currentAudioPositionMs, RhythmGameConfig rhythmGameConfig, SideRhythmController sideRhythmController)
	{
		base.Update(currentAudioPositionMs, rhythmGameConfig, sideRhythmController);

		if (!Initialized())
		{
			Initialize(sideRhythmController);
		}

		// Progress 1 - (startTime - now) / timeToReachTargetMs is 0 at StartMark and reaches 1 at
		// TargetMark when now equals startTime. It keeps growing past 1 because the lerp is
		// unclamped. E.g. 2000 ms to reach, startTime 5000, now 4000 gives 0.5, halfway.
		startActionView.transform.position = Vector3.LerpUnclamped(sideRhythmController.StartMark.transform.position, sideRhythmController.TargetMark.transform.position, 1f - (startTime - currentAudioPositionMs) / rhythmGameConfig.timeToReachTargetMs);
		holdActionView.transform.position = startActionView.transform.position;
		endActionView.transform.position = Vector3.LerpUnclamped(sideRhythmController.StartMark.transform.position, sideRhythmController.TargetMark.transform.position, 1f - (endTime - currentAudioPositionMs) / rhythmGameConfig.timeToReachTargetMs);

		//Realiza el ajuste a la guia a izq/der (disponible desde el origen haciala izq o disponible hacia arriba desde el centro)
		float yMult = (side == Side.Left) ? -1 : 1;

		// The guide is a circle around GuideCenter. A mark at vertical offset dy is snapped to x =
		// centre.x ± sqrt(r² - dy²), minus on the Left; e.g. radius 5 and dy 3 give an x offset of
		// 4. Below the circle x is pinned, and above it nothing changes.
		float diffY = startActionView.transform.position.y - sideRhythmController.GuideCenter.y;
		float diffSqrY = diffY * diffY;
		float rSqr = sideRhythmController.GuideRadius * sideRhythmController.GuideRadius;

		//Posicion de la tag de marca, de izq o der, en la guia
		if (rSqr > diffSqrY)
		{
			lastXOnCurvedPath = sideRhythmController.GuideCenter.x + yMult * Mathf.Sqrt(rSqr - diffSqrY);

			startActionView.transform.position = new Vector3(
				lastXOnCurvedPath,
				startActionView.transform.position.y,
				startActionView.transform.position.z);

			// Turns the mark along its radius, and adding π on the Left keeps it upright. A Left
			// mark level with the centre gets atan2(0, -r) = π, plus π, which is 0°, like a Right
			// mark at that height.
			float atan2 = Mathf.Atan2(diffY, lastXOnCurvedPath - sideRhythmController.GuideCenter.x);
			if (side == Side.Left)
			{
				atan2 += Mathf.PI;
			}

			float angle = atan2 * Mathf.Rad2Deg;
			startActionView.transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		else if (diffY < 0)
		{
			//Rectifica la posicion de la tag de marca si esta se mueve hacia abajo (solo desde la izq/der pasando por el inicio de la trayectoria)
			startActionView.transform.position = new Vector3(
				lastXOnCurvedPath,
				startActionView.transform.position.y,
				startActionView.transform.position.z);

			//Rectifica la rotacion de la tag de marca
			startActionView.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		
		//Aplica el mismo caso pero para la tag de marca final
		diffY = endActionView.transform.position.y - sideRhythmController.GuideCenter.y;
		diffSqrY = diffY * diffY;
		if (rSqr > diffSqrY)
		{
			float xOnCurvedPath = sideRhythmController.GuideCenter.x + yMult * Mathf.Sqrt(rSqr - diffSqrY);
			
			endActionView.transform.position = new Vector3(
				xOnCurvedPath,
				endActionView.transform.position.y,
				endActionView.transform.position.z);
			
			float atan2 = Mathf.Atan2(diffY, xOnCurvedPath - sideRhythmController.GuideCenter.x);
			if (side == Side.Left)
			{
				atan2 += Mathf.PI;
			}
			
			float angle = atan2 * Mathf.Rad2Deg;
			endActionView.transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		else if (diffY < 0)
		{
			// Below the guide the end mark is pinned to the start mark's last guide x, so both
			// marks share one x there.
			endActionView.transform.position = new Vector3(
				lastXOnCurvedPath,
				endActionView.transform.position.y,
				endActionView.transform.position.z);
			
			endActionView.transform.rotation = Quaternion.Euler(0, 0, 0);
		}

		// Samples 30 evenly spaced heights between the marks (t = i / 29, so i = 29 is the end
		// mark's y). Heights within the guide snap to the circle, and the others keep the start
		// mark's x.
		for (int i = 0; i < NUM_LINE_POINTS; i++)
		{
			float t = (float)i / (NUM_LINE_POINTS - 1);
			float y = Mathf.Lerp(startActionView.transform.position.y, endActionView.transform.position.y, t);

			float xForHoldLine = startActionView.transform.position.x;

			diffY = y - sideRhythmController.GuideCenter.y;
			diffSqrY = diffY * diffY;

			if (rSqr > diffSqrY)
			{
				xForHoldLine = sideRhythmController.GuideCenter.x + yMult * Mathf.Sqrt(rSqr - diffSqrY);
			}

			holdActionView.ActiveLine.SetPosition(i, new Vector3(
				xForHoldLine,
				y,
				endActionView.transform.position.z+1));
		}

		// Once the start mark reaches the target's z, both marks are held at the target's z minus
		// 1, so the unclamped lerp can't carry them further in depth.
		if (startActionView.transform.position.z >= sideRhythmController.TargetMark.transform.position.z)
		{
			startActionView.transform.position = new Vector3(startActionView.transform.position.x, startActionView.transform.position.y, sideRhythmController.TargetMark.transform.position.z - 1);
			endActionView.transform.position = new Vector3(endActionView.transform.position.x, endActionView.transform.position.y, sideRhythmController.TargetMark.transform.position.z - 1);
		}
	}

	public override void Destroy()
	{
		startActionView.Reset();
		startActionView = null;

		holdActionView.Reset();
		holdActionView = null;

		endActionView.Reset();
		endActionView = null;
	}

	public override Result EvaluateInput(IndividualTouchAction touchAction, IndividualTouchAction prevTouchAction, float currentTimeMs, RhythmGameConfig rhythmGameConfig, bool forceInput = false)
	{

		// After the end's right window the action is over; e.g. endTime 4000 with a 150 ms
		// after-tolerance gives Finished just past 4150.
		if (currentTimeMs > endTime + rhythmGameConfig.actionRightToleranceAfterMs)
		{
			return Result.Finished;
		}

		// Wrong sticks: from then on only a new press or forced input reports Wrong again, and
		// anything else is Inconclusive, so holding or releasing doesn't repeat it.
		if (lastResult == Result.Wrong)
		{
			if (forceInput || (touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Down))
			{
				return Result.Wrong;
			}
			return Result.Inconclusive;
		}

		// Forced input skips phase tracking: with startTime 1000 and a 100 ms before-tolerance,
		// forcing at 850 is Wrong and at 950 is Right.
		if (forceInput)
		{
			if (currentTimeMs < startTime - rhythmGameConfig.actionRightToleranceBeforeMs)
			{
				lastResult = Result.Wrong;
				return lastResult;
			}

			lastResult = Result.Right;
			return lastResult;
		}

		// If no branch below grades this call, it reports Inconclusive.
		lastResult = Result.Inconclusive;
		
		// A press on an unstarted hold is graded by start time, checking the perfect window and
		// then the right window. Any later press still starts the hold as Right, and only an early
		// press is Wrong.
		if (!validStart && touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Down)
		{
			if (currentTimeMs >= startTime - rhythmGameConfig.actionPerfectToleranceBeforeMs &&
			    currentTimeMs <= startTime + rhythmGameConfig.actionPerfectToleranceAfterMs)
			{
				perfect = true;
				lastResult = Result.Perfect;
				validStart = true;
			}
			else if (currentTimeMs >= startTime - rhythmGameConfig.actionRightToleranceBeforeMs &&
			         currentTimeMs <= startTime + rhythmGameConfig.actionRightToleranceAfterMs)
			{
				perfect = false;
				lastResult = Result.Right;
				validStart = true;
			}
			else if (currentTimeMs >= startTime + rhythmGameConfig.actionRightToleranceAfterMs)
			{
				perfect = false;
				lastResult = Result.Right;
				validStart = true;
			}
			else 
			{
				perfect = false;
				lastResult = Result.Wrong;
				validStart = false;
			}
			
			touchAction.AssignedAction = this;
		}
		else if (validStart && touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Hold)
		{
			// While held, each call repeats the start's grade unless the time is before the
			// start's right window.
			if (currentTimeMs < startTime - rhythmGameConfig.actionRightToleranceBeforeMs)
			{
				lastResult = Result.Wrong;
			}
			else
			{
				lastResult = perfect ? Result.Perfect : Result.Right;
			}
		}
		else if (validStart && touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Up)
		{
			// A release counts only after the start's right window and is then graded against
			// endTime. The perfect window keeps the start's grade, the right window gives Right,
			// and earlier is Wrong. E.g. endTime 4000, perfect tolerance 50 and right tolerance
			// 100 on both sides: 3960 keeps the grade, 3920 is Right, 3800 is Wrong.
			if (currentTimeMs > startTime + rhythmGameConfig.actionRightToleranceAfterMs)
			{
				if (currentTimeMs >= endTime - rhythmGameConfig.actionPerfectToleranceBeforeMs && 
				    currentTimeMs <= endTime + rhythmGameConfig.actionPerfectToleranceAfterMs)
				{
					lastResult = perfect ? Result.Perfect : Result.Right;
				}
				else if (currentTimeMs >= endTime - rhythmGameConfig.actionRightToleranceBeforeMs &&
				         currentTimeMs <= endTime + rhythmGameConfig.actionRightToleranceAfterMs)
				{
					perfect = false;
					lastResult = Result.Right;
				}
				else 
				{
					perfect = false;
					lastResult = Result.Wrong;
				}
			}
		}
		else if (!touchAction.Active)
		{
			// No active touch between the start's and end's right windows makes the hold Wrong and
			// clears validStart, even if it was never started.
			if (currentTimeMs > startTime + rhythmGameConfig.actionRightToleranceAfterMs && currentTimeMs < endTime - rhythmGameConfig.actionRightToleranceBeforeMs)
			{
				perfect = false;
				lastResult = Result.Wrong;
				validStart = false;
			}
		}
		
		return lastResult;
	}

	public override void OnEvaluated(Result result)
	{
		base.OnEvaluated(result);

		string animationName;

		// Reads lastResult, not the argument: after a Wrong from EvaluateInput, the missed
		// sequence and wrong line show whatever result is passed in.
		if (lastResult == Result.Wrong)
		{
			animationName = (coinValue == CoinValue.Coin) ? "missed_coin" : "missed_nocoin";
			SetActionMarksSequence(animationName, false, false);

			holdActionView.ShowLine(holdActionView.LineWrong);
			return;
		}

		switch (result)
		{
			case Result.Right:
			animationName = (coinValue == CoinValue.Coin) ? "right_coin" : "right_nocoin";
			SetActionMarksSequence(animationName, true, false);
			holdActionView.ShowLine(holdActionView.LineHold);
			
			break;
			
			case Result.Perfect:
			animationName = (coinValue == CoinValue.Coin) ? "perfect_coin" : "perfect_nocoin";
			SetActionMarksSequence(animationName, true, false);
			holdActionView.ShowLine(holdActionView.LineHold);
			
			break;
			
			case Result.Missed:
			animationName = (coinValue == CoinValue.Coin) ? "missed_coin" : "missed_nocoin";
			SetActionMarksSequence(animationName, false, false);
			
			holdActionView.ShowLine(holdActionView.LineWrong);
			
			break;
			
			// Reached only when Wrong is passed in while lastResult differs: the marks go idle but
			// the line shows wrong.
			case Result.Wrong:
			animationName = (coinValue == CoinValue.Coin) ? "idle_coin" : "idle_nocoin";
			SetActionMarksSequence(animationName, false, false);
			
			holdActionView.ShowLine(holdActionView.LineWrong);
			break;

			case Result.Finished:
			animationName = (coinValue == CoinValue.Coin) ? "idle_coin" : "idle_nocoin";
			SetActionMarksSequence(animationName, false, false);

			holdActionView.ShowLine(holdActionView.LineIdle);
			break;
			
			default:
			break;
		}
	}

	void SetActionMarksSequence(string animationName, bool loop = false, bool allowRestart = true)
	{
		startActionView.MC.setSequence(animationName, loop, allowRestart);
		endActionView.MC.setSequence(animationName, loop, allowRestart);
	}

	void SetActiveLineRenderer(LineRenderer lineRendererToActivate)
	{
	}
}

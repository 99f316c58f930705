/*
 * View for a hold action with three child line renderers (idle, hold and wrong), found by
 * GameObject name in Awake. ShowLine activates only the chosen line's object and records it as
 * ActiveLine, which starts as the idle line.
 */
using UnityEngine;

public class RhythmActionView_HoldLines : RhythmActionView
{
	LineRenderer lineRendererIdle;
	LineRenderer lineRendererHold;
	LineRenderer lineRendererWrong;
	LineRenderer activeLine;

	public LineRenderer LineIdle { get { return lineRendererIdle; } }
	public LineRenderer LineHold { get { return lineRendererHold; } }
	public LineRenderer LineWrong { get { return lineRendererWrong; } }
	public LineRenderer ActiveLine { get { return activeLine; } }

	void Awake()
	{
		LineRenderer[] lines = GetComponentsInChildren<LineRenderer>();
		foreach (LineRenderer line in lines)
		{
			switch (line.name)
			{
				case "LineRendererIdle":
				activeLine = lineRendererIdle = line;
				break;

				case "LineRendererHold":
				lineRendererHold = line;
				break;

				case "LineRendererWrong":
				lineRendererWrong = line;
				break;
			}
		}
	}

	/// <summary>
	/// A line other than the three hides all of them but still becomes ActiveLine.
	/// </summary>
	public void ShowLine(LineRenderer lineToShow)
	{
		lineRendererIdle.gameObject.SetActive(lineToShow == lineRendererIdle);
		lineRendererWrong.gameObject.SetActive(lineToShow == lineRendererWrong);
		lineRendererHold.gameObject.SetActive(lineToShow == lineRendererHold);
		activeLine = lineToShow;
	}
}

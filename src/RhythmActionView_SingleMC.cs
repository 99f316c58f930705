/*
 * View around one MovieClip: Reset rewinds it to frame 1, Activate and Deactivate also toggle its
 * visibility, and TAP views call CacheSymbols("type") in Awake.
 */
using UnityEngine;

public class RhythmActionView_SingleMC : RhythmActionView 
{
	MovieClip mc;

	public MovieClip MC { get { return mc; } }

	void Awake()
	{
		mc = GetComponent<MovieClip>();

		switch (type)
		{
			case ActionViewType.TAP:
			mc.CacheSymbols("type");
			break;
		}
	}

	public override void Reset()
	{
		base.Reset();
		MC.gotoAndStop(1);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		MC.Visible = false;
	}

	public override void Activate()
	{
		base.Activate();
		MC.Visible = true;
	}
}

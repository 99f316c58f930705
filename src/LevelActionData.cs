/*
 * Holds one level action: its ActionType, its time window from startTime to endTime and its
 * horizontal span from xStart to xEnd, all set by the constructor.
 */
using UnityEngine;

public class LevelActionData {

    public enum ActionType { Jump, JumpGlide, Attack, Slide, AttackDown, Coin, Ref1, Ref2, Wrong, Miss }

    public float startTime;
    public float endTime;
    public ActionType type;
    public float xStart;
    public float xEnd;

    public LevelActionData(float startTime, float endTime, float xStart, float xEnd, ActionType type)
    {
        this.startTime = startTime;
        this.endTime = endTime;
        this.type = type;
        this.xStart = xStart;
        this.xEnd = xEnd;
    }
}

/*
 * Holds eight public lists of string ids, one list per action kind, filled from the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionIds : MonoBehaviour {
	
	public List<string> attackIds;
	public List<string> jumpIds;
	public List<string> jumpGlideIds;
	public List<string> slideIds;
	public List<string> attackDownIds;
	public List<string> coinIds;
	public List<string> ref1Ids;
	public List<string> ref2Ids;
}

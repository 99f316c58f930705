// Stand-in for GAF's namespace GAF.Events: src imports it (OnSequenceFinish) but uses none of its members; this type only makes it exist.
namespace GAF.Events
{
	public static class GAFEvents
	{
	}
}

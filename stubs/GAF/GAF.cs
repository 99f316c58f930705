// Stand-in for GAF's namespace GAF: the clip's playback settings.
using GAFInternal.Core;

namespace GAF
{
	[System.Serializable]
	public class GAFClipSettings
	{
		public bool playAutomatically = true;
		public GAFWrapMode wrapMode = GAFWrapMode.Loop;
	}
}

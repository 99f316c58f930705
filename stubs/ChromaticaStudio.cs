// Stand-in for Chromatica Studio's colour-grading camera component: no grading; BlendTo sets LookupTexture after the given seconds (unscaled time).
using UnityEngine;

public class ChromaticaStudio : MonoBehaviour
{
	Texture lookupTexture;
	Texture pendingTexture;
	float pendingAt = -1f;

	public Texture LookupTexture
	{
		get { return lookupTexture; }
		set { lookupTexture = value; }
	}

	public void BlendTo(Texture lookupTexture, Texture secondaryLookupTexture, Texture blendMask, float duration)
	{
		if(duration <= 0f)
		{
			pendingAt = -1f;
			this.lookupTexture = lookupTexture;
			return;
		}
		pendingTexture = lookupTexture;
		pendingAt = Time.unscaledTime + duration;
	}

	void Update()
	{
		if(pendingAt >= 0f && Time.unscaledTime >= pendingAt)
		{
			pendingAt = -1f;
			lookupTexture = pendingTexture;
		}
	}
}

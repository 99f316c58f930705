/*
 * Mirrors the fusion video's rhythm percentage on the meter clip, whose sequences are named after
 * the rounded percentage. It marks three stars won or lost as the value crosses 1, 50 and 99.
 * Awake finds the meter by tag before Start configures it and hides it.
 */
using UnityEngine;

public class FusionMeter : MonoBehaviour {
	private MovieClip rhythmMeterMC;
	private uint prevPct;

	private MovieClip[] starsMc;
	private uint[] starsPct;

	public FusionVideoManager fusionVideoManager;

	private GameObject rhythmMeter;

	private void Awake()
	{
		rhythmMeter = GameObject.FindWithTag("RhythmMeter");
	}

	// Use this for initialization
	void Start ()
	{
		Debug.Log ("rhythmMeter: " + rhythmMeter);
		this.rhythmMeterMC = rhythmMeter.GetComponent<MovieClip>();
		Debug.Log ("rhythmMeterMC: " + rhythmMeterMC);
		// Rounding picks the sequence name: a value of 49.6 selects sequence "50".
		this.prevPct = (uint) Mathf.Round( fusionVideoManager.RhythmMeterPct );
		this.rhythmMeterMC.setSequence(this.prevPct.ToString(),false);

		this.starsMc = new MovieClip[3];
		for ( int i = 0 ; i < 3 ; i++ )
		{
			GameObject starMcGo = rhythmMeter.transform.Find("RhythmMeter/star_"+(i+1)).gameObject;
			if ( starMcGo.GetComponent<MovieClip>() == null )
			{
				starMcGo.AddComponent<MovieClip>();
			}
			this.starsMc[i] = starMcGo.GetComponent<MovieClip>();
			this.starsMc[i].setSequence("empty",false);
		}

		this.starsPct = new uint[3];
		this.starsPct[0] = 1;
		this.starsPct[1] = 50; 
		this.starsPct[2] = 99; 
		rhythmMeter.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		uint newPct = (uint) Mathf.Round( fusionVideoManager.RhythmMeterPct );
		if ( newPct != this.prevPct )
		{
			this.rhythmMeterMC.setSequence(newPct.ToString(),false);
			for ( int i = 0 ; i < 3 ; i++ )
			{
				// Only crossings count. Going from 49 to 50 wins the second star, and dropping
				// from 50 back to 49 loses it.
				if ( this.prevPct < this.starsPct[i] && newPct >= this.starsPct[i] )
				{
					Debug.Log("Star[" + i + "] won");
					this.starsMc[i].setSequence("won",false);
				}
				else if ( this.prevPct >= this.starsPct[i] && newPct < this.starsPct[i] )
				{
					Debug.Log("Star[" + i + "] lost");
					this.starsMc[i].setSequence("lost",false);
				}
			}
		}
		// Stored every frame so the next comparison uses this frame's value.
		this.prevPct = newPct;
	}
}

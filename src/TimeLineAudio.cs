/*
 * Plays audio clips on this object's AudioSource when the sibling MovieClip reaches set frames.
 * Awake sorts the entries by frame, and each Update plays every entry whose frame has been passed.
 * current only moves forward, so each entry plays at most once in the component's lifetime, even
 * if the clip loops back.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TimeLineAudio : MonoBehaviour {

	private MovieClip movieClip;

	private int current;
	private int max;

	private AudioSource source;

	public framedAudio[] timedAudio;

	// Use this for initialization
	void Awake () {
		movieClip = GetComponent<MovieClip>();

		max = timedAudio.Length;

		// With zero or one entry the array is already in order.
		if (max > 1){

			sortStructArray(timedAudio);
		}

		source = GetComponent<AudioSource>();
	}
	void Start() {
	
	}

	
	// Update is called once per frame
	void Update () {
		checkSoundTime();
	}

	void checkSoundTime(){

		// The call recurses so that several entries passed within one frame all play together in
		// that frame.
		if (current < max){
			if (movieClip.currentFrame() >= timedAudio[current].frame){
				source.PlayOneShot(timedAudio[current].clip,timedAudio[current].vol);
				current ++;
				checkSoundTime();
			}
		}

	}

	/// <summary>
	/// A bubble sort by ascending frame. The inner loop runs downward, moving the smallest frame to
	/// the front. For example, frames [30,10,20] become [10,30,20] on the first pass and [10,20,30]
	/// on the second.
	/// </summary>
	void sortStructArray(framedAudio[] arrayStruct){

		int n = arrayStruct.Length - 1;
		
		for (int i = n; i > 0; i--)
		{
			for (int j = n - 1; j >= n - i; j--)
			{
				if (arrayStruct[j].frame > arrayStruct[j + 1].frame)
					
				{
					// Entries are swapped one field at a time, and only frame, clip and vol are
					// moved.
					uint f = arrayStruct[j].frame;
					AudioClip a = arrayStruct[j].clip;
					float v = arrayStruct[j].vol;
					
					
					arrayStruct[j].frame = arrayStruct[j + 1].frame;
					arrayStruct[j + 1].frame = f;
					
					
					arrayStruct[j].clip = arrayStruct[j + 1].clip;
					arrayStruct[j + 1].clip = a;

					arrayStruct[j].vol = arrayStruct[j + 1].vol;
					arrayStruct[j + 1].vol = v;
				}
			}
		}
	}
}

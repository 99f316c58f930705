// Stand-in for Unity's AudioClip and AudioSource: no sound; a playing source's time advances with Time.time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;

		bool playing;
		bool paused;
		// Clip position in seconds at the moment startStamp was taken (or while stopped/paused).
		float position;
		float startStamp;

		void OnEnable()
		{
			if(playOnAwake && clip != null)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}

		public bool isPlaying
		{
			get
			{
				CurrentPosition();
				return playing && !paused;
			}
		}

		public float time
		{
			get { return CurrentPosition(); }
			set
			{
				float length = clip != null ? clip.length : 0f;
				position = Mathf.Clamp(value, 0f, length);
				startStamp = Time.time;
			}
		}

		public int timeSamples
		{
			get { return clip != null ? (int)(CurrentPosition() * clip.frequency) : 0; }
			set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
		}

		// Works out where playback is now; a non-looping clip that has run out stops here.
		float CurrentPosition()
		{
			if(!playing || paused || clip == null)
				return position;
			float length = clip.length;
			// Position advances with scaled Time.time and ignores pitch, unlike Unity, whose
			// playback is unaffected by timeScale. At timeScale 0.5, one real second moves only
			// 0.5 s into the clip.
			float t = position + (Time.time - startStamp);
			if(t < length)
				return t;
			if(loop && length > 0f)
				return t % length;
			playing = false;
			position = 0f;
			return 0f;
		}

		public void Play()
		{
			if(clip == null)
				return;
			if(playing)
				position = 0f;
			playing = true;
			paused = false;
			startStamp = Time.time;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0f;
		}

		public void Pause()
		{
			if(!playing || paused)
				return;
			position = CurrentPosition();
			if(playing)
				paused = true;
		}

		public void UnPause()
		{
			if(!paused)
				return;
			paused = false;
			startStamp = Time.time;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>
		/// Does nothing here; Unity plays the clip over the source's own sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}

// Stand-ins for Unity's audio (there is no sound device: AudioSource prints what it plays) and Animator.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, mute;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; Console.WriteLine("AudioSource plays " + (clip == null ? "nothing" : clip.name)); }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip c) { Console.WriteLine("AudioSource plays " + (c == null ? "nothing" : c.name)); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
	}

	public class Animation : Behaviour { }

	/// <summary>Holds the parameters the scripts set (no animation runs).</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0; }
		public void SetTrigger(string name) { parameters[name] = true; }
	}
}

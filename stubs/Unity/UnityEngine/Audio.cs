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
		/// <summary>The blank clips have no length: a sound ends as soon as it starts.</summary>
		public bool isPlaying { get { return false; } }

		public void Play() { Console.WriteLine("AudioSource plays " + (clip == null ? "nothing" : clip.name)); }
		public void Stop() { }
		public void PlayOneShot(AudioClip c, float volumeScale) { Console.WriteLine("AudioSource plays " + (c == null ? "nothing" : c.name)); }
	}

	/// <summary>Holds the parameters the scripts set (no animation runs).</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
	}
}

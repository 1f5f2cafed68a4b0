// Stand-in for Unity's legacy Animation, AnimationClip, AnimationState, AudioSource and AudioClip (not the engine).
// Nothing is animated or heard; a played clip counts as playing for its length in game time (Time.time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		float start;
		public AnimationClip clip;
		public string name;
		public float time { get => Time.time - start; set => start = Time.time - value; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		AnimationState playing;

		// The default clip; setting it also lists it among the clip states.
		public AnimationClip clip
		{
			get => defaultClip;
			set { defaultClip = value; if (value != null && this[value.name] == null) states.Add(new AnimationState { clip = value, name = value.name }); }
		}
		public AnimationState this[string name] => states.Find(s => s.name == name);
		public IEnumerator GetEnumerator() => states.GetEnumerator();

		public bool isPlaying => playing != null && playing.time < playing.clip.length;
		public bool IsPlaying(string name) => isPlaying && playing.name == name;
		public bool Play()
		{
			playing = defaultClip == null ? null : this[defaultClip.name];
			if (playing != null) playing.time = 0f;
			return playing != null;
		}
		public void Stop() { playing = null; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
	}
}

// Stand-in for the Unity engine's animation, rendering and audio components (UnityEngine). There is
// no art: every animation clip is a blank placeholder one second long, renderers draw nothing and
// an audio source only records what it was given to play.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AnimationState
	{
		public AnimationClip clip = new AnimationClip();
		public string name;
		public float speed = 1;
		public int layer;
		public WrapMode wrapMode;
		public bool enabled;
		public float weight;
		public float normalizedTime;

		public float length { get { return clip.length; } }
	}

	/// <summary>Plays clips by name; a name that has no state yet gets a blank clip.</summary>
	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState { name = name, wrapMode = wrapMode };
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string name)
		{
			AnimationState state = this[name];
			foreach (AnimationState other in states.Values)
			{
				if (other.layer == state.layer)
				{
					other.enabled = false;
					other.weight = 0;
				}
			}
			state.enabled = true;
			state.weight = 1;
			state.normalizedTime = 0;
			return true;
		}

		public void CrossFade(string name)
		{
			Play(name);
		}

		public void CrossFade(string name, float fadeLength)
		{
			Play(name);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera of the scene.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.activeInHierarchy)
					{
						return c;
					}
				}
				return null;
			}
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public List<string> played = new List<string>();

		public void PlayOneShot(AudioClip clip)
		{
			played.Add(clip.name);
		}
	}
}

// Engine stand-in: rendering, UI, audio and animation components that hold the values the scripts set, so a
// test can read them; nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Behaviour
	{
		Material material_;

		/// Each renderer gets its own material on first use, so one body's texture does not change the others.
		public Material material {
			get { return material_ ?? (material_ = new Material ()); }
			set { material_ = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		public readonly Vector3[] positions = new Vector3[2];
		public float startWidth, endWidth;

		public void SetPosition (int index, Vector3 position) { positions[index] = position; }

		public void SetWidth (float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public class Canvas : Behaviour { }

	public class Camera : Behaviour
	{
		public Rect rect = new Rect (0f, 0f, 1f, 1f);
	}

	public class Light : Behaviour { }

	public class ParticleSystem : Component
	{
		public int playCount;
		public void Play () { playCount++; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public readonly List<AudioClip> played = new List<AudioClip> ();
		public bool isPlaying;

		public void PlayOneShot (AudioClip clip)
		{
			played.Add (clip);
			isPlaying = true;
		}

		public void Stop () { isPlaying = false; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float> ();
		public void SetFloat (string name, float value) { floats[name] = value; }
		public float GetFloat (string name) { return floats.TryGetValue (name, out var v) ? v : 0f; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float> ();

		/// <summary>
		/// This stub always returns true and stores any name. Unity's AudioMixer.SetFloat returns
		/// false when no exposed parameter has that name. GetFloat here also fails for a name never
		/// set, where Unity reads the exposed parameter's current value.
		/// </summary>
		public bool SetFloat (string name, float value)
		{
			floats[name] = value;
			return true;
		}

		public bool GetFloat (string name, out float value) { return floats.TryGetValue (name, out value); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;

		public Canvas canvas { get { return GetComponentInParent<Canvas> (); } }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public float fillAmount = 1f;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}
}

// Stand-in for Unity's asset and component types that the game only plays or toggles, its attributes and enums.
using System;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class Camera : Behaviour { }

	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public class Animator : Behaviour
	{
		// The last trigger set, for a reader of the screen.
		public string lastTrigger;
		public void SetTrigger(string name) { lastTrigger = name; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; }
		public void Play() { }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

	public enum SystemLanguage
	{
		ChineseSimplified, English, French, German, Indonesian, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Vietnamese
	}

	public enum KeyCode { LeftShift, RightShift, LeftControl, RightControl }
}

namespace UnityEngine.UI
{
	// uGUI's Text, used for the debug labels.
	public class Text : Behaviour
	{
		public string text = "";
	}
}

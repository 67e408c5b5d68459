using System;
using UnityEngine;

namespace CyreLor
{
	public static class Sounds
	{
		/// <summary>Plays the clip with that id; -1 is none.</summary>
		public static AudioSource Play(int id)
		{
			if(id == -1)
				return null;
			var source = new AudioSource { name = "Sound " + id };
			source.Play();
			return source;
		}
	}

	public static class ResourcesLoader
	{
		public static T Load<T>(string path) where T : UnityEngine.Object { return Resources.Load<T>(path); }
	}

	/// <summary>Which mixers a sound field's clips may play on.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SoundMixerSelectorAttribute : Attribute
	{
		public SoundMixerSelectorAttribute(params SoundMixer[] mixers) { }
	}
}

namespace CyreLor.UI.BUILDING
{
	/// <summary>A harvested plant's image, flown into the cart.</summary>
	public class PlantPair : MonoBehaviour
	{
		public RectTransform Rect { get { return GetComponent<RectTransform>(); } }
	}
}

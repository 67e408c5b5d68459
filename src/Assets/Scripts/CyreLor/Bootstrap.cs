using System.Collections;
using CyreLor.UI;
using Services;
using UnityEngine;

namespace CyreLor
{
	/// <summary>
	/// The game's start object: registers the statics (profile and payer, UI, coroutines,
	/// analytics) and opens the loading page.
	/// </summary>
	public class Bootstrap : MonoBehaviour, ICoroutines
	{
		public static string ProfilePath = "profile.json";

		void Awake()
		{
			ExtensionsBase.Clear();
			ExtensionsBase.Register(StaticType.ProfileCommon, new Profile(ProfilePath));
			ExtensionsBase.Register(StaticType.Coroutines, this);
			ExtensionsBase.Register(StaticType.Analytics, new Analytics());

			var ui = new GameObject("UI").AddComponent<UIManager>();
			ui.transform.SetParent(transform);
			ExtensionsBase.Register(StaticType.UI, ui);
			ExtensionsBase.AddSubscriber(StaticType.UI, ui);

			StaticType.UI.Event(Message.RequestPage, Page.Loading);
		}

		public void StartStaticCoroutine(object owner, IEnumerator routine)
		{
			StartCoroutine(routine);
		}
	}
}

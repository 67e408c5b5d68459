using System.Collections;
using CyreLor.UI;
using TMPro;
using UnityEngine;

namespace CyreLor.COMMON
{
	/// <summary>
	/// Loads the profile one step a frame, reporting each step, then tells the profile's
	/// subscribers it has loaded and moves on.
	/// </summary>
	public abstract class WindowLoadingScreen : Window
	{
		[SerializeField]
		protected TextMeshProUGUI percentText;
		[SerializeField]
		protected string dataPrivacyBoolId;

		protected Page startPage = Page.Base;
		protected DataBool dataPrivacyPolicy;

		protected override void Init()
		{
			base.Init();
			StartCoroutine(Loading());
		}

		IEnumerator Loading()
		{
			foreach(var progress in Instance<Profile>(StaticType.ProfileCommon).Load())
			{
				LoadingProgress(progress);
				Debug.Log(percentText.text);
				yield return null;
			}
			StaticType.ProfileCommon.Event(Message.ProfileLoaded);
			ToNext();
		}

		protected abstract void LoadingProgress(float progress);

		protected abstract void ToNext();
	}
}

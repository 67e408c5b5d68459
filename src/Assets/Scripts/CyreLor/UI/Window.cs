/*
 * A window is initialized on its first Show, which subscribes it to UI messages. Each Show then
 * activates the window and hands it the show parameters through AfterShow. Subclasses talk back
 * through UI events, as Close does when it asks for the base page.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CyreLor.UI
{
	/// <summary>
	/// A window of a page: initialized once before it is first shown, subscribed to the UI's
	/// messages from then on.
	/// </summary>
	public class Window : UIBase, ISubscriber
	{
		bool initialized;

		protected IUI UI { get { return Instance<IUI>(StaticType.UI); } }
		protected RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		public void Show(params object[] parameters)
		{
			// The flag is set before Init, so Init runs only once even if Show is called again
			// from inside it.
			if(!initialized)
			{
				initialized = true;
				Init();
			}
			gameObject.SetActive(true);
			AfterShow(parameters);
		}

		/// <summary>
		/// An override must call this base method, or the window never receives UI messages through
		/// Reaction.
		/// </summary>
		protected virtual void Init()
		{
			ExtensionsBase.AddSubscriber(StaticType.UI, this);
		}

		protected virtual void AfterShow(params object[] parameters) { }

		public virtual void Reaction(Message message, params object[] parameters) { }

		/// <summary>Back to the base page.</summary>
		protected void Close()
		{
			Event(Message.RequestPage, Page.Base);
		}

		protected void Event(Message message, params object[] parameters)
		{
			StaticType.UI.Event(message, parameters);
		}

		protected void DelayedAction(float delay, Action action)
		{
			StartCoroutine(Delayed(delay, action));
		}

		IEnumerator Delayed(float delay, Action action)
		{
			yield return new WaitForSeconds(delay);
			action();
		}

		protected T Instance<T>(StaticType type) { return ExtensionsBase.Instance<T>(type); }

		protected T GetRef<T>(ReferenceType type, string id) where T : class { return ExtensionsBase.GetRef<T>(type, id); }
	}
}

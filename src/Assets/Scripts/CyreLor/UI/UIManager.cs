/*
 * Switches the visible windows when a page is requested. Each page maps to window prefab names,
 * and a window is loaded and cached on first use. Windows outside the new page are hidden, and the
 * page's own windows are shown with the message's remaining parameters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyreLor.UI
{
	public interface IUI
	{
		Vector2 ReferencedResolution { get; }
		Page CurrentPage { get; }
	}

	/// <summary>
	/// Shows the windows of the page asked for, made from their prefabs the first time, and hides
	/// the others; a page with no window here only becomes the current page.
	/// </summary>
	public class UIManager : MonoBehaviour, IUI, ISubscriber
	{
		static readonly Dictionary<Page, string[]> pages = new Dictionary<Page, string[]>
		{
			{ Page.Loading, new[] { "WindowLoadingScreenFarm" } },
			{ Page.Base, new[] { "WindowBackground", "WindowGarden" } },
			{ Page.AdsError, new[] { "WindowAdsError" } },
			{ Page.BonusSun, new[] { "WindowBonusSun" } },
			{ Page.BonusCloud, new[] { "WindowBonusCloud" } },
			{ Page.IdleResult, new[] { "WindowIdleResult" } },
		};

		readonly Dictionary<string, Window> windows = new Dictionary<string, Window>();

		public Vector2 ReferencedResolution { get { return new Vector2(1080, 1920); } }
		public Page CurrentPage { get; private set; }

		public void Reaction(Message message, params object[] parameters)
		{
			if(message != Message.RequestPage)
				return;

			CurrentPage = parameters.Get<Page>(0);
			Debug.LogFormat("Page {0}", CurrentPage);
			string[] names;
			// A page with no entry still becomes CurrentPage but leaves every window as it was.
			if(!pages.TryGetValue(CurrentPage, out names))
				return;

			// Going from Base to BonusSun hides WindowBackground and WindowGarden, since neither
			// is in the BonusSun list.
			foreach(var window in windows)
				if(!names.Contains(window.Key))
					window.Value.gameObject.SetActive(false);
			foreach(var name in names)
			{
				Window window;
				if(!windows.TryGetValue(name, out window))
				{
					windows[name] = window = Resources.Load<GameObject>("UI/Windows/" + name).GetComponent<Window>();
					window.transform.SetParent(transform);
				}
				// The first parameter was the page; only the rest reach the window.
				window.Show(parameters.Skip(1).ToArray());
			}
		}
	}
}

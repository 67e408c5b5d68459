// Stand-ins for the outside services the game calls: the ads SDK, the app store's billing and
// the analytics service. None reaches a network; each prints what it does.
using System;
using System.Collections.Generic;
using System.Text.Json;
using CyreLor;
using UnityEngine;

namespace Services
{
	/// <summary>Shows an "ad" and reports it watched; the start's --no-ads makes none available.</summary>
	public static class Ads
	{
		public static bool Available = true;

		public static void Show(Action<bool> watched)
		{
			Debug.Log(Available ? "Ad watched" : "No ad available");
			watched(Available);
		}
	}

	/// <summary>The store always answers unpaid; only a test's own call may set Paid.</summary>
	public static class Billing
	{
		public static bool Paid;

		public static void Buy(string productId, Action<bool> paid)
		{
			Debug.LogFormat("Store: {0} {1}", productId, Paid ? "paid" : "not paid");
			paid(Paid);
		}
	}

	public class Analytics : IAnalytics
	{
		public void SendEvent(string category, Dictionary<string, object> data)
		{
			Debug.LogFormat("Analytics {0} {1}", category, JsonSerializer.Serialize(data));
		}
	}
}

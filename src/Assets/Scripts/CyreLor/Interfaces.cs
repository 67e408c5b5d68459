using System;
using System.Collections;
using System.Collections.Generic;

namespace CyreLor
{
	public interface IReference
	{
		string Id { get; }
		/// <summary>Binds the reference's prices to the data that owns it.</summary>
		void Init(Data owner);
	}

	/// <summary>Who pays a price: the player's profile.</summary>
	public interface IPayer { }

	public interface IPrice
	{
		string ResourceId { get; }
		string Icon { get; }
		double GetAmount(IPayer payer, long count = 1);
		bool Check(IPayer payer);
		bool Pay(IPayer payer, Action<bool> callback, long count = 1);
	}

	public interface ISubscriber
	{
		void Reaction(Message message, params object[] parameters);
	}

	public interface IAnalytics
	{
		void SendEvent(string category, Dictionary<string, object> data);
	}

	public interface ICoroutines
	{
		void StartStaticCoroutine(object owner, IEnumerator routine);
	}
}

/*
 * Farm time-warp bonus. Rewarding it credits every filled slot with IncomePerSecond times the
 * configured seconds as additional profit, then counts the use. Reaction ignores every message,
 * and serialization defers to the base type.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CyreLor.FARM
{
	public class DataTimeWarpFarm : DataTimeWarp, ISubscriber
	{
		public new ReferenceTimeWarp Reference
		{
			get { return base.Reference; }
		}

		public string Description { get { return ""; } set { } }

		public DataTimeWarpFarm(string id, IReference reference) : base(id, reference)
		{
			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
		}

		public DataTimeWarpFarm(Dictionary<string, object> data) : base(data)
		{
			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
		}

		public override Dictionary<string, object> Serialize()
		{
			return base.Serialize();
		}

		public void Reaction(Message message, params object[] parameters)
		{
		}

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			ExtensionsBase.GetDatas<DataSlotsFarm>(ReferenceType.Slots).TimeWarpIncome(Reference.Reward.Seconds);
			Count++;
			return true;
		}
	}
}

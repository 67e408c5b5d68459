/*
 * Collection of farm slots that creates DataSlotFarm items, sums their per-second earnings and
 * applies boosts across the filled slots. Idle income accrues into IncomeIdle from each slot's
 * ready income and is paid to gold once, doubled when bought with an ad. A NextSeason message
 * clears every slot. IncomeIdle is persisted under idleIncome.
 */
using CyreLor.FARM;
using System.Collections.Generic;
using UnityEngine;

namespace CyreLor.FARM
{
	public class DataSlotsFarm : DataCollection, ISubscriber
	{
		protected override ReferenceType ReferenceType { get { return ReferenceType.Slots; } }

		public new ReferenceSlotsFarm Reference
		{
			get { return (ReferenceSlotsFarm)base.Reference; }
		}

		public double IncomeIdle { get; set; }

		public string Description { get { return ""; } set { } }

		public override double EarningPerSecond
		{
			get
			{
				var total = 0.0;
				foreach(DataSlotFarm slot in Items)
				{
					if(slot.DataPlant != null)
						total += slot.IncomePerSecond;
				}
				return total;
			}
		}

		protected override void Init()
		{
			base.Init();
			ExtensionsBase.AddSubscriber(StaticType.UI, this);
		}

		protected override Data Create(Dictionary<string, object> dictionary)
		{
			return new DataSlotFarm(dictionary);
		}

		protected override Data Create(IReference reference)
		{
			// A new slot's id is its index at creation time.
			return new DataSlotFarm(Items.Count.ToString(), reference);
		}

		protected override void Extract(Dictionary<string, object> fullData)
		{
			base.Extract(fullData);
			IncomeIdle = fullData.Extract<double>("idleIncome");
		}
		
		public double GetIdleIncome()
		{
			foreach(DataSlotFarm slot in Items)
			{
				// Adds to IncomeIdle rather than replacing it, so repeated calls accumulate.
				IncomeIdle += slot.GetReadyIncome();
			}
			Send();

			return IncomeIdle;
		}

		double GetIdleIncome(long coeff)
		{
			if(IncomeIdle == 0)
			{
				return 0;
			}

			// coeff is 2 after a paid ad and 1 for a normal collect.
			ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, "resources.gold").Increment(IncomeIdle * coeff);
			IncomeIdle = 0;
			Send();

			return IncomeIdle;
		}

		public void MultiplyCurrentIncomeTemporarily(double coeff)
		{
			DataSlotFarm slot = null;
			for(int i = 0; i < Items.Count; i++)
			{
				slot = (DataSlotFarm)Items[i];
				if(slot.IsFilled)
				{
					slot.MultiplyCurrentIncomeTemporarily(coeff);
				}
			}
		}

		public void TimeWarpIncome(long seconds)
		{
			DataSlotFarm slot = null;
			for(int i = 0; i < Items.Count; i++)
			{
				slot = (DataSlotFarm)Items[i];
				if(slot.IsFilled)
				{
					slot.AddAdditionalProfit(slot.IncomePerSecond * seconds);
				}
			}
		}

		public void DailyDoubleIncome()
		{
			DataSlotFarm slot = null;
			for(int i = 0; i < Items.Count; i++)
			{
				slot = (DataSlotFarm)Items[i];
				if(slot.IsFilled)
				{
					slot.AddAdditionalProfit();
				}
			}
		}

		public bool CollectIdleIncome(IPayer payer, IdleIncomeCollectType type)
		{
			switch(type)
			{
				case IdleIncomeCollectType.Normal:
					GetIdleIncome(1);
					return true;
				case IdleIncomeCollectType.Ads:
					// The payout happens in OnPay, which runs with the payment result.
					if(Reference.OffLineEarningAdsPrice.Pay(payer, OnPay, 1))
					{
						return true;
					}
					break;
			}
			return false;
		}

		void OnPay(bool result)
		{
			if(result)
			{
				GetIdleIncome(2);
			}
		}
		
		public void Reaction(Message message, params object[] parameters)
		{
			switch(message)
			{
				case Message.NextSeason: Clear(); break;
			}
			
		}

		void Clear()
		{
			for(int i = 0; i < Items.Count; i++)
			{
				((DataSlotFarm)Items[i]).Clear();
			}
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["idleIncome"] = IncomeIdle;
			return HashData;
		}
	}
}

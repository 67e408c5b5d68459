/*
 * Tracks the loot boxes owned and how many single and golden boxes were bought. Each change is
 * sent on, and the three counters are saved and loaded under matching keys.
 */
using System;
using System.Collections.Generic;

namespace CyreLor.FARM
{
	/// <summary>
	/// The loot boxes and the shared counter of boxes owned; the single box's price grows with
	/// each one bought.
	/// </summary>
	public class DataLootBoxesFarm : DataCollection
	{
		long owned;
		long singleBought;
		long goldenBought;

		public DataLootBoxesFarm() : base(ReferenceType.LootBox, typeof(DataLootBoxFarm)) { }

		public long Owned { get { return owned; } }

		/// <summary>
		/// Only single purchases raise the price: with Amount 100, Growth 1.5 and two singles
		/// bought, 100 × 1.5² = 225. Golden purchases leave it unchanged.
		/// </summary>
		public double CurrentPrice { get { return Reference.Price.Amount * Math.Pow(Reference.Price.Growth, singleBought); } }

		public void AddLootBoxes(long count)
		{
			owned += count;
			Send();
		}

		/// <summary>
		/// Buying does not change Owned; boxes are added only through AddLootBoxes.
		/// </summary>
		public void OneBought(bool golden)
		{
			if(golden)
				goldenBought++;
			else
				singleBought++;
			Send();
		}

		protected override void Extract(Dictionary<string, object> fullData)
		{
			base.Extract(fullData);
			owned = fullData.Extract<long>("owned");
			singleBought = fullData.Extract<long>("singleBought");
			goldenBought = fullData.Extract<long>("goldenBought");
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["owned"] = owned;
			HashData["singleBought"] = singleBought;
			HashData["goldenBought"] = goldenBought;
			return HashData;
		}
	}
}

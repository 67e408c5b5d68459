using System.Collections.Generic;
using UnityEngine;

namespace CyreLor.FARM
{
	public class ReferenceFarm : Reference
	{
		public Vector2 BackgroundSize { get; set; }
		public ReferenceTimer TimeDailyDouble { get; set; }
		public ReferenceTimer TimeChainAds { get; set; }
		public double QuestInterval { get; set; }
		public ReferencePrice DailyDoublePrice { get; set; }
	}

	public class ReferenceSlotFarm : Reference
	{
		public ReferencePrice StartPrice { get; set; }
		public double IncomeInterval { get; set; }
		public double IncomeValue { get; set; }
		public string Group { get; set; }
		public string ProfitsBonusID { get; set; }
		public string ProfitsSeedsBonusID { get; set; }
		public string AutomationBonusID { get; set; }
		public int Order { get; set; }
		public Vector2 Position { get; set; }

		public override void Init(Data owner)
		{
			base.Init(owner);
			StartPrice.Owner = owner;
		}
	}

	public class ReferenceSlotsFarm : ReferenceList<ReferenceSlotFarm>
	{
		public ReferencePrice OffLineEarningAdsPrice { get; set; }
	}

	public class ReferencePlant : Reference
	{
		public double ProfitsLevelBonus { get; set; }
	}

	/// <summary>
	/// The plants, the ascending seed counts at which a slot's interval halves or its profit
	/// doubles, and the bonuses behind the global income mods.
	/// </summary>
	public class ReferencePlants : ReferenceList<ReferencePlant>
	{
		public List<int> plantCountIntervalsMods;
		public List<int> plantCountProfitMods;
		public string ProfitsBonusId { get; set; }
		public string IntervalBonusId { get; set; }
	}

	public class ReferenceBonus : Reference
	{
		public bool SlotAttachment { get; set; }
		public ReferenceList<ReferenceGrade> Grades { get; set; }
	}

	public class ReferenceSilos : ReferenceList<Reference>
	{
		public string SiloIconsPath { get; set; }
	}

	/// <summary>A shop card: the data it sells (DataId), the bonus grade Level and the plant it
	/// names.</summary>
	public class ReferenceShopItem : Reference
	{
		public string DataId { get; set; }
		public int Level { get; set; }
		public string PlantId { get; set; }
	}
}

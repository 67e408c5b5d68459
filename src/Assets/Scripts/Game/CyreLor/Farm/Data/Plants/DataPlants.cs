using System.Collections.Generic;

namespace CyreLor.FARM
{
	public class DataPlant : Data
	{
		public new ReferencePlant Reference { get { return (ReferencePlant)base.Reference; } }

		public double ProfitsLevelBonus { get { return Reference.ProfitsLevelBonus; } }

		public DataPlant(string id, IReference reference) : base(id, reference) { }
		public DataPlant(Dictionary<string, object> data) : base(data) { }
	}

	public class DataPlants : DataCollection
	{
		public DataPlants() : base(ReferenceType.Plants, typeof(DataPlant)) { }

		public new ReferencePlants Reference { get { return (ReferencePlants)base.Reference; } }

		/// <summary>The profit multiplier of the bought grade of the plants' profits bonus.</summary>
		public double IncomeProfitGlobalMod
		{
			get { return ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, Reference.ProfitsBonusId).CurrentGrade.Settings[SettingName.Count].current; }
		}

		/// <summary>The interval multiplier of the plants' time bonus while it runs, else 1.</summary>
		public double IncomeIntervalGlobalMod
		{
			get
			{
				var bonus = ExtensionsBase.GetData<DataTimeBonus>(ReferenceType.TimeBonuses, Reference.IntervalBonusId);
				return bonus.Left.current > 0 ? bonus.Reference.Settings[SettingName.Count].current : 1;
			}
		}
	}
}

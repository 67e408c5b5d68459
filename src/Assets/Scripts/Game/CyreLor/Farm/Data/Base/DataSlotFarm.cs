/*
 * One farm slot that holds a plant and a seed count and produces gold in fixed intervals measured
 * from LastCollectedTS. UpdateIncome turns elapsed time into ready income and progress.
 * CollectReadyIncome pays that income into the farm's gold and moves the timestamp on. Seed-count
 * thresholds from the plants reference halve the interval and double the profit, and permanent
 * bonuses multiply profit further. Without automation only one interval can complete until
 * collected. Callback properties tell listeners about state, modifier, seed and income changes.
 */
using CyreLor.FARM;
using CyreLor.FARM.UI.MB;
using System.Collections.Generic;
using UnityEngine;

namespace CyreLor.FARM
{	
	public class DataSlotFarm : Data, ISubscriber
	{
		/// <summary>
		/// Index of the highest threshold already announced; -1 means none. The first crossed
		/// threshold therefore fires the change callback once, and Clear resets it.
		/// </summary>
		int plantCountLastIntervalModConsidered = -1;
		int plantCountLastProfitModConsidered = -1;

		/// <summary>
		/// Multiplier on the reference interval, 0.5 per crossed threshold in
		/// plantCountIntervalsMods, so crossing two gives 0.25.
		/// </summary>
		double incomeIntervalMod = 1;
		/// <summary>
		/// Profit multiplier that doubles for each crossed threshold in plantCountProfitMods; it is
		/// persisted under the key incomeValueMod.
		/// </summary>
		int profitsModSeedsCount = 1;
		/// <summary>
		/// Product of two permanent-bonus Earning values, each plus one; UpdateProfitsModBonuses
		/// recomputes it.
		/// </summary>
		int profitsModBonuses = 1;
		int incomeValueRequest = 9;

		double incomeProgressPercent;
		double incomeProgressTime;
		/// <summary>
		/// Start of the interval in progress. UpdateIncome sets it to LastCollectedTS plus whole
		/// elapsed intervals, and SaveCollectedTS copies it back so partial progress survives a
		/// collect.
		/// </summary>
		double currentIntervalStart;
		/// <summary>
		/// Set when a non-automated slot finishes its single interval; while set with automation
		/// on, one extra interval is counted in ready income.
		/// </summary>
		bool notAutomatedIntervalCompleted;
		/// <summary>
		/// Bonus income from time warp and daily doubling, kept apart from incomeReady so that
		/// UpdateIncome's recalculation does not wipe it; saved under timeWarp.
		/// </summary>
		double additionalProfits;

		long seedsCount;
		bool automation;
		SlotState state = SlotState.Disabled;
		double incomeReady;

		ReferencePlants refPlants;
		ReferencePlants RefPlants
		{
			get
			{
				if(refPlants == null)
				{
					refPlants = ExtensionsBase.GetRefs<ReferencePlants>(ReferenceType.Plants);
				}
				return refPlants;
			}
		}

		ReferencePlant refPlant;
		ReferencePlant RefPlant
		{
			get
			{
				if(refPlant == null)
				{
					refPlant = ExtensionsBase.GetRef<ReferencePlant>(ReferenceType.Plants, PlantId);
				}
				return refPlant;
			}
		}

		DataFarm farm;
		DataFarm Farm
		{
			get
			{
				if(farm == null)
				{
					farm = ExtensionsBase.GetDatas<DataFarm>(ReferenceType.Farm);
				}
				return farm;
			}
		}
		DataResource gold;

		///////////////////////////////////////////////////////////////////////////
		protected IPrice CurrentPrice { get { return seedsCount == 0 ? Reference.StartPrice : Reference.Price; } }

		public new ReferenceSlotFarm Reference { get { return (ReferenceSlotFarm)base.Reference; } }

		/// <summary>
		/// Seeds beyond the first, never below 0: 0 or 1 seeds give 0, and 5 seeds give 4.
		/// </summary>
		public override long PriceDependenceValue { get { return (long)Mathf.Max(0, SeedsCount - 1); } }

		/// <summary>
		/// Example: a reference of 60 s, one crossed threshold (0.5) and a global mod of 1 give 30
		/// s.
		/// </summary>
		public double IncomeInterval { get { return Reference.IncomeInterval * incomeIntervalMod * IncomeIntervalGlobalMod; } }

		public double IncomeProgressPercent { get { return incomeProgressPercent; } }

		public double IncomeValue
		{
			get
			{
				incomeValueRequest++;
				if(incomeValueRequest > (10 / incomeIntervalMod))
				{
					incomeValueRequest = 0;
				}

				// Income per completed interval, linear in seed count. Example: base 10, plant
				// bonus 1, profit mods 2 and 1, 3 seeds and global mod 1 give 60.
				return Reference.IncomeValue * DataPlant.ProfitsLevelBonus * profitsModSeedsCount * profitsModBonuses * SeedsCount * IncomeValueGlobalMod;
			}
		}

		public long SeedsCount { get { return seedsCount; } }
		public bool Automation { get { return automation; } }

		public double AddSeedsPrice(IPayer payer, long count = 1) { return CurrentPrice.GetAmount(payer, count); }
		public double IncomeReady { get { return incomeReady + additionalProfits; } }
		/// <summary>
		/// Without automation income is not continuous, and an empty slot earns nothing, so the
		/// per-second rate is zero.
		/// </summary>
		public double IncomePerSecond { get { return Automation && IsFilled ? (IncomeValue / IncomeInterval) : 0; } }

		public double IncomeValueGlobalMod { get { return ExtensionsBase.GetDatas<DataPlants>(ReferenceType.Plants).IncomeProfitGlobalMod; } }
		public double IncomeIntervalGlobalMod { get { return ExtensionsBase.GetDatas<DataPlants>(ReferenceType.Plants).IncomeIntervalGlobalMod; } }

		public double LastCollectedTS { get; set; }
		public string PlantId { get; set; }
		public bool IsFilled { get { return !string.IsNullOrEmpty(PlantId); } }

		public SlotState State
		{
			get { return state; }
			private set
			{
				state = value;
				if(OnStateChange != null)
					OnStateChange();
			}
		}

		public System.Action OnStateChange { get; set; }
		public System.Action OnLocalIntervalModChanged { get; set; }
		public System.Action OnLocalProfitsModChanged { get; set; }
		public System.Action OnLocalBonusesModChanged { get; set; }
		public System.Action OnPlantAdded { get; set; }
		public System.Action OnSeedsAdded { get; set; }
		public System.Action OnClear { get; set; }
		public System.Action OnIncomeIncreased { get; set; }

		DataResource Gold
		{
			get
			{
				if(gold == null)
				{
					gold = ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, "resources.gold");
				}
				return gold;
			}
		}

		DataPlant dataPlant;
		public DataPlant DataPlant
		{
			get
			{
				if(PlantId.IsNullOrEmpty())
				{
					return null;
				}
				// Fetches again when the cached plant no longer matches PlantId, as after a new
				// SetPlant.
				if(dataPlant == null || dataPlant.ReferenceId != PlantId)
				{
					dataPlant = ExtensionsBase.GetData<DataPlant>(ReferenceType.Plants, PlantId);
				}
				return dataPlant;
			}
		}

		public string Description { get { return ""; } set { } }

		/// <summary>
		/// Recomputes progress and ready income from the time since LastCollectedTS. Example:
		/// interval 10 s, 25 s elapsed, automated: 2 intervals done, 5 s (50%) progress,
		/// currentIntervalStart = last + 20.
		/// </summary>
		public void UpdateIncome()
		{
			var difference = ExtensionMethods.CurrentTime() - LastCollectedTS;
			var skippedIntervals = (int)(difference / IncomeInterval);

			currentIntervalStart = LastCollectedTS + skippedIntervals * IncomeInterval;

			// Without automation, income stops after one interval until collected, so progress
			// reads 0 and at most one interval counts.
			if(!Automation && skippedIntervals >= 1)
			{
				skippedIntervals = 1;
				incomeProgressTime = 0;
				incomeProgressPercent = 0;
				notAutomatedIntervalCompleted = true;
			}
			else
			{
				incomeProgressTime = difference - skippedIntervals * IncomeInterval;
				incomeProgressPercent = incomeProgressTime / IncomeInterval;
			}

			var prev = incomeReady;
			// incomeReady is recomputed from scratch rather than added to. The extra interval
			// credits the one completed before automation was switched on.
			incomeReady = GetIncomeForCustomIntervalsNumber(skippedIntervals + (Automation && notAutomatedIntervalCompleted ? 1 : 0));
			
			if(incomeReady > prev && OnIncomeIncreased != null)
			{
				OnIncomeIncreased();
			}
		}

		public void SetPlant(string plantId, IPayer payer)
		{
			// PlantId is set first so that the bonus lookup sees a filled slot. AddSeeds then
			// charges the seed through CurrentPrice, and update=true starts timing at now.
			PlantId = plantId;
			UpdateProfitsModBonuses();
			AddSeeds(1, payer, false);
			State = SlotState.Normal;
			SaveCollectedTS(true);

			if(OnPlantAdded != null)
				OnPlantAdded();

			var eventData = new Dictionary<string, object>();
			var eventCategory = "plants";


			eventData["category"] = "plants";
			eventData["slot"] = Reference.Group;
			eventData["plantID"] = PlantId;
			eventData["harvests"] = Farm.Resources.GetItem<DataResource>("resources.market").Value;
			ExtensionsBase.Instance<IAnalytics>(StaticType.Analytics).SendEvent(eventCategory, eventData);
		}

		public void SetAutomation(bool auto)
		{
			automation = auto;
			// Restarts timing at now only if a non-automated interval was already completed;
			// otherwise the current interval start is kept.
			SaveCollectedTS(notAutomatedIntervalCompleted);
		}

		public void AddSeeds(long count, IPayer payer, bool direct = false)
		{
			// direct skips payment; otherwise seeds are added only when CurrentPrice.Pay succeeds.
			if(direct || CurrentPrice.Pay(payer, null, count))
			{
				seedsCount += count;
				// Thresholds are re-evaluated after the count changes so that the new seeds can
				// unlock a shorter interval or a higher profit.
				UpdateIncomeIntervalMod();
				UpdateProfitsModSeedsCount();

				Send();
				if(OnSeedsAdded != null)
					OnSeedsAdded();
			}
		}

		public double CollectReadyIncome()
		{
			// Pays incomeReady plus additionalProfits and clears both. A manual slot then restarts
			// at now, while an automated one keeps its current interval start, so partial progress
			// carries over.
			var value = IncomeReady;
			incomeReady = 0;
			additionalProfits = 0;
			notAutomatedIntervalCompleted = false;

			Farm.AddGold(value);
			SaveCollectedTS(!automation);

			return value;
		}

		public double GetReadyIncome()
		{
			// A continuous estimate built on IncomePerSecond, so it is 0 for non-automated or
			// empty slots.
			return GetIncomeSince(LastCollectedTS);
		}

		public void SaveCollectedTS(bool update = false)
		{
			// A currentIntervalStart below 1 means it was never set (it is 0 after Clear), so now
			// is used instead.
			if(update || currentIntervalStart < 1)
				currentIntervalStart = ExtensionMethods.CurrentTime();

			LastCollectedTS = currentIntervalStart;
			Send();
		}

		/// <summary>
		/// Returns the closest threshold at or below seedsCount and the next one above it, from
		/// both lists merged. Example: lists {10, 50} and {25} with 30 seeds give (25, 50), 5 seeds
		/// give (0, 10), and past all thresholds the result is (0, 0).
		/// </summary>
		public KeyValuePair<int, int> GetClosestModCount()
		{
			List<int> modifierPoints = new List<int>();
			modifierPoints.AddRange(RefPlants.plantCountIntervalsMods);
			modifierPoints.AddRange(RefPlants.plantCountProfitMods);
			modifierPoints.Sort((int one, int two) => one.CompareTo(two));

			for(int i = 0; i < modifierPoints.Count; i++)
			{
				if(seedsCount < modifierPoints[i])
				{
					return new KeyValuePair<int, int>(i > 0 ? modifierPoints[i - 1] : 0, modifierPoints[i]);
				}
			}

			return new KeyValuePair<int, int>(0, 0);
		}

		void UpdateIncomeIntervalMod(bool silentMode = false)
		{
			var modifierPoints = RefPlants.plantCountIntervalsMods;
			double newMod = 1;
			var hasNewMod = false;

			// Relies on ascending thresholds, since the loop stops at the first one not yet
			// reached.
			for(int i = 0; i < modifierPoints.Count; i++)
			{
				if(seedsCount < modifierPoints[i])
				{
					break;
				}
				else
				{
					newMod *= 0.5;

					// Only an index above every one seen before counts as new, so each threshold
					// is announced once until Clear.
					if(plantCountLastIntervalModConsidered < i)
					{
						plantCountLastIntervalModConsidered = i;
						hasNewMod = true;
					}
				}
			}

			incomeIntervalMod = newMod;
			// silentMode is used on load so that restored values fire no callbacks.
			if(hasNewMod && !silentMode)
			{
				if(OnLocalIntervalModChanged != null)
				{
					OnLocalIntervalModChanged();
				}
			}
		}

		void UpdateProfitsModSeedsCount(bool silentMode = false)
		{
			var modifierPoints = RefPlants.plantCountProfitMods;
			int newMod = 1;
			bool hasNewMod = false;

			for(int i = 0; i < modifierPoints.Count; i++)
			{
				if(seedsCount < modifierPoints[i])
				{
					break;
				}
				else
				{
					newMod *= 2;

					if(plantCountLastProfitModConsidered < i)
					{
						plantCountLastProfitModConsidered = i;
						hasNewMod = true;
					}
				}
			}

			profitsModSeedsCount = newMod;
			if(hasNewMod && !silentMode)
			{
				if(OnLocalProfitsModChanged != null)
				{
					OnLocalProfitsModChanged();
				}
			}
		}

		void UpdateProfitsModBonuses()
		{
			// An empty slot gets 1. Example: Earning values 1 and 2 give (1+1)*(2+1) = 6.
			var result = 1;
			if(IsFilled)
			{
				var bonus = ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.slot.profits." + Reference.Group);
				var m1 = (int)bonus.CurrentGrade.Settings[SettingName.Earning].current + 1;

				bonus = ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.slot.profits.seeds." + Reference.Group);
				// The seeds bonus may be absent, in which case it contributes 1.
				var m2 = bonus == null ? 1 : (int)bonus.CurrentGrade.Settings[SettingName.Earning].current + 1;

				result = m1 * m2;
			}

			var isNew = profitsModBonuses != result;
			profitsModBonuses = result;
			if(isNew && OnLocalBonusesModChanged != null)
			{
				OnLocalBonusesModChanged();
			}
		}

		public double GetIncomeSince(double sinceTimeStamp)
		{
			// Linear in elapsed seconds, ignoring interval boundaries.
			return IncomePerSecond * (ExtensionMethods.CurrentTime() - sinceTimeStamp);
		}

		public double GetIncomeForCustomIntervalsNumber(int intervals)
		{
			return IncomeValue * intervals;
		}

		public void ChangeMode(GardenMode mode)
		{
			switch(mode)
			{
				case GardenMode.Income:
					if(DataPlant != null)
						State = SlotState.Normal;
					break;
				case GardenMode.AddPlants:
					if(DataPlant != null)
					{
						State = SlotState.PlantOff;
					}
					break;
			}
		}

		public void ToggleProperState(IPayer payer, long pcmValue)
		{
			if(DataPlant == null)
			{
				// An empty slot is Enabled only when one seed is affordable and the sun bonus is
				// off; a planted slot outside Normal is priced by whether gold covers pcmValue
				// seeds.
				State = (!Farm.IsBonusSunActive && Gold.Value >= AddSeedsPrice(payer, 1)) ? SlotState.Enabled : SlotState.Disabled;
			}
			else if(State != SlotState.Normal)
			{
				State = Gold.Value >= AddSeedsPrice(payer, pcmValue) ? SlotState.PlantOffNoPrice : SlotState.PlantOffPrice;
			}
			else
			{
				State = SlotState.Normal;
			}
		}
		
		public void Reaction(Message message, params object[] parameters)
		{
			// Bonus hooks are attached on profile load. The automation bonus turns automation on
			// exactly at grade 1 and off at any other grade.
			if(message == Message.ProfileLoaded)
			{
				var bonus = ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, Reference.ProfitsBonusID);
				bonus.OnChangedItem += () => { UpdateProfitsModBonuses(); };

				if(!Reference.ProfitsSeedsBonusID.IsNullOrEmpty())
				{
					bonus = ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, Reference.ProfitsSeedsBonusID);
					bonus.OnChangedItem += () => { UpdateProfitsModBonuses(); };
				}

				UpdateProfitsModBonuses();

				bonus = ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, Reference.AutomationBonusID);
				bonus.OnChangedItem += () =>
				{
					SetAutomation(bonus.Grade == 1);
				};
			}
		}

		public DataSlotFarm(string id, IReference reference) : base(id, reference)
		{
			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
		}

		public DataSlotFarm(Dictionary<string, object> data) : base(data)
		{
			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);

			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
			ExtensionsBase.AddSubscriber(StaticType.UI, this);

			PlantId = ExtensionsBase.Extract<string>(data, "plantId");
			LastCollectedTS = data.Extract<double>("lastCollectedTS");
			// Timing resumes from the saved collect time.
			currentIntervalStart = LastCollectedTS;
			seedsCount = (int)data.Extract<long>("seedsCount");
			incomeIntervalMod = data.Extract<double>("incomeIntervalMod");
			profitsModSeedsCount = (int)data.Extract<long>("incomeValueMod");
			automation = data.Extract<bool>("automation");
			additionalProfits = data.Extract<double>("timeWarp");
			notAutomatedIntervalCompleted = data.Extract<bool>("notAutomatedIntervalCompleted");

			if(incomeIntervalMod == 0)
				incomeIntervalMod = 1;

			if(profitsModSeedsCount == 0)
				profitsModSeedsCount = 1;

			// Recomputed silently from seedsCount, which overwrites the loaded multipliers with
			// values from the current thresholds.
			UpdateIncomeIntervalMod(true);
			UpdateProfitsModSeedsCount(true);
			// An empty slot keeps the default Disabled state.
			if(string.IsNullOrEmpty(PlantId))
			{
				return;
			}

			State = SlotState.Normal;
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();

			HashData["plantId"] = PlantId;
			HashData["seedsCount"] = seedsCount;
			HashData["lastCollectedTS"] = LastCollectedTS;
			HashData["incomeIntervalMod"] = incomeIntervalMod;
			HashData["incomeValueMod"] = profitsModSeedsCount;
			HashData["automation"] = automation;
			HashData["timeWarp"] = additionalProfits;
			HashData["notAutomatedIntervalCompleted"] = notAutomatedIntervalCompleted;

			return HashData;
		}

		/// <summary>
		/// Returns the slot to an unplanted, Disabled state. The threshold markers go back to -1 so
		/// thresholds are announced again after replanting, and the reference price discount is
		/// cleared.
		/// </summary>
		public void Clear()
		{
			PlantId = null;
			dataPlant = null;
			automation = false;
			seedsCount = 0;
			LastCollectedTS = 0;
			currentIntervalStart = 0;
			incomeIntervalMod = 1;
			profitsModSeedsCount = 1;
			incomeReady = 0;
			additionalProfits = 0;
			notAutomatedIntervalCompleted = false;
			State = SlotState.Disabled;

			plantCountLastIntervalModConsidered = -1;
			plantCountLastProfitModConsidered = -1;

			Reference.Price.DiscountId = "";

			if(OnClear != null)
				OnClear();

			Send();
		}

		public void AddAdditionalProfit(double value = -1)
		{
			var prev = additionalProfits;
			// The default -1 adds IncomeReady, which already includes additionalProfits, so the
			// ready total doubles.
			additionalProfits += value == -1 ? IncomeReady : value;
			if(additionalProfits != prev && OnIncomeIncreased != null)
				OnIncomeIncreased();
			Send();
		}

		public void MultiplyCurrentIncomeTemporarily(double coeff)
		{
			var prev = IncomeReady;
			// Sets incomeReady so that the total becomes coeff times the old total while
			// additionalProfits stays unchanged. Example: 80 + 20 with coeff 2 gives incomeReady =
			// 200 - 20 = 180. The next UpdateIncome recomputes it from time.
			incomeReady = IncomeReady * coeff - additionalProfits;
			if(IncomeReady != prev && OnIncomeIncreased != null)
				OnIncomeIncreased();
		}
	}
}

/*
 * Holds farm-wide state: the non-idle time stamp, the daily-double and chain-ads timers, and three
 * quest timers. Loading restores the timer starts and builds the quest timers. The periodic checks
 * then restart timers that have run out and refill quest slots, sending each change. After the
 * profile loads, idle income is collected only once the silo has been received.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyreLor.FARM
{
	/// <summary>
	/// The farm as a whole: its timers and the checks the base page runs each second.
	/// </summary>
	public class DataFarm : DataCollection, ISubscriber
	{
		double nonIdleTimeStamp;
		/// <summary>
		/// Null until Extract runs, so QuestsCheck and Serialize need the data loaded first.
		/// </summary>
		List<ReferenceTimer> questTimes;

		public DataFarm() : base(ReferenceType.Farm, null) { }

		public new ReferenceFarm Reference { get { return (ReferenceFarm)base.Reference; } }

		public DataCollection Resources { get { return ExtensionsBase.GetDatas<DataCollection>(ReferenceType.Resources); } }
		public DataSilos Silos { get { return ExtensionsBase.GetDatas<DataSilos>(ReferenceType.Silos); } }
		public DataTutorial Tutorial { get { return ExtensionsBase.GetData<DataTutorial>(ReferenceType.Tutorial, "tutorial.main"); } }
		DataSlotsFarm Slots { get { return ExtensionsBase.GetDatas<DataSlotsFarm>(ReferenceType.Slots); } }

		public List<ReferenceTimer> QuestTimes { get { return questTimes; } }

		public int OpenedSlots { get { return Slots.Items.Count(s => ((DataSlotFarm)s).IsFilled); } }
		public double CurrentTotalReadyIncome { get { return Slots.Items.Sum(s => ((DataSlotFarm)s).IncomeReady); } }
		public bool IsBonusSunActive { get { return ExtensionsBase.GetData<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.sun").Left.current > 0; } }

		protected override void Init()
		{
			base.Init();
			ExtensionsBase.AddSubscriber(StaticType.ProfileCommon, this);
		}

		public void Reaction(Message message, params object[] parameters)
		{
			if(message == Message.ProfileLoaded && Silos.SiloReceived)
				Slots.GetIdleIncome();
		}

		public void AddGold(double value)
		{
			ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, "resources.gold").Increment(value);
		}

		public void UpdateNonIdleTimeStamp()
		{
			nonIdleTimeStamp = ExtensionMethods.CurrentTime();
			Send();
		}

		public void ChainAdsCheck()
		{
			// Nothing happens while time is left; once it reaches zero the timer restarts and the
			// change is sent.
			if(Reference.TimeChainAds.Left > 0)
				return;
			Reference.TimeChainAds.Update();
			Send();
		}

		/// <summary>An empty quest slot, or one whose time is up, gets a new quest.</summary>
		public void QuestsCheck(IPayer payer)
		{
			var quests = ExtensionsBase.GetDatas<DataQuestsFarm>(ReferenceType.Quests);
			for(var i = 0; i < questTimes.Count; i++)
			{
				// A slot is refilled when its timer has run out or its quest is empty. So timer 0
				// with 30 seconds left and no active quest 0 still gets a new quest and a
				// restarted timer.
				if(questTimes[i].Left > 0 && !quests.ActiveItems[i].IsNullOrEmpty())
					continue;
				quests.GetInactiveQuest(i, payer);
				questTimes[i].Update();
				Send();
			}
		}

		protected override void Extract(Dictionary<string, object> fullData)
		{
			base.Extract(fullData);
			nonIdleTimeStamp = fullData.Extract<double>("nonIdleTimeStamp");
			// These starts are written into the reference's timers, not into fields of this
			// object, and Serialize reads them back from there.
			Reference.TimeDailyDouble.Start = fullData.Extract<double>("dailyDouble");
			Reference.TimeChainAds.Start = fullData.Extract<double>("chainAds");
			questTimes = new List<ReferenceTimer>();
			// There are always three timers sharing QuestInterval, saved under questTime0 to
			// questTime2; quest slot i pairs with timer i.
			for(var i = 0; i < 3; i++)
				questTimes.Add(new ReferenceTimer { Interval = Reference.QuestInterval, Start = fullData.Extract<double>("questTime" + i) });
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["nonIdleTimeStamp"] = nonIdleTimeStamp;
			HashData["dailyDouble"] = Reference.TimeDailyDouble.Start;
			HashData["chainAds"] = Reference.TimeChainAds.Start;
			for(var i = 0; i < questTimes.Count; i++)
				HashData["questTime" + i] = questTimes[i].Start;
			return HashData;
		}
	}
}

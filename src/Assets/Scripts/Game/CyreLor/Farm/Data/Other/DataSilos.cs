/*
 * Tracks the silo through three pieces of state: a received flag set by a UI message, a grade
 * raised by each silo-level purchase, and an idle state taken from the slots' idle income. Changes
 * in the idle state fire OnIdle or OnCollected only on transitions. The grade and the received
 * flag are saved, while the idle state is recomputed at Init.
 */
using System;
using System.Collections.Generic;

namespace CyreLor.FARM
{
	/// <summary>One silo level; buying it raises the silos' grade.</summary>
	public class DataSilo : Data
	{
		public DataSilo(string id, IReference reference) : base(id, reference) { }
		public DataSilo(Dictionary<string, object> data) : base(data) { }

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// The count is ignored: each reward raises the grade by one.
			ExtensionsBase.GetDatas<DataSilos>(ReferenceType.Silos).LevelBought();
			return true;
		}
	}

	/// <summary>
	/// The silo: received once, upgraded level by level, and idle while the slots' idle income
	/// waits to be collected.
	/// </summary>
	public class DataSilos : DataCollection, ISubscriber
	{
		int grade;
		bool received;
		bool idle;
		Action onIdle;
		Action onCollected;

		public DataSilos() : base(ReferenceType.Silos, typeof(DataSilo)) { }

		public new ReferenceSilos Reference { get { return (ReferenceSilos)base.Reference; } }

		public int CurrentGrade { get { return grade; } }
		public bool SiloReceived { get { return received; } }

		public event Action OnLevelBought;

		// A late subscriber is told the current state at once.
		public event Action OnIdle
		{
			// Subscribing while idle runs the handler at once, so a late subscriber is not left
			// waiting for the next transition.
			add { onIdle += value; if(idle) value(); }
			remove { onIdle -= value; }
		}

		public event Action OnCollected
		{
			add { onCollected += value; if(!idle) value(); }
			remove { onCollected -= value; }
		}

		protected override void Init()
		{
			base.Init();
			ExtensionsBase.AddSubscriber(StaticType.UI, this);
			var slots = ExtensionsBase.GetDatas<DataSlotsFarm>(ReferenceType.Slots);
			idle = slots.IncomeIdle > 0;
			slots.OnChangedItem += () =>
			{
				// Fires only on a change: IncomeIdle going from 0 to 5 raises OnIdle once, from 5
				// to 8 raises nothing, and from 8 to 0 raises OnCollected.
				if(idle == slots.IncomeIdle > 0)
					return;
				idle = !idle;
				var handler = idle ? onIdle : onCollected;
				if(handler != null)
					handler();
			};
		}

		public void Reaction(Message message, params object[] parameters)
		{
			if(message != Message.SiloReceived)
				return;
			received = true;
			Send();
		}

		public void LevelBought()
		{
			// The grade is raised and sent before OnLevelBought fires, so its listeners already
			// read the new CurrentGrade.
			grade++;
			Send();
			if(OnLevelBought != null)
				OnLevelBought();
		}

		protected override void Extract(Dictionary<string, object> fullData)
		{
			base.Extract(fullData);
			grade = fullData.Extract<int>("grade");
			received = fullData.Extract<bool>("received");
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["grade"] = grade;
			HashData["received"] = received;
			return HashData;
		}
	}
}

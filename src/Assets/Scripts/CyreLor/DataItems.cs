/*
 * Defines the profile's kinds of item, each a Data with its own saved fields. Serialize writes
 * those fields on top of id and ref, and Deserealize reads them back after the base has found the
 * reference; a new item takes its starting value from its reference. Rewards differ by kind: a
 * resource adds the count to its value, a time bonus pushes back its end time, and an action or
 * purchase grants its reference's rewards. A quest tracks a resource's growth since Init and pays
 * grade 0's rewards once through Collect. The tutorial item listens to UI messages to advance its
 * step.
 */
using System;
using System.Collections.Generic;

namespace CyreLor
{
	public class DataResource : Data
	{
		/// <summary>
		/// Changed only through Increment, which also notifies and saves.
		/// </summary>
		public double Value { get; private set; }

		/// <summary>
		/// A new resource starts at its reference's Value.
		/// </summary>
		public DataResource(string id, IReference reference) : base(id, reference) { Value = ((ReferenceResource)reference).Value; }
		public DataResource(Dictionary<string, object> data) : base(data) { }

		public void Increment(double value)
		{
			Value += value;
			Send();
		}

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// The price is ignored and count is the amount added, e.g. a reward of Amount 5
			// granted with count 2 adds 10.
			Increment(count);
			return true;
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["value"] = Value;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			Value = data.Extract<double>("value");
		}
	}

	public class DataBool : Data
	{
		/// <summary>
		/// Settable directly; setting it neither notifies nor saves.
		/// </summary>
		public bool Value { get; set; }

		public DataBool(string id, IReference reference) : base(id, reference) { Value = ((ReferenceBool)reference).Value; }
		public DataBool(Dictionary<string, object> data) : base(data) { }

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["value"] = Value;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			Value = data.Extract<bool>("value");
		}
	}

	/// <summary>A bonus that runs for a while; each purchase adds its duration, up to its Max.</summary>
	public class DataTimeBonus : Data
	{
		/// <summary>
		/// Unix time in seconds when the bonus runs out; 0 for a new item, so it starts expired.
		/// </summary>
		double end;

		public new ReferenceTimeBonus Reference { get { return (ReferenceTimeBonus)base.Reference; } }

		/// <summary>
		/// Zero once expired, never negative.
		/// </summary>
		public Setting Left { get { return new Setting { current = Math.Max(0, end - ExtensionMethods.CurrentTime()) }; } }

		public DataTimeBonus(string id, IReference reference) : base(id, reference) { }
		public DataTimeBonus(Dictionary<string, object> data) : base(data) { }

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			var now = ExtensionMethods.CurrentTime();
			var duration = Reference.Settings[SettingName.Duration];
			// Stacks from now or from the current end, whichever is later, capped at Max past now.
			// E.g. with a 60 s duration, a 300 s Max and 100 s left, end becomes now+160, and the
			// third purchase after that reaches the cap of now+300.
			end = Math.Min(Math.Max(end, now) + duration.current * count, now + duration.Max);
			Send();
			return true;
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["end"] = end;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			end = data.Extract<double>("end");
		}
	}

	/// <summary>
	/// A quest counts its resource's growth from when it started and is Completed at grade 0's
	/// Amount; collecting grants grade 0's rewards once.
	/// </summary>
	public class DataQuest : Data
	{
		QuestState state;
		/// <summary>
		/// The resource's value when the quest started; Amount is the growth since then.
		/// </summary>
		double lastAmount;

		public new ReferenceQuestResource Reference { get { return (ReferenceQuestResource)base.Reference; } }

		public double LastAmount { get { return lastAmount; } }
		public double Amount { get { return Reference.DataResource.Value - lastAmount; } }

		/// <summary>
		/// Only the first grade is used.
		/// </summary>
		ReferenceQuestGrade Grade { get { return Reference.Grades.Items[0]; } }

		public QuestState State
		{
			get
			{
				// Completion is checked when State is read, and it sticks: once Completed it stays
				// so even if the resource falls back.
				if(state == QuestState.Incompleted && Amount >= Grade.Amount)
					state = QuestState.Completed;
				return state;
			}
		}

		public DataQuest(string id, IReference reference) : base(id, reference) { }
		public DataQuest(Dictionary<string, object> data) : base(data) { }

		public void Init(IPayer payer)
		{
			// Restarts the quest, clearing any earlier state and measuring from the resource's
			// current value.
			state = QuestState.Incompleted;
			lastAmount = Reference.DataResource.Value;
			Send();
		}

		public void Collect(IPayer payer)
		{
			// Collecting before completion, or a second time, does nothing.
			if(State != QuestState.Completed)
				return;
			foreach(var reward in Grade.Rewards.Items)
				reward.Grant(payer);
			// Marked Collected after granting, then saved through Send.
			state = QuestState.Collected;
			Send();
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			// The profile's JSON options write the enum as its name.
			HashData["state"] = state;
			HashData["lastAmount"] = lastAmount;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			state = data.Extract<QuestState>("state");
			lastAmount = data.Extract<double>("lastAmount");
		}
	}

	public abstract class DataQuests : DataCollection
	{
		/// <summary>
		/// Subclasses are bound to the Quests references without passing a type.
		/// </summary>
		protected override ReferenceType ReferenceType { get { return ReferenceType.Quests; } }
	}

	public class DataLootBox : Data
	{
		public new ReferenceLootBox Reference { get { return (ReferenceLootBox)base.Reference; } }

		public DataLootBox(string id, IReference reference) : base(id, reference) { }
		public DataLootBox(Dictionary<string, object> data) : base(data) { }
	}

	public class DataTimeWarp : Data
	{
		public new ReferenceTimeWarp Reference { get { return (ReferenceTimeWarp)base.Reference; } }

		/// <summary>
		/// Settable directly and saved; changing it does not notify or save by itself.
		/// </summary>
		public long Count { get; set; }

		public DataTimeWarp(string id, IReference reference) : base(id, reference) { }
		public DataTimeWarp(Dictionary<string, object> data) : base(data) { }

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["count"] = Count;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			Count = data.Extract<long>("count");
		}
	}

	public class DataAction : Data
	{
		public new ReferenceAction Reference { get { return (ReferenceAction)base.Reference; } }

		public DataAction(string id, IReference reference) : base(id, reference) { }
		public DataAction(Dictionary<string, object> data) : base(data) { }

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// Nothing is granted and false is returned when the action has no reward.
			return Reference.Reward != null && Reference.Reward.Grant(payer, count);
		}
	}

	public class DataPurchase : Data
	{
		public new ReferencePurchase Reference { get { return (ReferencePurchase)base.Reference; } }

		/// <summary>The store's price text.</summary>
		public string FullPrice { get { return Reference.FullPrice; } }

		public DataPurchase(string id, IReference reference) : base(id, reference) { }
		public DataPurchase(Dictionary<string, object> data) : base(data) { }

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// Every reward is granted count times its amount, and true is returned whatever the
			// grants report.
			foreach(var reward in Reference.Rewards.Items)
				reward.Grant(payer, count);
			return true;
		}
	}

	/// <summary>The tutorial's step: the one after the last step completed.</summary>
	public class DataTutorial : Data, ISubscriber
	{
		long step;

		public long Step { get { return step; } }

		/// <summary>
		/// Both constructors subscribe to UI messages, so a new item and one loaded from the save
		/// both track steps.
		/// </summary>
		public DataTutorial(string id, IReference reference) : base(id, reference) { ExtensionsBase.AddSubscriber(StaticType.UI, this); }
		public DataTutorial(Dictionary<string, object> data) : base(data) { ExtensionsBase.AddSubscriber(StaticType.UI, this); }

		public void Reaction(Message message, params object[] parameters)
		{
			if(message != Message.TutorialStepComplete)
				return;
			// The step only moves forward: completing step 4 sets it to 5, and a later report of
			// step 2 leaves it at 5; a message with no number counts as step 0.
			step = Math.Max(step, parameters.Get<long>(0) + 1);
			// Saves on every step message, even when the step does not change.
			Send();
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["step"] = step;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			step = data.Extract<long>("step");
		}
	}
}

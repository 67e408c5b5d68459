/*
 * Three quest slots, each storing an active quest id with its rolled gem reward, experience reward
 * and target amount. Activation picks a random quest, rolls these values, writes them into the
 * quest's first grade and initializes the quest. On load the stored values are written back into
 * each active quest's grade, so targets and rewards match what was rolled. All twelve fields are
 * saved flat.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CyreLor.FARM
{
	[System.Serializable]
	public class DataQuestsFarm : DataQuests
	{
		string active1 = "", active2 = "", active3 = "";
		long gems1, gems2, gems3, exp1, exp2, exp3;
		double amount1, amount2, amount3;

		/// <summary>
		/// A new list on each read, in slot order, so the index equals the slot number 0 to 2.
		/// </summary>
		public List<string> ActiveItems { get { return new List<string> { active1, active2, active3 }; } }

		List<long> gems { get { return new List<long> { gems1, gems2, gems3 }; } }
		List<long> exp { get { return new List<long> { exp1, exp2, exp3 }; } }
		List<double> amount { get { return new List<double> { amount1, amount2, amount3 }; } }

		public string GetInactiveQuest(int slot, IPayer payer)
		{
			string reference = null;
			DataQuestFarm quest = null;

			var isNewActive = false;
			// Redraws while the pick is already active, but with 2 or fewer quests the first draw
			// is kept.
			do
			{
				quest = (DataQuestFarm)Items.GetAtRandom<Data>();
				reference = quest.ReferenceId;
				isNewActive = ActiveItems.Contains(reference);
			}
			while(Items.Count > 2 && isNewActive);

			ActivateQuest(quest, slot, payer);

			return reference;
		}

		protected override Data Create(Dictionary<string, object> dictionary)
		{
			return new DataQuestFarm(dictionary);
		}

		protected override Data Create(IReference reference)
		{
			return new DataQuestFarm(Items.Count.ToString(), reference);
		}

		protected override void Extract(Dictionary<string, object> fullData)
		{
			base.Extract(fullData);
			active1 = fullData.Extract<string>("active1");
			active2 = fullData.Extract<string>("active2");
			active3 = fullData.Extract<string>("active3");

			gems1 = fullData.Extract<long>("gems1");
			gems2 = fullData.Extract<long>("gems2");
			gems3 = fullData.Extract<long>("gems3");

			exp1 = fullData.Extract<long>("exp1");
			exp2 = fullData.Extract<long>("exp2");
			exp3 = fullData.Extract<long>("exp3");

			amount1 = fullData.Extract<double>("amount1");
			amount2 = fullData.Extract<double>("amount2");
			amount3 = fullData.Extract<double>("amount3");

			if(!active1.IsNullOrEmpty())
			{
				var quest = GetItem<DataQuestFarm>(active1);
				// Only the first grade is used: reward item 0 holds gems and item 1 holds
				// experience.
				var grade = quest.Reference.Grades.Items[0];

				grade.Rewards.Items[0].Amount = gems1;
				grade.Rewards.Items[1].Amount = exp1;
				grade.Amount = amount1;

				// The reference is initialized again after its grade values change.
				quest.Reference.Init(null);
			}
			if(!active2.IsNullOrEmpty())
			{
				var quest = GetItem<DataQuestFarm>(active2);
				var grade = quest.Reference.Grades.Items[0];

				grade.Rewards.Items[0].Amount = gems2;
				grade.Rewards.Items[1].Amount = exp2;
				grade.Amount = amount2;

				quest.Reference.Init(null);
			}
			if(!active3.IsNullOrEmpty())
			{
				var quest = GetItem<DataQuestFarm>(active3);
				var grade = quest.Reference.Grades.Items[0];

				grade.Rewards.Items[0].Amount = gems3;
				grade.Rewards.Items[1].Amount = exp3;
				grade.Amount = amount3;

				quest.Reference.Init(null);
			}
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["active1"] = active1;
			HashData["active2"] = active2;
			HashData["active3"] = active3;
			HashData["gems1"] = gems1;
			HashData["gems2"] = gems2;
			HashData["gems3"] = gems3;
			HashData["exp1"] = exp1;
			HashData["exp2"] = exp2;
			HashData["exp3"] = exp3;
			HashData["amount1"] = amount1;
			HashData["amount2"] = amount2;
			HashData["amount3"] = amount3;
			return HashData;
		}

		protected override void Init()
		{
			base.Init();
		}

		void ActivateQuest(DataQuestFarm quest, int slot, IPayer payer)
		{
			double amount = 0;

			// Targets start at 1, or at 2 for quests.sun, plus a random part.
			switch(quest.Reference.Id)
			{
				case "quests.market":
					amount = 1 + ExtensionMethods.GetRandom(2);
					break;
				case "quests.boxes":
					amount = 1 + ExtensionMethods.GetRandom(4);
					break;
				case "quests.sun":
					amount = 2 + ExtensionMethods.GetRandom(4);
					break;
				default:
					amount = 1 + ExtensionMethods.GetRandom(4);
					break;
			}

			// Gems start at 2, and experience starts at 200 in steps of 50.
			switch(slot)
			{
				case 0:
					gems1 = 2 + ExtensionMethods.GetRandom(5);
					exp1 = 200 + 50 * ExtensionMethods.GetRandom(12);
					active1 = quest.Reference.Id;
					amount1 = amount;
					break;
				case 1:
					gems2 = 2 + ExtensionMethods.GetRandom(5);
					exp2 = 200 + 50 * ExtensionMethods.GetRandom(12);
					active2 = quest.Reference.Id;
					amount2 = amount;
					break;
				case 2:
					gems3 = 2 + ExtensionMethods.GetRandom(5);
					exp3 = 200 + 50 * ExtensionMethods.GetRandom(12);
					active3 = quest.Reference.Id;
					amount3 = amount;
					break;
			}

			// Values are read back by slot, so the grade receives what was just stored.
			var activeQuest = GetItem<DataQuestFarm>(ActiveItems[slot]);
			var activeGrade = activeQuest.Reference.Grades.Items[0];

			activeGrade.Rewards.Items[0].Amount = gems[slot];
			activeGrade.Rewards.Items[1].Amount = exp[slot];
			// The target is the rolled amount, as a reload restores it; progress counts from
			// activation, as the quest measures it from its LastAmount.
			activeGrade.Amount = amount;

			Debug.LogFormat("QUEST {0} gems;  {1} exp;  {2} amount;  {3} lastAmount", gems[slot], exp[slot], amount, quest.LastAmount);

			// Initialized after the grade is set, so the quest uses the new target.
			quest.Init(payer);
			Send();
		}
	}
}

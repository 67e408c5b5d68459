/*
 * Checks farm quests: that each of the three quest slots rolls a distinct quest whose target and
 * rewards fall in fixed ranges, and that these rolls survive a restart. Progress is driven by
 * adding gold or by expiring a slot's timer and stepping the host. The quest item UI is checked
 * for its text, bar, timer and button as the quest moves from incomplete to Completed to
 * Collected. Collecting a second time must not pay again.
 */
using System.Linq;
using CyreLor;
using CyreLor.FARM;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests
{
	/// <summary>
	/// Only the first grade is read; its reward Items[0] is paid into gems and Items[1] into
	/// experience.
	/// </summary>
	static ReferenceQuestGrade Grade(DataQuestFarm quest) { return quest.Reference.Grades.Items[0]; }

	[Fact]
	public void EachQuestSlotGetsAQuestNoOtherHoldsWithRollsThatAreKept()
	{
		using(var game = new Game())
		{
			var quests = game.Datas<DataQuestsFarm>(ReferenceType.Quests);
			var farm = game.Datas<DataFarm>(ReferenceType.Farm);
			// Inclusive [min, max] range of the rolled target amount for each quest.
			var targets = new System.Collections.Generic.Dictionary<string, double[]> { { "quests.market", new[] { 1.0, 2 } }, { "quests.boxes", new[] { 1.0, 4 } }, { "quests.sun", new[] { 2.0, 5 } }, { "quests.gold", new[] { 1.0, 4 } } };
			// i % 3 cycles the slots 0, 1, 2, 0, 1, 2, so each slot is rerolled twice.
			for(var i = 0; i < 6; i++)
			{
				// Setting Start to 0 expires the slot's timer, so the wait rolls a new quest; Left
				// > 0 afterwards shows that the timer restarted.
				farm.QuestTimes[i % 3].Start = 0;
				game.Run("wait 1.05");
				Assert.True(farm.QuestTimes[i % 3].Left > 0);
				// A count of three distinct ids means no two slots hold the same quest.
				Assert.Equal(3, quests.ActiveItems.Distinct().Count());
				var grade = Grade(quests.GetItem<DataQuestFarm>(quests.ActiveItems[i % 3]));
				Assert.InRange(grade.Amount, targets[quests.ActiveItems[i % 3]][0], targets[quests.ActiveItems[i % 3]][1]);
				Assert.InRange(grade.Rewards.Items[0].Amount, 2, 6);
				Assert.InRange(grade.Rewards.Items[1].Amount, 200, 750);
				// Experience rewards must be multiples of 50, for example 200, 250 … 750.
				Assert.Equal(0, grade.Rewards.Items[1].Amount % 50);
			}

			var active = quests.ActiveItems;
			// Captures target, gem and experience rolls per active quest, in slot order, to
			// compare after the restart.
			var rolls = active.Select(id => Grade(quests.GetItem<DataQuestFarm>(id))).Select(g => new[] { g.Amount, g.Rewards.Items[0].Amount, g.Rewards.Items[1].Amount }).ToList();
			game.Restart();
			quests = game.Datas<DataQuestsFarm>(ReferenceType.Quests);
			Assert.Equal(active, quests.ActiveItems);
			for(var i = 0; i < 3; i++)
			{
				var grade = Grade(quests.GetItem<DataQuestFarm>(active[i]));
				Assert.Equal(rolls[i], new[] { grade.Amount, grade.Rewards.Items[0].Amount, grade.Rewards.Items[1].Amount });
			}
		}
	}

	[Fact]
	public void AQuestCountsFromItsStartCompletesAtItsTargetAndIsCollectedOnce()
	{
		using(var game = new Game())
		{
			var quests = game.Datas<DataQuestsFarm>(ReferenceType.Quests);
			// Expires slot 0 and steps the host when the gold quest is not among the active
			// quests.
			if(!quests.ActiveItems.Contains("quests.gold"))
			{
				game.Datas<DataFarm>(ReferenceType.Farm).QuestTimes[0].Start = 0;
				game.Run("wait 1.05");
			}
			var slot = quests.ActiveItems.IndexOf("quests.gold");
			var quest = quests.GetItem<DataQuestFarm>("quests.gold");
			var target = Grade(quest).Amount;
			// Stops half a unit short of the target. For a target of 3, the bar reads "2.5/3" and
			// fills to 2.5 / 3 ≈ 0.833.
			game.Resource("gold").Increment(target - 0.5);
			game.Restart();

			quest = game.Datas<DataQuestsFarm>(ReferenceType.Quests).GetItem<DataQuestFarm>("quests.gold");
			// The amount counted before the restart is read back from the saved profile.
			Assert.Equal(target - 0.5, quest.Amount);
			game.Run("item ItemQuest " + slot + " quests.gold", "wait 0.05");
			Assert.Equal("Earn gold", game.Text("ItemQuest/text"));
			Assert.Equal((target - 0.5) + "/" + target, game.Text("ItemQuest/barValue"));
			Assert.Equal((float)((target - 0.5) / target), game.Find<Image>("ItemQuest/bar").fillAmount, 3);
			Assert.StartsWith("3h 59m", game.Text("ItemQuest/time"));
			Assert.False(game.Find<Button>("ItemQuest/buttonAction").interactable);

			game.Resource("gold").Increment(5);
			// The old item is destroyed and a new one is spawned, so the checks below read a
			// freshly built item.
			Object.Destroy(game.Host.UI.Find("ItemQuest").gameObject);
			game.Run("item ItemQuest " + slot + " quests.gold", "wait 0.05");
			Assert.Equal(QuestState.Completed, quest.State);
			Assert.True(game.Find<Button>("ItemQuest/buttonAction").interactable);
			Assert.Equal(target + "/" + target, game.Text("ItemQuest/barValue"));
			Assert.Equal("UI/Icons/Elements/button_square_green", game.Find<Image>("ItemQuest/bgr").sprite.name);
			var gems = game.Resource("gems").Value;
			game.Run("click ItemQuest/buttonAction", "wait 0.05");
			Assert.Equal(QuestState.Collected, quest.State);
			Assert.Equal(gems + Grade(quest).Rewards.Items[0].Amount, game.Resource("gems").Value);
			// Experience is compared with the absolute value, so the fresh profile holds none
			// before collecting.
			Assert.Equal(Grade(quest).Rewards.Items[1].Amount, game.Resource("experience").Value);
			Assert.False(game.Active("ItemQuest/prizeParent"));
			Assert.False(game.Active("ItemQuest/buttonAction"));
			Assert.Equal(10, game.Find<RectTransform>("ItemQuest/text").anchoredPosition.y);

			// A direct second Collect must leave the gem total where the first one put it.
			quest.Collect(game.Profile);
			Assert.Equal(gems + Grade(quest).Rewards.Items[0].Amount, game.Resource("gems").Value);
		}
	}

	[Fact]
	public void TheMarketQuestTextTakesTheCountForm()
	{
		using(var game = new Game())
		{
			// Setting the target to 3 checks that the text takes the count form for that number.
			Grade(game.Data<DataQuestFarm>(ReferenceType.Quests, "quests.market")).Amount = 3;
			game.Run("item ItemQuest 0 quests.market");
			Assert.Equal("Sell at the market 3 times", game.Text("ItemQuest/text"));
		}
	}
}

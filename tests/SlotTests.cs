/*
 * Checks the farm slots on a fresh profile. These cover planting, seed prices, seed-count
 * thresholds, income for manual and automated slots, profit bonuses, idle income, time warps,
 * saving and garden modes. Time passing is faked by moving LastCollectedTS back and then stepping
 * the host. The numbers trace one consistent wheat slot. At one seed it yields 2 gold per 3 s
 * cycle, so 10 s gives 6 and 30 s gives 20. Bonuses are bought through the same Buy and Reward
 * calls the game uses.
 */
using CyreLor;
using CyreLor.FARM;
using Xunit;

public class SlotTests
{
	static DataSlotFarm Slot(Game game, string group) { return game.Data<DataSlotFarm>(ReferenceType.Slots, "slots." + group); }

	/// <summary>
	/// Plants wheat and buys its automation, which costs 50 gold; that figure is seen in the income
	/// test.
	/// </summary>
	static DataSlotFarm Automated(Game game)
	{
		var wheat = Slot(game, "wheat");
		wheat.SetPlant("plants.wheat", game.Profile);
		game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.automation.wheat").Buy(game.Profile, false, null);
		return wheat;
	}

	[Fact]
	public void PlantingPaysTheStartPriceAndStartsTheClock()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			wheat.SetPlant("plants.wheat", game.Profile);
			// Planting leaves 90 gold and one seed.
			Assert.Equal(90, game.Resource("gold").Value);
			Assert.Equal(SlotState.Normal, wheat.State);
			Assert.Equal(1, wheat.SeedsCount);
			// The collect timestamp is set to within one second of now.
			Assert.InRange(ExtensionMethods.CurrentTime() - wheat.LastCollectedTS, 0, 1);
			Assert.Contains("Analytics plants {\"category\":\"plants\",\"slot\":\"wheat\",\"plantID\":\"plants.wheat\"", game.Output.ToString());
		}
	}

	[Fact]
	public void SeedsCostMoreEachTimeLessWithTheDiscountAndNeedTheGold()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			wheat.SetPlant("plants.wheat", game.Profile);
			// Each seed costs 1.07 times the one before. Two seeds cost 5 + 5.35; after one is
			// bought, the next costs 5.35.
			Assert.Equal(5 + 5 * 1.07, wheat.AddSeedsPrice(game.Profile, 2), 6);
			wheat.AddSeeds(1, game.Profile);
			Assert.Equal(85, game.Resource("gold").Value);
			Assert.Equal(5 * 1.07, wheat.AddSeedsPrice(game.Profile), 6);

			game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.slot.discount.wheat").Buy(game.Profile, false, null);
			// The discount bonus scales the seed price by 0.75: 5.35 × 0.75 ≈ 4.01.
			Assert.Equal(5 * 1.07 * 0.75, wheat.AddSeedsPrice(game.Profile), 6);

			// A batch the gold can't cover is refused whole: the seeds stay at 2 and the gold at
			// 85.
			wheat.AddSeeds(100, game.Profile);
			Assert.Equal(2, wheat.SeedsCount);
			Assert.Equal(85, game.Resource("gold").Value);
		}
	}

	[Fact]
	public void SeedThresholdsHalveTheIntervalAndDoubleTheProfitOnce()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			wheat.SetPlant("plants.wheat", game.Profile);
			var intervalEvents = 0;
			wheat.OnLocalIntervalModChanged += () => intervalEvents++;
			wheat.AddSeeds(9, game.Profile, true);
			wheat.AddSeeds(1, game.Profile, true);
			// Reaching 11 seeds halves the interval from 3 s to 1.5 s and raises the event once,
			// although two AddSeeds calls ran.
			Assert.Equal(1.5, wheat.IncomeInterval);
			Assert.Equal(1, intervalEvents);
			Assert.Equal(2 * 11, wheat.IncomeValue);
			wheat.AddSeeds(14, game.Profile, true);
			// At 25 seeds the value is 2 per seed, doubled once: 2 × 25 × 2 = 100.
			Assert.Equal(2 * 25 * 2, wheat.IncomeValue);
		}
	}

	[Fact]
	public void IncomeWaitsOnAManualSlotAccruesOnAnAutomatedOneAndIsCollected()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			wheat.SetPlant("plants.wheat", game.Profile);
			wheat.LastCollectedTS -= 10;
			game.Host.Wait(0.05);
			// A manual slot holds 2 after 10 s, one cycle's worth, instead of accruing all three
			// cycles.
			Assert.Equal(2, wheat.IncomeReady);
			Assert.Equal(2, wheat.CollectReadyIncome());
			Assert.Equal(92, game.Resource("gold").Value);

			game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.automation.wheat").Buy(game.Profile, false, null);
			Assert.True(wheat.Automation);
			Assert.Equal(42, game.Resource("gold").Value);
			wheat.LastCollectedTS -= 10;
			game.Host.Wait(0.05);
			// Once automated, the same 10 s accrues three whole cycles of 2, giving 6.
			Assert.Equal(6, wheat.IncomeReady);
		}
	}

	[Fact]
	public void ProfitBonusesAndGlobalModsMultiplyIncomeAtOnce()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			wheat.SetPlant("plants.wheat", game.Profile);
			game.Resource("gems").Increment(100);
			foreach(var bonus in new[] { "pBonus.slot.profits.wheat", "pBonus.slot.profits.seeds.wheat", "pBonus.profits.permanent" })
				game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, bonus).Buy(game.Profile, false, null);
			// On a base of 2, the two slot profit bonuses (×2 each) and the permanent bonus (×3)
			// multiply: 2 × 2 × 2 × 3 = 24.
			Assert.Equal(2 * 2 * 2 * 3, wheat.IncomeValue);

			game.Data<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.rain").Buy(game.Profile, true, null);
			Assert.Equal(1.5, wheat.IncomeInterval);

			var corn = Slot(game, "corn");
			// Reward grants the corn bonus without payment. The permanent ×3 bought above applies
			// to corn as well.
			game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.slot.profits.corn").Reward(null, game.Profile);
			game.Resource("gold").Increment(100);
			corn.SetPlant("plants.corn", game.Profile);
			Assert.Equal(10 * 1.5 * 2 * 3, corn.IncomeValue);
		}
	}

	[Fact]
	public void IdleIncomeIsBankedShownOnTheSiloAndCollected()
	{
		using(var game = new Game())
		{
			var wheat = Automated(game);
			var slots = game.Datas<DataSlotsFarm>(ReferenceType.Slots);
			wheat.LastCollectedTS -= 30;
			// The silo icon stays hidden until GetIdleIncome has run; 30 s is ten cycles of 2,
			// giving 20.
			Assert.False(game.Active("WindowBackground/siloMoneyIcon"));
			Assert.Equal(20, slots.GetIdleIncome(), 1);
			Assert.True(game.Active("WindowBackground/siloMoneyIcon"));

			var gold = game.Resource("gold").Value;
			Assert.True(slots.CollectIdleIncome(game.Profile, IdleIncomeCollectType.Normal));
			Assert.Equal(gold + 20, game.Resource("gold").Value, 1);
			Assert.False(game.Active("WindowBackground/siloMoneyIcon"));

			slots.IncomeIdle = 10;
			Services.Ads.Available = false;
			// Collecting through ads fails while ads are unavailable and leaves IncomeIdle
			// untouched. With ads, 10 idle gold pays 20.
			Assert.False(slots.CollectIdleIncome(game.Profile, IdleIncomeCollectType.Ads));
			Assert.Equal(10, slots.IncomeIdle);
			Services.Ads.Available = true;
			gold = game.Resource("gold").Value;
			Assert.True(slots.CollectIdleIncome(game.Profile, IdleIncomeCollectType.Ads));
			Assert.Equal(gold + 20, game.Resource("gold").Value);

			game.Run("send SiloReceived");
			wheat.LastCollectedTS -= 30;
			game.Resource("gold").Increment(500);
			game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.automation.corn").Buy(game.Profile, false, null);
			game.Restart();
			// After the restart, at least the 30 s of wheat income is banked as idle income and
			// the icon is shown.
			Assert.True(game.Datas<DataSlotsFarm>(ReferenceType.Slots).IncomeIdle >= 20);
			Assert.True(game.Active("WindowBackground/siloMoneyIcon"));
		}
	}

	[Fact]
	public void ATimeWarpAddsTheAutomatedSlotsIncomeForItsTime()
	{
		using(var game = new Game())
		{
			var wheat = Automated(game);
			game.Resource("gold").Increment(100);
			var corn = Slot(game, "corn");
			corn.SetPlant("plants.corn", game.Profile);
			var warp = game.Data<DataTimeWarpFarm>(ReferenceType.TimeWarps, "timeWarps.1hour");
			warp.Buy(game.Profile, false, null);
			// The warp costs 5 gems (20 to 15). It adds 3600 s of income to the automated wheat
			// only; manual corn stays at 0.
			Assert.Equal(15, game.Resource("gems").Value);
			Assert.Equal(2.0 / 3 * 3600, wheat.IncomeReady, 3);
			Assert.Equal(0, corn.IncomeReady);
			Assert.Equal(1, warp.Count);
		}
	}

	[Fact]
	public void TheProfileKeepsTheSlotsAndANewSeasonEmptiesThem()
	{
		using(var game = new Game())
		{
			var wheat = Automated(game);
			wheat.AddSeeds(10, game.Profile, true);
			wheat.AddAdditionalProfit(7);
			var collected = wheat.LastCollectedTS;
			game.Restart();

			wheat = Slot(game, "wheat");
			Assert.Equal("plants.wheat", wheat.PlantId);
			Assert.Equal(11, wheat.SeedsCount);
			Assert.True(wheat.Automation);
			Assert.Equal(collected, wheat.LastCollectedTS);
			Assert.Equal(1.5, wheat.IncomeInterval);
			// The 7 of extra profit added before the restart shows up in IncomeReady afterwards.
			Assert.True(wheat.IncomeReady >= 7);

			// A new season empties the slot and its seeds.
			game.Run("send NextSeason");
			Assert.False(wheat.IsFilled);
			Assert.Equal(0, wheat.SeedsCount);
		}
	}

	[Fact]
	public void GardenModesSetTheSlotStatesByWhatTheGoldCovers()
	{
		using(var game = new Game())
		{
			var wheat = Slot(game, "wheat");
			var corn = Slot(game, "corn");
			wheat.SetPlant("plants.wheat", game.Profile);
			game.Run("send GardenModeChanged AddPlants");
			// In AddPlants mode a planted slot turns PlantOff and the plant background is shown.
			Assert.Equal(SlotState.PlantOff, wheat.State);
			Assert.True(game.Active("WindowGarden/plantBgr"));

			game.Run("send GardenPCMModeChanged One");
			// Under One, wheat is PlantOffNoPrice and corn is Disabled. Under Hundred, wheat turns
			// PlantOffPrice.
			Assert.Equal(SlotState.PlantOffNoPrice, wheat.State);
			Assert.Equal(SlotState.Disabled, corn.State);
			game.Run("send GardenPCMModeChanged Hundred");
			Assert.Equal(SlotState.PlantOffPrice, wheat.State);

			game.Resource("gold").Increment(10);
			game.Run("send GardenPCMModeChanged One");
			// With 10 more gold (90 to 100), corn becomes Enabled under One. Buying the sun bonus
			// turns it back to Disabled.
			Assert.Equal(SlotState.Enabled, corn.State);
			game.Data<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.sun").Buy(game.Profile, true, null);
			game.Run("send GardenPCMModeChanged One");
			Assert.Equal(SlotState.Disabled, corn.State);

			game.Run("send GardenModeChanged Income");
			// Income mode restores Normal and hides the plant background.
			Assert.Equal(SlotState.Normal, wheat.State);
			Assert.False(game.Active("WindowGarden/plantBgr"));
		}
	}
}

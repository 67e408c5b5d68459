/*
 * Drives a Game through script commands given to Run ("send" a message, "click" a path, "wait"
 * seconds) and checks the page shown, widget texts and states, the output log and the data objects
 * behind the base, silo, chain, cart, sun, rain and idle-result windows. ReadyWheat is shared
 * setup for the tests that need harvestable income. Each test disposes its Game through using, and
 * the one that changes Screen.height puts it back in a finally block.
 */
using CyreLor;
using CyreLor.FARM;
using CyreLor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WindowTests
{
	/// <summary>
	/// Plants wheat in its slot, then moves the last-collection timestamp 4 back so income has
	/// built up, and waits 0.05 so the host can update. The tests that use it read an idle value of
	/// 2 from this and expect 4 once that is doubled.
	/// </summary>
	static DataSlotFarm ReadyWheat(Game game)
	{
		var wheat = game.Data<DataSlotFarm>(ReferenceType.Slots, "slots.wheat");
		wheat.SetPlant("plants.wheat", game.Profile);
		wheat.LastCollectedTS -= 4;
		game.Host.Wait(0.05);
		return wheat;
	}

	[Fact]
	public void LoadingOpensThePrivacyPolicyUntilAcceptedAndTheStartPageAfterBase()
	{
		using(var game = new Game())
		{
			Assert.Equal(1, game.Find<Image>("WindowLoadingScreenFarm/progressBar").fillAmount);
			// The flag is cleared before Restart so that loading stops on the privacy policy page.
			game.Data<DataBool>(ReferenceType.Bools, "bools.privacyPolicy").Value = false;
			game.Restart();
			Assert.Equal(Page.PrivacyPolicy, game.UI.CurrentPage);

			game.Data<DataBool>(ReferenceType.Bools, "bools.privacyPolicy").Value = true;
			// The profile is saved before the host root is destroyed, because the new Host is
			// built from ProfilePath and sees only what was saved.
			game.Profile.Save();
			Object.Destroy(game.Host.Root);
			game.Host = new Host(game.ProfilePath);
			// The start page is requested before the wait, and the output must still show that
			// Base was opened first.
			game.Run("send SetStartPage BonusSun", "wait 1");
			Assert.Equal(Page.BonusSun, game.UI.CurrentPage);
			Assert.Contains("Page Base\n", game.Output.ToString());
		}
	}

	[Fact]
	public void TheBaseScalesToTheScreenAndShowsTheSiloGrade()
	{
		// The raised screen height is the input behind the asserted 1.1 scale of the background.
		// The finally block sets it back to 1920 even when an assertion fails.
		Screen.height = 2640;
		try
		{
			using(var game = new Game())
			{
				Assert.Equal(1.1f, game.Host.UI.Find("WindowBackground").localScale.x, 3);
				game.Resource("gold").Increment(500);
				// After gold is raised by 500, buying the next silo grade must leave 100 gold and
				// switch the icon to the second grade.
				game.Data<DataSilo>(ReferenceType.Silos, "silos.1").Buy(game.Profile, false, null);
				Assert.Equal(100, game.Resource("gold").Value);
				Assert.Equal("UI/Icons/Silo/silo_2", game.Find<Image>("WindowBackground/siloIcon").overrideSprite.name);
				Assert.Equal(0.64f, game.Host.UI.Find("WindowBackground/btnSilo").localScale.x, 3);
			}
		}
		finally
		{
			Screen.height = 1920;
		}
	}

	[Fact]
	public void TheSiloButtonOpensThePageTheSiloIsReadyFor()
	{
		using(var game = new Game())
		{
			// The silo button's target depends on state. A Shop request is followed by Shop, and
			// back on Base it first gives SiloReceived.
			game.Run("send RequestPage Shop", "click WindowBackground/btnSilo");
			Assert.Equal(Page.Shop, game.UI.CurrentPage);
			game.Run("send RequestPage Base", "click WindowBackground/btnSilo");
			Assert.Equal(Page.SiloReceived, game.UI.CurrentPage);

			// Once SiloReceived is sent the button opens Silo. After idle income is set and sent,
			// it opens SiloCollect.
			game.Run("send SiloReceived", "send RequestPage Base", "click WindowBackground/btnSilo");
			Assert.Equal(Page.Silo, game.UI.CurrentPage);
			var slots = game.Datas<DataSlotsFarm>(ReferenceType.Slots);
			slots.IncomeIdle = 5;
			slots.Send();
			game.Run("send RequestPage Base", "click WindowBackground/btnSilo");
			Assert.Equal(Page.SiloCollect, game.UI.CurrentPage);

			Assert.True(game.Active("WindowBackground/fence"));
			// The fence shows before the restart but not after, and the silo sign is also hidden
			// after the restart.
			game.Restart();
			Assert.False(game.Active("WindowBackground/fence"));
			Assert.False(game.Active("WindowBackground/siloSign"));
		}
	}

	[Fact]
	public void TheChainButtonUnlocksAfterTutorialStep12()
	{
		using(var game = new Game())
		{
			// Step 11 alone leaves the chain button locked. Step 12 unlocks it, and the unlock
			// survives the restart.
			game.Run("send TutorialStepComplete 11");
			Assert.False(game.Find<Button>("WindowBackground/btnChain").interactable);
			game.Run("send TutorialStepComplete 12", "click WindowBackground/btnChain");
			Assert.Equal(Page.Chain, game.UI.CurrentPage);
			game.Restart();
			Assert.True(game.Find<Button>("WindowBackground/btnChain").interactable);
		}
	}

	[Fact]
	public void TheBaseRunsTheSecondlyChecksAndTheRainOrAmbientLoop()
	{
		using(var game = new Game())
		{
			var farm = game.Datas<DataFarm>(ReferenceType.Farm);
			Assert.Contains("Sound 5 playing", game.Output.ToString());
			game.Run("wait 1");
			Assert.Equal(2, game.Resource("totalTime").Value);
			// Once a second has passed, no quest slot may be empty and the quest and chain-ads
			// timers must be running.
			Assert.DoesNotContain("", game.Datas<DataQuestsFarm>(ReferenceType.Quests).ActiveItems);
			Assert.True(farm.QuestTimes[2].Left > 0);
			Assert.True(farm.Reference.TimeChainAds.Left > 0);

			// Buying rain must stop the playing ambient sound and start the other loop, in that
			// order in the output.
			game.Data<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.rain").Buy(game.Profile, true, null);
			Assert.Contains("Sound 5 stopped\nSound 4 playing", game.Output.ToString());
		}
	}

	[Fact]
	public void TheCartCollectsTheHarvestAndLeavesWhenEverySlotIsDone()
	{
		using(var game = new Game())
		{
			// The listener is created before any message is sent so that it records
			// AllSlotsHarvested.
			var listener = new Listener();
			ReadyWheat(game);
			// Two PlantPair animations go to the cart. Until the 0.8 wait they stay under
			// cartParent with the cart icon still empty.
			game.Run("send ToHarvest", "send HarvestAnimation PlantPair", "send HarvestAnimation PlantPair");
			var tractor = game.Host.UI.Find("WindowBackground/cartParent/tractor");
			Assert.NotNull(tractor);
			Assert.Equal(-310, ((RectTransform)tractor).anchoredPosition.x);
			Assert.NotNull(game.Host.UI.Find("WindowBackground/cartParent/PlantPair"));
			Assert.Equal("UI/Icons/Elements/Cart_Empty", game.Find<Image>("WindowBackground/cartIcon").overrideSprite.name);
			game.Run("wait 0.8");
			Assert.Null(game.Host.UI.Find("WindowBackground/cartParent/PlantPair"));
			Assert.Equal("UI/Icons/Elements/Cart_Full", game.Find<Image>("WindowBackground/cartIcon").overrideSprite.name);

			// Only a harvest sent with true must raise AllSlotsHarvested.
			game.Run("send SlotHarvested false");
			Assert.Empty(listener.Of(Message.AllSlotsHarvested));
			game.Run("send SlotHarvested true");
			Assert.NotEmpty(listener.Of(Message.AllSlotsHarvested));

			game.Run("send NextSeason");
			Assert.Equal(-646, game.Find<RectTransform>("WindowBackground/tractor").anchoredPosition.x);
			// Sound 8 must not play at once after SiloReceived, only after the 0.6 wait.
			game.Run("send SiloOffer", "send SiloReceived");
			Assert.DoesNotContain("Sound 8", game.Output.ToString());
			game.Run("wait 0.6");
			Assert.Contains("Sound 6 playing", game.Output.ToString());
			Assert.Contains("Sound 8 playing", game.Output.ToString());
		}
	}

	[Fact]
	public void TheSunAdRunsTheSunAndDoublesTheReadyIncome()
	{
		using(var game = new Game())
		{
			var wheat = ReadyWheat(game);
			game.Run("send RequestPage BonusSun");
			Assert.Equal("Sunshine for 00:30:00", game.Text("WindowBonusSun/period"));
			game.Run("click WindowBonusSun/btnAction");
			// After the sun ad is watched, the 2 ready from ReadyWheat is expected as 4.
			Assert.Equal(4, wheat.IncomeReady);
			Assert.True(game.Datas<DataFarm>(ReferenceType.Farm).IsBonusSunActive);
			Assert.Equal(Page.Sun, game.UI.CurrentPage);
		}
	}

	[Fact]
	public void WithNoAdTheBonusWindowsOpenTheAdsErrorWhichLeadsBack()
	{
		// The Game is built with false, and then each of the three windows' action button must
		// lead to AdsError, with the sun bonus left off.
		using(var game = new Game(false))
		{
			foreach(var window in new[] { "BonusSun", "BonusCloud", "IdleResult" })
			{
				game.Run("send RequestPage " + window, "click Window" + window + "/btnAction");
				Assert.Equal(Page.AdsError, game.UI.CurrentPage);
			}
			Assert.False(game.Datas<DataFarm>(ReferenceType.Farm).IsBonusSunActive);
			game.Run("click WindowAdsError/btnAction");
			Assert.Equal(Page.Base, game.UI.CurrentPage);
		}
	}

	[Fact]
	public void TheCloudWindowShowsTheRainAsInactiveActiveAndExpiring()
	{
		using(var game = new Game())
		{
			game.Run("send RequestPage BonusCloud");
			Assert.Equal("Rain", game.Text("WindowBonusCloud/title"));
			Assert.Equal("1h 0m!", game.Text("WindowBonusCloud/period"));
			// Clicking the action while the rain is off returns to Base. The window, reopened a
			// second later, shows it as raining.
			game.Run("click WindowBonusCloud/btnAction");
			Assert.Equal(Page.Base, game.UI.CurrentPage);

			game.Run("send RequestPage BonusCloud", "wait 1.1");
			Assert.Equal("It is raining", game.Text("WindowBonusCloud/title"));
			Assert.StartsWith("59m 5", game.Text("WindowBonusCloud/period"));
			var rain = game.Data<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.rain");
			// Setting the reduction to 0.1 below the time left makes the rain count as ending soon
			// within the next 0.2 wait.
			rain.Reference.Settings[SettingName.Reduction].current = rain.Left.current - 0.1;
			game.Run("wait 0.2");
			Assert.Equal("The rain ends soon", game.Text("WindowBonusCloud/title"));
			Assert.Equal("Watch an ad for 1h 0m more rain, up to 4h 0m", game.Text("WindowBonusCloud/description"));
		}
	}

	[Fact]
	public void TheIdleResultDoublesTheIncomeOncePerCooldownElseCloses()
	{
		using(var game = new Game())
		{
			var wheat = ReadyWheat(game);
			game.Run("send RequestPage IdleResult");
			Assert.Equal("2", game.Text("WindowIdleResult/val"));
			Assert.Equal("Double it", game.Text("WindowIdleResult/buttonText"));
			game.Run("click WindowIdleResult/btnAction", "wait 1");
			// One second into the doubling, the shown value is between 2 and 4. It reaches 4 only
			// after the further 1.7 wait.
			Assert.InRange(double.Parse(game.Text("WindowIdleResult/val"), System.Globalization.CultureInfo.InvariantCulture), 2.1, 3.99);
			game.Run("wait 1.7");
			Assert.Equal("4", game.Text("WindowIdleResult/val"));
			Assert.Equal(4, wheat.IncomeReady);
			Assert.Equal("Collect", game.Text("WindowIdleResult/buttonText"));

			// Once doubled, the button reads Collect and only closes the window. IncomeReady stays
			// 4.
			game.Run("click WindowIdleResult/btnAction");
			Assert.Equal(Page.Base, game.UI.CurrentPage);
			Assert.Equal(4, wheat.IncomeReady);

			game.Run("send RequestPage IdleResult");
			// When the window is reopened it shows the current income again, so an added profit of
			// 1 shows as 5.
			wheat.AddAdditionalProfit(1);
			game.Run("wait 0.05");
			Assert.Equal("5", game.Text("WindowIdleResult/val"));
		}
	}
}

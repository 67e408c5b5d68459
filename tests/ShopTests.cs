/*
 * Checks the shop cards, loot boxes, popups and silo rows through spawned UI items and clicks sent
 * to the host. Card spawns one ItemShop and renames it "Card", so "click Card/button" always
 * reaches the newest card. Gem and gold balances start from the fresh profile. The expected
 * totals, for example 20 gems falling to 15 after a 5-gem bonus, follow from that start. A
 * Listener records OpenBox messages, and their parameters show which plant came out of which box.
 */
using System.Collections.Generic;
using System.Linq;
using CyreLor;
using CyreLor.FARM;
using CyreLor.UI.FARM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// The previous card is destroyed first and the new item is renamed. Find("Card") and click
	/// paths then see only the latest card.
	/// </summary>
	static Transform Card(Game game, string line)
	{
		var old = game.Host.UI.Find("Card");
		if(old != null)
			Object.Destroy(old.gameObject);
		game.Run("item " + line);
		var card = game.Host.UI.Find("ItemShop");
		card.gameObject.name = "Card";
		return card;
	}

	static string Text(Transform card, string child) { return card.Find(child).GetComponent<TextMeshProUGUI>().text; }
	/// <summary>
	/// activeSelf reads only the child's own flag, unlike Game.Active, which also looks at the
	/// parents.
	/// </summary>
	static bool Active(Transform card, string child) { return card.Find(child).gameObject.activeSelf; }

	[Fact]
	public void ACommonBoxUsesOneOwnedAndRollsABoxThenAPlantByWeight()
	{
		using(var game = new Game())
		{
			var opened = new Listener();
			var boxes = game.Datas<DataLootBoxesFarm>(ReferenceType.LootBox);
			var common = game.Data<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.common");
			// Grants three common boxes, which the three Buy calls below use up, bringing Owned
			// back to 0.
			common.Reward(null, game.Profile, 3);
			// With the first reward weight of common and silver set to zero, every opening in this
			// test is expected to give plants.carrot.
			common.Reference.Rewards.Items[0].Weight = 0;
			game.Data<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.silver").Reference.Rewards.Items[0].Weight = 0;
			for(var i = 0; i < 3; i++)
				common.Buy(game.Profile, false, null);
			Assert.Equal(0, boxes.Owned);
			Assert.All(opened.Of(Message.OpenBox), box => Assert.Equal("plants.carrot", ((DataPlant)box[0]).ReferenceId));
			// The second OpenBox parameter is the box data that was opened.
			Assert.Same(common, opened.Of(Message.OpenBox)[0][1]);

			// Buying a golden box with none owned still opens one (the fourth message) and leaves
			// Owned at 0.
			game.Data<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.golden").Buy(game.Profile, false, null);
			Assert.Equal(0, boxes.Owned);
			Assert.Equal(4, opened.Of(Message.OpenBox).Count);

			// The price is traced through calls: after OneBought(true) it is 100, and two
			// OneBought(false) calls bring it to 225.
			boxes.OneBought(true);
			Assert.Equal(100, boxes.CurrentPrice);
			boxes.OneBought(false);
			boxes.OneBought(false);
			Assert.Equal(225, boxes.CurrentPrice);
		}
	}

	[Fact]
	public void BonusCardsShowTheirGradeAndOnlyTheNextOneIsBought()
	{
		using(var game = new Game())
		{
			// Grade 2 is shown before grade 1 is owned, so its button is hidden and the blocker
			// text is shown.
			var next = Card(game, "ItemShop Shop shop.slotProfits.wheat.2");
			Assert.False(Active(next, "button"));
			Assert.True(Active(next, "textBloxker"));
			Assert.Equal("Wheat profits 3X", Text(next, "text"));

			var card = Card(game, "ItemShop Shop shop.slotProfits.wheat.1");
			Assert.Equal("Bigger harvest", Text(card, "title"));
			Assert.Equal("5", Text(card, "price"));
			Assert.Equal("UI/Icons/Elements/icon_gems", card.Find("iconPrice").GetComponent<Image>().overrideSprite.name);
			Assert.Equal(new Color(0f, 0.4392157f, 0.7490196f, 1f), card.Find("background").GetComponent<Image>().color);
			Assert.False(Active(card, "textBloxker"));
			// Buying grade 1 for 5 gems takes the starting 20 down to 15 and unlocks the button on
			// the grade 2 card.
			game.Run("click Card/button");
			Assert.Equal(1, game.Data<DataBonusFarm>(ReferenceType.PermatentBonuses, "pBonus.slot.profits.wheat").Grade);
			Assert.Equal(15, game.Resource("gems").Value);
			Assert.True(Active(Card(game, "ItemShop Shop shop.slotProfits.wheat.2"), "button"));

			Assert.Equal("Wheat seeds 25% cheaper", Text(Card(game, "ItemShop Shop shop.discount.wheat"), "text"));
			Assert.Equal("All profits x3, level 1", Text(Card(game, "ItemShop Shop shop.permanent"), "text"));
			var automation = Card(game, "ItemShop Shop shop.automation.wheat");
			Assert.Equal("UI/Icons/Shop/shadow_automation", automation.Find("shadowIcon").GetComponent<Image>().overrideSprite.name);
			Assert.Equal(new Color(1f, 0.69803923f, 0.16470589f, 1f), automation.Find("background").GetComponent<Image>().color);
		}
	}

	[Fact]
	public void ATimeWarpCardIsEnabledWhenItsPriceCanBePaidAndWarps()
	{
		using(var game = new Game())
		{
			var card = Card(game, "ItemShop Shop shop.timeWarp.7days");
			Assert.Equal("Earn 7d of income at once", Text(card, "text"));
			Assert.True(Active(card, "textCenter1"));
			// At 20 gems the button is disabled. Adding 100 enables it on the same card without
			// respawning, so the card follows balance changes.
			Assert.False(card.Find("button").GetComponent<Button>().interactable);
			game.Resource("gems").Increment(100);
			Assert.True(card.Find("button").GetComponent<Button>().interactable);
			game.Run("click Card/button");
			Assert.Equal(1, game.Data<DataTimeWarpFarm>(ReferenceType.TimeWarps, "timeWarps.7days").Count);
			// Warping costs 100, so 120 gems fall back to 20.
			Assert.Equal(20, game.Resource("gems").Value);

			var button = card.Find("button").GetComponent<Button>();
			// Once the card is destroyed, later gem changes no longer reach its button, so it
			// stays disabled.
			card.GetComponent<ItemShop>().DestroySelf();
			game.Resource("gems").Increment(100);
			Assert.False(button.interactable);
		}
	}

	[Fact]
	public void AGemPackAsksTheStoreWhichLeavesItUnpaid()
	{
		using(var game = new Game())
		{
			var card = Card(game, "ItemShop Shop shop.gems100");
			Assert.Equal("$0.99", Text(card, "price"));
			Assert.Equal("100 gems", Text(card, "value"));
			game.Run("click Card/button");
			// With billing unpaid, the store prints a not-paid line and no gems are added. After
			// Paid is set, the same click adds 100.
			Assert.Contains("Store: purchases.gems100 not paid", game.Output.ToString());
			Assert.Equal(20, game.Resource("gems").Value);

			Services.Billing.Paid = true;
			game.Run("click Card/button");
			Assert.Equal(120, game.Resource("gems").Value);
		}
	}

	[Fact]
	public void CropsCardsPayTheirOwnPriceAndOpenTheirBoxes()
	{
		using(var game = new Game())
		{
			var opened = new Listener();
			var boxes = game.Datas<DataLootBoxesFarm>(ReferenceType.LootBox);
			// Two owned boxes show as the count on the free card. Clicking uses one, leaving Owned
			// at 1.
			boxes.AddLootBoxes(2);
			var free = Card(game, "ItemShop Crops shop.lootBox.free");
			Assert.Equal("2", Text(free, "textBoxesCount"));
			Assert.Equal("Free", Text(free, "price"));
			Assert.False(Active(free, "iconPrice"));
			game.Run("click Card/button");
			Assert.Equal(1, boxes.Owned);

			game.Resource("gold").Increment(100);
			Card(game, "ItemShop Crops shop.lootBox.single");
			game.Run("click Card/button");
			// The single box costs 50 gold (100 down to 50) and is opened at once, so Owned stays
			// 1.
			Assert.Equal(50, game.Resource("gold").Value);
			Assert.Equal(1, boxes.Owned);

			Card(game, "ItemShop Crops shop.lootBox.common");
			game.Run("click Card/button");
			// The common pack adds five boxes (1 to 6) for 10 gems (20 to 10).
			Assert.Equal(6, boxes.Owned);
			Assert.Equal(10, game.Resource("gems").Value);

			Card(game, "ItemShop Crops shop.lootBox.golden");
			game.Run("click Card/button");
			// At 10 gems the golden click does nothing. At 25 it succeeds and spends all 25, opens
			// a golden box, leaves Owned at 6 and moves the price to 150.
			Assert.Equal(10, game.Resource("gems").Value);
			game.Resource("gems").Increment(15);
			game.Run("click Card/button");
			Assert.Equal(0, game.Resource("gems").Value);
			Assert.Equal(6, boxes.Owned);
			Assert.Equal("lootBox.golden", ((Data)opened.Of(Message.OpenBox).Last()[1]).ReferenceId);
			Assert.Equal(150, boxes.CurrentPrice);
		}
	}

	[Fact]
	public void PopupsShowTheIconAndTextOfTheirType()
	{
		using(var game = new Game())
		{
			var wheat = game.Data<DataSlotFarm>(ReferenceType.Slots, "slots.wheat");
			// Wheat is planted first because the Interval and Profits popups for slots.wheat are
			// expected to show the wheat icon.
			wheat.SetPlant("plants.wheat", game.Profile);
			var expected = new Dictionary<string, string[]>
			{
				{ "Box 1", new[] { "UI/Icons/Shop/image_box_1", "A loot box!" } },
				{ "Box 3", new[] { "UI/Icons/Shop/image_box_1", "3 loot boxes!" } },
				{ "Gold 1500", new[] { "UI/Icons/Elements/icon_gold", "+1.5K gold" } },
				{ "Seeds 20", new[] { "UI/Icons/Elements/icon_seeds", "+20 seeds" } },
				{ "Gems 12345678", new[] { "UI/Icons/Elements/icon_gems", "+12.3M gems" } },
				{ "Permanent", new[] { "UI/Icons/Elements/icon_crown", "All profits 3X forever" } },
				{ "Plants UI/Icons/Plants/corn", new[] { "UI/Icons/Plants/corn", "A new plant!" } },
				{ "TimeWarp", new[] { "UI/Icons/Elements/icon_time_part", "Time warped!" } },
				{ "Interval slots.wheat", new[] { "UI/Icons/Plants/wheat", "Twice as fast!" } },
				{ "Profits slots.wheat", new[] { "UI/Icons/Plants/wheat", "Twice the profits!" } },
				{ "Purchase store.gems100", new[] { "UI/Icons/Elements/image_hand_thumbs", "Thank you: 100 gems are yours!" } },
			};
			foreach(var popup in expected)
			{
				// The key is the popup type, followed by its parameter when it has one.
				game.Run("item ItemPopup " + popup.Key);
				var item = game.Host.UI.Find("ItemPopup");
				Assert.Equal(popup.Value[0], item.Find("icon").GetComponent<Image>().overrideSprite.name);
				Assert.Equal(popup.Value[1], item.Find("text").GetComponent<TextMeshProUGUI>().text);
				// Each popup is destroyed so the next Find returns the new one.
				Object.Destroy(item.gameObject);
			}
		}
	}

	[Fact]
	public void SiloRowsAreWhiteWhenReachedAndGrowWithTheirLevel()
	{
		using(var game = new Game())
		{
			game.Run("item ItemSilo 0 silos.1", "item ItemSilo 2 silos.3");
			var rows = new List<Transform>();
			// Collects the ItemSilo children in creation order, so rows[0] is silos.1 and rows[1]
			// is silos.3.
			foreach(Transform child in game.Host.UI)
				if(child.gameObject.name == "ItemSilo")
					rows.Add(child);
			Assert.Equal("UI/Icons/Silo/silo_1", rows[0].Find("icon").GetComponent<Image>().overrideSprite.name);
			Assert.Equal(Color.white, rows[0].Find("icon").GetComponent<Image>().color);
			Assert.Equal("UI/Icons/Silo/silo_3", rows[1].Find("icon").GetComponent<Image>().overrideSprite.name);
			// The silo that has not been reached is tinted and scaled to 0.68; the reached one
			// stays white.
			Assert.NotEqual(Color.white, rows[1].Find("icon").GetComponent<Image>().color);
			Assert.Equal(0.68f, rows[1].localScale.x, 3);
		}
	}
}

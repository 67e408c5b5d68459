/*
 * Draws and drives one card on the farm shop or crops page for an IShopItemData. Initialize drops
 * the old item's resource listener, stores the page and item, then InitShopItem sets layout,
 * texts, price and colors by the item's kind: bonus, action, time warp or real-money purchase.
 * Non-purchase cards hook UpdateButton to their resource so the button follows EnoughMoney, and
 * OnDestroy unhooks it. A click, wired in Awake, buys according to the page and, on the crops
 * page, the loot-box action id, then plays the click sound.
 */
using System;
using CyreLor.FARM;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



namespace CyreLor.UI.FARM
{
	public class ItemShop : UIBase, IUIItemRect
	{
		// UI

		[SerializeField] Button button;

		[SerializeField] TextMeshProUGUI text;
		[SerializeField] TextMeshProUGUI price;
		[SerializeField] TextMeshProUGUI value;

		[SerializeField] Image background;
		[SerializeField] Image frame;
		[SerializeField] Image header;
		[SerializeField] Image icon;
		[SerializeField] Image cat;
		[SerializeField] Image iconPrice;

		[SerializeField] Image iconBoxesCount;
		[SerializeField] Image automationIcon;
		[SerializeField] Image shadowIcon;

		[SerializeField] TextMeshProUGUI textCenter1;
		[SerializeField] TextMeshProUGUI textCenter2;

		[SerializeField] TextMeshProUGUI title;
		[SerializeField] TextMeshProUGUI textBoxesCount;

		[SerializeField] TextMeshProUGUI textBloxker;

		IShopItemData data;

		[SoundMixerSelector(SoundMixer.UI, SoundMixer.Effect), SerializeField]
		int soundClick = -1;
		DataLootBoxesFarm lBoxes;
		/// <summary>
		/// Shop until Initialize sets it; OnClick branches on it.
		/// </summary>
		Page page = Page.Shop;
		private DataResource gold;
		private DataResource seeds;
		private DataResource gems;

		public int ID {
			get;set;
		}

		public UIItemType ItemType => UIItemType.ItemShop;

		/// <summary>
		/// Loot box data, looked up on first use and reused; the single loot box click reads its
		/// CurrentPrice.
		/// </summary>
		DataLootBoxesFarm LBoxes { get {if (lBoxes == null){lBoxes = GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox);}return lBoxes;}}

		private DataResource Gold
		{
			get
			{
				if (gold == null)
				{
					gold = GetData<DataResource>(ReferenceType.Resources, "resources.gold");
				}

				return gold;
			}
		}

		private DataResource Seeds
		{
			get
			{
				if (seeds == null)
				{
					seeds = GetData<DataResource>(ReferenceType.Resources, "resources.seeds");
				}

				return seeds;
			}
		}

		private DataResource Gems
		{
			get
			{
				if (gems == null)
				{
					gems = GetData<DataResource>(ReferenceType.Resources, "resources.gems");
				}

				return gems;
			}
		}

		RectTransform rect;
		public RectTransform Rect {
			get {
				if (rect == null)
					rect = gameObject.GetComponent<RectTransform>();
				return rect;
			}
		}
		
		

		public void DestroySelf()
		{
			Destroy(gameObject);
		}
		protected override void Awake()
		{
			base.Awake();
			// Added once per instance, so re-initializing a card does not stack click handlers.
			button.onClick.AddListener(OnClick);
		}
		public void Initialize(params object[] parameters)
		{
			// The previous item's resource listener goes before the card takes a new item.
			OnDestroy();
			page = parameters.Get<Page>(0);
			data = parameters.Get<IShopItemData>(0);
			InitShopItem();
		}

		private void InitShopItem()
		{

			Sprite iconSprite = ResourcesLoader.Load<Sprite>(data.Icon);

			if (iconSprite != null)
				icon.overrideSprite = iconSprite;

			bool isNeedActionButton = true;
			bool needPriceSprite = true, needSetCatSpriteRect = true;

			// Compensation cards are those priced in gems, plus every crops-page card except the
			// single loot box. They show the header, hide the cat and use a 280x280 icon raised
			// 25.
			bool compensation = data.Price.ResourceId == "resources.gems" || (page == Page.Crops && data.Action.ReferenceId != "actions.lootBox.single");

			header.gameObject.SetActive(compensation);
			value.gameObject.SetActive(data.IsPurchase);

			if (compensation)
			{
				cat.gameObject.SetActive(false);
				icon.rectTransform.sizeDelta = new Vector2(280, 280);
				shadowIcon.rectTransform.sizeDelta = new Vector2(280, 280);
				icon.rectTransform.anchoredPosition = new Vector2(0, 25);
			}
			else
			{
				// For a single loot box the icon becomes 320x260 and the cat is shown. As it is
				// not an automation bonus it then moves to y 55, while needSetCatSpriteRect keeps
				// its 320x260 size. Other items end at 320x320, or at 280x280 and y 70 for
				// automation bonuses.
				if (data.IsAction && data.Action.Reference.Id.Contains("lootBox.single"))
				{
					icon.rectTransform.sizeDelta = new Vector2(320, 260);
					cat.gameObject.SetActive(true);
					needSetCatSpriteRect = false;
				}
				else
				{
					icon.rectTransform.sizeDelta = new Vector2(320, 380);
					cat.gameObject.SetActive(false);
				}
				shadowIcon.rectTransform.sizeDelta = new Vector2(320, 380);

				if (data.IsBonus && data.Bonus.ReferenceId.Contains("pBonus.automation."))
				{
					icon.rectTransform.anchoredPosition = new Vector2(0, 70);
					icon.rectTransform.sizeDelta = new Vector2(280, 280);
					shadowIcon.rectTransform.anchoredPosition = new Vector2(0, 70);
					shadowIcon.rectTransform.sizeDelta = new Vector2(280, 280);
				}
				else
				{
					icon.rectTransform.anchoredPosition = new Vector2(0, 55);
					if(needSetCatSpriteRect)
					icon.rectTransform.sizeDelta = new Vector2(320, 320);
					shadowIcon.rectTransform.anchoredPosition = new Vector2(0, 55);
					shadowIcon.rectTransform.sizeDelta = new Vector2(320, 320);
				}
			}

			title.SetText(data.Name.Replace("name", "title").Translate());

			// The center label shows 7 in red for time warps and 3 in white otherwise. It is
			// visible only for the 7-day time warp or the permanent profits bonus.
			textCenter2.SetText(data.IsTimeWarp ? "7" : "3");
			textCenter1.rectTransform.anchoredPosition = new Vector2(-20, data.IsTimeWarp ? 170 : 115);
			textCenter1.color = data.IsTimeWarp ? Color.red : Color.white;
			textCenter2.color = data.IsTimeWarp ? Color.red : Color.white;
			textCenter1.gameObject.SetActive((data.IsTimeWarp && data.TimeWarp.ReferenceId == "timeWarps.7days") || (data.IsBonus && data.Bonus.ReferenceId == "pBonus.profits.permanent"));

			shadowIcon.gameObject.SetActive(data.IsBonus && data.Bonus.ReferenceId.Contains("pBonus.automation."));

			if (data.IsBonus)
			{
				automationIcon.gameObject.SetActive(false);

				// A bonus is buyable only at the next grade, for example owned bonus grade 2 with
				// card grade level 3. Any other card hides the button and shows textBloxker
				// instead.
				bool enabled = (data.Grade.Level == data.Bonus.Grade + 1);
				button.gameObject.SetActive(enabled);
				textBloxker.gameObject.SetActive(!enabled);
				if (data.Bonus.ReferenceId.Contains("pBonus.automation."))
				{
					automationIcon.gameObject.SetActive(true);
					// The shadow sprite path is the icon path with "icon" replaced by "shadow".
					shadowIcon.overrideSprite = ResourcesLoader.Load<Sprite>(data.Icon.Replace("icon", "shadow"));
				}
				
				// Slot-attached bonuses put the plant's name first, then a value from the grade's
				// Count setting. Profits shows it as a multiplier such as "2X", discount
				// multiplies it by 100 so 0.25 shows 25, and delivery shows it as is.
				if (data.Bonus.Reference.SlotAttachment)
				{
					if (data.Bonus.ReferenceId.Contains("slot.profits."))
					{
						text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Plant.Reference.Name.Translate(), data.Grade.Settings[SettingName.Count].current + "X"));
					}
					else if (data.Bonus.ReferenceId.Contains("slot.discount."))
					{
						text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Plant.Reference.Name.Translate(), (data.Grade.Settings[SettingName.Count].current * 100)));
					}
					else if (data.Bonus.ReferenceId.Contains("slot.delivery."))
					{
						text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Plant.Reference.Name.Translate(), data.Grade.Settings[SettingName.Count].current));
					}
					else
					{
						text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Plant.Reference.Name.Translate()));
					}
				}
				else
				{
					switch (data.Bonus.ReferenceId)
					{
						case "pBonus.seeds.profits":

							// Count is truncated to int before the localized count form is built.
							text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), ExtensionMethods.GetLocatizedInclination((int)data.Grade.Settings[SettingName.Count].current, "count", true)));
							break;
						case "pBonus.seeds":
							text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Grade.Settings[SettingName.Count].current));

							break;
						case "pBonus.seeds.percent":
							text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Grade.Settings[SettingName.Count].current));

							break;
						case "pBonus.profits.permanent":
							text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.Grade.Settings[SettingName.Count].current, data.Grade.Settings[SettingName.Mass].current));

							break;
						default:
							text.SetText(data.Name.Replace("name", "text").Translate());
							break;
					}
				}


				
			}
			else if (data.IsAction)
			{
				switch (data.Action.ReferenceId)
				{
					case "actions.lootBox.free":
						// The free loot box shows the owned box count and a free price with no
						// price icon. isNeedActionButton is cleared, so EnoughMoney is never
						// checked and the button stays clickable.
						textBoxesCount.SetText(GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox).Owned.ToString());
						iconBoxesCount.gameObject.SetActive(true);
						button.interactable = true;
						price.SetText("stuff_free".Translate());
						price.rectTransform.anchoredPosition = new Vector2(0, 5);
						iconPrice.gameObject.SetActive(false);
						isNeedActionButton = false;
						needPriceSprite = false;

						break;
					case "actions.lootBox.common":
						textBoxesCount.SetText((data.Action.Reference.Reward).Amount.ToString());
						iconBoxesCount.gameObject.SetActive(true);

						break;
					default:
						iconBoxesCount.gameObject.SetActive(false);
						break;
				}
				text.SetText(data.Name.Replace("name", "text").Translate());
			}
			else if (data.IsTimeWarp)
			{
				// The reward's seconds are formatted into the text as a duration string.
				text.SetText(string.Format(data.Name.Replace("name", "text").Translate(), data.TimeWarp.Reference.Reward.Seconds.GetTimeString(1, false, false, false, false, false, true)));
			}
			else if (data.IsPurchase)
			{
				text.SetText(data.Name.Replace("name", "text").Translate());
				// Purchases show the first reward amount and the full price string, set their
				// colors here and return early. They skip the resource price and never subscribe
				// to resource changes, which is why OnDestroy skips them too.
				value.SetText(string.Format("stuff_gems".Translate(), data.Purchase.Reference.Rewards.Items[0].Amount));
				price.SetText(data.Purchase.FullPrice);
				price.rectTransform.anchoredPosition = new Vector2(0, price.rectTransform.anchoredPosition.y);

				iconPrice.gameObject.SetActive(false);
				button.interactable = true;
				background.color = GetColor(data.Price.ResourceId);
				frame.color = GetColor(data.Price.ResourceId, true);
				header.color = GetColor(data.Price.ResourceId, false, true);
				needPriceSprite = false;
				return;
			}

			if (needPriceSprite)
			{
				// Price for an amount of 1 as paid by Payer, shortened with ToFormatNumberFarm(3).
				price.SetText(data.Price.GetAmount(Payer, 1).ToFormatNumberFarm(3));

				iconPrice.overrideSprite = ResourcesLoader.Load<Sprite>(data.Price.Icon);
			}
			if (!data.IsPurchase)
			{
				if (isNeedActionButton)
				{
					button.interactable = data.EnoughMoney;
				}

				// Removing before adding keeps a single subscription when the same resource is
				// hooked again.
				data.Resource.OnChangedItem -= UpdateButton;
				data.Resource.OnChangedItem += UpdateButton;
			}

			
			background.color = GetColor(data.Price.ResourceId);
			frame.color = GetColor(data.Price.ResourceId, true);
			header.color = GetColor(data.Price.ResourceId, false, true);
			
		}

		private void UpdateButton()
		{
			button.interactable = data.EnoughMoney;
		}

		/// <summary>
		/// Also called from Initialize, where it unhooks the item being replaced.
		/// </summary>
		void OnDestroy()
		{
			if (data != null && !data.IsPurchase)
				data.Resource.OnChangedItem -= UpdateButton;
		}



		/// <summary>
		/// Returns the card fill color for the price resource, or its frame or header variant.
		/// Frame wins when both flags are set, and an unknown id gives white.
		/// </summary>
		Color GetColor(string id, bool frame = false, bool header = false)
		{
			switch (id)
			{
				case "resources.gold":
					if (frame)
						return new Color(1f, 0.8156863f, 0.4862745f, 1f);

					if (header)
						return new Color(0.7058824f, 0.49411765f, 0.11764706f, 1f);

					return new Color(1f, 0.69803923f, 0.16470589f, 1f);
				case "resources.seeds":
					if (frame)
						return new Color(0.5176471f, 0.8509804f, 0.6313726f, 1f);

					if (header)
						return new Color(0.13725491f, 0.4862745f, 0.25882354f, 1f);

					return new Color(0.2f, 0.6901961f, 0.3647059f, 1f);
				case "resources.gems":
					if (frame)
						return new Color(0.45882353f, 0.7764706f, 1f, 1f);

					if (header)
						return new Color(0f, 0.30980393f, 0.5294118f, 1f);

					return new Color(0f, 0.4392157f, 0.7490196f, 1f);
				case "resources.money":
					if (frame)
						return new Color(0.5529412f, 0.89411765f, 1f, 1f);

					if (header)
						return new Color(0f, 0.4745098f, 0.627451f, 1f);

					return new Color(0f, 0.67058825f, 0.8901961f, 1f);
			}
			return Color.white;
		}

		/// <summary>
		/// Shows the owned loot box count and enables the button only while at least one box is
		/// owned.
		/// </summary>
		private void UpdateUI()
		{
			textBoxesCount.SetText(GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox).Owned.ToString());
			button.interactable = GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox).Owned > 0;
		}

		public void Move(int index) { }

		void OnClick()
		{

			switch (page)
			{
				case Page.Shop:
					data.Buy(Payer, false);
					break;
				case Page.Crops:
					// On the crops page the action id decides what is bought. An id with no case
					// buys nothing but still plays the sound.
					switch (data.Action.ReferenceId)
					{
						case "actions.lootBox.free":

							// The free action skips the action's own Buy and buys the common loot
							// box directly.
							GetData<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.common").Buy(Payer, false, null);

							break;
						case "actions.lootBox.single":

							// Records a non-golden purchase first, then copies the loot boxes'
							// CurrentPrice into the action's price. The charge therefore uses that
							// price as it stands after OneBought, and the common loot box is
							// bought after the action.
							LBoxes.OneBought(false);

							data.Action.Reference.Price.Amount = LBoxes.CurrentPrice;

							data.Buy(Payer, true);
							GetData<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.common").Buy(Payer, false, null);
							break;
						case "actions.lootBox.common":

							data.Buy(Payer, true);
							break;
						case "actions.lootBox.golden":

							// The action is bought first, then a golden purchase is recorded and
							// the golden loot box is bought.
							data.Buy(Payer, true);
							LBoxes.OneBought(true);
							GetData<DataLootBoxFarm>(ReferenceType.LootBox, "lootBox.golden").Buy(Payer, false, null);
							break;
					}

					break;
			}

			Sounds.Play(soundClick);
		}

	}
}

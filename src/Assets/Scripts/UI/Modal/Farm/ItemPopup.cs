/*
 * Fills a popup card with an icon and localized text chosen by a PopupType read from the
 * initialization parameters. Initialize does all the work. Each case loads a sprite by resource
 * path and builds a translation key, mostly "popup_" plus the lowercased type name. Some cases
 * format a payload from the same parameter array into that text. Rect caches the RectTransform on
 * first access.
 */
using System;
using CyreLor.FARM;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



namespace CyreLor.UI.FARM
{
	public class ItemPopup : UIBase, IUIItemRect
	{

		// UI		
		[SerializeField] Image bgr;
		[SerializeField] Image icon;
		[SerializeField] TextMeshProUGUI text;

		RectTransform rect;

		public UIItemType ItemType => UIItemType.ItemPopup;

		public int ID {
			get; set;
		}

		public RectTransform Rect {
			get {
				if (rect == null)
					rect = GetComponent<RectTransform>();
				return rect;
			}
		}

		public void DestroySelf()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Each value is read with Get by its expected type at position 0. The caller passes the
		/// popup type plus one payload whose type depends on the case: a double count or amount, a
		/// string sprite path or product id, or a DataSlotFarm. A type with no case leaves the icon
		/// and text as they were.
		/// </summary>
		public void Initialize(params object[] parameters)
		{
			var type = parameters.Get<PopupType>(0);

			Debug.LogFormat("Init {0}", type);
			switch (type)
			{
				case PopupType.Box:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Shop/image_box_1");
					// More than one box uses the plural key with the count formatted in, so 3
					// shows the "popup_boxes" text for 3. One or fewer uses the singular key with
					// no number.
					if (parameters.Get<double>(0) > 1)
						text.SetText(string.Format("popup_boxes".Translate(), parameters.Get<double>(0)));
					else
						text.SetText("popup_box".Translate());
					break;

				case PopupType.Gold:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/icon_gold");
					text.SetText(string.Format($"popup_{type.ToString().ToLower()}".Translate(), parameters.Get<double>(0).ToFormatNumberFarm(3)));
					break;

				case PopupType.Seeds:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/icon_seeds");
					text.SetText(string.Format($"popup_{type.ToString().ToLower()}".Translate(), parameters.Get<double>(0).ToFormatNumberFarm(3)));
					break;

				case PopupType.Gems:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/icon_gems");
					text.SetText(string.Format($"popup_{type.ToString().ToLower()}".Translate(), parameters.Get<double>(0).ToFormatNumberFarm(3)));
					break;
				case PopupType.Permanent:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/icon_crown");
					text.SetText(string.Format($"popup_{type.ToString().ToLower()}".Translate(), "3X"));
					break;
				case PopupType.Plants:

					icon.overrideSprite = ResourcesLoader.Load<Sprite>(parameters.Get<string>(0));
					text.SetText($"popup_{type.ToString().ToLower()}".Translate());
					break;
				case PopupType.TimeWarp:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/icon_time_part");
					text.SetText($"popup_{type.ToString().ToLower()}".Translate());

					break;
				case PopupType.Interval:
				case PopupType.Profits:
					icon.overrideSprite = ResourcesLoader.Load<Sprite>(parameters.Get<DataSlotFarm>(0).DataPlant.Reference.Icon);
					text.SetText($"popup_{type.ToString().ToLower()}".Translate());

					break;
				case PopupType.Purchase:
					bgr.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/button_square_blue");
					icon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/image_hand_thumbs");
					string productId = parameters.Get<string>(0);
					// The part of the product id after its first dot picks the key, so
					// "pack.small" gives "popup_purchase_small". With no dot, IndexOf returns -1,
					// so the whole id is used.
					text.SetText($"popup_{type.ToString().ToLower()}_{productId.Substring(productId.IndexOf(".") + 1)}".Translate());
					break;
			}
		}

		public void Move(int index)
		{
		}
	}
}

/*
 * Backs a shop card with the profile data that its reference's DataId names, looked up afresh on
 * each access. The item's runtime type decides the card's kind, which price it shows and which
 * typed accessor returns non-null. Buy hands the purchase to that item.
 */
using System.Collections.Generic;

namespace CyreLor.FARM
{
	public interface IShopItemData
	{
		string Icon { get; }
		string Name { get; }
		IPrice Price { get; }
		bool IsBonus { get; }
		bool IsAction { get; }
		bool IsTimeWarp { get; }
		bool IsPurchase { get; }
		bool EnoughMoney { get; }
		DataAction Action { get; }
		DataBonusFarm Bonus { get; }
		ReferenceGrade Grade { get; }
		DataPlant Plant { get; }
		DataTimeWarp TimeWarp { get; }
		DataPurchase Purchase { get; }
		DataResource Resource { get; }
		bool Buy(IPayer payer, bool ads);
	}

	/// <summary>
	/// One shop card, selling the data its reference names: a bonus grade, an action, a time warp
	/// or a gem pack.
	/// </summary>
	public class ShopItemData : Data, IShopItemData
	{
		public new ReferenceShopItem Reference { get { return (ReferenceShopItem)base.Reference; } }

		Data Item { get { return ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).FindData(Reference.DataId); } }

		public string Icon { get { return Reference.Icon; } }
		public string Name { get { return Reference.Name; } }
		/// <summary>
		/// A bonus card shows the price of the grade its Level names, so Level 2 shows Grades item
		/// 2. Other cards show the item's own reference price.
		/// </summary>
		public IPrice Price { get { return IsBonus ? Grade.Price : Item.Reference.Price; } }

		public bool IsBonus { get { return Item is DataBonusFarm; } }
		public bool IsAction { get { return Item is DataAction; } }
		public bool IsTimeWarp { get { return Item is DataTimeWarp; } }
		public bool IsPurchase { get { return Item is DataPurchase; } }
		/// <summary>
		/// Checks the profile's payer, which need not be the payer later passed to Buy.
		/// </summary>
		public bool EnoughMoney { get { return Price.Check(ExtensionsBase.Instance<IPayer>(StaticType.ProfileCommon)); } }

		public DataAction Action { get { return Item as DataAction; } }
		public DataBonusFarm Bonus { get { return Item as DataBonusFarm; } }
		public ReferenceGrade Grade { get { return IsBonus ? Bonus.Reference.Grades.Items[Reference.Level] : null; } }
		public DataPlant Plant { get { return ExtensionsBase.GetData<DataPlant>(ReferenceType.Plants, Reference.PlantId); } }
		public DataTimeWarp TimeWarp { get { return Item as DataTimeWarp; } }
		public DataPurchase Purchase { get { return Item as DataPurchase; } }
		/// <summary>
		/// Finds the resource that the shown price is paid in.
		/// </summary>
		public DataResource Resource { get { return ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, Price.ResourceId); } }

		public ShopItemData(string id, IReference reference) : base(id, reference) { }
		public ShopItemData(Dictionary<string, object> data) : base(data) { }

		public bool Buy(IPayer payer, bool ads)
		{
			// The ads flag and the payer pass through unchanged; the third argument is always
			// null.
			return Item.Buy(payer, ads, null);
		}
	}
}

/*
 * Describes the read-only game data deserialized from the references resource, and how prices and
 * rewards act on the profile. References has one field per ReferenceType with the same name, so
 * Get and Find reach the fields by reflection. A ReferencePrice, bound to its owner item by Init,
 * computes a growing, discounted cost and pays it from a resource, an ad or a store purchase.
 * Reward types grant to profile items found by reference id, weighted lists draw one entry at
 * random, and timers count down from a saved start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyreLor.FARM;
using Services;

namespace CyreLor
{
	/// <summary>One entry of the references file: what the game offers, read-only but for prices
	/// and rolled rewards.</summary>
	public class Reference : IReference
	{
		public string Id { get; set; }
		public string Icon { get; set; }
		public string Name { get; set; }
		public ReferencePrice Price { get; set; }
		public ReferencePrice AdsPrice { get; set; }

		public virtual void Init(Data owner)
		{
			// A null price is left unbound; a price shared by several items keeps the last owner
			// initialized.
			if(Price != null)
				Price.Owner = owner;
			if(AdsPrice != null)
				AdsPrice.Owner = owner;
		}
	}

	public interface IReferenceList
	{
		IEnumerable<IReference> All { get; }
	}

	public class ReferenceList<T> : Reference, IReferenceList where T : Reference
	{
		/// <summary>
		/// Starts empty, so a list missing from the file still yields no items.
		/// </summary>
		public List<T> Items { get; set; } = new List<T>();

		public IEnumerable<IReference> All { get { return Items; } }
	}

	/// <summary>The references file, one member for each reference type.</summary>
	public class References
	{
		public ReferenceList<ReferenceResource> Resources;
		public ReferenceList<ReferenceBool> Bools;
		public ReferencePlants Plants;
		public ReferenceList<ReferenceBonus> PermatentBonuses;
		public ReferenceList<ReferenceTimeBonus> TimeBonuses;
		public ReferenceSlotsFarm Slots;
		public ReferenceFarm Farm;
		public ReferenceList<ReferenceLootBox> LootBox;
		public ReferenceSilos Silos;
		public ReferenceList<ReferenceQuestResource> Quests;
		public ReferenceList<ReferenceTimeWarp> TimeWarps;
		public ReferenceList<ReferenceAction> Actions;
		public ReferenceList<ReferencePurchase> Purchases;
		public ReferenceList<Reference> Tutorial;
		public ReferenceList<ReferenceShopItem> Shop;

		/// <summary>
		/// The field name must equal the enum member's name.
		/// </summary>
		public Reference Get(ReferenceType type) { return (Reference)GetType().GetField(type.ToString()).GetValue(this); }

		public Reference Find(string id)
		{
			// Searches every field whose value is a list, in declaration order, for the first
			// reference with that id; null when none has it.
			return GetType().GetFields().Select(f => f.GetValue(this)).OfType<IReferenceList>().SelectMany(l => l.All).FirstOrDefault(r => r.Id == id) as Reference;
		}
	}

	/// <summary>
	/// A price in a resource, in ads ("resources.ads") or in money ("resources.money"). Each unit
	/// costs Growth times the one before, counting from the owner data's PriceDependenceValue, and
	/// the discount bonus DiscountId names takes its share off.
	/// </summary>
	public class ReferencePrice : IPrice
	{
		public string ResourceId { get; set; }
		public double Amount { get; set; }
		/// <summary>
		/// The default of 1 makes every unit cost Amount.
		/// </summary>
		public double Growth { get; set; } = 1;
		public string DiscountId { get; set; }
		public Data Owner { get; set; }

		public string Icon { get { var resource = ExtensionsBase.GetRef<Reference>(ReferenceType.Resources, ResourceId); return resource == null ? null : resource.Icon; } }

		DataResource Resource { get { return ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, ResourceId); } }

		public double GetAmount(IPayer payer, long count = 1)
		{
			double amount = 0;
			// An unbound price starts at exponent 0.
			var dependence = Owner == null ? 0 : Owner.PriceDependenceValue;
			for(long i = 0; i < count; i++)
				amount += Amount * Math.Pow(Growth, dependence + i);
			var discount = DiscountId.IsNullOrEmpty() ? null : ExtensionsBase.GetData<DataBonusFarm>(ReferenceType.PermatentBonuses, DiscountId);
			// The Count setting of the discount item's current grade is the share removed, e.g.
			// 0.2 turns 56.25 into 45.
			return discount == null ? amount : amount * (1 - discount.CurrentGrade.Settings[SettingName.Count].current);
		}

		public bool Check(IPayer payer)
		{
			switch(ResourceId)
			{
				case "resources.ads": return Ads.Available;
				case "resources.money": return true;
				default: return Resource.Value >= GetAmount(payer);
			}
		}

		public bool Pay(IPayer payer, Action<bool> callback, long count = 1)
		{
			var result = false;
			switch(ResourceId)
			{
				case "resources.ads":
					Ads.Show(watched => result = watched);
					break;
				case "resources.money":
					// The billing product id is the owner's reference id, or null for an unbound
					// price.
					Billing.Buy(Owner == null ? null : Owner.ReferenceId, paid => result = paid);
					break;
				default:
					var amount = GetAmount(payer, count);
					// Pays only when the resource covers the whole amount; otherwise nothing is
					// taken.
					result = Resource.Value >= amount;
					if(result)
						Resource.Increment(-amount);
					break;
			}
			if(callback != null)
				callback(result);
			return result;
		}
	}

	public class Setting
	{
		public double current;
		public double Max;

		/// <summary>
		/// Lets a setting be used directly as its current value, e.g. in arithmetic.
		/// </summary>
		public static implicit operator double(Setting setting) { return setting.current; }
	}

	public class ReferenceGrade : Reference
	{
		public int Level { get; set; }
		public Dictionary<SettingName, Setting> Settings { get; set; }
	}

	public class ReferenceQuestGrade : ReferenceGrade
	{
		public double Amount { get; set; }
		public ReferenceList<ReferenceRewardUniversal> Rewards { get; set; }
	}

	/// <summary>Grants Amount of the data whose reference is DataId.</summary>
	public class ReferenceRewardUniversal : Reference
	{
		public string DataId { get; set; }
		public long Amount { get; set; }

		public bool Grant(IPayer payer, long count = 1)
		{
			// Passes no price and Amount times count as Reward's count, to the item found by
			// reference id across all collections.
			return ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).FindData(DataId).Reward(null, payer, Amount * count);
		}
	}

	public class ReferenceRewardEarning : Reference
	{
		public int Seconds { get; set; }
	}

	public class ReferenceRewardWeight : Reference
	{
		public string ResourceId { get; set; }
		public int Weight { get; set; }
	}

	public class ReferenceRewardsWeight : ReferenceList<ReferenceRewardWeight>
	{
		/// <summary>Draws one reward, each as likely as its share of the total weight.</summary>
		public ReferenceRewardWeight GetOne()
		{
			// The roll is in [0, total); with weights 1 and 3, a roll of 0 picks the first and 1
			// to 3 the second, so the odds are 1/4 and 3/4.
			var roll = ExtensionMethods.GetRandom(Items.Sum(i => i.Weight));
			foreach(var item in Items)
			{
				roll -= item.Weight;
				if(roll < 0)
					return item;
			}
			// Reached when there are no items or the total weight is zero.
			return null;
		}
	}

	/// <summary>Runs Interval seconds from its last Update; Start is saved by the farm.</summary>
	public class ReferenceTimer
	{
		public double Interval { get; set; }
		public double Start { get; set; }

		/// <summary>
		/// Negative once the interval has passed.
		/// </summary>
		public double Left { get { return Start + Interval - ExtensionMethods.CurrentTime(); } }

		public void Update() { Start = ExtensionMethods.CurrentTime(); }
	}

	public class ReferenceResource : Reference
	{
		public double Value { get; set; }
	}

	public class ReferenceBool : Reference
	{
		public bool Value { get; set; }
	}

	public class ReferenceTimeBonus : Reference
	{
		public Dictionary<SettingName, Setting> Settings { get; set; }
	}

	public class ReferenceQuestResource : Reference
	{
		public string ResourceId { get; set; }
		public ReferenceList<ReferenceQuestGrade> Grades { get; set; }

		public DataResource DataResource { get { return ExtensionsBase.GetData<DataResource>(ReferenceType.Resources, ResourceId); } }
	}

	public class ReferenceLootBox : Reference
	{
		public ReferenceRewardsWeight Rewards { get; set; }
	}

	public class ReferenceTimeWarp : Reference
	{
		public ReferenceRewardEarning Reward { get; set; }
	}

	public class ReferenceAction : Reference
	{
		public ReferenceRewardUniversal Reward { get; set; }
	}

	public class ReferencePurchase : Reference
	{
		public string FullPrice { get; set; }
		public ReferenceList<ReferenceRewardUniversal> Rewards { get; set; }
	}

	/// <summary>A reference type and id set in a prefab.</summary>
	[Serializable]
	public class ReferenceGetter
	{
		public ReferenceType type;
		public string id;

		/// <summary>
		/// Null when no item of that collection has this reference id.
		/// </summary>
		public Data Data { get { return ExtensionsBase.GetData<Data>(type, id); } }
	}
}

/*
 * Holds a profile item and its collection. A Data is made new from a reference, taking an id and
 * binding the reference's prices to itself, or rebuilt from its saved dictionary, finding its
 * reference by the saved "ref" id. Send notifies listeners and saves the whole profile; Buy pays
 * the chosen price and, on success, calls Reward, which subclasses override. A DataCollection
 * fills its Items first from the saved "items" list. It then adds a new item, created by
 * reflection from its item type, for each listed reference that no saved item covers.
 */
using System;
using System.Collections.Generic;

namespace CyreLor
{
	/// <summary>
	/// One saved item of the profile, bound to the reference it was made from.
	/// </summary>
	public class Data
	{
		public string Id { get; private set; }
		public Reference Reference { get; private set; }
		public string ReferenceId { get { return Reference.Id; } }

		/// <summary>How far the prices of this data's reference have grown.</summary>
		public virtual long PriceDependenceValue { get { return 0; } }

		/// <summary>
		/// Raised by Send before the profile is saved.
		/// </summary>
		public event Action OnChangedItem;

		public Data(string id, IReference reference)
		{
			Id = id;
			// The reference must be a Reference; Init then points its prices at this item so they
			// use its PriceDependenceValue.
			Reference = (Reference)reference;
			reference.Init(this);
		}

		public Data(Dictionary<string, object> data)
		{
			Deserealize(data);
		}

		public virtual Dictionary<string, object> Serialize()
		{
			return new Dictionary<string, object> { { "id", Id }, { "ref", ReferenceId } };
		}

		public virtual void Deserealize(Dictionary<string, object> data)
		{
			Id = data.Extract<string>("id");
			// Needs the profile's References to be set, which Profile.Load does before loading any
			// collection.
			Reference = ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).References.Find(data.Extract<string>("ref"));
			Reference.Init(this);
		}

		public void Send()
		{
			if(OnChangedItem != null)
				OnChangedItem();
			// Save writes nothing until the profile has finished loading.
			ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).Save();
		}

		/// <summary>The price Buy pays: the ads price when asked and the reference has one.</summary>
		protected virtual IPrice BuyPrice(bool ads)
		{
			// Falls back to the plain price when ads are asked but the reference has no ads price.
			return ads && Reference.AdsPrice != null ? Reference.AdsPrice : Reference.Price;
		}

		public virtual bool Buy(IPayer payer, bool ads, Action<bool> callback)
		{
			var price = BuyPrice(ads);
			// Reward runs only on success and before the caller's callback; Pay's own return value
			// is returned as well.
			return price.Pay(payer, result =>
			{
				if(result)
					Reward(price, payer);
				if(callback != null)
					callback(result);
			});
		}

		public virtual bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// The base grants nothing and reports false.
			return false;
		}
	}

	/// <summary>
	/// The profile's items of one reference type: those saved, and a new one for each reference
	/// that has none.
	/// </summary>
	public class DataCollection
	{
		readonly ReferenceType type;
		readonly Type itemType;

		public List<Data> Items { get; private set; }

		public event Action OnChangedItem;

		public DataCollection()
		{
			Items = new List<Data>();
		}

		public DataCollection(ReferenceType type, Type itemType) : this()
		{
			this.type = type;
			this.itemType = itemType;
		}

		protected virtual ReferenceType ReferenceType { get { return type; } }
		internal ReferenceType Type { get { return ReferenceType; } }

		public Reference Reference { get { return ExtensionsBase.GetRefs<Reference>(ReferenceType); } }

		public virtual double EarningPerSecond { get { return 0; } }

		public T GetItem<T>(string id) where T : Data
		{
			// Matches by reference id, not item Id; null when nothing matches or the item is not a
			// T.
			return Items.Find(item => item.ReferenceId == id) as T;
		}

		internal void Load(Dictionary<string, object> fullData) { Extract(fullData); }
		internal void Loaded() { Init(); }

		protected virtual void Init() { }

		protected virtual Data Create(Dictionary<string, object> dictionary)
		{
			// The item type needs a public constructor taking the saved dictionary.
			return (Data)Activator.CreateInstance(itemType, dictionary);
		}

		protected virtual Data Create(IReference reference)
		{
			// New items take the current item count as their Id, e.g. "3" when three items exist.
			return (Data)Activator.CreateInstance(itemType, Items.Count.ToString(), reference);
		}

		protected virtual void Extract(Dictionary<string, object> fullData)
		{
			// A missing or null "items" entry means no saved items.
			foreach(var item in fullData.Extract<List<Dictionary<string, object>>>("items") ?? new List<Dictionary<string, object>>())
				Items.Add(Create(item));
			// Fresh items are added only when the collection's reference is a list.
			var references = Reference as IReferenceList;
			if(references != null)
				foreach(var reference in references.All)
					if(GetItem<Data>(reference.Id) == null)
						Items.Add(Create(reference));
		}

		public virtual Dictionary<string, object> Serialize()
		{
			// Saved as an "items" list of each item's own dictionary.
			return new Dictionary<string, object> { { "items", Items.ConvertAll(item => item.Serialize()) } };
		}

		public void Send()
		{
			if(OnChangedItem != null)
				OnChangedItem();
			ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).Save();
		}
	}
}

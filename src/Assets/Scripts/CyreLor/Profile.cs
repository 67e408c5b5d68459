/*
 * Owns the save file and every data collection. Load is an iterator the loading screen steps once
 * a frame. It reads the references resource and the saved file, then creates and loads each
 * collection in turn, yielding progress. Only after all collections are loaded does it mark the
 * profile loaded, let each collection initialize and write the file. Save writes every collection
 * under its reference type's name and does nothing before loading completes, so saves triggered
 * while collections are being built are skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using CyreLor.FARM;
using UnityEngine;

namespace CyreLor
{
	/// <summary>
	/// The player's profile: the references and a collection of data for each reference type,
	/// saved to and loaded from one JSON file.
	/// </summary>
	public class Profile : IPayer
	{
		readonly string path;
		readonly Dictionary<ReferenceType, DataCollection> collections = new Dictionary<ReferenceType, DataCollection>();
		bool loaded;

		public References References { get; private set; }

		public Profile(string path) { this.path = path; }

		public DataCollection Collection(ReferenceType type)
		{
			DataCollection collection;
			return collections.TryGetValue(type, out collection) ? collection : null;
		}

		/// <summary>The item whose reference is referenceId, in whichever collection holds it.</summary>
		public Data FindData(string referenceId)
		{
			// Searches the collections in insertion order and returns the first match, or null.
			return collections.Values.Select(c => c.GetItem<Data>(referenceId)).FirstOrDefault(d => d != null);
		}

		/// <summary>Loads step by step, yielding the share done after each step.</summary>
		public IEnumerable<float> Load()
		{
			References = JsonSerializer.Deserialize<References>(Resources.Load<TextAsset>("references").text, ExtensionsBase.Json);
			// A missing file starts a fresh profile; each top-level key is a reference type's
			// name.
			var saved = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(path)) : new Dictionary<string, Dictionary<string, object>>();
			var list = new[]
			{
				new DataCollection(ReferenceType.Resources, typeof(DataResource)),
				new DataCollection(ReferenceType.Bools, typeof(DataBool)),
				new DataPlants(),
				new DataCollection(ReferenceType.PermatentBonuses, typeof(DataBonusFarm)),
				new DataCollection(ReferenceType.TimeBonuses, typeof(DataTimeBonus)),
				new DataSlotsFarm(),
				new DataFarm(),
				new DataLootBoxesFarm(),
				new DataSilos(),
				new DataQuestsFarm(),
				new DataCollection(ReferenceType.TimeWarps, typeof(DataTimeWarpFarm)),
				new DataCollection(ReferenceType.Actions, typeof(DataAction)),
				new DataCollection(ReferenceType.Purchases, typeof(DataPurchase)),
				new DataCollection(ReferenceType.Tutorial, typeof(DataTutorial)),
				new DataCollection(ReferenceType.Shop, typeof(ShopItemData)),
			};
			// One step for reading plus one per collection: with 15 collections it yields 1/16,
			// then 2/16 up to 16/16.
			yield return 1f / (list.Length + 1);
			for(var i = 0; i < list.Length; i++)
			{
				Dictionary<string, object> data;
				saved.TryGetValue(list[i].Type.ToString(), out data);
				// Registered before loading, so items created during Load can already look this
				// collection up.
				collections[list[i].Type] = list[i];
				list[i].Load(data ?? new Dictionary<string, object>());
				yield return (i + 2f) / (list.Length + 1);
			}
			// Set before the collections' Init so saves made from there are written, and Init runs
			// only after every collection has loaded, so one collection may use another.
			loaded = true;
			foreach(var collection in list)
				collection.Loaded();
			Save();
		}

		public void Save()
		{
			if(loaded)
				File.WriteAllText(path, JsonSerializer.Serialize(collections.ToDictionary(c => c.Key.ToString(), c => c.Value.Serialize()), ExtensionsBase.Json));
		}
	}
}

/*
 * Keeps the process-wide registry: Bootstrap clears it, then registers one object per StaticType
 * along with the subscribers that Event calls in order of subscription. Data and reference lookups
 * go through the registered Profile to its collections and References, so they work only after
 * Profile.Load has set both. Extract and Get read loosely typed values: saved values arrive as
 * JsonElement and are deserialized with the shared options, while others are cast or converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace CyreLor
{
	/// <summary>
	/// The game's statics: what the start registered, the subscribers of each static, and lookups
	/// into the profile's data and the references.
	/// </summary>
	public static class ExtensionsBase
	{
		/// <summary>
		/// Shared by loading, saving and Extract: fields are included, names match
		/// case-insensitively, and enums are read and written as names.
		/// </summary>
		internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };

		static readonly Dictionary<StaticType, object> instances = new Dictionary<StaticType, object>();
		static readonly Dictionary<StaticType, List<ISubscriber>> subscribers = new Dictionary<StaticType, List<ISubscriber>>();
		/// <summary>
		/// Loaded from the "strings" resource on the first Translate and kept; Clear does not reset
		/// it.
		/// </summary>
		static Dictionary<string, string> strings;

		internal static void Clear()
		{
			instances.Clear();
			subscribers.Clear();
		}

		/// <summary>
		/// Registering a type again replaces the earlier instance.
		/// </summary>
		public static void Register(StaticType type, object instance) { instances[type] = instance; }

		public static T Instance<T>(StaticType type)
		{
			object instance;
			// Default, which is null for classes, when nothing is registered; throws if the
			// registered object is not a T.
			return instances.TryGetValue(type, out instance) ? (T)instance : default(T);
		}

		public static void AddSubscriber(StaticType type, ISubscriber subscriber)
		{
			List<ISubscriber> list;
			if(!subscribers.TryGetValue(type, out list))
				subscribers[type] = list = new List<ISubscriber>();
			// A subscriber is kept once per static, however often it subscribes.
			if(!list.Contains(subscriber))
				list.Add(subscriber);
		}

		public static void Event(this StaticType type, Message message, params object[] parameters)
		{
			List<ISubscriber> list;
			// Iterates a copy, so a subscriber may add others during the call; the new ones miss
			// this message.
			if(subscribers.TryGetValue(type, out list))
				foreach(var subscriber in list.ToArray())
					subscriber.Reaction(message, parameters);
		}

		public static void Reaction(this StaticType type, Message message, params object[] parameters)
		{
			Event(type, message, parameters);
		}

		public static T GetDatas<T>(ReferenceType type) where T : DataCollection
		{
			return Instance<Profile>(StaticType.ProfileCommon).Collection(type) as T;
		}

		public static T GetData<T>(ReferenceType type, string id) where T : Data
		{
			return GetDatas<DataCollection>(type).GetItem<T>(id);
		}

		public static T GetRefs<T>(ReferenceType type) where T : class
		{
			return Instance<Profile>(StaticType.ProfileCommon).References.Get(type) as T;
		}

		public static T GetRef<T>(ReferenceType type, string id) where T : class
		{
			// Needs the type's reference to be a list; null when no entry has that id.
			return GetRefs<IReferenceList>(type).All.FirstOrDefault(r => r.Id == id) as T;
		}

		public static T Extract<T>(this Dictionary<string, object> data, string key)
		{
			object value;
			if(data == null || !data.TryGetValue(key, out value) || value == null)
				return default(T);
			if(value is JsonElement)
				return ((JsonElement)value).Deserialize<T>(Json);
			// Other values are cast if already a T, else converted, e.g. a long 5 read as double
			// gives 5.0.
			return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
		}

		/// <summary>
		/// The index-th parameter that is a T; a number of another numeric type counts and is
		/// converted.
		/// </summary>
		public static T Get<T>(this object[] parameters, int index)
		{
			foreach(var parameter in parameters)
			{
				// Parameters that are not T are skipped unless both types are numeric, so
				// Get<long>(0) on {"a", 3} finds the int 3 and converts it.
				if(!(parameter is T) && !(parameter != null && IsNumber(parameter.GetType()) && IsNumber(typeof(T))))
					continue;
				if(index-- == 0)
					return parameter is T ? (T)parameter : (T)Convert.ChangeType(parameter, typeof(T));
			}
			// Default when fewer than index+1 parameters match.
			return default(T);
		}

		/// <summary>
		/// Numeric means any primitive type other than bool and char.
		/// </summary>
		static bool IsNumber(Type type) { return type.IsPrimitive && type != typeof(bool) && type != typeof(char); }

		public static int Int(this object[] parameters) { return parameters.Get<int>(0); }

		public static string Translate(this string key)
		{
			if(strings == null)
				strings = JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("strings").text);
			string text;
			// A null key, or one with no string, returns the key itself.
			return key != null && strings.TryGetValue(key, out text) ? text : key;
		}
	}
}

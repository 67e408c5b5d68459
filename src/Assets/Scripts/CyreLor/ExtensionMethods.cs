using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace CyreLor
{
	public static class ExtensionMethods
	{
		static readonly Random random = new Random();
		static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi" };

		/// <summary>A whole number in [0, max).</summary>
		public static int GetRandom(int max) { return random.Next(max); }

		public static int GetRnd(this int max) { return random.Next(max); }

		public static float GetRndF(this float max) { return (float)random.NextDouble() * max; }

		public static T GetAtRandom<T>(this List<T> list) { return list[random.Next(list.Count)]; }

		/// <summary>Unix time in seconds.</summary>
		public static double CurrentTime() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }

		public static bool IsNullOrEmpty(this string value) { return string.IsNullOrEmpty(value); }

		public static Color SetAlpha(this Color color, float alpha) { return new Color(color.r, color.g, color.b, alpha); }

		/// <summary>
		/// The singular ("key_one") or plural ("key_many") form from the strings, after the number
		/// when withNumber is set.
		/// </summary>
		public static string GetLocatizedInclination(int count, string key, bool withNumber)
		{
			var form = (key + (count == 1 ? "_one" : "_many")).Translate();
			return withNumber ? count + " " + form : form;
		}

		/// <summary>E.g. 1234 gives "1.23K" and 12345678 gives "12.3M" with three digits.</summary>
		public static string ToFormatNumberFarm(this double value, int digits = 3)
		{
			var suffix = 0;
			while(Math.Abs(value) >= 1000 && suffix < suffixes.Length - 1)
			{
				value /= 1000;
				suffix++;
			}
			var whole = Math.Abs(value) < 1 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
			return Math.Round(value, Math.Max(0, digits - whole)).ToString(CultureInfo.InvariantCulture) + suffixes[suffix];
		}

		/// <summary>
		/// At most parts units, largest first, from the first that is not zero: "1h 5m", "7d".
		/// Hours and days are units only when asked; the four middle flags, which every caller
		/// leaves false, change nothing.
		/// </summary>
		public static string GetTimeString(this int seconds, int parts = 2, bool hours = false, bool flag2 = false, bool flag3 = false, bool flag4 = false, bool flag5 = false, bool days = false)
		{
			var units = new List<KeyValuePair<string, int>>();
			if(days)
				units.Add(new KeyValuePair<string, int>("d", 86400));
			if(hours)
				units.Add(new KeyValuePair<string, int>("h", 3600));
			units.Add(new KeyValuePair<string, int>("m", 60));
			units.Add(new KeyValuePair<string, int>("s", 1));

			var result = new List<string>();
			foreach(var unit in units)
			{
				var count = seconds / unit.Value;
				seconds %= unit.Value;
				if(result.Count < parts && (count != 0 || result.Count > 0))
					result.Add(count + unit.Key);
			}
			return result.Count == 0 ? "0s" : string.Join(" ", result);
		}

		/// <summary>"hh:mm:ss" with h, else "mm:ss"; at most parts fields.</summary>
		public static string GetDigitTimeString(this int seconds, int parts, bool h = false)
		{
			var fields = h ? new List<int> { seconds / 3600, seconds / 60 % 60, seconds % 60 } : new List<int> { seconds / 60, seconds % 60 };
			return string.Join(":", fields.Skip(Math.Max(0, fields.Count - parts)).Select(f => f.ToString("00")));
		}

		public static string ToTime(this double seconds) { return ((int)seconds).GetTimeString(2, true); }
	}
}

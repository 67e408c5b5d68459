// Stand-in for the tweening library, in the string-handle form the game's scripts call: each tween
// really interpolates once a frame (through a hidden runner object in the player loop) and calls
// its completion once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only OutCubic exists here, and a tween without SetEase runs linear; DOTween has many eases and
/// defaults to OutQuad.
/// </summary>
public enum Ease { OutCubic }

public static class DOTween
{
	class Tween
	{
		public Action<float> apply;
		public float duration, elapsed;
		public bool outCubic;
		public Action complete;
	}

	class Runner : MonoBehaviour
	{
		void Update()
		{
			foreach(var pair in tweens.ToArray())
			{
				var tween = pair.Value;
				tween.elapsed += Time.deltaTime;
				var t = Math.Min(1, tween.elapsed / tween.duration);
				tween.apply(tween.outCubic ? 1 - (1 - t) * (1 - t) * (1 - t) : t);
				if(t < 1)
					continue;
				tweens.Remove(pair.Key);
				if(tween.complete != null)
					tween.complete();
			}
		}
	}

	static readonly Dictionary<string, Tween> tweens = new Dictionary<string, Tween>();
	static Runner runner;
	static int count;

	public static string To(Func<Vector2> getter, Action<Vector2> setter, Vector2 end, float duration)
	{
		var start = getter();
		return Add(t => setter(new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t)), duration);
	}

	public static string To(Func<double> getter, Action<double> setter, double end, float duration)
	{
		var start = getter();
		return Add(t => setter(start + (end - start) * t), duration);
	}

	public static void SetEase(string tween, Ease ease) { tweens[tween].outCubic = ease == Ease.OutCubic; }

	public static void OnComplete(string tween, Action action) { tweens[tween].complete = action; }

	static string Add(Action<float> apply, float duration)
	{
		if(runner == null)
			runner = new GameObject("[DOTween]").AddComponent<Runner>();
		var id = "tween" + count++;
		tweens[id] = new Tween { apply = apply, duration = duration };
		return id;
	}
}

/*
 * Runs the game headless for the tests on a fresh profile file in the temp folder, and captures
 * console output in Output so tests can search what was printed. Construction resets the static ad
 * and billing switches, then starts a Host and steps it until the UI leaves the loading page.
 * Restart saves the profile, destroys the host's root and starts again on the same file, so state
 * comes back only through the saved profile. Dispose restores the console and deletes the file.
 * Parallel runs are disabled because Console and Services are process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyreLor;
using CyreLor.UI;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the start runs it, on a profile of its own.</summary>
public sealed class Game : IDisposable
{
	/// <summary>
	/// A new GUID name per game keeps each test's saved state apart; Dispose deletes the file.
	/// </summary>
	public readonly string ProfilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	/// <summary>
	/// Keeps the writer that was current before construction so Dispose can put it back.
	/// </summary>
	readonly TextWriter console = Console.Out;
	public readonly StringWriter Output = new StringWriter();
	public Host Host;

	/// <summary>
	/// Services are static and outlive a game, so both switches are reset here. Billing starts
	/// unpaid, so store purchases fail unless a test sets Paid.
	/// </summary>
	public Game(bool ads = true)
	{
		Services.Ads.Available = ads;
		Services.Billing.Paid = false;
		Console.SetOut(Output);
		Start();
	}

	void Start()
	{
		Host = new Host(ProfilePath);
		// Polls in 0.05 s steps until the loading page is gone, then runs one more step.
		while(UI.CurrentPage == Page.Loading)
			Host.Wait(0.05);
		Host.Wait(0.05);
	}

	public void Restart()
	{
		// Saving before the root is destroyed lets the new Host read the current state back from
		// ProfilePath.
		Profile.Save();
		UnityEngine.Object.Destroy(Host.Root);
		Start();
	}

	public void Dispose()
	{
		UnityEngine.Object.Destroy(Host.Root);
		Console.SetOut(console);
		File.Delete(ProfilePath);
	}

	/// <summary>
	/// These are looked up on every access rather than cached, so after Restart they give whatever
	/// is registered at that moment.
	/// </summary>
	public IUI UI { get { return ExtensionsBase.Instance<IUI>(StaticType.UI); } }
	public Profile Profile { get { return ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon); } }
	public T Data<T>(ReferenceType type, string id) where T : Data { return ExtensionsBase.GetData<T>(type, id); }
	public T Datas<T>(ReferenceType type) where T : DataCollection { return ExtensionsBase.GetDatas<T>(type); }
	public DataResource Resource(string name) { return Data<DataResource>(ReferenceType.Resources, "resources." + name); }
	public T Find<T>(string path) { return Host.UI.Find(path).GetComponent<T>(); }
	public string Text(string path) { return Find<TextMeshProUGUI>(path).text; }
	/// <summary>
	/// activeInHierarchy counts an object as inactive when any of its parents is.
	/// </summary>
	public bool Active(string path) { return Host.UI.Find(path).gameObject.activeInHierarchy; }

	public void Run(params string[] lines)
	{
		foreach(var line in lines)
			Host.Run(line);
	}
}

/// <summary>Records the UI messages sent while it listens.</summary>
public class Listener : ISubscriber
{
	/// <summary>
	/// Each message is kept with its parameters, in the order they arrive.
	/// </summary>
	readonly List<KeyValuePair<Message, object[]>> sent = new List<KeyValuePair<Message, object[]>>();

	public Listener() { ExtensionsBase.AddSubscriber(StaticType.UI, this); }

	public void Reaction(Message message, params object[] parameters) { sent.Add(new KeyValuePair<Message, object[]>(message, parameters)); }

	/// <summary>
	/// Returns only the parameter arrays of the given message, still in arrival order.
	/// </summary>
	public List<object[]> Of(Message message) { return sent.Where(s => s.Key == message).Select(s => s.Value).ToList(); }
}

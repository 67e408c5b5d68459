/*
 * Drives the game without a screen. Main reads the profile path, screen size and ads switch from
 * the arguments. It then builds a Host, whose constructor creates the root object carrying
 * Bootstrap, and feeds each line of standard input to Run. Run splits the line on spaces and turns
 * the words after the second into typed values with Argument. It then sends a UI message, clicks a
 * button, creates a UI item, steps frames for a while with Wait, or prints the UI tree with Show.
 * An error in one line is printed with that line and does not stop the loop; when input ends the
 * profile is saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using CyreLor;
using CyreLor.FARM;
using CyreLor.FARM.UI.MB;
using CyreLor.UI;
using CyreLor.UI.FARM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: creates the game's start object, runs the player loop in real time and
/// carries out commands, one a line.
/// </summary>
public class Host
{
	/// <summary>
	/// The enum types Argument tries, in this order; a word naming a member of more than one
	/// resolves to the first.
	/// </summary>
	static readonly Type[] argumentEnums = { typeof(Page), typeof(PopupType), typeof(GardenMode), typeof(PlantCountMode) };

	public GameObject Root { get; private set; }
	/// <summary>
	/// Looked up on each access, so it finds the UI object Bootstrap parents under the root.
	/// </summary>
	public Transform UI { get { return Root.transform.Find("UI"); } }

	public Host(string profilePath)
	{
		// Set before the component is added, since Bootstrap's Awake, which Unity runs on
		// AddComponent, reads it to build the profile.
		Bootstrap.ProfilePath = profilePath;
		Root = new GameObject("Game");
		Root.AddComponent<Bootstrap>();
	}

	public static void Main(string[] args)
	{
		var profile = "profile.json";
		for(var i = 0; i < args.Length; i++)
		{
			if(args[i] == "--profile")
				profile = args[++i];
			else if(args[i] == "--screen")
			{
				// The size is given as WIDTHxHEIGHT, e.g. 1080x1920 gives width 1080 and height
				// 1920.
				var size = args[++i].Split('x');
				Screen.width = int.Parse(size[0]);
				Screen.height = int.Parse(size[1]);
			}
			else if(args[i] == "--no-ads")
				Services.Ads.Available = false;
		}

		var host = new Host(profile);
		string line;
		while((line = Console.ReadLine()) != null)
		{
			try
			{
				host.Run(line);
			}
			catch(Exception e)
			{
				// GetBaseException unwraps wrapped exceptions, such as those from reflection
				// calls, so the innermost message is shown.
				Console.WriteLine(line + ": " + e.GetBaseException().Message);
			}
		}
		// Saves once more after input ends; Profile.Save writes nothing until loading has
		// finished.
		ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).Save();
	}

	public void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0)
			return;
		// The first word is the command and the second its target, so typed arguments start at the
		// third word; e.g. "send RequestPage Shop" passes Page.Shop.
		var args = words.Skip(2).Select(Argument).ToArray();
		switch(words[0])
		{
			case "send":
				StaticType.UI.Event(Enum.Parse<Message>(words[1]), args);
				break;
			case "click":
				// PATH is relative to the UI object, in Transform.Find's slash-separated names.
				var button = UI.Find(words[1]).GetComponent<Button>();
				// The button is clicked only if it is interactable and active in the hierarchy, as
				// a player could click it; otherwise the command only reports it.
				if(button.interactable && button.gameObject.activeInHierarchy)
					button.onClick.Invoke();
				else
					Console.WriteLine(words[1] + " is not interactable or not shown");
				break;
			case "item":
				Enum.Parse<UIItemType>(words[1]).Create(UI, args);
				break;
			case "wait":
				// Parsed with the invariant culture so a dot is always the decimal separator.
				Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				// A frame is stepped before printing so the tree shows the state after it.
				Engine.Frame();
				Show(words.Length > 1 ? UI.Find(words[1]) : UI, "");
				break;
			default:
				Console.WriteLine("Commands: send MESSAGE [ARG...], click PATH, item TYPE [ARG...], wait SECONDS, show [PATH]");
				break;
		}
	}

	public void Wait(double seconds)
	{
		// Steps a frame about every 20 ms of real time until the seconds have passed; the do-while
		// runs at least one frame, even for 0 or a negative value.
		var clock = Stopwatch.StartNew();
		do
		{
			Engine.Frame();
			Thread.Sleep(20);
		}
		while(clock.Elapsed.TotalSeconds < seconds);
	}

	/// <summary>A number, true or false, an enum member's name, a reference id (that data item),
	/// a component's class name (a new object holding it), else the word itself.</summary>
	object Argument(string word)
	{
		long whole;
		double number;
		bool flag;
		// Tried in order, with whole numbers first, so "5" becomes a long and "5.5" a double; true
		// and false are matched case-insensitively.
		if(long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
			return whole;
		if(double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			return number;
		if(bool.TryParse(word, out flag))
			return flag;
		var type = argumentEnums.FirstOrDefault(e => Enum.IsDefined(e, word));
		if(type != null)
			return Enum.Parse(type, word);
		// A word not matching the earlier kinds is looked up as a reference id among the profile's
		// items.
		var data = ExtensionsBase.Instance<Profile>(StaticType.ProfileCommon).FindData(word);
		if(data != null)
			return data;
		// Only MonoBehaviour subclasses from the game's assembly whose short name matches are
		// considered, and the first one found wins.
		var component = typeof(Bootstrap).Assembly.GetTypes().FirstOrDefault(t => t.Name == word && t.IsSubclassOf(typeof(MonoBehaviour)));
		if(component == null)
			return word;
		var gameObject = new GameObject(word);
		// Parented to UI so the new object shows up in the printed tree.
		gameObject.transform.SetParent(UI);
		return gameObject.AddComponent(component);
	}

	static void Show(Transform transform, string indent)
	{
		// An inactive object is skipped together with its whole subtree.
		if(!transform.gameObject.activeSelf)
			return;
		var parts = new List<string> { transform.gameObject.name };
		// The cast throws for a transform that is not a RectTransform, and Main then prints that
		// error for the line.
		var rect = (RectTransform)transform;
		// Only values that differ from their defaults are printed: zero position, unit scale, full
		// fill and white colour are left out.
		if(rect.anchoredPosition.x != 0 || rect.anchoredPosition.y != 0)
			parts.Add("at " + rect.anchoredPosition);
		if(!transform.localScale.Equals(Vector3.one))
			parts.Add("scale " + transform.localScale);
		foreach(var component in transform.GetComponents<Component>())
		{
			var image = component as Image;
			var text = component as TextMeshProUGUI;
			var graphic = component as Graphic;
			// overrideSprite, when set, is what the Image draws, so it takes precedence.
			if(image != null && (image.overrideSprite ?? image.sprite) != null)
				parts.Add("sprite " + (image.overrideSprite ?? image.sprite).name);
			if(image != null && image.fillAmount != 1)
				parts.Add("fill " + image.fillAmount.ToString(CultureInfo.InvariantCulture));
			if(text != null)
				parts.Add("\"" + text.text + "\"");
			if(graphic != null && !graphic.color.Equals(Color.white))
				parts.Add(graphic.color.ToString());
			if(component is Selectable)
				parts.Add(((Selectable)component).interactable ? "interactable" : "not interactable");
		}
		// One line per object, with children indented two more spaces per level, e.g. "Buy \"Buy\"
		// interactable".
		Console.WriteLine(indent + string.Join(" ", parts));
		foreach(Transform child in transform)
			Show(child, indent + "  ");
	}
}

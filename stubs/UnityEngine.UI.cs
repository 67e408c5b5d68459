// Stand-in for Unity's UI and TextMesh Pro: not the real packages, only the members the game's
// scripts call. Nothing is drawn; the start's "show" prints what these hold.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// ItemSilo imports this namespace and uses nothing from it.
	public class EventSystem { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return gameObject.transform; } }
	}

	public class Image : Graphic
	{
		float fill = 1;

		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Math.Clamp(value, 0, 1); } }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action action) { listeners.Add(action); }
			public void RemoveAllListeners() { listeners.Clear(); }
			public void Invoke() { foreach(var listener in listeners.ToArray()) listener(); }
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text { get; private set; } = "";

		public void SetText(string value) { text = value; }
	}
}

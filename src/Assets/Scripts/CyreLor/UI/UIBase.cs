/*
 * Gives UI components shorthand access to the profile's payer and to game data, and builds list
 * items from prefabs found by item type, parenting each item before passing its parameters to
 * Initialize.
 */
using UnityEngine;

namespace CyreLor.UI
{
	public class UIBase : MonoBehaviour
	{
		protected IPayer Payer { get { return ExtensionsBase.Instance<IPayer>(StaticType.ProfileCommon); } }

		protected virtual void Awake() { }

		protected T GetDatas<T>(ReferenceType type) where T : DataCollection { return ExtensionsBase.GetDatas<T>(type); }

		protected T GetData<T>(ReferenceType type, string id) where T : Data { return ExtensionsBase.GetData<T>(type, id); }
	}

	public interface IUIItemRect
	{
		RectTransform Rect { get; }
		void Initialize(params object[] parameters);
	}

	public static class UIItemTypeExtensions
	{
		/// <summary>Makes the item from its prefab under parent and initializes it.</summary>
		public static IUIItemRect Create(this UIItemType type, Transform parent, params object[] parameters)
		{
			// The prefab path is built from the enum value's name, so a value named X loads
			// UI/Items/X.
			var item = Resources.Load<GameObject>("UI/Items/" + type).GetComponent<IUIItemRect>();
			item.Rect.SetParent(parent);
			item.Initialize(parameters);
			return item;
		}
	}
}

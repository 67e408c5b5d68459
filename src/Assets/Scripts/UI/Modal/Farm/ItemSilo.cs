/*
 * Shows one silo icon for a grade index. The icon is brightened once the silos' current grade
 * reaches that index and grows larger with the index.
 */
using CyreLor.FARM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace CyreLor.UI.FARM
{
    public class ItemSilo : UIBase, IUIItemRect
    {
	    
	    [SerializeField] Image icon;
	    [SerializeField] Image checker;

	    RectTransform rect;

	    public UIItemType ItemType => UIItemType.ItemSilo;

	    public int ID {
		    get; set;
	    }

	    public RectTransform Rect {
		    get {
			    if (rect == null)
				    rect = GetComponent<RectTransform>();
			    return rect;
		    }
	    }

	    public void DestroySelf()
	    {
		    Destroy(gameObject);
	    }
	    
	    public void Initialize(params object[] parameters)
	    {
		    var siloData = GetDatas<DataSilos>(ReferenceType.Silos);
		    int index = parameters.Int();

		    // Slots above the current grade keep the prefab's colors.
		    if (siloData.CurrentGrade >= index) //is Opened?
		    {
			    icon.color = Color.white;
			    checker.color = Color.white.SetAlpha(1f);
            
		    }

		    // Icon files are numbered from 1, so index 0 loads the path with the suffix _1.
		    icon.overrideSprite = ResourcesLoader.Load<Sprite>($"{siloData.Reference.SiloIconsPath}_{index + 1}");

		    // Scale grows linearly, so index 5 gives 0.6 + 0.2 = 0.8.
		    transform.localScale = new Vector3(0.6f + index / 25f, 0.6f + index / 25f, 1);
	    }

	    public void Move(int index) {  }
    }
}

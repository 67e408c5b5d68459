/*
 * Shows the ad failure window. During play its action button asks the UI to return to the base
 * page, and in edit mode nothing is wired.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowAdsError : Window
    {
        [SerializeField]
        private Button btnAction;

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            btnAction.onClick.AddListener(() =>
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.Base);
            });
        }
    }
}

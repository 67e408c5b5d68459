/*
 * Farm loading screen that maps load progress onto a fill bar and a percentage caption and
 * remembers a requested start page. When loading ends, it routes to the privacy policy page if
 * that hasn't been accepted. Otherwise it opens the base page, followed by the start page.
 */
using CyreLor.COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowLoadingScreenFarm : WindowLoadingScreen
    {
        [SerializeField]
        private Image progressBar;

        private string localized = "caption_loading";

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();
        }

        protected override void LoadingProgress(float progress)
        {
            progressBar.fillAmount = progress;
            // Progress runs from 0 to 1 and the percentage is truncated, so 0.456 shows 45%.
            percentText.SetText(localized.Translate() + (int)(progress * 100) + "%");
        }

        public override void Reaction(Message message, params object[] parameters)
        {
            base.Reaction(message, parameters);

            if (message == Message.SetStartPage)
                startPage = parameters.Get<Page>(0);
        }

        protected override void ToNext()
        {
            dataPrivacyPolicy = GetData<DataBool>(ReferenceType.Bools, dataPrivacyBoolId);
            // A missing flag counts as accepted; only a stored false holds the player on the
            // privacy page.
            if (dataPrivacyPolicy != null && !dataPrivacyPolicy.Value)
            {
                Event(Message.RequestPage, Page.PrivacyPolicy);
                return;
            }

            Event(Message.RequestPage, Page.Base);

            // The base page is requested first, and the start page is requested 0.01 s later from
            // a coroutine, so it opens after Base.
            if (startPage != Page.Base)
                Instance<ICoroutines>(StaticType.Coroutines).StartStaticCoroutine(this, NextPage());
        }

        private System.Collections.IEnumerator NextPage()
        {
            yield return new WaitForSeconds(.01f);
            Event(Message.RequestPage, startPage);
        }
    }
}

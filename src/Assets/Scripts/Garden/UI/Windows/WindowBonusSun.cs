/*
 * Sun bonus offer window. When shown, it displays the sun bonus duration from its reference, and
 * its action buys the bonus through an ad. A completed ad doubles the current slot income
 * temporarily and opens the sun page; a failed one opens the ad error page.
 */
using CyreLor.FARM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowBonusSun : Window
    {
        [SerializeField]
        private Button btnClose;
        [SerializeField]
        private Button btnAction;
        [SerializeField]
        private TextMeshProUGUI period;

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            btnClose.onClick.AddListener(() => StaticType.UI.Reaction(Message.RequestPage, Page.Base));
            btnAction.onClick.AddListener(Action);
        }

        protected override void AfterShow(params object[] parameters)
        {
            base.AfterShow(parameters);

            var bonus = GetRef<ReferenceTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.sun");
            period.SetText(string.Format("bonusSun_period".Translate(), ((int)bonus.Settings[SettingName.Duration].current).GetDigitTimeString(4, h: true)));
        }

        private void Action()
        {
            GetData<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.sun").Buy(Payer, true, OnAdsComplete);
        }

        private void OnAdsComplete(bool complete)
        {
            if (complete)
            {
                // The factor 2 is applied here, after the purchase succeeds, so slot income
                // doubles only on the completed path.
                GetDatas<DataSlotsFarm>(ReferenceType.Slots).MultiplyCurrentIncomeTemporarily(2);
                StaticType.UI.Reaction(Message.RequestPage, Page.Sun);
            }
            else
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.AdsError);
            }
        }
    }
}

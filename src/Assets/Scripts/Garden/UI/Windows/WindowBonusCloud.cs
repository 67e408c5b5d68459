/*
 * Rain cloud bonus window that offers the rain time bonus through an ad and shows a live countdown
 * while the bonus runs. UpdateCloudBonus chooses one of three text states from the remaining time;
 * it runs on show and on each bonus change. Update redraws the countdown every frame and switches
 * to the expiring text once the threshold is crossed.
 */
using CyreLor.FARM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowBonusCloud : Window
    {
        [SerializeField]
        private Button btnClose;
        [SerializeField]
        private Button btnAction;
        [SerializeField]
        private TextMeshProUGUI period;
        [SerializeField]
        private TextMeshProUGUI description;
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI buttonText;

        private DataTimeBonus bonus;
        /// <summary>
        /// True while the bonus has time left, so Update keeps redrawing the countdown.
        /// </summary>
        private bool dynamicTime = false;
        /// <summary>
        /// True while the remaining time is at or below the Reduction setting. It stops Update from
        /// redoing the text setup on every frame after the switch.
        /// </summary>
        private bool expiring = false;

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            btnClose.onClick.AddListener(() => StaticType.UI.Reaction(Message.RequestPage, Page.Base));
            btnAction.onClick.AddListener(Action);

            bonus = GetData<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.rain");
            bonus.OnChangedItem += UpdateCloudBonus;
        }

        protected override void AfterShow(params object[] parameters)
        {
            base.AfterShow(parameters);

            UpdateCloudBonus();
        }

        private void UpdateCloudBonus()
        {
            // Three states apply. With no time left, the window shows the offer, with the full
            // duration as the period. With more time left than Reduction, it shows the active
            // text. Otherwise it shows the expiring text with the current and maximum durations.
            if (bonus.Left.current > 0)
            {
                if (bonus.Left.current > bonus.Reference.Settings[SettingName.Reduction])
                {
                    expiring = false;
                    title.SetText("bonusCloud_title_active".Translate());
                    buttonText.SetText("bonusCloud_button_active".Translate());
                    description.SetText(string.Format("bonusCloud_text_active".Translate(), bonus.Reference.Settings[SettingName.Duration].current.ToTime()));
                }
                else
                {
                    expiring = true;
                    title.SetText("bonusCloud_title_expiring".Translate());
                    buttonText.SetText("bonusCloud_button_expiring".Translate());
                    description.SetText(string.Format("bonusCloud_text_expiring".Translate(), bonus.Reference.Settings[SettingName.Duration].current.ToTime(), bonus.Reference.Settings[SettingName.Duration].Max.ToTime()));
                }

                dynamicTime = true;
            }
            else
            {
                dynamicTime = false;
                title.SetText("bonusCloud_title".Translate());
                buttonText.SetText("bonusCloud_button".Translate());
                description.SetText("bonusCloud_text".Translate());
                period.SetText(((int)bonus.Reference.Settings[SettingName.Duration].current).GetTimeString(hours: true) + "!");
            }
        }

        private void Action()
        {
            // The completion callback sends the player to the base page on success and to the ad
            // error page on failure.
            bonus.Buy(Payer, true, OnAdsComplete);
        }

        private void OnAdsComplete(bool complete)
        {
            if (complete)
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.Base);
            }
            else
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.AdsError);
            }
        }

        private void Update()
        {
            if (dynamicTime)
            {
                // Only the switch from active to expiring is detected here; any other change
                // arrives through OnChangedItem.
                if (!expiring && bonus.Left.current <= bonus.Reference.Settings[SettingName.Reduction])
                    UpdateCloudBonus();

                period.SetText(((int)bonus.Left.current).GetTimeString(4, true));
            }
        }
    }
}

/*
 * Idle earnings window that shows the ready income live. It offers either a daily doubling paid
 * through DailyDoublePrice or a plain collect that closes the window. After a successful doubling,
 * live updates stop and a tween counts the label up to twice the income before the button state is
 * refreshed.
 */
using CyreLor.FARM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowIdleResult : WindowFarm
    {
        [SerializeField]
        private Button btnClose;
        [SerializeField]
        private Button btnAction;

        [SerializeField]
        private Image buttonBgr;

        [SerializeField]
        private TextMeshProUGUI val;
        [SerializeField]
        private TextMeshProUGUI buttonText;

        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI, SoundMixer.Effect)]
        private int soundScoreUp = -1;

        /// <summary>
        /// Set by UpdateUI from the daily double timer; Action reads it to choose between closing
        /// and paying.
        /// </summary>
        private bool canDouble;

        private double shownIncome;
        private double ShownIncome { get => shownIncome;
            set
            {
                // The score sound plays only when the formatted text changes, so tween steps that
                // leave the visible number unchanged stay silent.
                string res = value.ToFormatNumberFarm();
                if (res != resString)
                    Sounds.Play(soundScoreUp);

                shownIncome = value;
                resString = res;
                val.SetText(resString);
            }
        }
        /// <summary>
        /// Update shows live income until a doubling starts, after which the tween owns the label
        /// until the window is shown again.
        /// </summary>
        private bool actuateVal = true;
        private string resString = "";

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            btnAction.onClick.AddListener(Action);
        }

        protected override void AfterShow(params object[] parameters)
        {
            base.AfterShow(parameters);

            actuateVal = true;
            // Writes the label directly rather than through ShownIncome, so showing the window
            // makes no sound.
            val.SetText(Farm.CurrentTotalReadyIncome.ToFormatNumberFarm());
            UpdateUI();
        }

        private void UpdateUI()
        {
            // Doubling is offered once the daily timer has run out (Left at 0 or below). The
            // button turns yellow for doubling and green for collecting.
            canDouble = Farm.Reference.TimeDailyDouble.Left <= 0;
            buttonBgr.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/button_square_" + (canDouble ? "yellow" : "green"));
            buttonText.SetText((canDouble ? "idleResult_double" : "idleResult_collect").Translate());
        }

        private void Update()
        {
            if (!Application.isPlaying)
                return;

            if (actuateVal)
                val.SetText(Farm.CurrentTotalReadyIncome.ToFormatNumberFarm());
        }

        private void Action()
        {
            if (!canDouble)
            {
                Close();
                return;
            }

            // If the price check fails, the flow falls through to the failure branch and opens the
            // ad error page.
            if (Farm.Reference.DailyDoublePrice.Check(Payer))
            {
                Farm.Reference.DailyDoublePrice.Pay(Payer, OnAdsComplete);
                return;
            }

            OnAdsComplete(false);
        }

        private void OnAdsComplete(bool complete)
        {
            if (complete)
            {
                actuateVal = false;
                // The target is taken before the timer and slot data change, so the tween runs
                // from the current income to exactly twice that amount.
                double newVal = Farm.CurrentTotalReadyIncome * 2;
                Farm.Reference.TimeDailyDouble.Update();
                ShownIncome = Farm.CurrentTotalReadyIncome;

                string tween = DOTween.To
                (
                    () => ShownIncome,
                    x => ShownIncome = x,
                    newVal,
                    2.5f
                );

                DOTween.SetEase(tween, Ease.OutCubic);
                DOTween.OnComplete(tween, () =>
                {
                    UpdateUI();
                });

                // The doubling is applied to slot data while the tween is still running. UpdateUI
                // runs now and again when the tween ends.
                GetDatas<DataSlotsFarm>(ReferenceType.Slots).DailyDoubleIncome();
                UpdateUI();
            }
            else
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.AdsError);
            }
        }
    }
}

/*
 * Main farm background window. Init wires the screen scaling, the silo, chain and rain bonus hooks
 * once during play. After that, Reaction drives the harvest cycle: ToHarvest resets the cart and
 * the counter, HarvestAnimation flies each plant into the cart, and SlotHarvested counts finished
 * slots until every opened slot is done. A once-per-second tick keeps the farm timers, chain ads,
 * quests and total play time moving. The rain and ambient loops are swapped whenever the rain time
 * bonus changes.
 */
using System.Collections.Generic;
using CyreLor.FARM;
using CyreLor.UI.BUILDING;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowBackground : Window
    {
        [SerializeField]
        private RectTransform cartParent = null;
        [SerializeField]
        private RectTransform tractor = null;
        [SerializeField]
        private Button btnSilo = null;
        [SerializeField]
        private Image cartIcon = null;
        [SerializeField]
        private Image siloMoneyIcon = null;
        [SerializeField]
        private Image siloIcon = null;

        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI, SoundMixer.Effect)]
        private int cartReached = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI, SoundMixer.Effect)]
        private int cartDeparture = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI, SoundMixer.Effect)]
        private int cartArrival = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.Engine)]
        private int soundRain = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI, SoundMixer.Engine)]
        private int soundAmbient = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI)]
        private int soundSiloFall = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI)]
        private int soundSiloBounce = -1;
        [SerializeField]
        [SoundMixerSelector(SoundMixer.UI)]
        private int soundSiloBoxOpen = -1;

        [SerializeField]
        private ReferenceGetter totalTime = null;
        [SerializeField]
        private ReferenceGetter chainAdsTime = null;
        [SerializeField]
        private Button btnChain = null;
        [SerializeField]
        private List<RectTransform> toHide = new List<RectTransform>();

        /// <summary>
        /// Silos data is fetched in Init, and its events toggle the money icon and refresh the silo
        /// art.
        /// </summary>
        private DataSilos silos;
        /// <summary>
        /// Counts successful slot harvests since the last ToHarvest and is compared against
        /// Farm.OpenedSlots.
        /// </summary>
        private int harvestedSlots;

        private DataTimeBonus bonusRain;
        private AudioSource sourceRain;
        private AudioSource sourceMain;

        /// <summary>
        /// Stays true until the first plant of a harvest lands, so the cart switches to its full
        /// sprite only once per harvest.
        /// </summary>
        private bool firstHarvestAnimation = true;

        private DataFarm farm;
        /// <summary>
        /// Fetches the farm data on first access and caches it for every later read.
        /// </summary>
        private DataFarm Farm
        {
            get
            {
                if (farm == null)
                    farm = GetDatas<DataFarm>(ReferenceType.Farm);

                return farm;
            }
        }

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            // Update1s is invoked by name as a string, so renaming that method stops the tick
            // without any compile error.
            InvokeRepeating("Update1s", 0, 1);

            // Keeps the screen from dimming while the farm is open.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Scales the window up when the screen is taller than the reference shape. For
            // example, a 1080x1920 reference, a 1080x2400 screen and a background height of 2100
            // give resCoef 1, offset_y 180 and scale 2400/2100 ≈ 1.14. Any result below 1 is
            // clamped to 1, so the window never shrinks.
            float refRatio = UI.ReferencedResolution.x / UI.ReferencedResolution.y;
            float currRatio = (float)Screen.width / (float)Screen.height;
            if (refRatio / currRatio > Mathf.Epsilon)
            {
                float scale = 1;
                float resCoef = UI.ReferencedResolution.x / Screen.width;

                int offset_y = (int)(GetDatas<DataFarm>(ReferenceType.Farm).Reference.BackgroundSize.y - UI.ReferencedResolution.y);

                scale = Screen.height / (UI.ReferencedResolution.y / resCoef + offset_y / resCoef);
                if (scale < 1)
                    scale = 1;

                transform.localScale = new Vector3(scale, scale, 1);
            }

            // Once the silo has been received, the listed elements are hidden in this window from
            // the start.
            if (Farm.Silos.SiloReceived)
                for (int i = 0; i < toHide.Count; i++)
                    toHide[i].gameObject.SetActive(false);

            // The chain button unlocks after tutorial step 12; Reaction enables it if that step
            // completes while the window is open.
            btnChain.interactable = Farm.Tutorial.Step > 12;
            btnChain.onClick.AddListener(() => StaticType.UI.Reaction(Message.RequestPage, Page.Chain));

            // Before the silo is received, its icon is drawn at 70% and the button sits at y 200.
            // Afterwards the icon is full size and the button sits at y -940.
            siloIcon.transform.localScale = Farm.Silos.SiloReceived ? Vector3.one : new Vector3(0.7f, 0.7f, 1);
            btnSilo.GetComponent<RectTransform>().anchoredPosition = new Vector2(708, Farm.Silos.SiloReceived ? -940 : 200);
            btnSilo.onClick.AddListener(SiloClicked);

            silos = GetDatas<DataSilos>(ReferenceType.Silos);
            silos.OnIdle += () => siloMoneyIcon.gameObject.SetActive(true);
            silos.OnCollected += () => siloMoneyIcon.gameObject.SetActive(false);
            silos.OnLevelBought += UpdateSiloIcon;
            // Called once directly so the icon matches the current grade before any level purchase
            // fires the event.
            UpdateSiloIcon();

            bonusRain = GetData<DataTimeBonus>(ReferenceType.TimeBonuses, "timeBonuses.rain");
            bonusRain.OnChangedItem += CheckRainBonus;
            // Run once here so the matching loop starts at once, and again on every change to the
            // rain bonus.
            CheckRainBonus();
        }

        private void UpdateSiloIcon()
        {
            // Sprite files are numbered from 1 while grades start at 0, so grade 0 loads the "_1"
            // sprite. The scale grows by 0.04 per grade; for example, grade 5 gives 0.8.
            siloIcon.overrideSprite = ResourcesLoader.Load<Sprite>($"{silos.Reference.SiloIconsPath}_{silos.CurrentGrade + 1}");
            btnSilo.transform.localScale = new Vector3(0.6f + (silos.CurrentGrade / 25f), 0.6f + (silos.CurrentGrade / 25f), 1);
        }

        private void SiloClicked()
        {
            // Clicks are ignored unless the base page is current, so the silo can't open over
            // another window.
            if (Instance<IUI>(StaticType.UI).CurrentPage != Page.Base)
                return;

            if (!Farm.Silos.SiloReceived)
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.SiloReceived);
                return;
            }

            // silos.OnIdle shows the money icon and OnCollected hides it, so its visibility
            // decides whether a click collects money or opens the silo page.
            if (siloMoneyIcon.gameObject.activeSelf)
            {
                StaticType.UI.Reaction(Message.RequestPage, Page.SiloCollect, btnSilo);
                return;
            }

            StaticType.UI.Reaction(Message.RequestPage, Page.Silo);
        }

        private void CheckRainBonus()
        {
            // Only one loop is kept playing. While rain time remains, ambient stops and rain
            // starts; otherwise the reverse happens. A source that is already playing is left
            // running, so repeated checks don't restart it.
            if (bonusRain.Left.current > 0)
            {
                if (sourceMain != null)
                    sourceMain.Stop();

                if (sourceRain == null || !sourceRain.isPlaying)
                    sourceRain = Sounds.Play(soundRain);
            }
            else
            {
                if (sourceRain != null)
                    sourceRain.Stop();

                if (sourceMain == null || !sourceMain.isPlaying)
                    sourceMain = Sounds.Play(soundAmbient);
            }
        }

        public override void Reaction(Message message, params object[] parameters)
        {
            base.Reaction(message, parameters);

            switch (message)
            {
                case Message.TutorialStepComplete:
                    // Completing step 12 unlocks the chain button, matching the Step > 12 check in
                    // Init.
                    if (parameters.Get<long>(0) == 12)
                        btnChain.interactable = true;

                    break;

                case Message.NextSeason:
                    // Parks the tractor back on the window itself and empties the cart for the new
                    // season.
                    tractor.SetParent(rectTransform);
                    tractor.anchoredPosition = new Vector2(-646, -1040);
                    cartIcon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/Cart_Empty");
                    break;

                case Message.ToHarvest:
                    // Resets the first-landing flag and the harvest counter, and moves the tractor
                    // under the cart parent so it carries the incoming plants.
                    firstHarvestAnimation = true;
                    Sounds.Play(cartArrival);
                    harvestedSlots = 0;
                    tractor.SetParent(cartParent);
                    tractor.anchoredPosition = new Vector2(-310, -600);
                    cartIcon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/Cart_Empty");
                    break;

                case Message.HarvestAnimation:
                    HarvestAnimation(parameters.Get<PlantPair>(0));
                    break;

                case Message.SlotHarvested:
                    // Only harvests reported as true are counted. The pre-increment compared with
                    // == raises AllSlotsHarvested and plays the departure sound once, when the
                    // count reaches the opened slot count.
                    if (parameters.Get<bool>(0) && ++harvestedSlots == Farm.OpenedSlots)
                    {
                        StaticType.UI.Event(Message.AllSlotsHarvested);
                        Sounds.Play(cartDeparture);
                    }

                    break;

                case Message.SiloOffer:
                    Sounds.Play(soundSiloFall);
                    break;

                case Message.SiloReceived:
                    // The box opening sound plays half a second after the silo is received.
                    DelayedAction(.5f, () =>
                    {
                        Sounds.Play(soundSiloBoxOpen);
                    }); 
                    break;
            }
        }

        private void HarvestAnimation(PlantPair plant)
        {
            // Reparenting with the world position kept leaves the plant where it is on screen, and
            // SetAsFirstSibling draws it behind the cart's other children.
            plant.Rect.SetParent(cartParent, true);
            plant.Rect.SetAsFirstSibling();

            // Tweens the plant to x 60 and a y taken from 80.GetRnd(), over 0.5 s plus an extra
            // taken from .2f.GetRndF(). The returned string identifies the tween for the ease and
            // completion calls.
            string tween = DOTween.To
            (
                () => plant.Rect.anchoredPosition,
                x => plant.Rect.anchoredPosition = x,
                new Vector2(60, 80.GetRnd()),
                .5f + .2f.GetRndF()
            );

            DOTween.SetEase(tween, Ease.OutCubic);
            // Each landing destroys the plant object and plays the reached sound; only the first
            // landing also fills the cart sprite.
            DOTween.OnComplete(tween, () =>
            {
                if (firstHarvestAnimation)
                {
                    firstHarvestAnimation = false;
                    cartIcon.overrideSprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/Cart_Full");
                }

                Destroy(plant.gameObject);
                Sounds.Play(cartReached);
            });
        }

        /// <summary>
        /// On each tick, refreshes the farm's non-idle timestamp, checks chain ads and quests, and
        /// adds one second to the total time resource.
        /// </summary>
        private void Update1s()
        {
            if (!Application.isPlaying)
                return;

            Farm.UpdateNonIdleTimeStamp();
            Farm.ChainAdsCheck();
            Farm.QuestsCheck(Payer);
            ((DataResource)totalTime.Data).Increment(1);
        }
    }
}

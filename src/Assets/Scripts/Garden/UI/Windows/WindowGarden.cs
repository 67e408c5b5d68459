/*
 * Builds one slot view per farm slot and passes garden mode changes on to them. Init first scales
 * the window so the farm background covers the screen height. It then creates the slots, sorted by
 * reference Order, and stores them in a list. Reaction later forwards GardenModeChanged and
 * GardenPCMModeChanged to every slot in that list, so Init must have run before those messages can
 * reach any slot.
 */
using System.Collections.Generic;
using System.Linq;
using CyreLor.FARM;
using CyreLor.FARM.UI.MB;
using UnityEngine;
using UnityEngine.UI;

namespace CyreLor.UI.FARM
{
    public class WindowGarden : Window
    {
        [SerializeField]
        private RectTransform slotsParent = null;
        [SerializeField]
        private Vector2 elementsSpacing = Vector2.zero;
        [SerializeField]
        private Image plantBgr = null;

        /// <summary>
        /// Filled only by Init, so before Init, or outside play mode, it stays empty and mode
        /// messages reach no slot.
        /// </summary>
        private List<IItemSlot> slots = new List<IItemSlot>();

        protected override void Init()
        {
            if (!Application.isPlaying)
                return;

            base.Init();

            float refRatio = UI.ReferencedResolution.x / UI.ReferencedResolution.y;
            float currRatio = (float)Screen.width / (float)Screen.height;
            // With positive resolutions this ratio is always above epsilon, so scaling runs on
            // every screen.
            if (refRatio / currRatio > Mathf.Epsilon)
            {
                float scale = 1;
                float resCoef = UI.ReferencedResolution.x / Screen.width;

                int offset_y = (int)(GetDatas<DataFarm>(ReferenceType.Farm).Reference.BackgroundSize.y - UI.ReferencedResolution.y);

                // Example: reference 1080x1920, background height 2400 and a 720x1280 screen give
                // resCoef 1.5 and offset_y 480, so scale = 1280 / (1280 + 320) = 0.8, which is
                // then clamped to 1.
                scale = Screen.height / (UI.ReferencedResolution.y / resCoef + offset_y / resCoef);
                if (scale < 1)
                    scale = 1;

                transform.localScale = new Vector3(scale, scale, 1);
            }

            // Slots are created in reference Order, so Slot_0 is the lowest order, whatever the
            // item order in storage.
            List<Data> orderedSlots = GetDatas<DataSlotsFarm>(ReferenceType.Slots).Items.OrderBy(x => ((DataSlotFarm)x).Reference.Order).ToList();
            for (int i = 0; i < orderedSlots.Count; i++)
            {
                IItemSlot slot = (IItemSlot)UIItemType.ItemSlot.Create(slotsParent, orderedSlots[i]);
                slot.Rect.gameObject.name = "Slot_" + i;
                // Each slot is placed at its configured position; elementsSpacing is not used for
                // layout.
                slot.Rect.anchoredPosition = ((ReferenceSlotFarm)orderedSlots[i].Reference).Position;
                slots.Add(slot);
            }
        }

        public override void Reaction(Message message, params object[] parameters)
        {
            base.Reaction(message, parameters);

            switch (message)
            {
                case Message.GardenModeChanged:
                    for (int i = 0; i < slots.Count; i++)
                        slots[i].ChangeMode(parameters.Get<GardenMode>(0));

                    // The plant background shows only in AddPlants mode.
                    plantBgr.gameObject.SetActive(parameters.Get<GardenMode>(0) == GardenMode.AddPlants);
                    break;
                // Unlike the garden mode, a plant count mode change leaves the plant background as
                // it is.
                case Message.GardenPCMModeChanged:
                    for (int i = 0; i < slots.Count; i++)
                        slots[i].ChangePCMMode(parameters.Get<PlantCountMode>(0));

                    break;
            }
        }
    }
}

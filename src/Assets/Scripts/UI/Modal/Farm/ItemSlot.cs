using CyreLor.FARM;
using CyreLor.FARM.UI.MB;
using UnityEngine;
using TMPro;

namespace CyreLor.UI.FARM
{
	public interface IItemSlot : IUIItemRect
	{
		void ChangeMode(GardenMode mode);
		void ChangePCMMode(PlantCountMode mode);
	}

	/// <summary>
	/// A garden slot: passes the garden's modes to its slot, accrues the slot's income each frame
	/// and shows its state and ready income.
	/// </summary>
	public class ItemSlot : UIBase, IItemSlot
	{
		[SerializeField] TextMeshProUGUI income;

		DataSlotFarm slot;

		public RectTransform Rect { get { return GetComponent<RectTransform>(); } }

		public void Initialize(params object[] parameters)
		{
			slot = parameters.Get<DataSlotFarm>(0);
		}

		public void ChangeMode(GardenMode mode)
		{
			slot.ChangeMode(mode);
		}

		public void ChangePCMMode(PlantCountMode mode)
		{
			slot.ToggleProperState(Payer, (long)mode);
		}

		private void Update()
		{
			if (slot.IsFilled)
				slot.UpdateIncome();

			income.SetText(slot.State + " " + slot.IncomeReady.ToFormatNumberFarm());
		}
	}
}

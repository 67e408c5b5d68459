/*
 * Shows one quest row: its description, the first grade's two reward amounts, a progress bar and a
 * countdown from the farm's quest timers. Initialize stores the row index and quest, rewires the
 * collect button and draws everything once. Update then runs every frame to refresh the timer. It
 * redraws the layout only when the quest's state differs from lastState.
 */
using System;
using CyreLor.FARM;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CyreLor.UI.FARM
{
	public class ItemQuest : UIBase, IUIItemRect
	{

		//UI
		[SerializeField] Image bgr;
		[SerializeField] Image icon;

		[SerializeField] TextMeshProUGUI text;
		[SerializeField] TextMeshProUGUI val1;
		[SerializeField] TextMeshProUGUI val2;
		[SerializeField] TextMeshProUGUI barValue;
		[SerializeField] TextMeshProUGUI time;

		[SerializeField] Image prize1;
		[SerializeField] Image prize2;

		[SerializeField] Image bar;

		[SerializeField] Button buttonAction;

		[SerializeField]
		RectTransform prizeParent;

		[SerializeField]
		RectTransform fillParent;

		int index;
		bool isActive;

		DataQuestFarm quest;
		QuestState lastState;

		DataFarm farm;
		/// <summary>
		/// Looked up once and cached; Update reads its QuestTimes by this row's index.
		/// </summary>
		DataFarm Farm { get { if (farm == null) { farm = GetDatas<DataFarm>(ReferenceType.Farm); } return farm; } }



		RectTransform rect;

		public UIItemType ItemType => UIItemType.ItemQuest;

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
			index = parameters.Get<int>(0);
			quest = parameters.Get<DataQuestFarm>(0);
			buttonAction.onClick.RemoveAllListeners();
			buttonAction.onClick.AddListener(() =>
			{
				if (quest != null)
					quest.Collect(Payer);
			});
			// With no quest the button collects nothing and nothing else is drawn.
			if (quest == null)
				return;

			int count = 0;
			string textVal = (quest.Reference.Id + ".text").Translate();
			switch (quest.Reference.Id)
			{
				case "quests.market":

					// The market text names the sales the quest asks for.
					count = (int)quest.Reference.Grades.Items[0].Amount;
					textVal = string.Format(textVal, ExtensionMethods.GetLocatizedInclination(count, "count", true));
					break;


			}
			text.SetText(textVal);

			// Only the first grade is shown, and it must hold at least two rewards for val1 and
			// val2.
			ReferenceQuestGrade grade = quest.Reference.Grades.Items[0];

			val1.SetText("x " + grade.Rewards.Items[0].Amount.ToString());
			val2.SetText("x " + grade.Rewards.Items[1].Amount.ToString());

			// The label caps progress at the goal, so goal 10 with amount 14 shows "10/10". The
			// fill gets the raw ratio 1.4, which Unity's Image clamps to 1.
			barValue.SetText(Math.Min(grade.Amount, quest.Amount) + "/" + grade.Amount);

			bar.fillAmount = (float)(quest.Amount / grade.Amount);

			bgr.sprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/button_square_" + (quest.State == QuestState.Completed ? "green" : "blue"));
			// Forced so the layout is drawn even when the state equals lastState's default value.
			UpdateUI(true);

			
		}

		/// <summary>
		/// A Collected quest hides its icon, prizes, bar and button and lowers the text to y 10.
		/// The button is clickable only when Completed. The background is green for Completed, blue
		/// for Incompleted and white otherwise.
		/// </summary>
		private void UpdateUI(bool force = false)
		{

			if (lastState == quest.State && !force)
				return;

			lastState = quest.State;
			text.rectTransform.anchoredPosition = new Vector3(text.rectTransform.anchoredPosition.x, quest.State == QuestState.Collected ? 10 : 30);

			icon.gameObject.SetActive(quest.State != QuestState.Collected);
			prizeParent.gameObject.SetActive(quest.State != QuestState.Collected);
			fillParent.gameObject.SetActive(quest.State != QuestState.Collected);
			buttonAction.gameObject.SetActive(quest.State != QuestState.Collected);
			buttonAction.interactable = (quest.State == QuestState.Completed);
			bgr.sprite = ResourcesLoader.Load<Sprite>("UI/Icons/Elements/button_square_" + (quest.State == QuestState.Completed ? "green" : (quest.State == QuestState.Incompleted ? "blue" : "white")));

		}

		private void Update()
		{
			if (!Application.isPlaying)
				return;

			// Runs even without a quest, showing this row's timer as whole seconds.
			time.SetText(((int)Farm.QuestTimes[index].Left).GetTimeString(3, true, false, false, false, false, false));

			if (quest != null)
				UpdateUI();

		}
		public void Move(int index)
		{
		}
	}
}

/*
 * Farm loot box that, when bought, draws a weighted reward and opens the UI box with the resulting
 * plant, while a reward only adds to the shared loot-box stock. Serialization passes straight
 * through to the base type.
 */
using System.Collections.Generic;

namespace CyreLor.FARM
{
	[UnityEngine.SerializeField]
	public class DataLootBoxFarm : DataLootBox
	{
		[UnityEngine.SerializeField]
		int count;

		public int Count { get { return count; } }

		public new ReferenceLootBox Reference { get { return base.Reference; } }

		public DataLootBoxFarm(string id, IReference reference) : base(id, reference) { }
		public DataLootBoxFarm(Dictionary<string, object> data) : base(data) { }

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
		}

		public override Dictionary<string, object> Serialize()
		{
			return base.Serialize();
		}

		public override bool Buy(IPayer payer, bool ads, System.Action<bool> callback)
		{
			// Only the common box takes one from the shared stock; any other id opens without
			// decrementing it.
			if(ReferenceId == "lootBox.common")
				ExtensionsBase.GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox).AddLootBoxes(-1);

			var rewardWeight = Reference.Rewards.GetOne();
			// Two-stage draw: the first pick's ResourceId is itself a loot box id, and that box's
			// own reward table yields the plant id used next.
			rewardWeight = ExtensionsBase.GetData<DataLootBoxFarm>(ReferenceType.LootBox, rewardWeight.ResourceId).Reference.Rewards.GetOne();
			var plant = ExtensionsBase.GetData<DataPlant>(ReferenceType.Plants, rewardWeight.ResourceId);

			ExtensionsBase.Event(StaticType.UI, Message.OpenBox, new object[] { plant, this });

			return true;
		}

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			ExtensionsBase.GetDatas<DataLootBoxesFarm>(ReferenceType.LootBox).AddLootBoxes(count);
			return true;
		}
	}
}

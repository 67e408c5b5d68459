/*
 * Farm quest that adds a completed counter to the base quest, saved and loaded under the key
 * completed.
 */
using System.Collections.Generic;

namespace CyreLor.FARM
{
	public class DataQuestFarm : DataQuest
	{
		long completed;

		public long Completed { get { return completed; } }

		public new ReferenceQuestResource Reference { get { return base.Reference; } }

		public DataQuestFarm(string id, IReference reference) : base(id, reference)
		{
		}

		public DataQuestFarm(Dictionary<string, object> data) : base(data) { }

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["completed"] = completed;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			completed = ExtensionsBase.Extract<long>(data, "completed");
		}
	}
}

/*
 * Keeps a bonus's bought grade, prices the next grade and saves the grade with the data.
 */
using System.Collections.Generic;

namespace CyreLor.FARM
{
	/// <summary>A permanent bonus bought grade by grade; grade 0 is the bonus not bought.</summary>
	public class DataBonusFarm : Data
	{
		int grade;

		public new ReferenceBonus Reference { get { return (ReferenceBonus)base.Reference; } }

		public int Grade { get { return grade; } }
		/// <summary>
		/// Grades item 0 stands for not bought, so a new bonus reads the first item.
		/// </summary>
		public ReferenceGrade CurrentGrade { get { return Reference.Grades.Items[grade]; } }

		public DataBonusFarm(string id, IReference reference) : base(id, reference) { }
		public DataBonusFarm(Dictionary<string, object> data) : base(data) { }

		protected override IPrice BuyPrice(bool ads)
		{
			// Returns the next grade's price: at grade 2 the buy costs Items[3].Price.
			return Reference.Grades.Items[grade + 1].Price;
		}

		public override bool Reward(IPrice price, IPayer payer, long count = 1)
		{
			// Price and payer are ignored; count grades are added at once and the reward always
			// reports success.
			grade += (int)count;
			Send();
			return true;
		}

		public override Dictionary<string, object> Serialize()
		{
			var HashData = base.Serialize();
			HashData["grade"] = grade;
			return HashData;
		}

		public override void Deserealize(Dictionary<string, object> data)
		{
			base.Deserealize(data);
			grade = data.Extract<int>("grade");
		}
	}
}

namespace CyreLor.FARM
{
	public enum SlotState { Disabled, Enabled, Normal, PlantOff, PlantOffPrice, PlantOffNoPrice }

	public enum IdleIncomeCollectType { Normal, Ads }

	/// <summary>How many seeds one tap adds.</summary>
	public enum PlantCountMode { One = 1, Ten = 10, Hundred = 100 }
}

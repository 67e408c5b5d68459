/*
 * Names the keys the game runs on: reference and collection types, the registered statics,
 * messages between subscribers, setting names, quest states and sound groups. ReferenceType's
 * member names must match the References fields and the save file's keys, since both are looked up
 * by name.
 */
namespace CyreLor
{
	public enum ReferenceType { Resources, Bools, Plants, PermatentBonuses, TimeBonuses, Slots, Farm, LootBox, Silos, Quests, TimeWarps, Actions, Purchases, Tutorial, Shop }

	public enum StaticType { UI, ProfileCommon, Analytics, Coroutines }

	public enum Message
	{
		RequestPage, SetStartPage, ProfileLoaded, OpenBox, NextSeason, GardenModeChanged, GardenPCMModeChanged,
		TutorialStepComplete, ToHarvest, HarvestAnimation, SlotHarvested, AllSlotsHarvested, SiloOffer, SiloReceived
	}

	public enum SettingName { Count, Mass, Earning, Reduction, Duration }

	public enum QuestState { Incompleted, Completed, Collected }

	public enum SoundMixer { UI, Effect, Engine }
}

namespace CyreLor.UI
{
	public enum Page { Loading, PrivacyPolicy, Base, Chain, Silo, SiloReceived, SiloCollect, Sun, AdsError, BonusSun, BonusCloud, IdleResult, Shop, Crops }

	/// <summary>Each member names its item's prefab and class.</summary>
	public enum UIItemType { ItemSlot, ItemPopup, ItemQuest, ItemShop, ItemSilo }
}

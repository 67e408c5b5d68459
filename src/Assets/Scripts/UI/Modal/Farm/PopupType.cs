/*
 * Names the kinds of farm popups, one value per kind.
 */
namespace CyreLor.UI.FARM
{
	public enum PopupType { Box, Gold, Seeds, Gems, Permanent, Plants, TimeWarp, Interval, Profits, Purchase }
}

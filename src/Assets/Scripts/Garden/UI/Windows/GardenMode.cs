/*
 * Garden modes: collecting income or adding plants to slots.
 */
namespace CyreLor.FARM.UI.MB
{
    public enum GardenMode
    {
        Income,
        AddPlants
    }
}

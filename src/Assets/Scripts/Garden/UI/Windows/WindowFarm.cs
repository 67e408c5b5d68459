/*
 * Base for farm windows, giving them the farm data collection.
 */
using CyreLor.FARM;

namespace CyreLor.UI.FARM
{
    public class WindowFarm : Window
    {
        protected DataFarm Farm
        {
            get { return GetDatas<DataFarm>(ReferenceType.Farm); }
        }
    }
}

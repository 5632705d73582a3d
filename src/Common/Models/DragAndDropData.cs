/*
 * Pairs the dragged UserMainShedulerPOCO item (StartItem) with the item it is dropped on
 * (DestinationItem).
 */
using welbeTra.Core.Common.Models.POCO;

namespace welbeTra.Core.Common.Models
{
    public class DragAndDropData
    {
        public UserMainShedulerPOCO StartItem;
        public UserMainShedulerPOCO DestinationItem;
    }
}

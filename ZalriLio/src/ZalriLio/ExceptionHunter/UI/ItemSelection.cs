/*
 * Carries a list of dropdown items together with the chosen item. The list reference is stored
 * without copying, so later changes to the caller's list show through ItemList.
 */
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.UI
{
    internal class ItemSelection
    {
        private readonly IList<DropdownItem> _items;
        private readonly DropdownItem _selectedItem;

        internal ItemSelection(IList<DropdownItem> items, DropdownItem selectedItem )
        {
            _items = items;
            _selectedItem = selectedItem;
        }

        internal IList<DropdownItem> ItemList
        {
            get { return _items; }
        }

        internal DropdownItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
        }
    }


}

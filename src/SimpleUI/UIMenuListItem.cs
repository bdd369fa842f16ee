using System.Collections.Generic;

namespace SimpleUI
{
    /// <summary>
    /// An item choosing one entry of a list; left and right step through it, wrapping at its ends
    /// </summary>
    public class UIMenuListItem : UIMenuItem
    {
        /// <summary>
        /// The entries to choose from
        /// </summary>
        private List<object> _items;

        /// <summary>
        /// The index of the chosen entry
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// Creates a new list item showing the first entry
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="description">The description for this item</param>
        /// <param name="items">The entries to choose from</param>
        public UIMenuListItem(string text, string description, List<object> items)
            : base(text, description)
        {
            _items = items;
            SelectedIndex = 0;
        }

        /// <summary>
        /// Gets or sets the index of the chosen entry; setting it also sets Value to that entry
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                Value = _items[value];
            }
        }

        /// <summary>
        /// Steps one entry in the direction, wrapping at the list's ends
        /// </summary>
        internal void Step(UIMenu.Direction direction)
        {
            int step = direction == UIMenu.Direction.Left ? -1 : 1;
            SelectedIndex = (_selectedIndex + step + _items.Count) % _items.Count;
        }
    }
}

namespace SimpleUI
{
    /// <summary>
    /// A item that is binded to another item (example: make something global in all sub menus like Spawned Vehicles)
    /// </summary>
    public class BindedItem
    {
        /// <summary>
        /// The items binded submenu
        /// </summary>
        private UIMenu _menu = null;

        /// <summary>
        /// The item that is beeing binded to it
        /// </summary>
        private UIMenuItem _item = null;

        /// <summary>
        /// Gets or sets the menu against which the item is being binded
        /// </summary>
        public UIMenu BindedSubmenu
        {
            // A plain holder with no link between the two sides. Both start null, and either can
            // be set or left null on its own.
            get { return this._menu; }
            set { this._menu = value; }
        }

        /// <summary>
        /// Gets or sets the menu item the one which is being binded to the submenu
        /// </summary>
        public UIMenuItem BindedItemToSubmenu
        {
            get { return this._item; }
            set { this._item = value; }
        }
    }
}

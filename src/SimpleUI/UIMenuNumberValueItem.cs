namespace SimpleUI
{
    /// <summary>
    /// An item holding a number, shown as "&lt; value &gt;" and changed with left and right
    /// </summary>
    public class UIMenuNumberValueItem : UIMenuItem
    {
        /// <summary>
        /// Creates a new number item
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="value">The number</param>
        public UIMenuNumberValueItem(string text, object value)
            : base(text, value)
        {
        }

        /// <summary>
        /// Creates a new number item with a description
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="value">The number</param>
        /// <param name="description">The description for this item</param>
        public UIMenuNumberValueItem(string text, object value, string description)
            : base(text, value, description)
        {
        }
    }
}

using System.Drawing;

namespace SimpleUI
{
    /// <summary>
    /// A menu row: a text, an optional description and an optional value shown at the right
    /// </summary>
    public class UIMenuItem
    {
        /// <summary>
        /// Space between the row's edges and its texts
        /// </summary>
        private const float textMargin = 0.006f;

        /// <summary>
        /// False while the menu has disabled this item: it is drawn dimmed and raises no event
        /// </summary>
        internal bool Enabled = true;

        /// <summary>
        /// True for an entry that opens a submenu and shows MenuPool.SubmenuItemIndication
        /// </summary>
        internal bool ShowsSubmenuIndication = false;

        /// <summary>
        /// Creates a new item
        /// </summary>
        /// <param name="text">The text to use</param>
        public UIMenuItem(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Creates a new item with a description
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="description">The description for this item</param>
        public UIMenuItem(string text, string description)
        {
            Text = text;
            Description = description;
        }

        /// <summary>
        /// Creates a new item with a value (a number, a bool or a list entry)
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="value">The value shown at the right</param>
        public UIMenuItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        /// <summary>
        /// Creates a new item with a value and a description
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="value">The value shown at the right</param>
        /// <param name="description">The description for this item</param>
        public UIMenuItem(string text, object value, string description)
        {
            Text = text;
            Value = value;
            Description = description;
        }

        /// <summary>
        /// The item's text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The description shown below the menu while the item is selected
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The item's value: a number, a bool (a toggle) or a list entry
        /// </summary>
        public object Value { get; set; }

        #region Public methods

        /// <summary>
        /// Draws this item's row on a <see cref="UIMenu"/>
        /// </summary>
        /// <param name="sourceMenu"></param>
        public virtual void Draw(UIMenu sourceMenu)
        {
            bool selected = sourceMenu.UIMenuItemList.IndexOf(this) == sourceMenu.SelectedIndex;
            Color boxColor = selected ? sourceMenu.HighlightedBoxColor : sourceMenu.DefaultBoxColor;
            Color textColor = selected ? sourceMenu.HighlightedItemTextColor : sourceMenu.DefaultTextColor;
            // Dimmed: the text keeps its colour but at a third of its opacity.
            int textAlpha = Enabled ? textColor.A : textColor.A / 3;
            float yOffset = sourceMenu.YPosBasedOnScroll * sourceMenu.posMultiplier;

            sourceMenu.DrawRectangle(sourceMenu.xPosBG, sourceMenu.yPosItemBG + yOffset, sourceMenu.MenuBGWidth,
                sourceMenu.heightItemBG, boxColor.R, boxColor.G, boxColor.B, boxColor.A);

            sourceMenu.DrawCustomText(Text, sourceMenu.ItemTextFontSize, sourceMenu.ItemTextFontType,
                textColor.R, textColor.G, textColor.B, textAlpha,
                sourceMenu.xPosBG - sourceMenu.MenuBGWidth / 2 + textMargin, sourceMenu.yPosItem + yOffset,
                UIMenu.TextJustification.Left, false);

            string valueText = GetValueText(sourceMenu);
            if (valueText != null)
            {
                sourceMenu.DrawCustomText(valueText, sourceMenu.ItemTextFontSize, sourceMenu.ItemTextFontType,
                    textColor.R, textColor.G, textColor.B, textAlpha,
                    sourceMenu.xPosBG + sourceMenu.MenuBGWidth / 2 - textMargin, sourceMenu.yPosItem + yOffset,
                    UIMenu.TextJustification.Right, false);
            }
        }

        #endregion

        /// <summary>
        /// The text shown at the right of the row, or null for none
        /// </summary>
        private string GetValueText(UIMenu sourceMenu)
        {
            if (ShowsSubmenuIndication)
            {
                return sourceMenu.Pool.SubmenuItemIndication;
            }

            if (Value == null)
            {
                return null;
            }

            if (Value is bool)
            {
                return (bool)Value ? "ON" : "OFF";
            }

            if (this is UIMenuNumberValueItem || this is UIMenuListItem)
            {
                return "< " + Value + " >";
            }

            return Value.ToString();
        }
    }
}

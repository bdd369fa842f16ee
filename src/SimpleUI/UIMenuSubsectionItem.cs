/*
 * A heading row in a UIMenu that cannot stay selected. When the selection lands on it, it pushes
 * the selection on in the direction the user is moving, so navigation skips over it. It always
 * draws centred text over a box in the menu's subsection colours.
 */
using GTA;

namespace SimpleUI
{
    /// <summary>
    /// A subsection item
    /// </summary>
    public class UIMenuSubsectionItem : UIMenuItem
    {
        /// <summary>
        /// Creates a new subsection
        /// </summary>
        /// <param name="text">The text to use</param>
        public UIMenuSubsectionItem(string text)
            : base(text)
        {
            Text = text;
        }

        /// <summary>
        /// Creates a new subsection
        /// </summary>
        /// <param name="text">The text to use</param>
        /// <param name="description">The description for this item</param>
        public UIMenuSubsectionItem(string text, string description)
            : base(text, description)
        {
            Text = text;
            Description = description;
        }

        #region Public methods

        /// <summary>
        /// Draws this item on a <see cref="UIMenu"/>
        /// </summary>
        /// <param name="sourceMenu"></param>
        public override void Draw(UIMenu sourceMenu)
        {
            // Finds its own position so it can compare it with the menu's selection.
            var index = sourceMenu.UIMenuItemList.IndexOf(this);
            if (index == sourceMenu.SelectedIndex)
            {
                // Anything other than holding up, such as arriving by moving down or on first
                // open, pushes the selection downward.
                if (sourceMenu.IsHoldingUp())
                {
                    sourceMenu.MoveUp();
                }
                else
                {
                    sourceMenu.MoveDown();
                }

                // Both branches draw the same thing, so a subsection never shows a highlighted
                // state. The vertical position is the item base plus YPosBasedOnScroll times
                // posMultiplier.
                sourceMenu.DrawCustomText(Text, sourceMenu.ItemTextFontSize, sourceMenu.ItemTextFontType,
                    sourceMenu.SubsectionDefaultTextColor.R, sourceMenu.SubsectionDefaultTextColor.G,
                    sourceMenu.SubsectionDefaultTextColor.B, sourceMenu.SubsectionDefaultTextColor.A, sourceMenu.xPosBG,
                    sourceMenu.yPosItem + (sourceMenu.YPosBasedOnScroll * sourceMenu.posMultiplier),
                    UIMenu.TextJustification.Center, false);

                // The box uses the background x and width, and the item background y with the same
                // scroll offset as the text.
                sourceMenu.DrawRectangle(sourceMenu.xPosBG, sourceMenu.yPosItemBG + (sourceMenu.YPosBasedOnScroll * sourceMenu.posMultiplier), sourceMenu.MenuBGWidth,
                    sourceMenu.heightItemBG, sourceMenu.SubsectionDefaultBoxColor.R, sourceMenu.SubsectionDefaultBoxColor.G,
                    sourceMenu.SubsectionDefaultBoxColor.B, sourceMenu.SubsectionDefaultBoxColor.A);
            }
            else
            {
                sourceMenu.DrawCustomText(Text, sourceMenu.ItemTextFontSize, sourceMenu.ItemTextFontType,
                    sourceMenu.SubsectionDefaultTextColor.R, sourceMenu.SubsectionDefaultTextColor.G,
                    sourceMenu.SubsectionDefaultTextColor.B, sourceMenu.SubsectionDefaultTextColor.A, sourceMenu.xPosBG,
                    sourceMenu.yPosItem + (sourceMenu.YPosBasedOnScroll * sourceMenu.posMultiplier),
                    UIMenu.TextJustification.Center, false);

                sourceMenu.DrawRectangle(sourceMenu.xPosBG, sourceMenu.yPosItemBG + (sourceMenu.YPosBasedOnScroll * sourceMenu.posMultiplier), sourceMenu.MenuBGWidth,
                    sourceMenu.heightItemBG, sourceMenu.SubsectionDefaultBoxColor.R, sourceMenu.SubsectionDefaultBoxColor.G,
                    sourceMenu.SubsectionDefaultBoxColor.B, sourceMenu.SubsectionDefaultBoxColor.A);
            }
        }

        #endregion
    }
}

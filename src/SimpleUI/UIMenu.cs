using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace SimpleUI
{
    /// <summary>
    /// A menu: a title box, a scrolling page of items and the selected item's description
    /// </summary>
    public class UIMenu
    {
        /// <summary>
        /// Left or right, as pressed on an item
        /// </summary>
        public enum Direction
        {
            Left,
            Right
        }

        /// <summary>
        /// Where a text is aligned to its x position
        /// </summary>
        public enum TextJustification
        {
            Left,
            Center,
            Right
        }

        /// <summary>
        /// Rows drawn at once; further items scroll into view
        /// </summary>
        private const int maxItemsOnScreen = 12;

        /// <summary>
        /// Title box centre and height, title text top and size, underline height
        /// </summary>
        private const float yPosTitleBG = 0.07f;
        private const float heightTitleBG = 0.08f;
        private const float yPosTitleText = 0.045f;
        private const float titleFontSize = 0.8f;
        private const float heightTitleUnderline = 0.004f;

        /// <summary>
        /// Description box: gap above it, inner margin, line height, text size and characters per line
        /// </summary>
        private const float descriptionGap = 0.005f;
        private const float descriptionMargin = 0.006f;
        private const float descriptionLineHeight = 0.025f;
        private const float descriptionFontSize = 0.3f;
        private const int descriptionMaxCharacters = 45;

        /// <summary>
        /// The menu's title
        /// </summary>
        private string _title;

        /// <summary>
        /// Index of the first item on the page
        /// </summary>
        private int _scrollStart = 0;

        /// <summary>
        /// True while a held key repeats, so the Control*Value methods use their fastStep
        /// </summary>
        private bool _isRepeating = false;

        /// <summary>
        /// Creates a new menu
        /// </summary>
        /// <param name="title">The title shown above the items</param>
        public UIMenu(string title)
        {
            _title = title;
        }

        #region Colours

        public Color TitleColor { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color TitleBackgroundColor { get; set; } = Color.FromArgb(240, 0, 0, 0);
        public Color TitleUnderlineColor { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color DefaultBoxColor { get; set; } = Color.FromArgb(160, 0, 0, 0);
        public Color DefaultTextColor { get; set; } = Color.FromArgb(230, 255, 255, 255);
        public Color HighlightedBoxColor { get; set; } = Color.FromArgb(160, 70, 110, 200);
        public Color HighlightedItemTextColor { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color DescriptionBoxColor { get; set; } = Color.FromArgb(255, 0, 0, 0);
        public Color DescriptionTextColor { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color SubsectionDefaultBoxColor { get; set; } = Color.FromArgb(160, 0, 0, 0);
        public Color SubsectionDefaultTextColor { get; set; } = Color.FromArgb(180, 255, 255, 255);

        #endregion

        #region Layout

        /// <summary>
        /// Item text size and font
        /// </summary>
        public float ItemTextFontSize = 0.35f;
        public Font ItemTextFontType = Font.ChaletLondon;

        /// <summary>
        /// Horizontal centre and width of the menu
        /// </summary>
        public float xPosBG = 0.13f;
        public float MenuBGWidth = 0.24f;

        /// <summary>
        /// First row: box centre, box height and text top. Row n is posMultiplier * n lower.
        /// </summary>
        public float yPosItemBG = yPosTitleBG + heightTitleBG / 2 + 0.0175f;
        public float heightItemBG = 0.035f;
        public float yPosItem = yPosTitleBG + heightTitleBG / 2 + 0.005f;
        public float posMultiplier = 0.035f;

        /// <summary>
        /// The row on the page that is being drawn (0 for the top row)
        /// </summary>
        public int YPosBasedOnScroll { get; set; }

        #endregion

        /// <summary>
        /// The menu's items, in order
        /// </summary>
        public List<UIMenuItem> UIMenuItemList { get; } = new List<UIMenuItem>();

        /// <summary>
        /// The index of the selected item
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// The pool this menu belongs to
        /// </summary>
        internal MenuPool Pool;

        /// <summary>
        /// The menu that going back returns to; null for a main menu
        /// </summary>
        internal UIMenu ParentMenu;

        /// <summary>
        /// The entries of this menu that open a submenu
        /// </summary>
        internal List<BindedItem> BindedList = new List<BindedItem>();

        #region Events

        public event ItemSelectEvent OnItemSelect;
        public event ItemLeftRightEvent OnItemLeftRight;
        public event MenuOpenEvent OnMenuOpen;
        public event MenuExitEvent OnMenuExit;

        #endregion

        #region Public methods

        /// <summary>
        /// Adds an item at the end of the menu
        /// </summary>
        public void AddMenuItem(UIMenuItem item)
        {
            UIMenuItemList.Add(item);
        }

        /// <summary>
        /// Moves the selection one item up, wrapping to the last
        /// </summary>
        public void MoveUp()
        {
            SelectedIndex--;
            if (SelectedIndex < 0)
            {
                SelectedIndex = UIMenuItemList.Count - 1;
            }
        }

        /// <summary>
        /// Moves the selection one item down, wrapping to the first
        /// </summary>
        public void MoveDown()
        {
            SelectedIndex++;
            if (SelectedIndex >= UIMenuItemList.Count)
            {
                SelectedIndex = 0;
            }
        }

        /// <summary>
        /// True while the up key is held
        /// </summary>
        public bool IsHoldingUp()
        {
            return Game.IsKeyPressed(Keys.Up);
        }

        /// <summary>
        /// Disables every item of the menu
        /// </summary>
        public void DisableAllItems()
        {
            foreach (UIMenuItem item in UIMenuItemList)
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Enables an item again
        /// </summary>
        public void ReenableItem(UIMenuItem item)
        {
            item.Enabled = true;
        }

        /// <summary>
        /// Enables or disables an item
        /// </summary>
        public void SetEnabledItem(UIMenuItem item, bool enabled)
        {
            item.Enabled = enabled;
        }

        /// <summary>
        /// Moves an int one step in the direction and shows it on the item
        /// </summary>
        public void ControlIntValue(ref int value, UIMenuItem item, Direction direction, int step, int fastStep, bool limit, int min, int max)
        {
            int change = _isRepeating ? fastStep : step;
            value += direction == Direction.Left ? -change : change;
            if (limit)
            {
                value = Math.Min(Math.Max(value, min), max);
            }

            item.Value = value;
        }

        /// <summary>
        /// Moves a float one step in the direction, rounds it to decimals and shows it on the item
        /// </summary>
        public void ControlFloatValue(ref float value, UIMenuItem item, Direction direction, float step, float fastStep, int decimals, bool limit, float min, float max)
        {
            float change = _isRepeating ? fastStep : step;
            value += direction == Direction.Left ? -change : change;
            value = (float)Math.Round(value, decimals);
            if (limit)
            {
                value = Math.Min(Math.Max(value, min), max);
            }

            item.Value = value;
        }

        /// <summary>
        /// Flips a bool and shows it on the item
        /// </summary>
        public void ControlBoolValue(ref bool value, UIMenuItem item)
        {
            value = !value;
            item.Value = value;
        }

        /// <summary>
        /// Draws a text with the game's text natives
        /// </summary>
        public void DrawCustomText(string text, float fontSize, Font fontType, int r, int g, int b, int a, float x, float y, TextJustification justify, bool outline)
        {
            Function.Call(Hash.SET_TEXT_FONT, (int)fontType);
            Function.Call(Hash.SET_TEXT_SCALE, 1.0f, fontSize);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, a);
            if (justify == TextJustification.Center)
            {
                Function.Call(Hash.SET_TEXT_CENTRE, true);
            }
            else if (justify == TextJustification.Right)
            {
                // Right-justified text ends at the wrap end.
                Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
                Function.Call(Hash.SET_TEXT_WRAP, 0.0f, x);
            }

            if (outline)
            {
                Function.Call(Hash.SET_TEXT_OUTLINE);
            }

            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0);
        }

        /// <summary>
        /// Draws a box centred on x, y
        /// </summary>
        public void DrawRectangle(float x, float y, float w, float h, int r, int g, int b, int a)
        {
            Function.Call(Hash.DRAW_RECT, x, y, w, h, r, g, b, a);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Takes the colours of another menu
        /// </summary>
        internal void CopyColors(UIMenu source)
        {
            TitleColor = source.TitleColor;
            TitleBackgroundColor = source.TitleBackgroundColor;
            TitleUnderlineColor = source.TitleUnderlineColor;
            DefaultBoxColor = source.DefaultBoxColor;
            DefaultTextColor = source.DefaultTextColor;
            HighlightedBoxColor = source.HighlightedBoxColor;
            HighlightedItemTextColor = source.HighlightedItemTextColor;
            DescriptionBoxColor = source.DescriptionBoxColor;
            DescriptionTextColor = source.DescriptionTextColor;
            SubsectionDefaultBoxColor = source.SubsectionDefaultBoxColor;
            SubsectionDefaultTextColor = source.SubsectionDefaultTextColor;
        }

        /// <summary>
        /// Raises OnItemSelect for the selected item, unless it is disabled
        /// </summary>
        internal void SelectItem()
        {
            UIMenuItem item = UIMenuItemList[SelectedIndex];
            if (item.Enabled)
            {
                OnItemSelect?.Invoke(this, item, SelectedIndex);
            }
        }

        /// <summary>
        /// Changes the selected item: a list item steps first, then OnItemLeftRight is raised.
        /// A disabled item does nothing.
        /// </summary>
        internal void GoLeftRight(Direction direction, bool repeating)
        {
            UIMenuItem item = UIMenuItemList[SelectedIndex];
            if (!item.Enabled)
            {
                return;
            }

            if (item is UIMenuListItem listItem)
            {
                listItem.Step(direction);
            }

            _isRepeating = repeating;
            OnItemLeftRight?.Invoke(this, item, SelectedIndex, direction);
            _isRepeating = false;
        }

        /// <summary>
        /// Raises OnMenuOpen
        /// </summary>
        internal void RaiseMenuOpen()
        {
            OnMenuOpen?.Invoke(this);
        }

        /// <summary>
        /// Raises OnMenuExit
        /// </summary>
        internal void RaiseMenuExit()
        {
            OnMenuExit?.Invoke(this);
        }

        /// <summary>
        /// Draws the title, the page of items around the selection and the description
        /// </summary>
        internal void Draw()
        {
            DrawRectangle(xPosBG, yPosTitleBG, MenuBGWidth, heightTitleBG,
                TitleBackgroundColor.R, TitleBackgroundColor.G, TitleBackgroundColor.B, TitleBackgroundColor.A);
            DrawCustomText(_title, titleFontSize, Font.HouseScript,
                TitleColor.R, TitleColor.G, TitleColor.B, TitleColor.A, xPosBG, yPosTitleText,
                TextJustification.Center, false);
            DrawRectangle(xPosBG, yPosTitleBG + heightTitleBG / 2, MenuBGWidth, heightTitleUnderline,
                TitleUnderlineColor.R, TitleUnderlineColor.G, TitleUnderlineColor.B, TitleUnderlineColor.A);

            // The page follows the selection.
            if (SelectedIndex < _scrollStart)
            {
                _scrollStart = SelectedIndex;
            }
            else if (SelectedIndex >= _scrollStart + maxItemsOnScreen)
            {
                _scrollStart = SelectedIndex - maxItemsOnScreen + 1;
            }

            int end = Math.Min(UIMenuItemList.Count, _scrollStart + maxItemsOnScreen);
            for (int i = _scrollStart; i < end; i++)
            {
                YPosBasedOnScroll = i - _scrollStart;
                UIMenuItemList[i].Draw(this);
            }

            DrawDescription(end - _scrollStart);
        }

        #endregion

        /// <summary>
        /// Draws the selected item's description, wrapped, in its box below the rows
        /// </summary>
        /// <param name="rows">The number of rows drawn</param>
        private void DrawDescription(int rows)
        {
            if (SelectedIndex < 0 || SelectedIndex >= UIMenuItemList.Count)
            {
                return;
            }

            string description = UIMenuItemList[SelectedIndex].Description;
            if (string.IsNullOrEmpty(description))
            {
                return;
            }

            List<string> lines = description.SplitOn(descriptionMaxCharacters);
            float top = yPosItemBG - heightItemBG / 2 + rows * posMultiplier + descriptionGap;
            float height = lines.Count * descriptionLineHeight + 2 * descriptionMargin;

            DrawRectangle(xPosBG, top + height / 2, MenuBGWidth, height,
                DescriptionBoxColor.R, DescriptionBoxColor.G, DescriptionBoxColor.B, DescriptionBoxColor.A);
            for (int i = 0; i < lines.Count; i++)
            {
                DrawCustomText(lines[i], descriptionFontSize, ItemTextFontType,
                    DescriptionTextColor.R, DescriptionTextColor.G, DescriptionTextColor.B, DescriptionTextColor.A,
                    xPosBG - MenuBGWidth / 2 + descriptionMargin, top + descriptionMargin + i * descriptionLineHeight,
                    TextJustification.Left, false);
            }
        }
    }
}

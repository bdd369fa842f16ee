/*
 * Builds one menu with a number item, a subsection header and a colour list, and hands it to a
 * MenuPool. The pool does nothing by itself: each game tick calls ProcessMenus, which reads the
 * arrow, Enter and Back keys and draws the open menu, and F6 opens or closes it. Left and right on
 * an item raise OnItemLeftRight, which updates the value and shows it as a notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.UI;
using SimpleUI;

namespace SimpleUIExample
{
    /// <summary>
    /// F6 toggles a menu: a number, a subsection header and a list. Each change is shown as a notification.
    /// </summary>
    public class ExampleScript : Script
    {
        private MenuPool menuPool;
        private UIMenuNumberValueItem itemNumber;
        private UIMenuListItem itemColour;
        /// <summary>
        /// Backing value of itemNumber, passed by ref so ControlIntValue writes the new value here.
        /// </summary>
        private int number = 5;

        public ExampleScript()
        {
            UIMenu menu = new UIMenu("SimpleUI Example");
            itemNumber = new UIMenuNumberValueItem("Number", number, "Left and right change it from 0 to 10.");
            itemColour = new UIMenuListItem("Colour", "Left and right step through the list.", new List<object> { "Red", "Green", "Blue" });
            menu.AddMenuItem(itemNumber);
            menu.AddMenuItem(new UIMenuSubsectionItem("Header"));
            menu.AddMenuItem(itemColour);
            // Fires only for enabled items, after a list item has already been stepped.
            menu.OnItemLeftRight += OnItemLeftRight;

            menuPool = new MenuPool();
            menuPool.AddMenu(menu);

            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        private void OnItemLeftRight(UIMenu sender, UIMenuItem item, int index, UIMenu.Direction direction)
        {
            if (item == itemNumber)
            {
                // Moves by 1, or by 2 while the key is held and repeating, then clamps to 0..10;
                // from 9, a repeated Right gives 11, clamped to 10.
                sender.ControlIntValue(ref number, item, direction, 1, 2, true, 0, 10);
                Notification.Show("Number: " + number);
            }
            else if (item == itemColour)
            {
                // GoLeftRight has already stepped the list before raising this event.
                Notification.Show("Colour: " + itemColour.Value);
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            menuPool.ProcessMenus();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
            {
                menuPool.OpenCloseLastMenu();
            }
        }
    }
}

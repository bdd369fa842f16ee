/*
 * Builds one menu holding an int, a float, a bool and a list item, and wires its left/right and
 * select events to the menu's value helpers. It then drives the menu by adding and removing keys
 * in StandIn.HeldKeys between ProcessMenus calls. The handlers write into the test's own fields
 * through ref, so tests check both the field and the item's Value. xUnit builds a new instance per
 * test, so every test starts on the int item with the values 8, 0.123 and true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using SimpleUI;
using Xunit;

namespace Quadcopter.Tests
{
    /// <summary>
    /// UIMenu's value rules, driven through a MenuPool with the keyboard as a menu reads it.
    /// </summary>
    public class UIMenuTests : HostTest
    {
        readonly MenuPool pool = new MenuPool();
        readonly UIMenu menu = new UIMenu("Test");
        readonly UIMenuNumberValueItem intItem = new UIMenuNumberValueItem("Int", 8);
        readonly UIMenuNumberValueItem floatItem = new UIMenuNumberValueItem("Float", 0.123f);
        readonly UIMenuItem boolItem = new UIMenuItem("Bool", true);
        readonly UIMenuListItem listItem = new UIMenuListItem("List", "", new List<object> { "a", "b", "c" });
        /// <summary>
        /// These mirror the items' starting values so the helpers step from the same number the
        /// item shows.
        /// </summary>
        int intValue = 8;
        float floatValue = 0.123f;
        bool boolValue = true;
        /// <summary>
        /// Stays -1 until the list's left/right event has run.
        /// </summary>
        int listIndexSeen = -1;

        public UIMenuTests()
        {
            menu.AddMenuItem(intItem);
            menu.AddMenuItem(floatItem);
            menu.AddMenuItem(boolItem);
            menu.AddMenuItem(listItem);
            menu.OnItemLeftRight += (sender, item, index, direction) =>
            {
                // For the int item, 1 is the step on a press, 5 the step once held past the input
                // wait, and 0 and 10 the bounds. The float item likewise steps by 0.1 or 1, keeps
                // one decimal and stays within 0..2.
                if (item == intItem)
                    sender.ControlIntValue(ref intValue, item, direction, 1, 5, true, 0, 10);
                else if (item == floatItem)
                    sender.ControlFloatValue(ref floatValue, item, direction, 0.1f, 1, 1, true, 0, 2);
                else if (item == listItem)
                    listIndexSeen = listItem.SelectedIndex;
            };
            // Select flips the bool through ref and updates the item.
            menu.OnItemSelect += (sender, item, index) => sender.ControlBoolValue(ref boolValue, item);
            pool.AddMenu(menu);
            // Opens the menu so that ProcessMenus acts on it.
            pool.OpenCloseLastMenu();
        }

        /// <summary>
        /// One press and release: the key is held for one pass and gone on the next, so the next
        /// Key counts as a new press.
        /// </summary>
        void Key(Keys key)
        {
            StandIn.HeldKeys.Add(key);
            pool.ProcessMenus();
            StandIn.HeldKeys.Remove(key);
            pool.ProcessMenus();
        }

        [Fact]
        public void IntStepsOnAPressTakesFastStepsEveryInputWaitWhileHeldAndClamps()
        {
            Key(Keys.Right);
            Assert.Equal(9, intValue);
            Assert.Equal(9, intItem.Value);

            // Left stays held. The first pass steps by 1, and a second pass right away does
            // nothing. Moving InputTimer far into the past lets the held key repeat by the fast
            // step of 5, from 8 to 3 and then from 3 − 5 clamped to 0.
            StandIn.HeldKeys.Add(Keys.Left);
            pool.ProcessMenus();
            Assert.Equal(8, intValue);
            pool.ProcessMenus();
            Assert.Equal(8, intValue);
            UIInput.InputTimer = DateTime.MinValue;
            pool.ProcessMenus();
            Assert.Equal(3, intValue);
            UIInput.InputTimer = DateTime.MinValue;
            pool.ProcessMenus();
            Assert.Equal(0, intValue);
            Assert.Equal(0, intItem.Value);
        }

        [Fact]
        public void FloatStepsAreRoundedToItsDecimalsAndClamped()
        {
            // Down selects the float, and 0.123 + 0.1 = 0.223 is kept to one decimal as 0.2.
            Key(Keys.Down);
            Key(Keys.Right);
            Assert.Equal(0.2f, floatValue);
            Assert.Equal(0.2f, floatItem.Value);

            // Three steps of 0.1 from 0.2 would go below zero, so the value is clamped at 0.
            Key(Keys.Left);
            Key(Keys.Left);
            Key(Keys.Left);
            Assert.Equal(0f, floatValue);
        }

        [Fact]
        public void EnterFlipsABoolAndListStepsWrapBeforeTheEvent()
        {
            // Two Ups from the first item wrap to the last item, the list, and then move to the
            // bool.
            Key(Keys.Up);
            Key(Keys.Up);
            Key(Keys.Enter);
            Assert.False(boolValue);
            Assert.Equal(false, boolItem.Value);

            Key(Keys.Down);
            // Left on index 0 wraps to 2 before the event runs, so the handler already sees 2 and
            // "c".
            Key(Keys.Left);
            Assert.Equal(2, listIndexSeen);
            Assert.Equal("c", listItem.Value);
            Key(Keys.Right);
            Assert.Equal(0, listIndexSeen);
            Assert.Equal("a", listItem.Value);
        }

        [Fact]
        public void DisabledItemsRaiseNoEventUntilReenabled()
        {
            // With every item disabled, neither Right nor Enter reaches a handler.
            menu.DisableAllItems();
            Key(Keys.Right);
            Key(Keys.Enter);
            Assert.Equal(8, intValue);
            Assert.True(boolValue);

            menu.ReenableItem(intItem);
            Key(Keys.Right);
            Assert.Equal(9, intValue);
            // SetEnabledItem with false disables the item again, so the next Right changes
            // nothing.
            menu.SetEnabledItem(intItem, false);
            Key(Keys.Right);
            Assert.Equal(9, intValue);
        }
    }
}

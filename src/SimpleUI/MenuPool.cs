using System;
using System.Windows.Forms;
using GTA;

namespace SimpleUI
{
    /// <summary>
    /// A main menu and its submenus: which one is shown, the keyboard input and the drawing
    /// </summary>
    public class MenuPool
    {
        /// <summary>
        /// Raised when the pool opens from closed
        /// </summary>
        public delegate void MainMenuEnterEvent();

        /// <summary>
        /// Raised when the pool closes
        /// </summary>
        public delegate void MainMenuQuitEvent();

        /// <summary>
        /// The keys the menus read, in the order they are checked
        /// </summary>
        private static readonly Keys[] menuKeys = { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Enter, Keys.Back };

        /// <summary>
        /// Each key's state in the last frame
        /// </summary>
        private readonly bool[] _wasPressed = new bool[menuKeys.Length];

        /// <summary>
        /// The menu shown, or null while the pool is closed
        /// </summary>
        private UIMenu _openMenu;

        /// <summary>
        /// The menu shown last, reopened by OpenCloseLastMenu; at first the main menu
        /// </summary>
        private UIMenu _lastMenu;

        /// <summary>
        /// Shown at the right of an entry that opens a submenu
        /// </summary>
        public string SubmenuItemIndication { get; set; } = "->";

        public event MainMenuEnterEvent OnMainMenuEnter;
        public event MainMenuQuitEvent OnMainMenuQuit;

        #region Public methods

        /// <summary>
        /// Adds a menu; the first one added is the main menu
        /// </summary>
        public void AddMenu(UIMenu menu)
        {
            menu.Pool = this;
            if (_lastMenu == null)
            {
                _lastMenu = menu;
            }
        }

        /// <summary>
        /// Adds to the parent an entry that opens the submenu; the submenu takes the parent's colours
        /// </summary>
        /// <param name="submenu">The submenu</param>
        /// <param name="parent">The menu that gets the entry</param>
        /// <param name="text">The entry's text</param>
        /// <param name="showIndication">Whether the entry shows SubmenuItemIndication</param>
        public void AddSubMenu(UIMenu submenu, UIMenu parent, string text, bool showIndication)
        {
            UIMenuItem item = new UIMenuItem(text);
            item.ShowsSubmenuIndication = showIndication;
            parent.AddMenuItem(item);
            parent.BindedList.Add(new BindedItem { BindedSubmenu = submenu, BindedItemToSubmenu = item });

            submenu.Pool = this;
            submenu.ParentMenu = parent;
            submenu.CopyColors(parent);
        }

        /// <summary>
        /// True while any menu of the pool is shown
        /// </summary>
        public bool IsAnyMenuOpen()
        {
            return _openMenu != null;
        }

        /// <summary>
        /// Closes the open menu, or else reopens the menu shown last (the main menu at first)
        /// </summary>
        public void OpenCloseLastMenu()
        {
            if (_openMenu != null)
            {
                Close();
            }
            else
            {
                _openMenu = _lastMenu;
                OnMainMenuEnter?.Invoke();
                _openMenu.RaiseMenuOpen();
            }
        }

        /// <summary>
        /// Call once a frame: reads the keys for the open menu and draws it
        /// </summary>
        public void ProcessMenus()
        {
            // A new press acts at once; a held key repeats every UIInput.InputWait ms.
            int newPress = -1;
            int repeat = -1;
            bool waited = (DateTime.Now - UIInput.InputTimer).TotalMilliseconds >= UIInput.InputWait;
            for (int i = 0; i < menuKeys.Length; i++)
            {
                bool pressed = Game.IsKeyPressed(menuKeys[i]);
                if (pressed && !_wasPressed[i] && newPress < 0)
                {
                    newPress = i;
                }
                else if (pressed && _wasPressed[i] && waited && repeat < 0)
                {
                    repeat = i;
                }

                _wasPressed[i] = pressed;
            }

            if (_openMenu == null)
            {
                return;
            }

            if (newPress >= 0)
            {
                UIInput.InputTimer = DateTime.Now;
                HandleKey(menuKeys[newPress], false);
            }
            else if (repeat >= 0)
            {
                UIInput.InputTimer = DateTime.Now;
                HandleKey(menuKeys[repeat], true);
            }

            if (_openMenu != null)
            {
                _openMenu.Draw();
            }
        }

        #endregion

        /// <summary>
        /// Acts on one key for the open menu
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="repeating">True when the key is held and repeating</param>
        private void HandleKey(Keys key, bool repeating)
        {
            switch (key)
            {
                case Keys.Up:
                    _openMenu.MoveUp();
                    break;
                case Keys.Down:
                    _openMenu.MoveDown();
                    break;
                case Keys.Left:
                    _openMenu.GoLeftRight(UIMenu.Direction.Left, repeating);
                    break;
                case Keys.Right:
                    _openMenu.GoLeftRight(UIMenu.Direction.Right, repeating);
                    break;
                case Keys.Enter:
                    Select();
                    break;
                case Keys.Back:
                    GoBack();
                    break;
            }
        }

        /// <summary>
        /// Opens the submenu of the selected entry, or else selects the item
        /// </summary>
        private void Select()
        {
            UIMenuItem item = _openMenu.UIMenuItemList[_openMenu.SelectedIndex];
            BindedItem binded = _openMenu.BindedList.Find(b => b.BindedItemToSubmenu == item);
            if (binded == null)
            {
                _openMenu.SelectItem();
            }
            else if (item.Enabled)
            {
                _openMenu = binded.BindedSubmenu;
                _lastMenu = _openMenu;
                _openMenu.RaiseMenuOpen();
            }
        }

        /// <summary>
        /// Returns to the parent menu; from a main menu it closes the pool
        /// </summary>
        private void GoBack()
        {
            UIMenu parent = _openMenu.ParentMenu;
            if (parent == null)
            {
                Close();
                return;
            }

            _openMenu.RaiseMenuExit();
            _openMenu = parent;
            _lastMenu = parent;
            _openMenu.RaiseMenuOpen();
        }

        /// <summary>
        /// Closes the pool, remembering the open menu for the next opening
        /// </summary>
        private void Close()
        {
            UIMenu menu = _openMenu;
            _lastMenu = menu;
            _openMenu = null;
            menu.RaiseMenuExit();
            OnMainMenuQuit?.Invoke();
        }
    }
}

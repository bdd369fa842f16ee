/*
 * Callback signatures for menu events. Item events also pass the item and its index; left/right
 * events add a UIMenu.Direction.
 */
using GTA.Math;

namespace SimpleUI
{
    public delegate void MenuOpenEvent(UIMenu sender);

    public delegate void MenuExitEvent(UIMenu sender);

    public delegate void ItemHighlightEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public delegate void ItemLeftRightEvent(UIMenu sender, UIMenuItem selectedItem, int index, UIMenu.Direction direction);

    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);
}

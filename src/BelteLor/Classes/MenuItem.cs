/*
 * Holds one drawer entry: a drawable resource id, which DrawerListAdapter applies as a background,
 * and a title.
 */
namespace BelteLor.Classes
{
    public class MenuItem
    {
        public MenuItem()
        {
        }

        public MenuItem(int menuIcon, string menuTitle)
        {
            this.MenuIcon = menuIcon;
            this.MenuTitle = menuTitle;
        }

        public int MenuIcon
        {
            get;
            set;
        }

        public string MenuTitle
        {
            get;
            set;
        }
    }
}

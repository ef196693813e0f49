/*
 * A list of tabs with lookup and removal by key. Both scan in list order and act on the first tab
 * whose key matches, returning null or false when none does.
 */
#region Use directives

using System.Collections.Generic;

#endregion

namespace WebReports.UI.Controls
{
    public class TabItemCollection : List<TabItem>
    {
        public TabItem GetTabItemByKey(string key)
        {
            foreach (TabItem tabItem in this)
            {
                if (tabItem.Key == key)
                    return tabItem;
            }
            return null;
        }

        public bool DeleteTabItemByKey(string key)
        {
            TabItem tabItem = GetTabItemByKey(key);
            if (tabItem != null)
            {
                Remove(tabItem);
                return true;
            }
            return false;
        }
    }
}

/*
 * Renders a vertical tab strip from VerticalTabItem children declared inside the control. Because
 * ParseChildren is true, each declared item goes through the VerticalTabItem setter into
 * tabItemCollection. On Page_Load each item gets a button in TabStripContainer and a hidden
 * content div holding the item, and the two are paired by the same data-key. PageInfo must be set
 * before the load, since each button's tooltip comes from its language dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    [ParseChildren(true)]
    [PersistChildren(true)]
    public partial class VerticalTabCtrl : UserControl
    {
        public PageInfo PageInfo;
        /// <summary>
        /// Filled during markup parsing through the VerticalTabItem setter, before Page_Load reads
        /// it.
        /// </summary>
        private VerticalTabItemCollection tabItemCollection = new VerticalTabItemCollection();

        protected void Page_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < tabItemCollection.Count; i++)
            {
                var tabItem = tabItemCollection[i];
                this.AddTabToDom(tabItem);
            }
        }

        private void AddTabToDom(VerticalTabItem tabItem)
        {
            // create tab button
            var tabHeader = new HtmlButton();
            tabHeader.Attributes["class"] = "wrVerticalTabButton";
            tabHeader.Attributes["type"] = "button";
            tabHeader.Attributes["data-key"] = tabItem.Key;
            tabHeader.Attributes["title"] = this.PageInfo.LanguageDict.GetInfo(tabItem.LanguageId).Tooltip;
            // Written as an attribute with an empty value.
            tabHeader.Attributes["data-notooltipdelay"] = "";

            // Without an ImageUrl the button gets no inline background image.
            if (tabItem.ImageUrl != null)
            {
                tabHeader.Style["background-image"] = string.Format("url({0})", tabItem.ImageUrl);
            }

            TabStripContainer.Controls.Add(tabHeader);

            // create tab content container
            var tabContentContainer = new HtmlGenericControl("div");
            tabContentContainer.Attributes["class"] = "wrVerticalTabContentContainer";
            tabContentContainer.Attributes["data-key"] = tabItem.Key;
            // Every content container starts hidden.
            tabContentContainer.Style["display"] = "none";

            // add tab content to tab content container
            tabContentContainer.Controls.Add(tabItem);

            // add tab content container to dom
            Controls.Add(tabContentContainer);
        }

        /// <summary>
        /// The getter always returns null; each assignment adds an item, so every repeated inner
        /// element adds another tab.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public VerticalTabItem VerticalTabItem
        {
            get { return null; }
            set { tabItemCollection.Add(value); }
        }

        public VerticalTabItemCollection VerticalTabItems
        {
            get { return tabItemCollection; }
        }
    }

    public class VerticalTabItemCollection : List<VerticalTabItem>
    {
        /// <summary>
        /// Returns the first item whose Key matches, or null when none does.
        /// </summary>
        public VerticalTabItem GetTabItemByKey(string key)
        {
            foreach (var tabItem in this)
            {
                if (tabItem.Key == key)
                {
                    return tabItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes only the first match; returns false when no item has the key.
        /// </summary>
        public bool DeleteTabItemByKey(string key)
        {
            var tabItem = this.GetTabItemByKey(key);

            if (tabItem != null)
            {
                this.Remove(tabItem);
                return true;
            }

            return false;
        }
    }

    public class VerticalTabItem : HtmlGenericControl
    {
        public string Key { get; set; }
        public string ImageUrl { get; set; }
        public string LanguageId { get; set; }

        /// <summary>
        /// The element is always created as a div, whatever tag is passed.
        /// </summary>
        public VerticalTabItem(string tag)
            : base("div")
        {
        }
    }
}

using System;
using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Renders a popup menu with optional submenus and a 'More Items' list.
    /// </summary>
    public class PopupMenuCtrl : UserControl
    {
        List<PopupMenuItem> Items = new List<PopupMenuItem>();
        List<PopupMenuItem> MoreItems = new List<PopupMenuItem>();
        private string toolbarKey;
        private PageInfo pageInfo;
        private bool isContextMenu = true;
        private string onClick;
        private string onClose;
        private PopupMenuType menuType;
        private bool keepOpen;
        private string cssClass;

        /// <summary>
        /// The menu div is added before the item check, so the exception for only "More" items is
        /// thrown after the empty menu is in the control tree.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            HtmlGenericControl menuDiv = CreateMenuDiv(this.ID, cssClass, this.MenuType);
            if(this.OnClick != null)
            {
                menuDiv.Attributes.Add("data-onclick", this.OnClick);
            }
            if (this.OnClose != null)
            {
                menuDiv.Attributes.Add("data-onclose", this.OnClose);
            }
            this.Controls.Add(menuDiv);

            // A menu with "More" items must also have at least one regular item, as the button
            // that reveals them sits after the regular items.
            if (Items.Count == 0 && MoreItems.Count > 0)
            {
                throw new System.Exception("There must be at least one regular item in the popup menu to have items in the 'More Items' list");
            }

            AddMenuItems(menuDiv, Items, this.ID, this.MenuType, false);
            if (MoreItems.Count > 0)
            {
                menuDiv.Attributes.Add("data-hasmoreitems", "");
                // More items render into the same div, hidden and marked data-moreitem, followed
                // by the button that shows them.
                AddMenuItems(menuDiv, MoreItems, this.ID, this.MenuType, true);

                AddMoreItemsButton(menuDiv);
            }
		}

        private void AddMoreItemsButton(HtmlGenericControl menuDiv)
        {
            // Needs PageInfo set; the button text comes from the page's language dictionary.
            HtmlGenericControl moreButton = new HtmlGenericControl("div");
            moreButton.Attributes.Add("class", "wrPopupMenuMoreItemsButton");
            moreButton.InnerHtml = pageInfo.LanguageDict.GetInfo("NewReportMenuMore").Html;
            menuDiv.Controls.Add(moreButton);
        }

        /// <summary>
        /// Renders items into div and recursively builds a sibling div for each submenu, linked by
        /// data-subid and data-parentmenuid.
        /// </summary>
        protected void AddMenuItems(HtmlGenericControl div, List<PopupMenuItem> items, string id, PopupMenuType menuType, bool moreItemsList)
        {
            // Have to add separate script tag to include script on a per item basis
            HtmlGenericControl scriptTag = new HtmlGenericControl("script");
            // A script tag is added for every call, including each submenu and the "More" list, so
            // the client constructor runs once per menu id.
            this.Controls.Add(scriptTag);
            scriptTag.Attributes["type"] = "text/javascript";
            scriptTag.InnerHtml = "if(Utilities != null) Utilities.OnLoadPopupMenuCtrl('"+id+"');"; // This calls the client side constructor

            foreach(PopupMenuItem item in items)
            {
				HtmlGenericControl menuItemDiv = CreateMenuItemDiv(item, menuType, moreItemsList);
				div.Controls.Add(menuItemDiv);
                if(item.Items.Count > 0)
				{
					// Create a submenu and add items to it (recursive call)
					string subMenuId = String.Format("{0}_{1}SubMenu", id, item.Key);
                    menuItemDiv.Attributes["data-subid"] = subMenuId;

					HtmlGenericControl subMenuDiv = CreateMenuDiv(subMenuId, item.CssClass, item.SubMenuType);
					subMenuDiv.Attributes.Add("data-parentmenuid", id);
					// Submenus go into this control rather than inside the parent div, so they
					// render as separate top-level menus.
					this.Controls.Add(subMenuDiv);

					AddMenuItems(subMenuDiv, item.Items, subMenuId, item.SubMenuType, false);
				}
			}
        }

        /// <summary>
        /// CSS Class for main menu div.
        /// </summary>
        public string CssClass
        {
            set
            {
                cssClass = value;
            }
        }
        
        /// <summary>
        /// Stores a link to the toolbar that will use this menu.
        /// </summary>
        public string ToolbarKey
        {
            get
            {
                return this.toolbarKey;
            }
            set
            {
                this.toolbarKey = value;
            }
        }

        /// <summary>
        /// Get/Set menu type, i.e. context or normal drop down.
        /// </summary>
        public PopupMenuType MenuType
        {
            get
            {
                return menuType;
            }
            set
            {
                menuType = value;
            }
        }

        /// <summary>
        /// Is the menu associated with a right click or not.
        /// </summary>
        public bool IsContextMenu
        {
            get
            {
                return isContextMenu;
            }
            set
            {
                isContextMenu = value;
            }
        }

        /// <summary>
        /// Do not close the menu on normal item click.
        /// </summary>
        public bool KeepOpen
        {
            get
            {
                return keepOpen;
            }
            set
            {
                keepOpen = value;
            }
        }

        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        public string OnClick
        {
            get
            {
                return onClick;
            }
            set
            {
                onClick = value;
            }
        }

        public string OnClose
        {
            get
            {
                return onClose;
            }
            set
            {
                onClose = value;
            }
        }

        /// <summary>
        /// Adds an item to the menu - if parent is not null it will add the item as a subitem of the parent.
        /// </summary>
        /// <param name="item">Item to add to menu/submenu, on it's instantation it can specify a custom child menu type (dropdown/context)</param>
        /// <param name="parent"></param>
        public void AddItem(PopupMenuItem item, PopupMenuItem parent = null)
        {
            // Adding to a parent nests the item as a submenu entry; no check stops a "More" list
            // item from also having children, though "More" items are rendered without their
            // submenus.
            if (parent != null)
            {
                parent.Items.Add(item);                    
            }
            else
            {
                Items.Add(item);
            }
        }

        public void AddItemToMoreItems(PopupMenuItem item)
        {
            MoreItems.Add(item);
        }

        /// <summary>
        /// Menus start hidden with a static client id; the menu type is written in lowercase for
        /// the client script, e.g. Context becomes "context".
        /// </summary>
        private HtmlGenericControl CreateMenuDiv(string id, string cssClass, PopupMenuType menuType)
        {
            HtmlGenericControl div = new HtmlGenericControl("div");
            div.ID = id;
            div.ClientIDMode = ClientIDMode.Static;
            div.Attributes["class"] = "wrPopupMenu";
            if (!String.IsNullOrWhiteSpace(cssClass))
            {
                div.Attributes["class"] += " " + cssClass;
            }
            div.Style["display"] = "none";
            div.Attributes["data-popup"] = "1";
            div.Attributes["tabindex"] = "0";
            div.Attributes["data-menutype"] = menuType.ToString().ToLower();

            // Give main menu div a reference link to the button that activates it - link set via class name
            if (this.ToolbarKey != null)
            {
                div.Attributes.Add("data-tbkey", this.ToolbarKey);
            }
            if(this.KeepOpen)
            {
                div.Attributes.Add("data-keepopen", "1");
            }
           
            return div;
        }

        private HtmlGenericControl CreateMenuItemDiv(PopupMenuItem item, PopupMenuType menuType, bool moreItemsList)
        {
            HtmlGenericControl div = new HtmlGenericControl("div");
            	
            // Separators return early and carry no key, tooltip or state attributes.
            if (item.IsSeparator)
            {
                div.Attributes["class"] = "wrPopupMenuSep";
                div.Attributes["data-separator"] = "1";
                return div;
            }

            // Types not listed here give the item no base class.
            switch(menuType)
            {
                case PopupMenuType.Context:
                    div.Attributes["class"] = "wrPopupMenuItem wrPopupMenuItemContext";
                    break;
                case PopupMenuType.Slim:
                    div.Attributes["class"] = "wrPopupMenuItem wrPopupMenuItemSlim";
                    break;
                case PopupMenuType.Custom:
                    div.Attributes["class"] = "wrPopupMenuItem wrPopupMenuItemCustom";
                    break;
            }

            if (item.IsHeader)
            {
                div.Attributes["class"] += " wrPopupMenuHeaderItem";
            }

            // Store to a custom attrib since we want to be mindful of html attrib limitations
            if (moreItemsList)
            {
                div.Attributes["data-moreitem"] = "";
            }

            // Key must not be null for a non-separator item or ToLower throws.
            div.Attributes["data-key"] = item.Key.ToLower(); // send all keys in lowercase
            div.Attributes["data-pui"] = "1";

            if (!item.IsIdTextValue)
            {
                // Using Language proxy so that Client UI callbacks get the same treatment
                div.Attributes["title"] = pageInfo.LanguageDict.GetInfo(item.HtmlId).Tooltip;
            }
            
            // no hover delay on the new report menu
            if (this.ID == "wrNewReportMenu")
            {
                div.Attributes["data-notooltipdelay"] = "";
            }

            // Disabled attrib is in the javscript function (client side) updateSubMenu since it is dependent on the number of menu items that are enabled.
            if (item.KeepOpen)
            {
                div.Attributes.Add("data-keepopen", "1");
            }
            if (item.IsHeader)
            {
                div.Attributes.Add("data-header", "1");
                
            }
            // Headers are always marked disabled so they cannot be clicked.
            if(item.Disabled || item.IsHeader)
            {
                div.Attributes.Add("data-disabled", "1");
            }
            // Non-short-circuit OR; both operands are plain booleans, so a "More" item is always
            // hidden at first even when visible.
            if (!item.Visible | moreItemsList)
            {
                div.Style["display"] = "none";
            }
            if (item.NoHoverEffect)
            {
                div.Attributes["data-nohovereffect"] = "1";
            }
            if(item.Data != null)
            {
                // Data is attribute-encoded before being written into the data-data attribute.
                div.Attributes["data-data"] = HttpUtility.HtmlAttributeEncode(item.Data); // Custom Data
            }

            // Render a menu item holding custom controls
            if (item.Controls != null)
            {
                foreach (Control control in item.Controls)
                {
                    div.Controls.Add(control);
                }

                return div;
            }

            if(!String.IsNullOrEmpty(item.ImageUrl))
            {
                HtmlImage img = new HtmlImage();
                div.Controls.Add(img);
                img.ID = item.HtmlId + "Img";
                img.Src = item.ImageUrl;
                img.Attributes["class"] = "wrPopupMenuItemImg";
                img.Attributes["data-puii"] = "1";
                img.Alt = "";
                if(item.IsIndented)
                {
                    img.Attributes["data-indented"] = "";
                }
            }
            if (item.HasCheckbox)
            {
                HtmlImage img = new HtmlImage();
                div.Controls.Add(img);
                img.Src = item.Checked ? "Images/MenuChecked.png" : "Images/MenuUnChecked.png";
                img.Attributes["class"] = "wrPopupMenuChk";
                img.Attributes["data-puic"] = "1";
                if (item.Checked)
                {
                    img.Attributes["data-checked"] = "1";
                }
                img.Alt = "";
            }

            HtmlGenericControl text = new HtmlGenericControl("span");
            div.Controls.Add(text);
            text.Attributes["class"] = "wrPopupMenuItemText";
            text.Attributes["data-puil"] = "1";

            Literal literal = new Literal();
            text.Controls.Add(literal);

            // Using Language proxy so that Client UI callbacks get the same treatment
            literal.Text = item.IsIdTextValue ? item.HtmlId : pageInfo.LanguageDict.GetInfo(item.HtmlId).Html;

            return div;
        }
    }

    /// <summary>
    /// One menu entry: a text item, a control container, or a separator. An image and a checkbox
    /// cannot both be set.
    /// </summary>
    public class PopupMenuItem
    {
        public string HtmlId;
        public string Key;
        public string ImageUrl;
        public List<PopupMenuItem> Items = new List<PopupMenuItem>();
        private PopupMenuType subMenuType;
        private bool keepOpen; 
        public bool Visible = true;
        public bool Disabled;
        public bool HasCheckbox;
        public bool Checked;
        public bool IsSeparator;
        private bool isHeader;
        private bool isIndented;
        public bool NoHoverEffect;
        public bool IsIdTextValue;// This means that the text value is really a translated dictated value, instead of a lookup
        public string CssClass; // Used generally to distinguish items/menu options
        public string Data;
        public List<Control> Controls;

        /// <summary>
        /// Represents a popup menu item, image, menu text (language dict sub), and disabled specification.
        /// </summary>
        /// <param name="id">Text that will be looked up from the dictionary for subbing.</param>
        /// <param name="key"></param>
        /// <param name="imageUrl">Image Url, must be non-null for a regular image item.</param>
        /// <param name="disabled">Disabled flag</param>
        public PopupMenuItem(string id, string key, string imageUrl = null, bool disabled = false, bool hasCheckbox = false,
                            bool isChecked = false, bool visible = true, bool noHoverEffect = false, bool isHeader = false, bool isIndented = false)
        {
            // Non-short-circuit AND; both sides are evaluated but the result matches &&.
            if(!String.IsNullOrEmpty(imageUrl) &  hasCheckbox)
            {
                throw new System.Exception("Popup menu item may not have both a checkbox and icon");
            }

            this.HtmlId = id;
            this.Key = key;
            this.ImageUrl = imageUrl;
            this.Disabled = disabled;
            this.HasCheckbox = hasCheckbox;
            this.Checked = isChecked;
            this.Visible = visible;
            this.NoHoverEffect = noHoverEffect;
            this.IsHeader = isHeader;
            this.IsIndented = isIndented;
        }

        /// <summary>
        /// Constructs a PopupMenuItem to contain a single UI control..
        /// </summary>
        /// <param name="control">Control that will be rendered within the menu item.</param>
        public PopupMenuItem(Control control, string key, bool visible = true, bool noHoverEffect = false)
        {
            this.Controls = new List<Control>() { control };
            this.Key = key;
            this.Visible = visible;
            this.NoHoverEffect = noHoverEffect;
        }

        /// <summary>
        /// Constructs a PopupMenuItem to contain multiple UI controls
        /// </summary>
        /// <param name="controls"></param>
        public PopupMenuItem(List<Control> controls, string key, bool visible = true, bool noHoverEffect = false)
        {
            this.Controls = controls;
            this.Key = key;
            this.Visible = visible;
            this.NoHoverEffect = noHoverEffect;
        }

        /// <summary>
        /// Constructs a PopupMenuItem that will be displayed in the menu as a horizontal line.
        /// </summary>
        public PopupMenuItem()
        {
            this.IsSeparator = true;
        }

        public PopupMenuType SubMenuType
        {
            get
            {
                return subMenuType;
            }
            set
            {
                subMenuType = value;
            }
        }

        public bool KeepOpen
        {
            get
            {
                return keepOpen;
            }
            set
            {
                keepOpen = value;
            }
        }

        public bool IsHeader
        {
            get
            {
                return isHeader;
            }
            set
            {
                isHeader = value;
            }
        }

        public bool IsIndented
        {
            get
            {
                return isIndented;
            }
            set
            {
                isIndented = value;
            }
        }

    } // End of class PopupMenuItem
}

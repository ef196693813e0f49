using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using WebReports.Api;
using WebReports.Api.Common;


namespace WebReports.UI.Controls
{
  /// <summary>
  /// TabCtrl web user control. It's a container control that can render tabs and exposes tab object
  /// functionality to content pages.
  /// <para>Holds a definition of tabs within a place holder, when called in the Page_Load event it builds the 
  /// control tree to render all tabs.</para>
  /// </summary>
  [
    ParseChildren(true),
    PersistChildren(true)
  ]
  public class TabCtrl : UserControl
  {
    /// <summary>
    /// Container control rendered by Page_Load that contains the tab strip and content panes.
    /// </summary>
    protected HtmlGenericControl TabContainer;

    /// <summary>
    /// Outer wrapper div around the tab strip.
    /// </summary>
    protected HtmlGenericControl TabStripOuterContainer;

    /// <summary>
    /// Inner wrapper div around the tab strip.
    /// </summary>
    protected HtmlGenericControl TabStripInnerContainer;

    /// <summary>
    /// Root for tab area items.
    /// </summary>
    protected HtmlGenericControl TabContentContainer;

    private string cssClass;
    private string tabStripOuterContainerCssClass;

    private string onClientBeforeTabChange;
    private string onClientAfterTabChange;
    private string onClientBeforeTabClose;
    private string onClientAfterTabClose;

    private bool allowDynamicTabs;
    private bool isWizard;
    private bool isWizardCancelButtonDisabled;

    /// <summary>
    /// Adds a tab item registered with tab item persistence mode.
    /// </summary>
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public TabItem TabItem
    {
      // The getter always returns null; each markup assignment of this inner property appends one
      // more tab, so the setter acts as an add and never replaces.
      get { return null; }
      set { tabItemCollection.Add(value); }
    }

    /// <summary>
    /// Gets all tab items.
    /// </summary>
    private TabItemCollection tabItemCollection = new TabItemCollection();

    /// <summary>
    /// Image buttons shown beside the tab strip.
    /// </summary>
    private IList<ImageButton> imageButtonCollection = new List<ImageButton>();

    private string CloseButtonImgSrc = "Images/CloseButtonSmall.png";
    private string CloseButtonHoverImgSrc = "Images/CloseButtonSmallHover.png";

    /// <summary>
    /// CSS class name added in addition to the standard container CSS class.
    /// <para>Renders: <code>wrTabContainer <i>CssClass</i></code></para>
    /// </summary>
    public string CssClass
    {
      get { return cssClass; }
      set { cssClass = value; }
    }

    private string contentCssClass = "wrTabInnerContent";

    public string ContentCssClass
    {
      get { return contentCssClass; }
      set { contentCssClass = value; }
    }

    private string contentContainerCssClass = "wrTabContent";

    public string ContentContainerCssClass
    {
      get { return contentContainerCssClass; }
      set { contentContainerCssClass = value; }
    }

    public string TabStripOuterContainerCssClass
    {
      get { return tabStripOuterContainerCssClass; }
      set { tabStripOuterContainerCssClass = value; }
    }

    /// <summary>
    /// External HTML control to render TabStrip into.
    /// </summary>
    public HtmlControl TabStripParent { get; set; }

    public string OnClientBeforeTabChange
    {
      get { return onClientBeforeTabChange; }
      set { onClientBeforeTabChange = value; }
    }

    public string OnClientAfterTabChange
    {
      get { return onClientAfterTabChange; }
      set { onClientAfterTabChange = value; }
    }

    public string OnClientBeforeTabClose
    {
      get { return onClientBeforeTabClose; }
      set { onClientBeforeTabClose = value; }
    }

    public string OnClientAfterTabClose
    {
      get { return onClientAfterTabClose; }
      set { onClientAfterTabClose = value; }
    }

    public bool AllowDynamicTabs
    {
      get { return allowDynamicTabs; }
      set { allowDynamicTabs = value; }
    }

    public bool IsWizard
    {
      get { return isWizard; }
      set { isWizard = value; }
    }

    public bool IsWizardCancelButtonDisabled
    {
      get { return isWizardCancelButtonDisabled; }
      set { isWizardCancelButtonDisabled = value; }
    }

    private string finishName = "";
    
    public string FinishName
    {
      get { return finishName; }
      set { finishName = value; }
    }

    private bool showTabs = true;

    /// <summary>
    ///   Gets or sets whether tab strip is visible on page
    /// </summary>
    /// <value>
    ///   <see langword="true" /> if tab strip visible on page; otherwise, <see langword="false" />.
    /// </value>
    /// <remarks>
    ///   If set to <value>false</value>, this property hides the tab strip from the UI.
    /// </remarks>
    public bool ShowTabs
    {
      get { return showTabs; }
      set { showTabs = value; }
    }

    /// <summary>
    ///   Gets button items within the TabCtrl.
    /// </summary>
    public IList<ImageButton> ImageButtons
    {
      get { return imageButtonCollection; }
    }

    public TabItemCollection TabItems
    {
      get { return tabItemCollection; }
    }

    public PageInfo PageInfo;

    /// <summary>
    ///   Gets or sets whether the tabs are centered in the tab strip.
    /// </summary>
    public bool CenterTabs { get; set; }

    /// <summary>
    /// Renders the component control by adding a container control tree to the current page,
    /// then loading each tab from the definition control and assigning naming and id properties.
    /// </summary>
    /// <param name="sender">ASP.Net event sender.</param>
    /// <param name="e">ASP.Net event parameter.</param>
    protected void Page_Load(object sender, EventArgs e)
    {
      if (!Visible)
        return;

      // A wizard never has closable dynamic tabs; this override wins even when AllowDynamicTabs
      // was set to true.
      if (isWizard)
      {
        allowDynamicTabs = false;
      }

      // add load handler to control
      HtmlGenericControl script = new HtmlGenericControl("script");
      Literal literal = new Literal();
      // The guard skips the call when Utilities is falsy. The client ID is used so the script can
      // find this container after naming-container prefixes are applied.
      literal.Text = "if (Utilities) Utilities.OnLoadTabCtrl('" + TabContainer.ClientID + "');";
      script.Controls.Add(literal);
      TabContainer.Controls.Add(script);

      if (allowDynamicTabs)
      {
        var rightClickScript = new HtmlGenericControl("script");
        rightClickScript.Attributes.Add("type", "text/javascript");
        var rightClickLiteral = new Literal();
        rightClickLiteral.Text = string.Format(
            "if(Utilities != null) Utilities.TabCtrl.SetRightClickHandler('{0}');",
            TabStripOuterContainer.ClientID);
        rightClickScript.Controls.Add(rightClickLiteral);
        TabContainer.Controls.Add(rightClickScript);
      }

      // set container css class
      TabContainer.Attributes["class"] = string.Format("wrTabContainer {0}", CssClass).Trim();
      // In wizard mode the content container class is fixed and ContentContainerCssClass is
      // ignored for it, though it is still written to the data attribute below.
      TabContentContainer.Attributes["class"] = isWizard ? "wrTabContentWizard" : ContentContainerCssClass;
      if (contentCssClass != null && contentCssClass != "")
        TabContainer.Attributes.Add("data-contentcssclass", contentCssClass);

      if (contentContainerCssClass != null && contentContainerCssClass != "")
        TabContainer.Attributes.Add("data-contentcontainercssclass", contentContainerCssClass);

      if (onClientBeforeTabChange != null && onClientBeforeTabChange != "")
        TabContainer.Attributes.Add("data-beforetabchange", onClientBeforeTabChange);

      if (onClientAfterTabChange != null && onClientAfterTabChange != "")
        TabContainer.Attributes.Add("data-aftertabchange", onClientAfterTabChange);

      if (onClientBeforeTabClose != null && onClientBeforeTabClose != "")
        TabContainer.Attributes.Add("data-beforetabclose", onClientBeforeTabClose);

      if (onClientAfterTabClose != null && onClientAfterTabClose != "")
        TabContainer.Attributes.Add("data-aftertabclose", onClientAfterTabClose);

      // Written as "True" or "False", the casing bool.ToString gives.
      TabContainer.Attributes.Add("data-dynamictabs", allowDynamicTabs.ToString());

      // if external strip, render strip into external control
      if (TabStripParent != null)
      {
        // Moving the outer strip into the external parent re-parents it. The two data attributes
        // let client script find the container from the strip and the strip from the container.
        TabStripParent.Controls.Add(TabStripOuterContainer);
        TabStripOuterContainer.Attributes.Add("data-tabcontainerid", TabContainer.ClientID);
        TabContainer.Attributes.Add("data-tabstripid", TabStripParent.ClientID);
      }

      // loop through all tab items
      bool foundFirstTab = true;
      for (int i = 0; i < tabItemCollection.Count; i++)
      {
        if (tabItemCollection[i].Selected)
        {
          foundFirstTab = false;
          break;
        }
      }
      bool inFirstTabItem = false;
      for (int i = 0; i < tabItemCollection.Count; i++)
      {
        TabItem controlTabItem = tabItemCollection[i];

        // check if first item to be selected
        bool isFirstTabItem = ((controlTabItem.Selected && !inFirstTabItem) ||
          (tabItemCollection.Count == 1) || (foundFirstTab && i == 0));

        // create tab
        HtmlGenericControl tab = CreateTab(controlTabItem, isFirstTabItem);

        // manage tab item names and ids
        var rightClickTabIndex = tabItemCollection.IndexOf(controlTabItem);
        // The data-id pairs the tab header with its content pane on the client. Indexes run
        // 0..Count-1, which is why data-maxid below is Count.
        tab.Attributes["data-id"] = rightClickTabIndex.ToString();
        controlTabItem.Attributes["data-id"] = rightClickTabIndex.ToString();

        if (!string.IsNullOrEmpty(controlTabItem.Key))
          tab.Attributes["data-key"] = controlTabItem.Key;

        if (string.IsNullOrEmpty(controlTabItem.TabCssClass) == false)
          tab.Attributes["class"] = controlTabItem.TabCssClass;

        if (isFirstTabItem)
        {
          // select first tab
          tab.Attributes["class"] += (allowDynamicTabs)
                  ? " wrDynamicTabItemSelected" : " wrStaticTabItemSelected";
          inFirstTabItem = true;
        }
        else
        {
          controlTabItem.Style["display"] = "none";
        }

        // Prefixes the control-wide content class. Example: "wrTabInnerContent" plus "x" gives
        // "wrTabInnerContent x".
        controlTabItem.ContentCssClass = string.Format("{0} {1}", ContentCssClass, controlTabItem.ContentCssClass).Trim();


        // avoid ID collision through the master parent pages
        controlTabItem.ID = "";

        // add tab item
        TabContentContainer.Controls.Add(controlTabItem);
      }

      if (allowDynamicTabs)
      {
        // The return value is dropped. CreateTab inserts this hidden "DummyTab" template at index
        // 0 of TabContainer itself.
        CreateTab(null, false);    //this is the empty dynamic tab (i.e. the new tab item)
      }

      var tabItemUnderline = new HtmlGenericControl("div");
      tabItemUnderline.Attributes.Add("class", "wrTabItemUnderline");
      if (AllowDynamicTabs)
      {
        tabItemUnderline.Attributes["class"] += (" wrDynamicTabItemUnderline");
      }
      TabStripOuterContainer.Controls.Add(tabItemUnderline);


      // checks whether toolbar is not empty
      if ((imageButtonCollection.Count > 0))
      {

        // show buttons on toolbar
        HtmlGenericControl buttonStrip = new HtmlGenericControl("div");
        buttonStrip.Attributes["class"] = "wrTabButtonContainer";

        // The summed width is computed but not read afterwards.
        int buttonWidth = 0;
        foreach (ImageButton button in imageButtonCollection)
        {
          button.HtmlImage.Attributes["class"] = String.Format("wrTabButton {0}", button.HtmlImage.Attributes["class"]).Trim();
          buttonStrip.Controls.Add(button.HtmlImage);
          buttonWidth += button.Width;
        }

        if (TabStripParent != null)
        {
          TabStripParent.Controls.Add(buttonStrip);
        }
        else
        {
          TabContainer.Controls.Add(buttonStrip);
        }
      }

      // add css class
      TabStripOuterContainer.Attributes["class"] += " " + TabStripOuterContainerCssClass;

      if (allowDynamicTabs)
      {
        TabStripOuterContainer.Attributes["class"] += " wrTabStripDynamicTabs";
      }

      // One past the highest data-id, so a client-created tab can take the next free id.
      TabContainer.Attributes.Add("data-maxid", tabItemCollection.Count.ToString());

      if (isWizard)
      {
        TabContainer.Attributes.Add("data-wizard", "1");

        HtmlGenericControl buttonStrip = new HtmlGenericControl("div");
        buttonStrip.Attributes["class"] = "wrTabWizardButtonStrip wrMenuButtonStrip";
        buttonStrip.Controls.Add(CreateWizardButton("PreviousBtn", "wrRippleButton wrGhostButton wrMenuButtonStripButton wrPrevButton"));
        buttonStrip.Controls.Add(CreateWizardButton("NextBtn", "wrRippleButton wrGhostButton wrMenuButtonStripButton wrNextButton"));
        if (!IsWizardCancelButtonDisabled)
        {
          buttonStrip.Controls.Add(CreateWizardButton("CancelBtn", "wrRippleButton wrGhostButton wrMenuButtonStripButton wrCancelButton"));
        }
        // A blank or whitespace finishName falls back to the "FinishBtn" ID.
        buttonStrip.Controls.Add(CreateWizardButton(String.IsNullOrWhiteSpace(finishName) ? "FinishBtn" : finishName, "wrRippleButton wrRippleButtonBold wrMenuButtonStripButton wrFinishButton"));
        TabContainer.Controls.Add(buttonStrip);
      }

      // hide tab strip...
      if (ShowTabs == false)
      {
        if (TabStripParent != null)
        {
          TabStripParent.Style["display"] = "none";
        }
        else
        {
          TabStripOuterContainer.Style["display"] = "none";
          // The top offset is cleared only when the strip lives inside this control, because
          // content is then placed below it. An external strip is hidden through its parent
          // instead.
          TabContentContainer.Style["top"] = "0px";
        }
      }

    }

    /// <summary>
    /// valueId becomes the server ID, so two buttons with the same ID in one container would
    /// collide. Setting runat as an attribute only writes it into the HTML.
    /// </summary>
    private HtmlGenericControl CreateWizardButton(string valueId, string cssClass)
    {
      return new HtmlGenericControl("button")
      {
        ID = valueId,
        Attributes = 
        {
          ["type"] = "button",
          ["class"] = cssClass, 
          ["runat"] = "server"
        }
      };
    }

    /// <summary>
    /// Factory method to create a tab as an HtmlGenericControl.
    /// </summary>
    /// <param name="tabItem">TabItem to create a tab for. If null, this is a placeholder for a new tab (links to new untitled report).</param>
    /// <param name="selected">Determines the visibility status of the close tab button, and hence whether it accepts client input.</param>
    /// <returns>UI Control representing the tab itself.</returns>
    private HtmlGenericControl CreateTab(TabItem tabItem, bool selected)
    {
      HtmlGenericControl tab = new HtmlGenericControl("div");
      tab.Attributes["onmousedown"] = "Utilities.TabCtrl.OnTabMouseDown(event);";

      if (tabItem != null && !String.IsNullOrEmpty(tabItem.ImageName))
      {
        HtmlImage image = new HtmlImage();
        // A name ending in ".png" is used as is; any other name gets ".gif" appended. Example:
        // "Chart" gives "Images/Chart.gif".
        image.Src = string.Format("Images/{0}{1}", tabItem.ImageName, tabItem.ImageName.EndsWith(".png", StringComparison.Ordinal) ? "" : ".gif");
        image.Alt = "";
        image.Attributes["class"] = "wrTabImage";
        tab.Controls.Add(image);
      }

      HtmlGenericControl span = new HtmlGenericControl("span");
      // A null data-tabtitle attribute leaves the span without an explicit ID.
      span.ID = tabItem != null ? tabItem.Attributes["data-tabtitle"] : "";
      span.Attributes["class"] = "wrTabText";
      span.Attributes["runat"] = "server";
      Literal spanContent = new Literal();
      spanContent.Text = tabItem != null ? tabItem.Name : "";
      span.Controls.Add(spanContent);
      tab.Controls.Add(span);

      if (allowDynamicTabs)
      {
        // Dynamic tabs need PageInfo to resolve image sources and designer mode, so a missing
        // value fails here on the first tab built.
        if (PageInfo == null)
        {
          throw new Exception("PageInfo field must be set to use dynamic tabs");
        }

        tab.Attributes["class"] = "wrDynamicTabItem";

        // This overwrites the instance fields, so once it runs every later tab built by this
        // instance uses the SVG source for both states.
        if (this.PageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Optimized)
        {
          CloseButtonImgSrc = "Images/svg/PageHomeHover.svg";
          CloseButtonHoverImgSrc = "Images/svg/PageHomeHover.svg";
        }

        HtmlImage closeButton = new HtmlImage();
        closeButton.ID = "CloseTabBtn";
        closeButton.Src = CloseButtonImgSrc;
        closeButton.Alt = "";
        closeButton.Attributes["runat"] = "server";
        closeButton.Attributes["class"] = "wrTabCloseImage";
        closeButton.Attributes["onmouseover"] = string.Format("this.src = \"{0}\";", UIUtilities.GetImageSource(CloseButtonHoverImgSrc, PageInfo));
        closeButton.Attributes["onmouseout"] = string.Format("this.src = \"{0}\";", UIUtilities.GetImageSource(CloseButtonImgSrc, PageInfo));
        closeButton.Attributes["onclick"] = "Utilities.TabCtrl.OnCloseTabClick(event);";
        closeButton.Attributes.Add("data-closebtn", "1");

        // Only the selected tab shows its close button, so only that tab can be closed by a click.
        if (selected == false)
          closeButton.Style["display"] = "none";

        tab.Controls.Add(closeButton);
      }
      else
      {
        tab.Attributes["class"] = "wrStaticTabItem";
      }

      if (tabItem != null)
      {
        TabStripInnerContainer.Controls.Add(tab);
      }
      else
      {
        // if the tab item is null, then add a placeholder for a new tab (links to new untitled report)
        tab.ID = "DummyTab";
        tab.Style["display"] = "none";
        // The placeholder is inserted ahead of the rest of the container rather than added to the
        // strip, and stays hidden.
        TabContainer.Controls.AddAt(0, tab);
      }

      if (CenterTabs)
      {
        // This runs once per tab, so the class is appended repeatedly, one copy for each tab
        // created.
        TabStripInnerContainer.Attributes["class"] += " wrCenteredTabs";
      }

      return tab;
    }
  }
}

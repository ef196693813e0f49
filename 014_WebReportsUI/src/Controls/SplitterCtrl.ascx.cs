using System;
using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// A user control for creating a splitter window
	///
	/// The splitter window has two SplitterPane panes that are usually separated by a color line.
	/// 
	/// There can be two modes, horizontal
	/// and vertical.  Vertical places the panes next to each other while
	/// horizontal places the panes  on top of each other.  Each pane has a 
	/// minimum width and can be collapsed.  
	/// </summary>
	[ParseChildren(true), PersistChildren(true)]
	public class SplitterCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl SplitterContainer;
		protected HtmlGenericControl SplitterVar;
		protected HtmlGenericControl SplitterBar;
		protected HtmlGenericControl SplitterBarInner;
		protected HtmlImage SplitterOpenCloseImg;

		// SplitterPlacement is either Vertical or Horizontal.  Vertical means that the two
		// panes are side by side.  Horizontal means that the two panes are stacked on top
		// of each other.
		private SplitterPlacement placement;
		// SplitterCollapse is either None or Second.  It indicates whether the second pane
		// is collpased when the page is loaded.
		private SplitterCollapse collapse;

		/// <summary>
		/// Filled through SplitterPaneContent during markup parsing; more than two entries make
		/// Page_Load throw.
		/// </summary>
		private List<SplitterPane> paneCollection = new List<SplitterPane>();

		// minimum size that the panes can be
		public bool ContinuousResize = true;
		/// <summary>
		/// These bounds and the flags above are only written as data attributes for the client
		/// script; the server never enforces them.
		/// </summary>
		public int MinFirstPaneSize = -1000;
		public int MaxFirstPaneSize = 10000;
		public bool AllowDragToCollapse = true;

		// css class that is being applied to SplitterContainer
		private string cssClass;

		// a javascript function that is executed when the splitter container has loaded
		private string onClientLoad;
		// a javascript function that is executed after the pane has been opened or closed
		private string onClientAfterPaneOpenClose;

		public bool IsMaterialSplitter;

		public bool ShowExpandCollapseButton;

		// The default is to keep the second pane width. However, if we want to keep
		// the ratio between panes when the page is resized we can set this property.
		public bool KeepFirstPaneWidth;

		public SplitterPlacement Placement
		{
			get { return placement; }
			set { placement = value; }
		}

		public SplitterCollapse Collapse
		{
			get { return collapse; }
			set { collapse = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// A hidden splitter skips all setup, so no panes are added and a pane count over two
			// is not reported.
			if (!this.Visible)
				return;

			if (paneCollection.Count > 2)
				throw new Exception("Splitter does not support more than two panes");

			// fill data settings into the html attributes
			if (IsMaterialSplitter)
			{
				SplitterContainer.Attributes["data-materialsplitter"] = "";
				// Trim drops the trailing space left when cssClass is null or empty.
				SplitterContainer.Attributes["class"] = string.Format("wrSplitterContainer wrMaterialSplitter {0}", cssClass).Trim();
			}
			else
			{
				SplitterContainer.Attributes["class"] = string.Format("wrSplitterContainer {0}", cssClass).Trim();
			}
			if (placement == SplitterPlacement.Horizontal)
			{
				SplitterContainer.Attributes["data-placement"] = "horizontal";

				SplitterBar.Attributes["class"] = "wrHorizontalSplitterBar";
				SplitterBarInner.Attributes["class"] = "wrHorizontalSplitterBarInner";

				if (collapse == SplitterCollapse.None)
				{
					SplitterOpenCloseImg.Src = "Images/SplitterHorzUp.png";
				}
				else
				{
					SplitterContainer.Attributes["data-collapse"] = "second";
					SplitterOpenCloseImg.Src = "Images/SplitterHorzDown.png";
				}
			}
			else
			{
				// A vertical splitter with no collapse keeps the image source from the markup.
				if (collapse == SplitterCollapse.Second)
				{
					SplitterContainer.Attributes["data-collapse"] = "second";
					SplitterOpenCloseImg.Src = "Images/SplitterVertRight.png";
				}
			}
			if (!string.IsNullOrEmpty(onClientLoad))
			{
				HtmlGenericControl script = new HtmlGenericControl("script");
				script.Attributes["type"] = "text/javascript";
				// The client function receives the container ClientID, e.g.
				// "Init('ctl00_Splitter_SplitterContainer');"; the name is inserted as given.
				Literal literal = new Literal() { Text = string.Format("{0}('{1}');", onClientLoad, SplitterContainer.ClientID) };
				script.Controls.Add(literal);
				SplitterContainer.Controls.Add(script);
			}
			if (!string.IsNullOrEmpty(onClientAfterPaneOpenClose))
				SplitterContainer.Attributes["data-afterpaneopenclose"] = onClientAfterPaneOpenClose;

			// add panes to the splitter, only add the visible panes
			int numVisiblePanes = 0;
			SplitterPane visiblePane = null;
			
			// Hidden panes are never added to the container, so they are not rendered at all.
			foreach (SplitterPane pane in paneCollection)
			{
				if (pane.Visible)
				{
					SplitterContainer.Controls.Add(pane);
					visiblePane = pane;
					numVisiblePanes++;
				}
			}

			// if there's only one pane, then hide the splitter bar and the open close image
			if (numVisiblePanes == 1)
			{
				SplitterVar.Visible = false;
				SplitterBar.Visible = false;

				if (placement == SplitterPlacement.Horizontal)
				{
					visiblePane.Style["top"] = "0";
					visiblePane.Style["bottom"] = "0";
				}
				else
				{
					visiblePane.Style["left"] = "0";
					visiblePane.Style["right"] = "0";
				}
			}

			// rest of setting up splitter container attribute
			if (KeepFirstPaneWidth)
				SplitterContainer.Attributes["data-keepfirstpanewidth"] = "";
			if (!ShowExpandCollapseButton)
				SplitterOpenCloseImg.Style["display"] = "none";
			if (ContinuousResize)
				SplitterContainer.Attributes["data-continuousresize"] = "";
			if (AllowDragToCollapse)
				SplitterContainer.Attributes["data-allowdragtocollapse"] = "";
			SplitterContainer.Attributes["data-minfirstpanesize"] = MinFirstPaneSize.ToString();
			SplitterContainer.Attributes["data-maxfirstpanesize"] = MaxFirstPaneSize.ToString();
		}

		public string CssClass
		{
			get { return cssClass; }
			set { cssClass = value; }
		}

		public string OnClientLoad
		{
			get { return onClientLoad; }
			set { onClientLoad = value; }
		}

		public string OnClientAfterPaneOpenClose
		{
			get { return onClientAfterPaneOpenClose; }
			set { onClientAfterPaneOpenClose = value; }
		}

		public List<SplitterPane> Panes
		{
			get { return paneCollection; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public SplitterPane SplitterPaneContent
		{
			// Always returns null; this property exists only so each inner SplitterPane element in
			// markup is passed to the setter.
			get
			{
				return null;
			}
			set
			{
				SplitterPane pane = value;
				this.paneCollection.Add(pane);
				// Pane IDs and anchoring depend on the order of the elements in markup and on
				// Placement being set earlier; a later Placement change does not move the anchored
				// edge.
				switch (this.paneCollection.Count)
				{
					case 1:
						pane.ID = "SplitterFirstPane";
						pane.Style[this.placement == SplitterPlacement.Vertical ? "left" : "top"] = "0";
						break;
					case 2:
						pane.ID = "SplitterSecondPane";
						pane.Style[this.placement == SplitterPlacement.Vertical ? "right" : "bottom"] = "0";
						break;
				}
			}
		}
	}
}

/*
 * Serves the admin screen for custom options. LoadCallback renders the control over Ajax, and two
 * more callbacks delete or save options in the session's setup data. The setters and Page_Load
 * pass the session PageInfo and the option id down to the inner CustomOptionCtrl. Saving goes
 * through AdminCustomOptionSaveManager, which updates matching options in place or appends new
 * ones, persists the admin data and returns JSON about the options it updated. The parcel classes
 * carry the client's option data into OkCallback.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
  public class AdminCustomOptionMasterCtrl : UserControl
    {
        WebReports.Api.Common.PageInfo pageInfo;
        protected AdminCustomOptionCtrl CustomOptionCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;

        protected void Page_Load( object sender, EventArgs e )
        {
            // PageInfo has to be set before the page loads because it is passed down here.
            // LoadCallback sets it right after loading the control.
            CustomOptionCtrl.PageInfo = pageInfo;
            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminCustomOptionMasterCtrl", "AdminCustomOptionCtrl" });
        }

        public WebReports.Api.Common.PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public string Id
        {
            // Forwards straight to the child control, so CustomOptionCtrl must already exist when
            // this setter runs, as it does after ControlLoader.LoadControl.
            set { CustomOptionCtrl.Id = value; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback( string id )
        {
            PageInfo pageInfo = SessionVar.GetPageInfo( true );
            ControlLoader cl = new ControlLoader( pageInfo );
            cl.LoadControl( "AdminCustomOptionMasterCtrl" );
            AdminCustomOptionMasterCtrl ctrl = (AdminCustomOptionMasterCtrl)cl.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.Id = id;
            return cl.Render( "AdminCustomOptionsNode", "TreeCustomOptions.png" );
        }

        [AjaxMethod( AjaxSessionStateRequirement.ReadWrite )]
        public static void DeleteCallback( string CustomOptionName )
        {
            AdminCustomOptionSaveManager som = new AdminCustomOptionSaveManager( SessionVar.GetPageInfo( true ) );
            som.DeleteData( CustomOptionName );
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static string OkCallback( AdminCustomOptionParcelList options )
        {
            AdminCustomOptionSaveManager som = new AdminCustomOptionSaveManager( SessionVar.GetPageInfo( true ) );
            return som.SaveData( options );
        }

    }

    public class AdminCustomOptionSaveManager
    {
        /// <summary>
        /// Holds an option's type name, id and parent flag, and is serialized back to the client
        /// after a save.
        /// </summary>
        public class CustomOptionReturnInfo
        {
            public string Type;
            public string Id;
            public bool IsFromParent;

            public CustomOptionReturnInfo(CustomOption option)
            {
                Type = option.Type.ToString();
                Id = option.Id;
                IsFromParent = option.IsFromParent;
            }
        }

        private PageInfo pageInfo;

        public AdminCustomOptionSaveManager( WebReports.Api.Common.PageInfo pageInfo )
        {
            this.pageInfo = pageInfo;
        }
        /// <summary>
        /// Matches each parcel by OrigId, the id before editing, so a renamed option is updated
        /// rather than duplicated. Matched options change in place and are listed in the returned
        /// JSON. Unmatched parcels become new options appended to the collection and are not
        /// listed. Enum.Parse ignores case, so "list" and "List" both parse, but an unknown type
        /// name throws and the final save is not reached.
        /// </summary>
        public string SaveData(AdminCustomOptionParcelList CustomOptionList)
        {
            CustomOptionCollection ParentCustomOptions;
            CustomOption CustOpt;
            List<CustomOptionReturnInfo> retCustomOptionInfos = new List<CustomOptionReturnInfo>();

            ParentCustomOptions = pageInfo.SetupData.CustomOptions;
            foreach (AdminCustomOptionParcel parcel in CustomOptionList.parcels)
            {
                CustOpt = ParentCustomOptions.GetCustomOption(parcel.OrigId);
                if (CustOpt != null)
                {
                    CustOpt.Id = parcel.Id;
                    CustOpt.Type = (wrCustomOptionType)Enum.Parse(typeof(wrCustomOptionType), parcel.Type, true);
                    // The item string is copied only for List options. Options of other types keep
                    // whatever ListItemStr they already had.
                    if (CustOpt.Type == wrCustomOptionType.List)
                    {
                        CustOpt.ListItemStr = parcel.ItemString;
                    }
                    retCustomOptionInfos.Add(new CustomOptionReturnInfo(CustOpt));
                }
                else
                {
                    CustOpt = new CustomOption();
                    CustOpt.Id = parcel.Id;
                    CustOpt.Type = (wrCustomOptionType)Enum.Parse(typeof(wrCustomOptionType), parcel.Type, true);
                    if (CustOpt.Type == wrCustomOptionType.List)
                    {
                        CustOpt.ListItemStr = parcel.ItemString;
                    }
                    ParentCustomOptions.Add(CustOpt);
                }
            }
            // One save runs after the loop and covers every parcel.
            pageInfo.SetupData.SaveAdminData();
            return Json.Serialize(retCustomOptionInfos);
        }

        /// <summary>
        /// Looks the option up by id. If nothing matches, nothing is removed or saved and a
        /// WrUserMessage error is thrown.
        /// </summary>
        public void DeleteData(string CustomOptionId)
        {
            CustomOptionCollection CustomOptions = pageInfo.SetupData.CustomOptions;
            CustomOption CustomOption = CustomOptions.GetCustomOption(CustomOptionId);

            if (CustomOption != null)
            {
                CustomOptions.Remove(CustomOption);
                pageInfo.SetupData.SaveAdminData();
            } else
            throw new WrUserMessage("Delete error", WrUserMessageType.Error);
        }
    }

    /// <summary>
    /// Client-supplied data for one option. OrigId is the id before editing, and Type is an enum
    /// name that is parsed without regard to case.
    /// </summary>
    public class AdminCustomOptionParcel {
        public string Id;
        public string Type;
        public string ItemString;
        public string OrigId;
    }

    public class AdminCustomOptionParcelList
    {
        public List<AdminCustomOptionParcel> parcels;
    }
}

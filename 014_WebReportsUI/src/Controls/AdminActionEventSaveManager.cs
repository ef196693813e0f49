/*
 * Carries action event edits from the client as parcels and applies them to the session's setup
 * data. SaveData walks the parcels in order, updating the event whose id matches or creating and
 * adding a new one. It then writes all admin data once and answers with a JSON list of per-event
 * info. DeleteData removes one event by id and writes the admin data.
 */
using System;
using System.Collections.Generic;

using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;


namespace WebReports.UI.Controls
{
    #region AdminActionEventParcel
    /// <summary>
    /// Plain field bag filled from the Ajax request. A null CodeParcel means the event calls an
    /// assembly function from data source DataSourceId; otherwise the event carries custom code.
    /// </summary>
    public class AdminActionEventParcel
    {
        public string Name;
        public string FuncName;
        public int DataSourceId;
        public UI.Core.CodeEditorParcel CodeParcel;
        public UserActionType UserActionType;
        public ActionEventType ActionEventType;
        public string ActionItemString;
        public int Id;

        public AdminActionEventParcel() { }
    }

    public class AdminActionEventParcelList
    {
        public List<AdminActionEventParcel> parcels;

        public AdminActionEventParcelList() { }
    }
    #endregion
    public class AdminActionEventSaveManager
    {
        #region ActionEventReturnInfo
        /// <summary>
        /// One entry per saved parcel. Type is "custom" for code events or the data source's DbType
        /// otherwise, alongside the event id and whether the event has actions.
        /// </summary>
        public class ActionEventReturnInfo
        {
            public string Type;
            public int Id;
            public bool HasActions;
            public string ActionItemStr;
            public ActionEventReturnInfo(string type, int id, bool hasEvents, string actionItemStr = null)
            {
                Type = type;
                Id = id;
                HasActions = hasEvents;
                ActionItemStr = actionItemStr;
            }
        }
        #endregion
        #region VARIABLES
        private PageInfo pageInfo;

        public AdminActionEventSaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }
        #endregion

        public String SaveData(AdminActionEventParcelList actionEvents)
        {
            ActionEventCollection aeCollection = pageInfo.SetupData.ActionEvents;
            DataSourceCollection dsCollection = pageInfo.SetupData.DataSources;
            List<ActionEventReturnInfo> retInfo = new List<ActionEventReturnInfo>();

            // Parcels are handled in list order, and the returned list follows that order.
            foreach (AdminActionEventParcel triple in actionEvents.parcels)
            {
                // Whenever GetItem yields null for the parcel's Id, the else branch creates a new
                // event instead of updating one.
                ActionEvent ae = aeCollection.GetItem(triple.Id);
                if(ae != null)
                {
                    ae.ServerCode.FunctionName = triple.FuncName;
                    ae.Name = triple.Name;
                    ae.UserAction = triple.UserActionType;
                    ae.EventType = triple.ActionEventType;
                    ae.UIActionItems.DisplayString = triple.ActionItemString;
                    // Custom code replaces the program text, references, namespaces and language.
                    // It also detaches the event from any data source by setting DataSourceId to
                    // -1.
                    if (triple.CodeParcel != null) // Custom code
                    {
                        ae.ServerCode.CustomCode.ProgramCode = triple.CodeParcel.ProgramCode;
                        ae.ServerCode.CustomCode.ReferencesDisplayString = triple.CodeParcel.ReferenceStr;
                        ae.ServerCode.CustomCode.NamespacesDisplayString = triple.CodeParcel.NamespaceStr;
                        ae.ServerCode.CustomCode.Language = triple.CodeParcel.Language;
                        ae.ServerCode.DataSourceId = -1;

                        retInfo.Add(new ActionEventReturnInfo("custom", triple.Id, ae.HasActions));
                    }
                    else
                    {
                        // For an assembly function, only the data source id changes beyond the
                        // common fields. The source's DbType becomes the Type reported back.
                        int dsId = triple.DataSourceId;
                        DataSource ds = dsCollection.GetItem(dsId);
                        ae.ServerCode.DataSourceId = dsId;

                        retInfo.Add(new ActionEventReturnInfo(ds.DbType, triple.Id, ae.HasActions));
                    }

                }
                else  // adding a new action event
                {
                    ae = new ActionEvent(pageInfo);
                    ae.ServerCode.FunctionName = triple.FuncName;
                    ae.Name = triple.Name;
                    ae.UserAction = triple.UserActionType;
                    ae.EventType = triple.ActionEventType;
                    ae.UIActionItems.DisplayString = triple.ActionItemString;
                    if (triple.CodeParcel != null) // Custom code
                    {
                        ae.ServerCode.CustomCode.ProgramCode = triple.CodeParcel.ProgramCode;
                        ae.ServerCode.CustomCode.ReferencesDisplayString = triple.CodeParcel.ReferenceStr;
                        ae.ServerCode.CustomCode.NamespacesDisplayString = triple.CodeParcel.NamespaceStr;
                        ae.ServerCode.CustomCode.Language = triple.CodeParcel.Language;

                        // New events report the Id held by the fresh ActionEvent, not the parcel's
                        // Id.
                        retInfo.Add(new ActionEventReturnInfo("custom", ae.Id, ae.HasActions));
                    }
                    else // its an assembly
                    {
                        int dsId = triple.DataSourceId;
                        DataSource ds = dsCollection.GetItem(dsId);
                        ae.ServerCode.DataSourceId = dsId;

                        retInfo.Add(new ActionEventReturnInfo(ds.DbType, ae.Id, ae.HasActions));
                    }

                    // The event joins the collection only after all its fields are set.
                    aeCollection.Add(ae);
                }
            }

            // A single save after the loop persists all parcels together. It runs even when the
            // list is empty.
            pageInfo.SetupData.SaveAdminData();

            // The serialized return list lets the client update each node's type, id and action
            // state.
            return Json.Serialize(retInfo, false, Json.Encoding.None);
        }

        public void DeleteData(int id)
        { 
            ActionEventCollection aeCollection = pageInfo.SetupData.ActionEvents;

            ActionEvent toRemove = aeCollection.GetItem(id);

            // An unknown id removes nothing, but the admin data is still saved.
            if (toRemove != null)
                aeCollection.Remove(toRemove);

            pageInfo.SetupData.SaveAdminData();
        }
    }
}

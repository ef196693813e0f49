/*
 * Applies server-event edits sent from the editor and persists them. SaveData walks the parcels
 * and updates the stored event with each parcel's Id, or creates and adds a new one. It sets
 * either custom code or a data-source function, saves the setup data once, and returns a JSON list
 * of each event's code type, id and global-event flag. DeleteData removes an event by id and
 * saves.
 */
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.UI.Core;
using System;
using System.Collections.Generic;

namespace WebReports.UI.Controls {
	public class AdminServerEventParcel {
		public String Name;
		public String FuncName;
		public int DataSourceId;
		/// <summary>
		/// A non-null CodeParcel marks the event as custom code; when it is null, DataSourceId
		/// names the source whose function is used.
		/// </summary>
		public CodeEditorParcel CodeParcel;
		public ServerEventType EventType;
		public int Id;
	}
	public class AdminServerEventParcelList {
		public List<AdminServerEventParcel> parcels;
	}
	public class AdminServerEventSaveManager {
		private PageInfo pageInfo;
		public AdminServerEventSaveManager(PageInfo pageInfo) {
			this.pageInfo = pageInfo;
		}
		public String SaveData(AdminServerEventParcelList serverEvents) {
			ServerEventCollection serverEventC = pageInfo.SetupData.ServerEvents;
			DataSourceCollection sourceC = pageInfo.SetupData.DataSources;
			List<ServerEventReturnInfo> returnInfo = new List<ServerEventReturnInfo>();
			foreach (AdminServerEventParcel parcel in serverEvents.parcels) {
				// An Id with no stored event leads to creating a new one below.
				ServerEvent serverEvent = serverEventC.GetItem(parcel.Id);
				if (serverEvent != null) {
					serverEvent.ServerCode.FunctionName = parcel.FuncName;
					serverEvent.Name = parcel.Name;
					serverEvent.EventType = parcel.EventType;
					if (parcel.CodeParcel != null) {
						serverEvent.ServerCode.CustomCode.ProgramCode = parcel.CodeParcel.ProgramCode;
						serverEvent.ServerCode.CustomCode.ReferencesDisplayString = parcel.CodeParcel.ReferenceStr;
						serverEvent.ServerCode.CustomCode.NamespacesDisplayString = parcel.CodeParcel.NamespaceStr;
						serverEvent.ServerCode.CustomCode.Language = parcel.CodeParcel.Language;
						// An existing event switched to custom code has DataSourceId set to -1;
						// the creation branch leaves it unset.
						serverEvent.ServerCode.DataSourceId = -1;
						returnInfo.Add(new ServerEventReturnInfo("custom", parcel.Id, serverEvent.HasGlobalEvent));
					} else {
						int dSourceId = parcel.DataSourceId;
						DataSource source = sourceC.GetItem(dSourceId);
						serverEvent.ServerCode.DataSourceId = dSourceId;
						// The reported type is the data source's DbType, such as assembly, rather
						// than custom.
						returnInfo.Add(new ServerEventReturnInfo(source.DbType, parcel.Id, serverEvent.HasGlobalEvent));
					}
					serverEvent.EventType = parcel.EventType;
				} else {
					serverEvent = new ServerEvent(pageInfo);
					serverEvent.ServerCode.FunctionName = parcel.FuncName;
					serverEvent.Name = parcel.Name;
					serverEvent.EventType = parcel.EventType;
					if (parcel.CodeParcel != null) {
						serverEvent.ServerCode.CustomCode.ProgramCode = parcel.CodeParcel.ProgramCode;
						serverEvent.ServerCode.CustomCode.ReferencesDisplayString = parcel.CodeParcel.ReferenceStr;
						serverEvent.ServerCode.CustomCode.NamespacesDisplayString = parcel.CodeParcel.NamespaceStr;
						serverEvent.ServerCode.CustomCode.Language = parcel.CodeParcel.Language;
						// The reported id is read from the new event before it is added to the
						// collection.
						returnInfo.Add(new ServerEventReturnInfo("custom", serverEvent.Id, serverEvent.HasGlobalEvent));
					} else {
						int dSourceId = parcel.DataSourceId;
						DataSource source = sourceC.GetItem(dSourceId);
						serverEvent.ServerCode.DataSourceId = dSourceId;
						returnInfo.Add(new ServerEventReturnInfo(source.DbType, serverEvent.Id, serverEvent.HasGlobalEvent));
					}
					serverEventC.Add(serverEvent);
				}

			}
			// Saving happens once, after every parcel has been applied.
			pageInfo.SetupData.SaveAdminData();
			return Json.Serialize(returnInfo);
		}

		public void DeleteData(int id) {
			ServerEventCollection serverEventC = pageInfo.SetupData.ServerEvents;
			ServerEvent serverEvent = serverEventC.GetItem(id);
			if (serverEvent != null) {
				serverEventC.Remove(serverEvent);
			}
			// The save runs even when no event has that id.
			pageInfo.SetupData.SaveAdminData();
		}
		/// <summary>
		/// Serialized into the JSON that SaveData returns; Type is custom or the source's DbType.
		/// </summary>
		public class ServerEventReturnInfo {
			public string Type;
			public int Id;
			public bool HasGlobal;
			public ServerEventReturnInfo(string type, int id, bool hasGlobal) {
				Type = type;
				Id = id;
				HasGlobal = hasGlobal;
			}
		}
	}
}

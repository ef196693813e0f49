using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    /// <summary>The user action an action event answers; Undefined when it answers a client event (ActionEventType).</summary>
    public enum UserActionType { Undefined = 0 }

    /// <summary>The UI items (by id) an action event is bound to.</summary>
    public partial class UIActionItems : List<string>
    {
        /// <summary>The item ids as the admin screen shows them, ',' separated.</summary>
        [XmlIgnore] public string DisplayString
        {
            get { return string.Join(",", this); }
            set { Clear(); AddRange((value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim())); }
        }
    }

    public partial class ActionEvent
    {
        public ActionEvent() { }

        /// <summary>A new action event with the next free id of the page info's setup.</summary>
        public ActionEvent(PageInfo pageInfo)
        {
            var events = pageInfo.SetupData.ActionEvents;
            Id = events.Count == 0 ? 1 : events.Max(e => e.Id) + 1;
        }

        public UserActionType UserAction { get; set; }
        public ActionEventType EventType { get; set; }
        public UIActionItems UIActionItems { get; set; } = new UIActionItems();
    }

    public partial class ActionEventCollection
    {
        public ActionEvent GetItem(int id) { return Find(e => e.Id == id); }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Programmability
{
    public partial class ServerEvent
    {
        /// <summary>The point the event runs at (its global event type).</summary>
        [XmlIgnore] public ServerEventType EventType
        {
            get { return GlobalEventType ?? default(ServerEventType); }
            set { GlobalEventType = value; }
        }

        /// <summary>Writes what was set through ServerCode into the event's stored code, language, lists and source.</summary>
        internal void StoreServerCode()
        {
            if (serverCode == null)
                return;
            Code = serverCode.CustomCode.ProgramCode;
            Language = serverCode.CustomCode.Language.ToString();
            Namespaces = serverCode.CustomCode.Namespaces;
            References = serverCode.CustomCode.References;
            DataSourceId = serverCode.DataSourceId;
            FunctionName = serverCode.FunctionName;
        }
    }

    public partial class CustomCode
    {
        /// <summary>The references as the code editor shows them, ';' separated.</summary>
        [XmlIgnore] public string ReferencesDisplayString { get { return string.Join(";", References); } set { References = Split(value); } }
        [XmlIgnore] public string NamespacesDisplayString { get { return string.Join(";", Namespaces); } set { Namespaces = Split(value); } }

        static List<string> Split(string text)
        {
            return (text ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList();
        }
    }
}

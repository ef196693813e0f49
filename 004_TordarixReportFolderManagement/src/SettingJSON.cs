/*
 * Plain classes shaped as a nested settings object. They hold a DLL path, a list of named
 * parameters that can each carry several values, and items that link a parameter name to a column
 * name.
 */
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using System.Web;


namespace Tordarix.ReportFolderManagement
{
    public class SettingJSON
    {
        public Setting Setting { get; set; }
        public string DllPath { get; set; }
    }

    public class Setting
    {
        public List<ParamInfo> ParamsInfo { get; set; }
        public List<ItemInfo> ItemsInfo { get; set; }
    }

    public class ParamInfo
    {
        public string Name { get; set; }
        public string[] Value { get; set; }
    }

    public class ItemInfo
    {
        /// <summary>
        /// ParamName is expected to match a ParamInfo.Name, but nothing here enforces that.
        /// </summary>
        public string ParamName { get; set; }
        public string ItemColName { get; set; }
    }
}

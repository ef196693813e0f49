// Stand-in for the outside report-management web API that the plug-in 004 (FolderMgmtAssembly) posts
// to: `mono ReportManagementService.exe <prefix> <folder>` listens on <prefix> (loopback, e.g.
// http://127.0.0.1:5123/api/) and answers POST <prefix>ReportManagement/<Method> with an
// AjaxResponse envelope ({Result, Success, Error{Message}}), in JSON or, where the request is BSON,
// in BSON. Folders are directories and reports, templates and themes files under <folder>. Only the
// methods the plug-in calls; an unknown one gets 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

class Program
{
    static string root;

    static void Main(string[] args)
    {
        root = Path.GetFullPath(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Console.WriteLine("ready");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try { Answer(context); } catch (Exception e) { Console.Error.WriteLine(e); context.Response.StatusCode = 500; }
            context.Response.Close();
        }
    }

    static void Answer(HttpListenerContext context)
    {
        bool bson = (context.Request.ContentType ?? "").Contains("bson");
        JObject body;
        using (var reader = bson ? (JsonReader)new BsonReader(context.Request.InputStream) : new JsonTextReader(new StreamReader(context.Request.InputStream)))
            body = JObject.Load(reader);
        string method = context.Request.Url.Segments.Last();
        object result = null;
        string error;
        try
        {
            error = Run(method, body, ref result);
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        if (error == "404") { context.Response.StatusCode = 404; return; }
        // Web API's BSON formatter reads the [Serializable] envelope by its fields: "<Name>k__BackingField".
        Func<string, string> key = name => bson ? "<" + name + ">k__BackingField" : name;
        var reply = new JObject { [key("Result")] = result == null ? null : JToken.FromObject(result), [key("Success")] = error == null,
            [key("Error")] = error == null ? null : new JObject { [key("Message")] = error } };
        context.Response.ContentType = bson ? "application/bson" : "application/json";
        using (var writer = bson ? (JsonWriter)new BsonWriter(context.Response.OutputStream) : new JsonTextWriter(new StreamWriter(context.Response.OutputStream)))
            reply.WriteTo(writer);
    }

    static string PathOf(string area, string name)
    {
        string path = Path.GetFullPath(Path.Combine(root, area, (name ?? "").Replace('\\', '/')));
        if (!path.StartsWith(Path.Combine(root, area))) throw new Exception("Invalid name: " + name);
        return path;
    }

    /// <summary>Does the method; returns null on success, else the error text ("404": no such method).</summary>
    static string Run(string method, JObject body, ref object result)
    {
        string name = (string)body["Name"], oldName = (string)body["OldName"], content = (string)body["Content"], type = (string)body["ThemeType"];
        string folder = PathOf("Reports", name), report = folder + ".xml", old = PathOf("Reports", oldName);
        switch (method)
        {
            case "AddFolder":
                if (Directory.Exists(folder)) return "Folder already exists: " + name;
                Directory.CreateDirectory(folder);
                return null;
            case "DeleteFolder":
                if (!Directory.Exists(folder)) return "Folder does not exist: " + name;
                Directory.Delete(folder, true);
                return null;
            case "RenameFolder":
            case "MoveFolder":
                if (!Directory.Exists(old)) return "Folder does not exist: " + oldName;
                if (Directory.Exists(folder)) return "Folder already exists: " + name;
                Directory.Move(old, folder);
                return null;
            case "ExistFolder":
                return Directory.Exists(folder) ? null : "Folder does not exist: " + name;
            case "GetReportListXml":
            case "GetReportListXmlForExecuteReport":
                Directory.CreateDirectory(PathOf("Reports", ""));
                result = List(PathOf("Reports", "")).ToString(SaveOptions.DisableFormatting);
                return null;
            case "GetReportXml":
                if (!File.Exists(report)) return "Report does not exist: " + name;
                result = File.ReadAllText(report);
                return null;
            case "SaveReport":
                Directory.CreateDirectory(Path.GetDirectoryName(report));
                File.WriteAllText(report, content);
                return null;
            case "DeleteReport":
                if (!File.Exists(report)) return "Report does not exist: " + name;
                File.Delete(report);
                return null;
            case "RenameReport":
                if (!File.Exists(old + ".xml")) return "Report does not exist: " + oldName;
                File.Move(old + ".xml", report);
                return null;
            case "GetTemplateList":
                result = Files("Templates").Select(Path.GetFileName).ToArray();
                return null;
            case "GetTemplate":
                if (!File.Exists(PathOf("Templates", name))) return "Template does not exist: " + name;
                result = File.ReadAllBytes(PathOf("Templates", name));
                return null;
            case "SaveTemplate":
                Directory.CreateDirectory(PathOf("Templates", ""));
                File.WriteAllBytes(PathOf("Templates", name), (byte[])body["ByteContent"]);
                return null;
            case "GetAllTheme":
                result = Files("Themes").Select(f => new { ThemeName = Path.GetFileNameWithoutExtension(f), ThemeContent = File.ReadAllText(f), ThemeType = Path.GetFileName(Path.GetDirectoryName(f)) }).ToArray();
                return null;
            case "GetThemeList":
                result = Files(Path.Combine("Themes", type)).Select(Path.GetFileNameWithoutExtension).ToArray();
                return null;
            case "ExistTheme":
                return File.Exists(PathOf(Path.Combine("Themes", type), name + ".xml")) ? null : "Theme does not exist: " + name;
            case "GetThemeXml":
                if (!File.Exists(PathOf(Path.Combine("Themes", type), name + ".xml"))) return "Theme does not exist: " + name;
                result = File.ReadAllText(PathOf(Path.Combine("Themes", type), name + ".xml"));
                return null;
            case "SaveTheme":
                Directory.CreateDirectory(PathOf("Themes", type));
                File.WriteAllText(PathOf(Path.Combine("Themes", type), name + ".xml"), content);
                return null;
        }
        return "404";
    }

    static string[] Files(string area)
    {
        string dir = PathOf(area, "");
        return Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0];
    }

    /// <summary>The report tree in the engine's report-list form: reportlist / entity (name, leaf_flag, readonly_flag, type, user, children).</summary>
    static XElement List(string dir)
    {
        Func<string, bool, string, object, XElement> node = (name, leaf, type, children) => new XElement("entity", new XElement("name", name),
            new XElement("leaf_flag", leaf ? "true" : "false"), new XElement("readonly_flag", "false"), new XElement("type", type), new XElement("user", ""), children);
        var content = Directory.GetDirectories(dir).OrderBy(d => d).Select(d => node(Path.GetFileName(d), false, "folder", List(d).Elements()))
            .Concat(Directory.GetFiles(dir, "*.xml").OrderBy(f => f).Select(f => node(Path.GetFileNameWithoutExtension(f), true, ReportType(f), null)));
        return new XElement("reportlist", content);
    }

    static string ReportType(string file)
    {
        try { return (string)XElement.Load(file).Attribute("ReportType") ?? ""; }
        catch (Exception) { return ""; }
    }
}

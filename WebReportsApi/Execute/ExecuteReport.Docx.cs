using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WebReports.Api.Execute
{
    // A Word (docx) template merged: its merge fields, simple (w:fldSimple) or complex (w:fldChar begin..end), become their values.
    public partial class ExecuteReport
    {
        static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>Copies the docx to target with each MERGEFIELD that has a value (in the body, headers and footers) replaced by a run of its text.</summary>
        static void MergeDocx(string file, string target, Func<string, string> value)
        {
            File.Copy(file, target, true);
            using (var zip = ZipFile.Open(target, ZipArchiveMode.Update))
                foreach (var entry in zip.Entries.Where(e => Regex.IsMatch(e.FullName, @"^word/(document|header\d*|footer\d*)\.xml$")).ToList())
                {
                    XDocument xml;
                    using (var s = entry.Open()) xml = XDocument.Load(s);
                    Func<string, string> text = instr =>
                    {
                        var m = Regex.Match(instr, @"MERGEFIELD\s+""?([^\s""\\]+)");
                        return m.Success ? value(m.Groups[1].Value) : null;
                    };
                    Func<string, XElement, XElement> run = (t, like) => new XElement(W + "r", like == null ? null : like.Element(W + "rPr"),
                        new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), t));
                    foreach (var f in xml.Descendants(W + "fldSimple").ToList())
                    {
                        var t = text((string)f.Attribute(W + "instr") ?? "");
                        if (t != null) f.ReplaceWith(run(t, f.Element(W + "r")));
                    }
                    // complex fields: runs from the begin fldChar to its end fldChar, instrText between
                    var runs = xml.Descendants(W + "r").ToList();
                    for (int i = 0; i < runs.Count; i++)
                    {
                        if (!IsFldChar(runs[i], "begin")) continue;
                        int depth = 0, end = i;
                        for (; end < runs.Count; end++)
                            if (IsFldChar(runs[end], "begin")) depth++;
                            else if (IsFldChar(runs[end], "end") && --depth == 0) break;
                        if (end == runs.Count) break;
                        var t = text(string.Concat(runs.Skip(i).Take(end - i).SelectMany(r => r.Elements(W + "instrText")).Select(x => x.Value)));
                        if (t != null)
                        {
                            runs[i].AddBeforeSelf(run(t, runs[i]));
                            for (int j = i; j <= end; j++) runs[j].Remove();
                        }
                        i = end;
                    }
                    entry.Delete();
                    using (var s = zip.CreateEntry(entry.FullName).Open()) xml.Save(s, SaveOptions.DisableFormatting);
                }
        }

        static bool IsFldChar(XElement run, string type)
        {
            return run.Elements(W + "fldChar").Any(c => (string)c.Attribute(W + "fldCharType") == type);
        }
    }
}

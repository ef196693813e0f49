/*
 * A configuration reader. Load takes a string, and IsLoaded and HasSection test state. The
 * remaining members return names, paths, version, encoding, sections, keys, values, lists,
 * comments, includes and errors as strings or string arrays. OpenStream yields a StreamWrapper.
 */
namespace SqlFunctions {
  internal interface IConfigReader {
    bool IsLoaded();
    bool HasSection(string name);
    string GetName();
    string[] GetSectionNames();
    string GetValue(string name);
    string GetPath();
    string[] GetKeys();
    string GetString(string name);
    string GetVersion();
    string GetDescription();
    string GetEncoding();
    string GetAttribute(string name);
    string[] GetValues();
    int GetCount();
    string GetSection();
    string GetKind();
    string GetTitle();
    string[] GetList(string name);
    string GetText();
    StreamWrapper OpenStream();
    string GetOption(string name);
    string[] GetComments();
    string[] GetArray(string name);
    string GetProperty(string name);
    string GetDefault(string name);
    string[] GetIncludes();
    string[] GetErrors();
    string GetRoot();
    string GetSource();
    void Load(string value);
  }
}

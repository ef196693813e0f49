/*
 * Markup callbacks: open and close tags with prefix, name, namespace and an empty-element flag.
 * Others cover element and tag-name ends, attributes singly or as a list, text, lines, whitespace,
 * comments, processing instructions and line information.
 */
namespace SqlFunctions {
  internal interface IFileWriter {
    void HandleText(string text);
    void OnTextLine(string text);
    void HandleOpenTag(string prefix, string name, string ns, bool empty);
    void OnTagNameEnd(string name);
    void OnLineInfo(int line, string text);
    void OnAttributeList(string name, string[] attributes);
    void OnEndElement(string name);
    void OnCommentText(string text);
    void OnWhitespace(string text);
    void OnAttribute(string name, string value);
    void HandleCloseTag(string prefix, string name, string ns, bool empty);
    void OnProcessingInstruction(string target, string data);
  }
}

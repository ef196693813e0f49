/*
 * Parse-style callbacks for document and element boundaries, attributes, namespaces, text,
 * whitespace, entities, declarations and coded errors.
 */
namespace SqlFunctions
{
    internal interface IFolderEvents
    {
        void AppendText(string text);

        void OnComment(string text);

        /// <summary>
        /// Element start and end share a four-argument shape: namespace, name, qualified name and
        /// isEmpty.
        /// </summary>
        void OnElementEnd(string ns, string name, string qualifiedName, bool isEmpty);

        void OnDocumentStart(string name);

        void OnError(int code, string message);

        /// <summary>
        /// Attributes arrive in one call as a string array rather than as one call per pair.
        /// </summary>
        void OnAttributes(string name, string[] attributes);

        void OnProcessing(string text);

        void OnDeclaration(string text);

        void OnWhitespace(string text);

        void OnEntity(string name, string value);

        void OnElementStart(string ns, string name, string qualifiedName, bool isEmpty);

        void OnNamespace(string prefix, string uri);
    }
}

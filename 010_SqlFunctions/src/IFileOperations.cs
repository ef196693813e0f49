/*
 * Document-style callbacks for text, comments, element ends, attributes, entities, declarations,
 * whitespace and processing instructions.
 */
namespace SqlFunctions
{
    internal interface IFileOperations
    {
        void WriteText(string text);

        void OnComment(string text);

        /// <summary>
        /// Element callbacks carry a namespace, a name, a qualified name and an isEmpty flag;
        /// MarkIfExcluded takes the same four arguments.
        /// </summary>
        void CloseElement(string ns, string name, string qualifiedName, bool isEmpty);

        void OnEvdefen(string text);

        void OnWhitespace(int code, string text);

        /// <summary>
        /// An entity list arrives in one call, as one name with a string array of values.
        /// </summary>
        void OnEntityList(string name, string[] values);

        void OnProcessingInstruction(string text);

        void OnDeclaration(string text);

        void OnEntity(string text);

        void WriteAttributeValue(string name, string value);

        void MarkIfExcluded(string ns, string name, string qualifiedName, bool isEmpty);

        void OnAttribute(string name, string value);
    }
}

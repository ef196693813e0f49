/*
 * Plain data holder that carries code-editor content, its language, reference and namespace text,
 * and a class-definition flag.
 */
using WebReports.Api.Programmability;

namespace WebReports.UI.Core
{
    public class CodeEditorParcel
    {
        public CodeLanguage Language;
        public string ReferenceStr;
        public string NamespaceStr;
        public string ProgramCode;
        public bool IsClassDefinition;
    }
}

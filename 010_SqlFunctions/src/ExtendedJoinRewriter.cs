/*
 * Adds nothing to the join rewrite it inherits; the constructor only forwards the translator.
 */
using System.Xml.XPath;

namespace SqlFunctions {
    internal class ExtendedJoinRewriter : JoinEliminationRewriter {
        public ExtendedJoinRewriter(QueryTranslator translator) : base(translator) {
        }
    }
}

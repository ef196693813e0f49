/*
 * Token categories a SQL lexer assigns, covering names, literals, operators, brackets and
 * comments.
 */
namespace EvdeFen.Sql
{
    public enum TokenKind
    {
        Identifier, Keyword, Parameter, Str, UnquotedStr, Number, Bool, Operator, Comment,
        Open, Close, Dot, Null, ESCInitiator, ESCTerminator,
        Reference
    }
}

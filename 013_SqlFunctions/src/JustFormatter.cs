/*
 * Gives JUST its own class while inheriting all padding behaviour from LeftJustifyFormatter
 * unchanged.
 */
namespace SqlFunctions {

    internal class JustFormatter : LeftJustifyFormatter {

    }

}

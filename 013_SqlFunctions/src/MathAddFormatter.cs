/*
 * Gives MATHADD its own class while inheriting all behaviour from AddFormatter unchanged.
 */
namespace SqlFunctions {
    internal class MathAddFormatter : AddFormatter {

    }

}

/*
 * Gives JOIN its own class while inheriting all behaviour from ImplodeFormatter unchanged.
 */
namespace SqlFunctions {
    internal class JoinFormatter : ImplodeFormatter {

    }

}

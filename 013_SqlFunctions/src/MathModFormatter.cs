/*
 * Gives MATHMOD its own class while inheriting the remainder logic from ModulusFormatter
 * unchanged.
 */
namespace SqlFunctions {
    internal class MathModFormatter : ModulusFormatter {

    }

}

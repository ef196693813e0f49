/*
 * Gives LESSTHAN its own class while inheriting the numeric comparison from IsLessFormatter
 * unchanged.
 */
namespace SqlFunctions {

    internal class LessThanFormatter : IsLessFormatter {

    }

}

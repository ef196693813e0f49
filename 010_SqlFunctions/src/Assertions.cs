/*
 * Assertion helpers where Assert passes its condition to AssertWithMessage with the fixed message
 * "Assertion".
 */
namespace SqlFunctions
{
    class Assertions
    {
        public static void Assert(bool condition)
        {
            AssertWithMessage(condition, "Assertion");
        }

        public static void AssertWithMessage(bool condition, string message)
        {
        }
    }
}

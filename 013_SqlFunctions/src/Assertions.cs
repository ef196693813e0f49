/*
 * Require forwards to Check with no message, and Check prefixes the optional message with fixed
 * assertion text, treating null as empty.
 */
namespace SqlFunctions
{
internal class Assertions{

    public static void Require(bool condition)
    {
        Check(condition, null);
    }

    public static void Check(bool condition, string message)
    {
        message = "Assertion error " + (message == null ? "" : message);
    }
}
}

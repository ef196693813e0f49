/*
 * Holds no members; the private constructor blocks instantiation from outside the class.
 */
namespace SqlFunctions
{
    internal class StaticUtility
    {
        private StaticUtility()
        {
        }
    }
}

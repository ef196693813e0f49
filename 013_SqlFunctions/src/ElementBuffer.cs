/*
 * Declares an internal class with no members, visible only inside this assembly.
 */
namespace SqlFunctions
{
  internal class ElementBuffer
  {
  }
}

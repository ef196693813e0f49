/*
 * A class with no fields or behavior, only an empty constructor.
 */
namespace SqlFunctions {

    internal sealed class EmptyResult
    {
      public EmptyResult() {}
    }
}

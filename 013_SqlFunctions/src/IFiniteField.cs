/*
 * One GetCode method that takes no arguments and returns an int.
 */
namespace SqlFunctions {
  internal interface IFiniteField {
    int GetCode();
  }
}

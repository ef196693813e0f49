/*
 * Three object getters: first, second and third.
 */
#pragma warning disable 0169
namespace SqlFunctions {
  internal interface ITriple {
    object GetFirst();
    object GetSecond();
    object GetThird();
  }
}

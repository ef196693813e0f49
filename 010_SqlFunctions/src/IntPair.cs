/*
 * Holds two mutable integers, First and Second, that the constructor sets together.
 */
namespace SqlFunctions {
    internal class IntPair {
        internal int First;
        internal int Second;

        internal IntPair(int first, int second) {
            this.First = first;
            this.Second = second;
        }
    }
}

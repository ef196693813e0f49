/*
 * Keeps a two-part sort key, a left text and a right text, each in its own TextBuffer3. Keys are
 * compared by the left part first and by the right part only on a tie. The ignoreCase flag picks
 * which static TextBuffer3 comparer is used for both parts. Clone gives the copy its own buffers.
 */
namespace MongoDbProvider {
    using System;

    internal sealed class SortKey : ICloneable {
        private TextBuffer3 left = new TextBuffer3();
        private TextBuffer3 right = new TextBuffer3();

        public SortKey() {
        }

        public string GetLeftText() {
            string result = left.n();
            return result;
        }

        public void SetLeftText(string text) {
            left.D(text);
        }

        /// <summary>
        /// The text and count are passed to the left buffer's g. The right part is untouched.
        /// </summary>
        public void AddLeft(string text, int count) {
            left.g(text, count);
        }

        /// <summary>
        /// Both strings go to the left buffer through H. Despite the method's name, the right
        /// buffer is not changed.
        /// </summary>
        public void SetPair(string first, string second) {
            left.H(first, second);
        }

        public string GetRightText() {
            string result = this.right.n();
            return result;
        }

        public void SetRightText(string text) {
            this.right.D(text);
        }

        /// <summary>
        /// F runs on the right buffer before J, so J always starts from the state F leaves it in
        /// rather than from any earlier right text.
        /// </summary>
        public void SetRightPosition(int position) {
            this.right.F();
            this.right.J(position);
        }

        /// <summary>
        /// The clone gets its own buffers holding the source's text, so edits to one do not show
        /// in the other.
        /// </summary>
        public object Clone() {
            SortKey result = (SortKey)MemberwiseClone();
            result.left = new TextBuffer3();
            result.left.D(left.n());
            result.right = new TextBuffer3();
            result.right.D(this.right.n());
            return result;
        }

        internal void AppendRight(string text) {
            this.right.k(text);
        }

        /// <summary>
        /// The comparison uses the current text of both keys' buffers, read through n at call time.
        /// </summary>
        internal int CompareTo(SortKey other, bool ignoreCase) {
            int result = CompareKeys(left.n(), this.right.n(), other.left.n(), other.right.n(), ignoreCase);
            return result;
        }

        /// <summary>
        /// The left parts decide unless they compare equal. For example, if the left comparison
        /// gives -1, the result is -1 and the right parts are never compared. If it gives 0, the
        /// right comparison's result is returned as is. u is used for both parts when ignoreCase is
        /// set, and R otherwise.
        /// </summary>
        internal static int CompareKeys(string leftA, string rightA, string leftB, string rightB, bool ignoreCase) {
            int first = ignoreCase ? TextBuffer3.u(leftA, leftB) : TextBuffer3.R(leftA, leftB);
            int result = (first) != 0 ? first : ignoreCase ? TextBuffer3.u(rightA, rightB) : TextBuffer3.R(rightA, rightB);
            return result;
        }
    }
}

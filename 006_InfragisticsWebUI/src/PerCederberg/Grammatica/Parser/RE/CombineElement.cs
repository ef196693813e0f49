/*
 * Matches two elements in sequence, the second starting where the first ended, and backtracks over
 * both elements' alternatives; Clone shares the same two elements.
 */
using System.IO;

namespace PerCederberg.Grammatica.Parser.RE {
    internal class CombineElement : Element {
        private Element elem1;
        private Element elem2;

        public CombineElement(Element first, Element second) {
            this.elem1 = first;
            this.elem2 = second;
        }

        public override object Clone() {
            return new CombineElement(this.elem1, this.elem2);
        }

        /// <summary>
        /// Returns the length of the (skip+1)-th matching pair: each elem2 success uses up one
        /// skip, and an elem2 failure moves to elem1's next alternative with elem2 restarted.
        /// </summary>
        public override int Match(Matcher m, string str, int start, int skip) {
            int count1 = -1;
            int count2 = 0;
            int skip1 = 0;
            int skip2 = 0;

            while (skip >= 0) {
                // Once elem1 has no alternative left, no pair can follow, so the result is -1.
                count1 = this.elem1.Match(m, str, start, skip1);
                if (count1 < 0) {
                    return -1;
                }
                count2 = this.elem2.Match(m, str, start + count1,
                                          skip2);
                if (count2 < 0) {
                    skip1++;
                    skip2 = 0;
                } else {
                    skip2++;
                    skip--;
                }
            }
            return count1 + count2;
        }

        public override void PrintTo(TextWriter output, string indent) {
            this.elem1.PrintTo(output, indent);
            this.elem2.PrintTo(output, indent);
        }
    }
}

/*
 * Matches a whole string against a wildcard pattern by walking both as char arrays. '?' takes one
 * character and '*' takes any run, including none. '[...]' takes one character from the listed
 * characters or ranges, and '\' makes the next character literal. MatchAt loops over single steps
 * and recurses only at '*', trying each remaining text position.
 */
using System;

namespace SqlFunctions {

   /**
    * Matches text against wildcard patterns that may hold '*', '?',
    * character classes in brackets and '\' escapes.
    */
   internal sealed class WildcardMatcher2 {

   public static bool Matches(string text, string pattern, bool ignoreCase) {
      return MatchAt(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
   }

   /// <summary>
   /// True when c lies between start and end in either order, so a range written high to low also
   /// matches.
   /// </summary>
   private static bool InRange(char start, char end, char c) {
      return ((start <= c) && (c <= end)) || ((start >= c) && (end <= c));
   }

   public static bool MatchAt(char[] text, int textPos, char[] pattern, int patternPos, bool ignoreCase) {

      while (true) {
         // Success needs both inputs used up. When text is used up, only a '*' can still match, so
         // anything else fails below.
         if (pattern.Length == patternPos) {
            return (text.Length == textPos);
         }
         if ((text.Length == textPos) && (pattern[patternPos] != '*')) {
            return false;
         }
         // A trailing '*' matches whatever is left. Otherwise the rest of the pattern is tried
         // from each text position in turn. For example, "*c" against "abc" fails at "abc" and
         // "bc" and succeeds at "c".
         if (pattern[patternPos] == '*') {
            patternPos++;
            if (pattern.Length == patternPos) {
               return true;
            }
            while (true) {
               if (MatchAt(text, textPos, pattern, patternPos, ignoreCase)) {
                  return true;
               }
               if (text.Length == textPos) {
                  return false;
               }
               textPos++;
            }
         }
         if (pattern[patternPos] == '?') {
            patternPos++;
            textPos++;
         }
         else if (pattern[patternPos] == '[') {
            patternPos++;
            while (true) {
               // Reaching ']' or the pattern end without a hit means this text character is not in
               // the class.
               if ((pattern.Length == patternPos) || (pattern[patternPos] == ']')) {
                  return false;
               }
               if ((pattern[patternPos] == text[textPos])
                     || (ignoreCase && (char.ToUpper(pattern[patternPos]) == char.ToUpper(text[textPos])))) {
                  break;
               }
               else if ((patternPos + 1 < pattern.Length) && (pattern[patternPos + 1] == '-')) {
                  // For a range member x-y, a missing end character rejects the match. Otherwise
                  // the character matches if it lies between x and y in either order.
                  char rangeEnd;
                  if (pattern.Length <= (patternPos + 2)) {
                     return false;
                  }
                  rangeEnd = pattern[patternPos + 2];
                  if (!((pattern[patternPos] > text[textPos]) || (rangeEnd < text[textPos]))) {
                     break;
                  }
                  if ((pattern[patternPos] >= text[textPos]) && (rangeEnd <= text[textPos])) {
                     break;
                  }
                  // With ignoreCase, the upper- and lower-case forms of the character are tried too.
                  if (ignoreCase && (InRange(pattern[patternPos], rangeEnd, char.ToUpper(text[textPos]))
                        || InRange(pattern[patternPos], rangeEnd, char.ToLower(text[textPos])))) {
                     break;
                  }
                  // Skips the '-' and the range end, so the increment below lands on the next
                  // class member.
                  patternPos += 2;
               }
               patternPos++;
            }

            // After a hit, moves to the closing ']'. If none follows, patternPos ends at the
            // pattern's end, so the class is taken as closed there.
            while ((pattern.Length == patternPos) || (pattern[patternPos] != ']')) {
               if (pattern.Length == patternPos) {
                  patternPos--;
                  break;
               }
               else {
                  patternPos++;
               }
            }
            patternPos++;
            textPos++;
         }
         else {
            char patternChar, textChar;
            // A backslash makes the next character literal, and a backslash that ends the pattern
            // fails the match.
            if (pattern[patternPos] == '\\') {
               patternPos++;

               if (pattern.Length == patternPos) {
                  return false;
               }
            }
            patternChar = pattern[patternPos];
            textChar = text[textPos];
            if (ignoreCase) {
               patternChar = char.ToUpper(patternChar);
               textChar = char.ToUpper(textChar);
            }
            if (patternChar != textChar) {
               return false;
            }
            patternPos++;
            textPos++;
         }
      }

      // not reached
   }
}
}

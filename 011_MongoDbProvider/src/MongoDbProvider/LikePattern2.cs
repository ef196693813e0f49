using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// A LIKE pattern helper.
  /// Distinguishes these kinds of patterns:
  /// - Any match -- no pattern, or "%"
  /// - Exact match -- the string must match exactly Example: "abc"
  /// - Start match - the string must start with the pattern Example: "abc%"
  /// - End match - the string must end with the pattern Example: "%abc"
  /// - Internal match- the string must contain the pattern internally Example "%abc%"
  /// - Negated match - the pattern starts with "!" Example "!abc"
  /// </summary>
  public class LikePattern2 {
    public readonly int Kind;
    public readonly string Text;
    public readonly string Original;

    public LikePattern2(int mode, string pattern, string matchPattern) {
      this.Kind = mode;
      this.Text = pattern;
      this.Original = matchPattern;
    }

    /// <summary>
    /// Classifies a pattern by its leading and trailing "%" wildcards.
    /// </summary>
    /// <param name="pattern">The pattern to classify, where "%" means any sequence of characters.</param>
    /// <param name="matchPattern">A value kept with the result.</param>
    public static LikePattern2 Parse(string pattern, string matchPattern) {
      int kind;
      string text;

      // A null pattern and a bare "%" both mean match anything, with no text.
      if (pattern == null) {
        kind = 0;
        text = null;
      } else if (pattern.Equals("%")) {
        kind = 0;
        text = null;
      } else if (pattern.StartsWith("%") && pattern.EndsWith("%")) {
        kind = 4;
        text = NameEquality.p(pattern, 1, pattern.Length - 1);
      } else if (pattern.EndsWith("%")) {
        kind = 2;
        text = NameEquality.p(pattern, 0, pattern.Length - 1);
      } else if (pattern.StartsWith("%")) {
        kind = 3;
        text = NameEquality.u(pattern, 1);
      } else if (pattern.StartsWith("!")) {
        kind = 6;
        text = NameEquality.u(pattern, 1);
      } else {
        kind = 1;
        text = pattern;
      }

      return new LikePattern2(kind, text, matchPattern);
    }
  }
}

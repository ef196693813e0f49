/*
 * A code-and-text report, plus callbacks that carry either three strings or two.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface HashBase {
    void Report(int code, String text);
    void OnTripleEvent(String first, String second, String third);
    void OnPairEvent(String first, String second);
  }
}

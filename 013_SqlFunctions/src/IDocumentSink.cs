/*
 * Open and close notices by name, coded reports, text notices and step notices.
 */
using System;

namespace SqlFunctions {
  internal interface IDocumentSink {
    void Open(String name);
    void NotifyClose(String name);
    void Report(int code, String text);
    void NotifyText(String text);
    void NotifyStep(String step);
  }
}

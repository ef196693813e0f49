/*
 * Formats a ResultRow, with or without column names, and supplies header and footer text.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IDisplayFormatter {
    String Format(ResultRow value, String[]names);
    String FormatValue(ResultRow value);
    string GetHeader();
    string GetFooter();
  }
}

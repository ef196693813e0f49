/*
 * Builds provider exceptions from numeric codes and message tags, and maps English messages to
 * localized text. A static constructor creates one shared instance, so FormatMessage can pass it
 * to LocalizedMessages and its table answers LocalizeMessage. The Create methods all end in
 * BuildException. BuildException looks down the inner-exception chain for the first ErrorBase and
 * copies its code and label into the new ElasticsearchException.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
  internal class ErrorMessages6 : LocalizedResourcesBase {
    // The next field, and the singleton class constructor are used to ensure static initialization.
    static ErrorMessages6 errors;
    static ErrorMessages6() {
      errors = new ErrorMessages6();
    }

    /// <summary>
    /// Keyed by the exact English message text; LocalizeMessage consults it only for the Japanese
    /// language label.
    /// </summary>
    private TypedHashtable<string, string> _errors = null;

    public ErrorMessages6() {
      _errors = new TypedHashtable<string, string>();
      _errors.Put("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
      _errors.Put("The command could not be executed within the specified timeout.", "TBD");
      _errors.Put("The connection is already open.", "TBD");
      _errors.Put("Cannot execute a command on a closed connection.", "TBD");
      _errors.Put("You must specify a connection object before executing the command.", "TBD");
      _errors.Put("Cannot read a closed data reader.", "TBD");
      _errors.Put("Cannot access values on result set without calling Read() at least once.",
        "TBD");
      _errors.Put("Cannot read past the last record in the result set.", "TBD");
      _errors.Put("This method or property cannot be called on Null values.",
        "TBD");
      _errors.Put("The specified command cannot be executed when offline.",
        "TBD");
      _errors.Put("This operation is not supported on the current platform.",
        "TBD");
      _errors.Put("A connection must be opened before it can be tested.", "TBD");
      _errors.Put("Invalid attempt to call NextResult when reader is closed.",
        "TBD");
      _errors.Put("The requested collection ({0}) is not defined.", "TBD");
      _errors.Put("The provider does not support bytes type now.", "TBD");
      _errors.Put("Invalid parameters.", "TBD");
    }

    /// <summary>
    /// Unknown codes give an empty message. For example, CreateError(999) produces an exception
    /// whose text is just "[999] ".
    /// </summary>
    private static string GetErrorMessage(int code) {
      string error;
      switch (code) {
        case 101:
          error = "The command could not be executed within the specified timeout.";
          break;
        case 200:
          error = "The connection is already open.";
          break;
        case 201:
          error = "Cannot execute a command on a closed connection.";
          break;
        case 240:
          error =
            "You must specify a connection object before executing the command.";
          break;
        case 300:
          error = "Cannot read a closed data reader.";
          break;
        case 301:
          error =
            "Cannot access values on result set without calling Read() at least once.";
          break;
        case 302:
          error = "Cannot read past the last record in the result set.";
          break;
        case 401:
          error = "This method or property cannot be called on Null values.";
          break;
        case 450:
          error = "The specified command cannot be executed when offline.";
          break;
        case 500:
          error = "This operation is not supported on the current platform.";
          break;
        default: {
          error = "";
          break;
        }
      }
      return error;
    }

    /// <summary>
    /// The outer code is always 500. The inner code and label come from the first ErrorBase found,
    /// starting at e itself, or stay 0 and empty if there is none.
    /// </summary>
    public static Exception WrapProviderError(Exception e) {
      int code = 0;
      string errorKind = "";
      Exception inner = e;
      while (inner != null) {
        if (inner is ErrorBase) {
          code = ((ErrorBase)inner).GetErrorCode();
          errorKind = ((ErrorBase)inner).GetLabel();
          break;
        }
        inner = inner.InnerException;
      }
      ElasticsearchException geex = new ElasticsearchException(500, code, errorKind, e.Message, e);
      return geex;
    }

    public string LocalizeMessage(string label, string tag) {
      string msg = tag;
      // Any other label, or a tag missing from the table, returns the tag unchanged.
      if (label.Equals(LocalizedMessages.JapaneseLanguage)) {
        string localized = _errors.GetItem(tag);
        if (localized != null) {
          msg = localized;
        }
      }
      return msg;
    }


    public static string FormatMessage(string tag, params Object[] args) {
      string erm = LocalizedMessages.GetMessage((LocalizedResourcesBase)errors, tag, args);
      return erm;
    }

    public static DbException CreateDbException(int code, string tag, params object[] args) {
      // The tag is appended after "--", and args are not formatted into it. args[0] becomes the
      // inner exception only when it is an Exception. Example: code 300 with tag "x" gives "[300]
      // Cannot read a closed data reader.--x".
      DbException ex = BuildException(code, GetErrorMessage(code) + "--" + tag, args != null && args.Length > 0 ? args[0] as Exception : null);
      return ex;
    }

    public static ElasticsearchException CreateError(int code) {
      ElasticsearchException ex = BuildException(code, GetErrorMessage(code), null);
      return ex;
    }

    public static ElasticsearchException CreateErrorWithMessage(int code, string tag) {
      ElasticsearchException ex = BuildException(code, tag, null);
      return ex;
    }

    public static ElasticsearchException BuildException(int code, string tag, Exception e) {
      int viscCode = 0;
      string errorKind = "";
      Exception inner = e;
      // Stops at the first ErrorBase, so an outer ErrorBase wins over any deeper one.
      while (inner != null) {
        if (inner is ErrorBase) {
          viscCode = ((ErrorBase)inner).GetErrorCode();
          errorKind = ((ErrorBase)inner).GetLabel();
          break;
        }
        inner = inner.InnerException;
      }
      ElasticsearchException ex = new ElasticsearchException(code, viscCode, errorKind, tag, e);
      return ex;
    }
  }
}

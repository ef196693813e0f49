/*
 * Builds provider error messages and exceptions. The instance holds a table of replacement texts
 * keyed by English messages. Localize swaps a text for its entry only when the culture is
 * Localizer.JapaneseCulture. FormatMessage routes through one static instance via
 * Localizer.Localize. The static Create methods take default text by numeric code from GetMessage
 * and all end in CreateErrorWithInner, which builds the SnowflakeException.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;
using System.Data.CData.Snowflake;

namespace SqlFunctions {
  internal class SnowflakeErrors : ITextTransform {
    /// <summary>
    /// Keys are the exact English texts, including their {0} placeholders, so a lookup only hits
    /// when the text matches a key character for character.
    /// </summary>
    private TypedHashtable<string, string> translations = null;
    public SnowflakeErrors() {
      translations = new TypedHashtable<string, string>();
      translations.SetItem("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
      translations.SetItem("The command could not be executed within the specified timeout.", "TBD");
      translations.SetItem("The connection is already open.", "TBD");
      translations.SetItem("Cannot execute a command on a closed connection.", "TBD");
      translations.SetItem("You must specify a connection object before executing the command.", "TBD");
      translations.SetItem("Cannot read a closed data reader.", "TBD");
      translations.SetItem("Cannot access values on result set without calling Read() at least once.", "TBD");
      translations.SetItem("Cannot read past the last record in the result set.", "TBD");
      translations.SetItem("This method or property cannot be called on Null values.", "TBD");
      translations.SetItem("The specified command cannot be executed when offline.", "TBD");
      translations.SetItem("", "TBD");
      translations.SetItem("A connection must be opened before it can be tested.", "TBD");
      translations.SetItem("Invalid attempt to call NextResult when reader is closed.", "TBD");
      translations.SetItem("The requested collection ({0}) is not defined.", "TBD");
      translations.SetItem("The provider does not support bytes type now.", "TBD");
      translations.SetItem("Invalid parameters.", "TBD");
    }

    /// <summary>
    /// Codes not listed, and 500 itself, give an empty message; for example, CreateError(240)
    /// yields "[240] You must specify a connection object before executing the command." once the
    /// exception adds its prefix.
    /// </summary>
    static private string GetMessage(int code) {
      switch (code) {
        case 101:
          return "The command could not be executed within the specified timeout.";
        case 200:
          return "The connection is already open.";
        case 201:
          return "Cannot execute a command on a closed connection.";
        case 240:
          return "You must specify a connection object before executing the command.";
        case 300:
          return "Cannot read a closed data reader.";
        case 301:
          return "Cannot access values on result set without calling Read() at least once.";
        case 302:
          return "Cannot read past the last record in the result set.";
        case 401:
          return "This method or property cannot be called on Null values.";
        case 450:
          return "The specified command cannot be executed when offline.";
        case 500:
          return "";
        default:
          return "";
      }
    }

    /// <summary>
    /// Always uses code 500, reuses the original message and keeps the original exception as
    /// InnerException.
    /// </summary>
    static public Exception WrapException(Exception ex) {
      Exception result = new System.Data.CData.Snowflake.SnowflakeException(500, ex.Message, ex);
      return result;
    } 
    
    public String Localize(string culture, string text) {
        string da = text;
        // culture must be non-null because Equals is called on it, and any other culture returns
        // the text unchanged.
        if (culture.Equals(Localizer.JapaneseCulture)) {
          string ed = translations.GetItem(text);
          if (ed != null) {
            da = ed;
          }
        }
        return da;
    }

    /// <summary>
    /// Created during static initialisation, so the translation table is built once and shared by
    /// every FormatMessage call.
    /// </summary>
    private static SnowflakeErrors Instance = new SnowflakeErrors();

    public static String FormatMessage(string text, params object[] args) {
      return Localizer.Localize(Instance, text, args);
    }

    /// <summary>
    /// Joins the code's default text and the caller's message with "--", and uses args[0] as the
    /// inner exception only if it is an Exception; for example, code 300 with message "x" gives
    /// "[300] Cannot read a closed data reader.--x".
    /// </summary>
    public static DbException CreateDbError(int code, string message, params object[] args) {
        return CreateErrorWithInner(code, GetMessage(code) + "--" + message, args != null && args.Length > 0 ? args[0] as Exception : null);
    }

    public static SnowflakeException CreateError(int code) {
      SnowflakeException result = CreateErrorWithInner(code, GetMessage(code), null);
      return result;
    }
    
    public static SnowflakeException CreateErrorWithText(int code, string message) {
      SnowflakeException result = CreateErrorWithInner(code, message, null);
      return result;
    }

    public static SnowflakeException CreateErrorWithInner(int code, string message, Exception innerEx) {
      SnowflakeException result = new System.Data.CData.Snowflake.SnowflakeException(code, message, innerEx);
      return result;
    }
  }
}

using EvdeFen.Sql;

using System.Text.RegularExpressions;


namespace SqlFunctions
{
    // Write out one key/value pair
    internal class ConnectionStringWriter
    {
      /// <summary>
      /// The name is inverted: a match means the value contains no quotes, '=', ';', whitespace or
      /// control characters and can be written without quoting.
      /// </summary>
      static Regex connectionStringValueMustBeQuoted = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

      private SqlTextBuilder builder = new SqlTextBuilder();

      public ConnectionStringWriter()
      {
      }

      public void Append(string keyname, string keyvalue)
      {
          AppendKeyValuePair(this.builder, keyname, keyvalue);
      }

      public string GetConnectionString()
      {
          string connectionString = this.builder.ToString();
          return connectionString;
      }

      // Appends <keyName>=<keyValue> to the builder
        private static void AppendKeyValuePair(SqlTextBuilder builder, string keyName, string keyValue)
      {
          if (null == keyName)
          {
              return;
          }
          // A separator is added only between pairs, and not when the previous text already ends
          // in ';'.
          if ((0 < builder.U()) && (';' != builder.d(builder.U() - 1)))
          {
              builder.Ym(";");
          }
              // An '=' in a key is doubled so that the parser reads it back as part of the name.
              builder.Ym(keyName.Replace("=", "=="));
              builder.Ym("=");
              // A null value writes "key=" with nothing after it.
              if (null != keyValue)
              {
                  if (connectionStringValueMustBeQuoted.IsMatch(keyValue))
                  {
                      // An empty value is written as '' so that it still round-trips as a value.
                      builder.Ym((keyValue.Equals("") ? "''": keyValue));
                  }
                      else if ((keyValue.IndexOf('"') > -1) && (keyValue.IndexOf('\'') == -1))
                      {
                          builder.Ym('\'');
                          builder.Ym(keyValue);
                          builder.Ym('\'');
                      }
                      else
                      {
                          builder.Ym('"');
                          // Otherwise the value is wrapped in double quotes and inner double
                          // quotes are doubled, so a"b becomes "a""b".
                          builder.Ym(keyValue.Replace("\"", "\"\""));
                          builder.Ym('"');
                      }
              }
      }
    }
}

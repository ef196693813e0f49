using EvdeFen.Sql;

using System;


namespace SqlFunctions
{
  /// <summary>
  /// Splits a connection string into the individual key/value pairs.  
  /// </summary>
   internal class ConnectionStringParser
   {
     /// <summary>
     /// States of the character-by-character parser; each ParseNext call reads one key/value pair,
     /// starting from _currentPosition.
     /// </summary>
     private const int STATE_BEGIN = 1;
     private const int STATE_NAME = 2;
     private const int STATE_KEY_NAME = 3;
     private const int STATE_VALUE_BEGIN = 4;
     private const int STATE_VALUE_NOT_QUOTED = 5;
     private const int STATE_VALUE_DOUBLE_QUOTE = 6;
     private const int STATE_VALUE_DOUBLE_QUOTE_DOUBLE_QUOTE = 7;
     private const int STATE_VALUE_QUOTE = 8;
     private const int STATE_VALUE_QUOTE_QUOTE = 9;
     private const int STATE_OUTSIDE = 10;
     private const int STATE_END = 11;
     private const int STATE_OBSOLETE_NAME = 12;
     private const int STATE_VALUE_BRACE_QUOTE = 13;
     private const int STATE_VALUE_BRACE_BRACE_QUOTE = 14;
     private const int STATE_NEED_CLEAN_VALUE_QUOTE = 15;

     private string _connectionString;
     private int _currentPosition;
     private SqlTextBuilder _buffer;
     private bool _useOdbcRules=false;
     private char _semicolonChar=';';
     /// <summary>
     /// Never set to true here, so the brace states cannot be reached.
     /// </summary>
     private bool _allowCurlyBraces=false;

      public ConnectionStringParser(string dataSource)
      {
         if (null == dataSource)
             throw ErrorFactory.o("ConnectionStringException", "The connection string is invalid.");
          _connectionString = dataSource;
          _currentPosition = 0; 
          _buffer = new SqlTextBuilder();
      }
      
      public void SetStrictMode(bool shouldUseOdbcRules)
      {
          _useOdbcRules = shouldUseOdbcRules;
      }

      public void SetDelimiter(char semicolonChar)
      {
          _semicolonChar = semicolonChar;
      }

      /// <summary>
      /// Returns the next keyword/value pair in the connection string
      /// </summary>
      public ColumnOptions ParseNext()
      {
        // Returns null when nothing is left; callers loop until null.
        if (_currentPosition >= _connectionString.Length)
        {
            return null;
        }

        ColumnOptions keyword = new ColumnOptions();
        _buffer.C(0);

        // Initial state = need to read next statement
        int parserState = STATE_BEGIN;  
        int nameEndPosition = _connectionString.Length;
        char currentChar = '\0';
    
        // A NUL character is treated as an end marker; only whitespace or further NULs may follow
        // it.
        while ( _currentPosition < nameEndPosition )
        {
          currentChar = _connectionString[_currentPosition];
            switch ( parserState )
            {
                case STATE_BEGIN:
                    if (_semicolonChar == currentChar || char.IsWhiteSpace(currentChar))
                    {
                        break;
                    }
                    if ('\0' == currentChar)
                    { 
                        parserState = STATE_END;
                        break;
                    }
                    if ('=' != currentChar)
                    {	// only first position for '='
                        parserState = STATE_NAME;
                        _buffer.Ym(currentChar);
                        break;
                    }
                    // An '=' at the very start moves straight to the key state, where "==" turns
                    // into a name beginning with '='.
                    parserState = STATE_KEY_NAME;
                    break;
                case STATE_NAME : // process name
                    if ('=' == currentChar)
                    {	// found '='
                        parserState = STATE_KEY_NAME;
                    }
                    else if (_useOdbcRules && (_semicolonChar==currentChar)) 
                    {
                        // In strict mode a separator right after a name accepts a key with no
                        // value, and that key's value is null.
                        parserState = STATE_OBSOLETE_NAME;
                        keyword.Name = GetKeyName(_buffer);
                        keyword.Kind = StringUtil.Xu(keyword.Name);
                    }
                    else
                    {
                        _buffer.Ym(currentChar);
                    }
                    break;
                case STATE_KEY_NAME:
		            if ('=' == currentChar)
		            {	// found '==', continue reading the name
		                parserState = STATE_NAME;
		                _buffer.Ym('=');
		            }
		            else
		            {
		                keyword.Name = GetKeyName(_buffer);
                        keyword.Kind = StringUtil.Xu(keyword.Name);
                        // The check works on the result of StringUtil.Xu, not on the raw name, so
                        // a name that Xu reduces to empty is rejected.
                        if (null == keyword.Kind || 0 == keyword.Kind.Length) 
                           throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
		                if (!IsKeyNameValid(keyword.Kind, _semicolonChar))
                           throw ErrorFactory.o("ConnectionStringException", "Invalid connection string key name [{0}]", keyword.Kind);
		                _buffer.C(0);
		                parserState = STATE_VALUE_BEGIN;
		            }
		            break;
            case STATE_VALUE_BEGIN:
            // Value characters are handled by the block after the switch, which also sees the
            // first character after '='.
            case STATE_VALUE_NOT_QUOTED:
                break;
            case STATE_VALUE_DOUBLE_QUOTE : 
                if ('"' == currentChar)
                {
                    parserState = STATE_VALUE_DOUBLE_QUOTE_DOUBLE_QUOTE;
                    break;
                }
                else if ('\0' == currentChar) 
                {
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                }  // unbalanced
                _buffer.Ym(currentChar);
                break;
            case STATE_VALUE_DOUBLE_QUOTE_DOUBLE_QUOTE:
                if ('"' == currentChar) // found '""'
                {
                    parserState = STATE_VALUE_DOUBLE_QUOTE;
                    _buffer.Ym(currentChar);
                    break;
                }
                // The character after a closing quote is not consumed here; it falls into the
                // STATE_OUTSIDE check below, where only whitespace or a separator may follow.
                keyword.Label = GetKeyValue(_buffer, false);
                parserState = STATE_OUTSIDE;
                break;
            case STATE_VALUE_QUOTE : 
                if ('\'' == currentChar)
                {
                    parserState = STATE_VALUE_QUOTE_QUOTE;
                    break;
                }
                if ('\0' == currentChar) 
                {
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                }  // unbalanced
                _buffer.Ym(currentChar);
                break;
            case STATE_VALUE_QUOTE_QUOTE:
                if ('\'' == currentChar)
                { 
                    parserState = STATE_VALUE_QUOTE;
                    _buffer.Ym(currentChar);
                    break;
                }
                keyword.Label = GetKeyValue(_buffer, false);
                parserState = STATE_OUTSIDE;
                break;
            case STATE_VALUE_BRACE_QUOTE : 
                if ('}' == currentChar)
                {
                    parserState = STATE_VALUE_BRACE_BRACE_QUOTE;
                }
                else if ('\0' == currentChar) 
                {
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                }  // unbalanced
                else
                {
                    _buffer.Ym(currentChar);
                }
                break;
            case STATE_NEED_CLEAN_VALUE_QUOTE:
                if ('}' == currentChar)
                {
                    parserState = STATE_VALUE_BRACE_QUOTE;
                }
                else
                {
                    _buffer.Ym('}');
                    parserState = STATE_VALUE_NOT_QUOTED;
                }
                break;
            case STATE_VALUE_BRACE_BRACE_QUOTE:
                if ('}' == currentChar)
                {
                    parserState = STATE_VALUE_BRACE_QUOTE;
                    _buffer.Ym(currentChar);
                    break;
                }
                keyword.Label = GetKeyValue(_buffer, false);
                parserState = STATE_OUTSIDE;
                break;
            case STATE_OUTSIDE : // just finished processing {name = value} pair
                break;
            case STATE_END:
                if ('\0' != currentChar && !char.IsWhiteSpace(currentChar))
                {
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                }
                break;
            default :
                throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
            }

            // An unquoted value runs up to the separator; its whitespace is trimmed after the
            // loop.
            if (parserState == STATE_VALUE_NOT_QUOTED)
            {
                if (_semicolonChar == currentChar)
                {
                    break;
                }
                _buffer.Ym(currentChar);
            }
            else if (parserState == STATE_VALUE_BEGIN)
            {
                if ('\'' == currentChar)
                {
                    parserState = STATE_VALUE_QUOTE;
                }
                else if ('"' == currentChar)
                {
                    parserState = STATE_VALUE_DOUBLE_QUOTE;
                }
                else if (_allowCurlyBraces && '{' == currentChar)
                {
                    parserState = STATE_VALUE_BRACE_QUOTE;
                }
                else if (_allowCurlyBraces && '}' == currentChar)
                {
                    parserState = STATE_NEED_CLEAN_VALUE_QUOTE;
                }
                else if (char.IsWhiteSpace(currentChar))
                {
                    // Whitespace before the value is skipped; the state stays STATE_VALUE_BEGIN.
                }
                else
                {
                    // A separator or NUL right after '=' gives an empty value; the loop breaks
                    // with the value state unchanged, so the result is an empty string.
                    if (_semicolonChar == currentChar || '\0' == currentChar)
                    {
                        break;
                    }
                    parserState = STATE_VALUE_NOT_QUOTED;
                    _buffer.Ym(currentChar);
                }
            }
            else if (parserState == STATE_OUTSIDE || parserState == STATE_OBSOLETE_NAME)
            {
                if (!char.IsWhiteSpace(currentChar))
                {
                    if (_semicolonChar == currentChar)
                    {
                        break;
                    }
                    if ('\0' == currentChar)
                    {
                        parserState = STATE_END;
                    }
                    else
                    {
                        throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                    }
                }
            }
          _currentPosition++; // next char
        } // end of while loop

            switch (parserState) {
            case STATE_BEGIN:
            case STATE_VALUE_BEGIN:
            case STATE_END:
                break;

            case STATE_NAME:
                // A trailing name with no '=' is an error unless strict mode is on.
                if (!_useOdbcRules) 
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                keyword.Name = GetKeyName(_buffer);
                keyword.Kind = StringUtil.Xu(keyword.Name);
                keyword.Label = null;
                break;

            case STATE_VALUE_DOUBLE_QUOTE:
            case STATE_VALUE_QUOTE:
            case STATE_VALUE_BRACE_QUOTE:
                throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);

            case STATE_KEY_NAME:
                keyword.Name = GetKeyName(_buffer);
                keyword.Kind = StringUtil.Xu(keyword.Name);
                if (null == keyword.Kind || keyword.Kind.Length <= 0) 
                    throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                break;

            case STATE_VALUE_NOT_QUOTED:
                keyword.Label = GetKeyValue(_buffer, true);

                // An unquoted value ending in a quote usually means a quoted value was not opened
                // properly, so it is rejected.
                if (keyword.Label.Length > 0)
                {
                    char lastChar = keyword.Label[keyword.Label.Length - 1];
                    if ('\'' == lastChar || '"' == lastChar)
                        throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
                }
                break;

            case STATE_VALUE_DOUBLE_QUOTE_DOUBLE_QUOTE:
            case STATE_VALUE_QUOTE_QUOTE:
            case STATE_OUTSIDE:
            case STATE_VALUE_BRACE_BRACE_QUOTE:
                keyword.Label = GetKeyValue(_buffer, false);
                break;

            case STATE_OBSOLETE_NAME:
                keyword.Label = null;
                break;

            default :
                throw ErrorFactory.o("ConnectionStringException", "Invalid connection string syntax at index [{0}]", _currentPosition);
            }
          // If we stopped on the separator, move past it.
          if ((_semicolonChar == currentChar) && (_currentPosition < _connectionString.Length)) {
              _currentPosition++;
          }
          return keyword;
      }
                  
      // Trim trailing white space from character array, and return resultant string
      static string GetKeyName(SqlTextBuilder buffer) {
          int length = buffer.U();
          while (0 < length && char.IsWhiteSpace(buffer.d(length - 1))) {
              length--;
          }
          string v = StringUtil2.r(buffer, 0, length);
          return v;
      }

      // Optionally trim leading and trailing white space from character array, and return resultant string
      static string GetKeyValue(SqlTextBuilder buffer, bool trimWhitespace)
      {
          int length = buffer.U();
          int index = 0;
          if (trimWhitespace)
          {
              while (index < length && char.IsWhiteSpace(buffer.d(index)))
              {
                  index++;
              }
              while (0 < length && char.IsWhiteSpace(buffer.d(length - 1)))
              {
                  length--;
              }
          }
          return StringUtil2.r(buffer, index, length);
      }

      /// <summary>
      /// Also called with the result of StringUtil.Xu, so it checks that form rather than the raw
      /// text.
      /// </summary>
      static bool IsKeyNameValid(string keyname, char disallowedChar) {
          return ((null != keyname) && 
                  (0 < keyname.Length) && 
                  (disallowedChar != keyname[0]) && 
                  !char.IsWhiteSpace(keyname[0]) && 
                  (-1 == keyname.IndexOf('\0')));
      }
   }
}

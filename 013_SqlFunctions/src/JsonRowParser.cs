/*
 * Turns a character stream of bracketed rows, such as ["a",null],["b",1], into lists of values and
 * hands them one row at a time to an ExecuteCallback. Write may be called repeatedly: the state,
 * the value being built and the current row all persist between calls, so a value split across
 * buffers continues. State 0 waits for '[', 1 expects a value, 3 is inside quotes and 5 follows a
 * backslash there. State 4 follows a closing quote, 6 is inside an unquoted value, 2 follows a
 * row's ']', and -1 stops all parsing.
 */
namespace SqlFunctions {

  internal class JsonRowParser {

    private ExecuteCallback rowQueue;

    private int stateIndex = 0;

    private ObjectList itemArrLst = new ObjectList();

    private TextBuilder charSBR = new TextBuilder();

    public JsonRowParser(ExecuteCallback queue) {
      this.rowQueue = queue;
    }

    public void Write(char[] inCharArr, int off, int len) {
      this.Parse(inCharArr, off, len);
    }

    private void Parse(char[] inCharArr, int off, int len) {
      // The loop stops before index len, so len acts as an end position in inCharArr rather than a
      // count from off.
      for (int index = off; index < len; index++) {
        char currChar = inCharArr[index];
        switch (this.stateIndex) {
          case 0:
            if (currChar == '[') {
              this.stateIndex = 1;
            }
            break;
          // Trace for ["a",null]: '"' enters 3, 'a' is collected, '"' moves to 4, and ',' stores
          // "a". Then null is collected in 6, and ']' stores null and emits the row ["a", null].
          case 1:
            if (currChar == ']') {
              this.EndValue();
              // The same itemArrLst is cleared and reused after each row, so the callback has to
              // copy any values it keeps.
              this.rowQueue.AddRow(this.itemArrLst);
              this.itemArrLst.Clear();
              this.stateIndex = 2;
            } else if (currChar == ',') {
              this.EndValue();
            } else if (currChar == '"') {
              this.stateIndex = 3;
            } else if (!char.IsWhiteSpace(currChar)) {
              this.charSBR.Append(currChar);
              this.stateIndex = 6;
            }
            break;
          case 3:
            if (currChar == '"') {
              this.stateIndex = 4;
            } else if (currChar == '\\') {
              this.stateIndex = 5;
            } else {
              this.charSBR.Append(currChar);
            }
            break;
          case 4:
            if (currChar == ',') {
              this.EndValue();
              this.stateIndex = 1;
            } else if (currChar == ']') {
              this.EndValue();
              this.rowQueue.AddRow(this.itemArrLst);
              this.itemArrLst.Clear();
              this.stateIndex = 2;
            }
            break;
          case 2:
            // After a row, only ',' leads to the next row, and spaces and tabs are skipped. Any
            // other character, including a newline, sets state -1, and the rest of the input is
            // ignored.
            if (currChar == ',') {
              this.stateIndex = 0;
            } else if (currChar != ' ' && currChar != '\t') {
              this.stateIndex = -1;
            }
            break;
          case 6:
            if (currChar == ',') {
              this.EndValue();
              this.stateIndex = 1;
            } else if (currChar == ']') {
              this.EndValue();
              this.rowQueue.AddRow(this.itemArrLst);
              this.itemArrLst.Clear();
              this.stateIndex = 2;
            } else if (!char.IsWhiteSpace(currChar)) {
              // Whitespace inside an unquoted value is dropped, so "1 2" is stored as "12".
              this.charSBR.Append(currChar);
            }
            break;
          case 5:
            if (currChar == '"') {
              this.charSBR.Append("\"");
            } else if (currChar == '\\') {
              this.charSBR.Append("\\");
            } else if (currChar == '/') {
              this.charSBR.Append("/");
            } else if (currChar == 'b') {
              this.charSBR.Append("\u0008");
            } else if (currChar == 'f') {
              this.charSBR.Append("\u000C");
            } else if (currChar == 'n') {
              this.charSBR.Append("\n");
            } else if (currChar == 'r') {
              this.charSBR.Append("\r");
            } else if (currChar == 't') {
              this.charSBR.Append("\t");
            } else if (currChar != 'u') {
              this.charSBR.Append(currChar);
            } else if (len - index >= 4) {
              try {
                string numStr = new string(inCharArr, index + 1, 4);
                this.charSBR.Append((char) int.Parse(numStr, System.Globalization.NumberStyles.HexNumber));
                index += 4;
              } catch (System.Exception) {
                this.charSBR.Append("\\u");
              }
            } else {
              this.charSBR.Append("\\u");
            }
            this.stateIndex = 3;
            break;
          case -1:
            return;
        }
      }
    }

    /// <summary>
    /// An empty buffer gives an empty string, so "[]" produces a row holding one empty string.
    /// </summary>
    private void EndValue() {
      if (IsNullLiteral(this.charSBR)) {
        this.itemArrLst.Add(null);
      } else {
        string str = this.charSBR.ToString();
        this.itemArrLst.Add(str);
      }
      this.charSBR.SetLength(0);
    }

    /// <summary>
    /// Matches exactly the four characters null, whether quoted or not, so the string "null" is
    /// also stored as null.
    /// </summary>
    private bool IsNullLiteral(TextBuilder str) {
      char a;
      char b;
      char c;
      char d;
      bool result;
      if (str.GetLength() == 4) {
        a = str.CharAt(0);
        b = str.CharAt(1);
        c = str.CharAt(2);
        d = str.CharAt(3);
        result = a == 'n' && b == 'u' && c == 'l' && d == 'l';
      } else {
        result = false;
      }
      return result;
    }
  }
}

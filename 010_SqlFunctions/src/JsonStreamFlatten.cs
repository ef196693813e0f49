namespace SqlFunctions {
 using System;


 /// <summary>
 /// Flattening handler: every scalar becomes a column named by its full path, and array elements
 /// get "[index]" suffixes, limited by MaxDepth.
 /// </summary>
 internal class JsonStreamFlatten : JsonStreamBase {
    /* Flatten JSON Parser */
    internal static char[] Delimiters;
    protected internal int MaxDepth = 0;
    protected internal bool EmitArrayIndex = true;
    protected internal bool TrackTypes = false; // Track the type of object and array paths
    protected internal OutputStack PathStack = new OutputStack();
    protected internal SqlTextBuilder OutputBuffer = new SqlTextBuilder(); //holds the column name value
    protected internal SqlTextBuilder PathBuffer2 = new SqlTextBuilder(); //holds just the path to the level we are at
    /* Column Name -> Data Type */
    protected internal TypedHashtable<string, string> TypeByPath = new TypedHashtable<string, string>();

    /// <summary>
    /// This holds the saved lengths of PathBuffer2, one per pushed column level; PushColumnLevel
    /// has no bounds check, so more than 64 nested levels will overflow it.
    /// </summary>
    private int[] columnLevels = new int[64];
    private int columnLevelTop = -1;
    private int excludedLevel = -1;

    public JsonStreamFlatten(IScriptContext c) : base(c)  {
      OutputState.SetTrackHeaders(true);
    }

    public override TypedHashtable<string, string> GetFlattenedMap() {
      TypedHashtable<string, string> ret = this.OutputState.GetHeaderNames();
      return ret;
    }

    public void SetMaxDepth(int i) {
      MaxDepth = i;
    }
    public void SetEmitArrayIndex(bool isColWIdx) {
      EmitArrayIndex = isColWIdx;
    }
    public void SetPathFlag(bool isSepArr) {
      PathStack.SetKeepEmpty(isSepArr);
    }
    public void ClearPathFlag(bool isNulInc) {
      PathStack.SetKeepWhitespace(isNulInc);
    }

    /// <summary>
    /// Name maps are rejected here because the columns come from the flattened paths themselves.
    /// </summary>
    public override void SetNameMap(ColumnCollection value) {
      //not supported
      throw new LogException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
    }

    public override void SetCurrentName(string str) {
      base.SetCurrentName(str);

      try {
        if (!this.PathStack.IsRoot()) {
          //need the real value to convert to a string, then later add it as a field
          OutputBuffer.Ym(str);
        }
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
    }

    public override void AppendToken(string str) {
      string st, st2;
      int i;

      if (this.ParseError != null) {
        return;
      }

      base.AppendToken(str);

      if (!this.OutputState.HasCurrentNode()) {
        return;
      }

      if (HasRepeatPaths && this.IsArrayStart) {
        // With repeat paths, an array that opens at the current node's own depth is the repeat
        // container and not a column.
        if (this.PathBuffer.U() == this.OutputState.GetCurrentPath().Length) {
          return;
        }
      }

      //NOTE: start processing the schema
      try {
        if (!this.PathStack.IsRoot()) { //keep track of map and null paths
          if (this.IsObjectStart && !this.EmitArrayIndex) {

            // Only elements deeper than the current node are tracked; shallower ones belong to the
            // row structure itself.
            if (this.PathBuffer.U() > this.OutputState.GetCurrentPath().Length) {
              st = this.PathBuffer.ToString();
              this.PathStack.Push(st);
              if (this.TrackTypes)
      this.TypeByPath.Put(st, "object");
            } //end if we're deep enough
          }
          else if (this.IsArrayStart) {
            if (this.PathBuffer.U() > this.OutputState.GetCurrentPath().Length) {
              st = this.PathBuffer.ToString();
              this.PathStack.Push(st);
              if (this.TrackTypes)
                this.TypeByPath.Put(st, "array");

              if (HasMaxDepth()) {
                if (this.PathBuffer2.U() > 0) {
                  this.PushColumnLevel("/" + this.Parser.GetString(this.Parser.GetPosition() - 2)); //add the element separator to the column name
                } else {
                  this.PushColumnLevel(this.PathBuffer.ToString());
                }
              }
            } //end if deep enough into stream
          }
        } else {
          if (this.PathBuffer2.U() > 0) {
            if (this.IsArrayStart || this.IsObjectStart) {
              // The loop walks back over the empty or null positions that follow an array bracket,
              // to find the real enclosing token.
              for (i = this.Parser.GetPosition() - 2; JsonHandler.IsAfterArrayBracket(this.Parser, i); i--) {} //skip all nulls/empty strings
              // Once past MaxDepth, the element is marked as excluded, so its content writes no
              // columns and the enclosing name is kept.
              if (IsWithinDepth(this.Parser.GetIndex(i))) {
                if (this.Parser.GetString(i).Equals("["))
                  this.PushColumnLevel("[" + this.Parser.GetIndex(i) + "]");
                else
                  this.PushColumnLevel("");

                // Only the first level is pushed here, which keeps nested paths from being tracked
                // twice.
                if (this.PathStack.NextDepth() < 2 && this.excludedLevel < 0) {
                  if (this.IsObjectStart && !this.EmitArrayIndex) {
                    st2 = this.PathBuffer2.ToString();
                    this.PathStack.Push(st2);
                    if (this.TrackTypes)
                      this.TypeByPath.Put(st2, "array");
                  }
                  else if (this.IsArrayStart && HasMaxDepth()) {
                    st2 = this.PathBuffer2.ToString();
                    this.PathStack.Push(st2);
                    if (this.TrackTypes)
      this.TypeByPath.Put(st2, "array");
                  }
                }
              } else {
                this.PushColumnLevel("");
                if (this.excludedLevel < 0)
                  this.excludedLevel = this.columnLevelTop;
              }
            } else {
              this.PushColumnLevel("/" + str); //add the element separator to the column name
            }
          }
        }

        if (!PathStack.IsRoot()) {
          if (this.IsArrayStart) {
            PathStack.AppendToAll(Parser.GetString(Parser.GetPosition() - 2));  //track that we actually found this element
          }
          else if (IsObjectStart) {
            PathStack.AddToAll(Parser.GetString(Parser.GetPosition() - 2));  //track that we actually found this element
          }
        }
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
    }


    public override void HandleToken(string str) {
      int key;
      bool isNum;

      try {
        isNum = StringUtil.Xh(str);

        if (!PathStack.IsRoot()) {
          if (str.Equals("]")) {
            PathStack.FinishAll(); //possibly done at array's end; qualify anything that started this way
            if (PathStack.IsCurrentEmpty()) {
               WriteValue(PathStack.CurrentName(), PathStack.CurrentFrame());
               PathStack.Pop();
               this.PendingValue = false;
            }
          }
          else if (str.Equals("}")) {
            PathStack.CloseAll();  //possibly done at object's end; qualify anything that occurred directly on it
            if (PathStack.IsCurrentEmpty()) {
               WriteValue(PathStack.CurrentName(), PathStack.CurrentFrame());
               PathStack.Pop();
            }
          }
          else if (isNum || !(Parser.GetLength() == 0 || Parser.GetLength() == 1)) {
            // For example, with MaxDepth 2, indices 0 and 1 write "tags[0]" and "tags[1]", and
            // index 2 is dropped.
            if (PathStack.NextDepth() < 2 && this.PathBuffer2.U() > 0 && this.excludedLevel < 0) {
              if (isNum) { //add in array notation for scalar values
                key = this.Parser.GetIndex(this.Parser.GetPosition() - 1);
                if (IsWithinDepth(key)) {
                  WriteValue(this.PathBuffer2.ToString() + '[' + key + ']', CurrentValue);  //no element separator, just the column value
                }
              }
              else {
                WriteValue(this.PathBuffer2.ToString(), CurrentValue);  //no element separator, just the column value
              }
            }
            if (!PathStack.IsCurrentEmpty()) {
              PathStack.AddAttributeToAll(str, OutputBuffer.ToString());
            }
          }
        } else {
          if (isNum && (PathBuffer.U() == OutputState.GetCurrentPath().Length)) {
            key = this.Parser.GetIndex(this.Parser.GetPosition() - 1);
            if (IsWithinDepth(key))
              WriteValue(this.PathBuffer.ToString() + '[' + key + ']', CurrentValue);  //no element separator, just the column value
          }
        }

        if (!isNum) {
          // Only structural and non-empty tokens unwind a column level; empty scalar tokens leave
          // the name stack as it is.
          PopColumnLevel(); //clean out our states info if needed
        }

        base.HandleToken(str);
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
      finally {
        // The field name buffer is cleared after every token, including ones that fail.
        OutputBuffer.C(0);
      }
    }

    protected internal override void EmitValue(string str) {
      string s = this.PathFormatter.J(this.PathBuffer);
      // The value at RootPath names the page until the page provider is ready.
      if (!this.PageProviderReady && !StringUtil.Xh(this.RootPath) && this.RootPath.Equals(s)) {
        this.PageName = this.CurrentValue;
      }

      if (this.OutputState.HasCurrentNode() && this.PathStack.IsRoot()) {
        this.OutputState.AddColumn(this.PathBuffer.ToString(), this.CurrentValue);
      }

    }

    protected internal virtual void WriteValue(string key, string val) {
      this.OutputState.AddColumn(key, val);
    }

    private bool HasMaxDepth() {
      // A MaxDepth of 0 turns off depth-limited naming of arrays; a negative value allows any
      // depth in IsWithinDepth.
      bool ret = !(this.MaxDepth == 0);
      return ret;
    }

    private bool IsWithinDepth(int i) {
      bool ret = (this.MaxDepth < 0 || i < this.MaxDepth);
      return ret;
    }

   /**
    * Handle the continuous stack of column names
    */
    private void PushColumnLevel(string colstr) {
      this.columnLevelTop++;
      this.columnLevels[this.columnLevelTop] = this.PathBuffer2.U();
      this.PathBuffer2.Ym(colstr);
   }

   private void PopColumnLevel()  {
    if (this.columnLevelTop < 0) {
     return;
    }
     this.PathBuffer2.C(this.columnLevels[this.columnLevelTop]);
     this.columnLevelTop--;
     if (this.columnLevelTop < this.excludedLevel)
       this.excludedLevel = -1;
   }
 }
}

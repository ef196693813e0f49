namespace SqlFunctions {
 using System;

 /// <summary>
 /// Stream handler that keeps a single first-row record of which mapped names have not yet received
 /// a value, and turns nested arrays or objects that match a mapped name into prefixed columns.
 /// </summary>
 internal class JsonStreamIndexed : RelationalJsonStream {
    private bool scannedExtendedPropsOnce = false;
    private bool inFirstRow = false; /* Track whether we are in the first row */
    private bool doSchemaDiscovery = false; /* Track whether we should attempt to get Column data for Schema Discovery */
    private ColumnCollection TheFirstRow = null; // Used to keep track of the fields found in the first row of a result doc.
    private OutputStack sdElements = new OutputStack(); /* track where we are in the json for Schema Discovery checking */
    private string lastFieldName = null; /* The last field name that is written */
    internal bool IsEndingValue = false;

    public JsonStreamIndexed(IScriptContext c) : base(c) { }

    public void SetPathFlag(bool b) {
      sdElements.SetKeepEmpty(b);
    }
    public void ClearPathFlag(bool b) {
      sdElements.SetKeepWhitespace(b);
    }

    public override void SetNameMap(ColumnCollection value) {
      base.SetNameMap(value);

      // When there is no map, first-row tracking stays off and discovery only starts once the root
      // path brackets are entered.
      if (this.HasNameMap) {
        /* Setup a map of all the field names */
        TheFirstRow = new ColumnCollection(this.NameMap.e());
        for(IValueSource s = this.NameMap.G(); s.YO(); )
  TheFirstRow.o((string) s.Yi(), "");
        // Every mapped name starts in the first-row set with an empty value, and entries are
        // removed as values arrive in EmitValue.
        inFirstRow = true;
      }
      else
        inFirstRow = false;
    }

    public override void SetCurrentName(string str) {
      // Once a parse error is stored, every later callback returns early, so the first error is
      // the one that is kept.
      if (this.ParseError != null) return;

      base.SetCurrentName(str);

      try {
        // The field name is only remembered while discovery is inside a tracked element, because
        // HandleToken needs it to label the attribute.
        if (!this.sdElements.IsRoot()) {
          lastFieldName = str;
        }
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
    }

    public override void AppendToken(string str) {
      string s;
      string n;
      string s2;

      if (this.ParseError != null) return;

      base.AppendToken(str);

      // The else branch runs only when the opening bracket lands exactly on RootPath before the
      // page provider is ready; every other token goes through the checks for tokens that fall
      // outside that case.
      if (this.PageProviderReady || StringUtil.Xh(this.RootPath)
       || (!this.IsArrayStart && !this.IsObjectStart)
       || !this.RootPath.Equals(this.PathBuffer.ToString())) {
        // It's not a doc with brackets in it, or we did not find the right doc; ignore.
        if (!this.OutputState.HasCurrentNode() && !this.scannedExtendedPropsOnce) {
          return;
        }
        // An array that opens at the current node's own depth, with no array bracket just before
        // it, belongs to the node itself and is not a nested column.
        if (this.IsArrayStart && (this.PathBuffer.U() == this.OutputState.GetCurrentPath().Length) && !JsonHandler.IsAfterArrayBracket(Parser, Parser.GetPosition() - 1)) {
          return;
        }
      } else {
        /* Since we are for sure in our brackets, handle schemaDiscovery reset. */
        sdElements.Push(PathBuffer.ToString());
        // Entering the root brackets restarts discovery for this document, even if an earlier
        // document had already finished it.
        inFirstRow = true;
        doSchemaDiscovery = true;
      }

      try {
        if (inFirstRow) {
          /* Handle SchemaDiscovery */
          if (this.IsArrayStart || this.IsObjectStart) {
            s = this.PathFormatter.J(this.PathBuffer);
            if (this.NameMap.ContainsKey(s)) {  // Possible columns.
              // A path is pushed only when it is not already covered by the current frame, so the
              // same element is not opened twice while nested.
              if (sdElements.IsRoot() || !sdElements.CurrentName().StartsWith(s)) {
                sdElements.Push(s);
                TheFirstRow = null; // So we won't discover this element again
              }
            }
            else if (sdElements.IsRoot()
            && (this.IsObjectStart || JsonHandler.IsAfterArrayBracket(Parser, Parser.GetPosition() - 1))
            && this.NameMap.ContainsKey(s + '/' + JsonHandler.WildcardReplacement)
            ) {
              s = s + '/' + JsonHandler.WildcardReplacement;
              sdElements.Push(s);
              TheFirstRow = null; // So we won't discover this element again
            }

            // Inner-indexed paths are checked in both the array form and the relational form,
            // because the name map may hold a key in either form.
            if (this.HasInnerIndex) {
              n = this.PathFormatter.J(this.ArrayPathBuffer);
              if (this.NameMap.ContainsKey(n)) {
                if (sdElements.IsRoot() || !sdElements.CurrentName().Equals(n)) {
                  sdElements.Push(n);
                  TheFirstRow = null; // So we won't discover this element again
                }
              }
              s2 = this.PathFormatter.J(base.RelationalPathBuffer);
              if (this.NameMap.ContainsKey(s2)) {
                if (sdElements.IsRoot() || !sdElements.CurrentName().Equals(s2)) {
                  sdElements.Push(s2);
                  TheFirstRow = null; // So we won't discover this element again
                }
              }
            }
          }

          // Each open frame records the bracket that was just read, so FinishAll or CloseAll can
          // tell later whether it really opened.
          if (!sdElements.IsRoot()) {
            if (this.IsArrayStart) {
              sdElements.AppendToAll(Parser.GetString(Parser.GetPosition() - 2)); // Track that we actually found this element
            } else if (IsObjectStart) {
              sdElements.AddToAll(Parser.GetString(Parser.GetPosition() - 2)); // Track that we actually found this element
            }
          }
        }
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
    }

    public override void HandleToken(string str) {
      if (this.ParseError != null) return;

      try {
        if (!sdElements.IsRoot()) {
          if (str.Equals("]")) {
            sdElements.FinishAll(); // Done at array's end; qualify anything that started this way
            if (sdElements.IsCurrentEmpty()) {
              // When the frame that closes is RootPath itself during discovery, its content
              // becomes the page name rather than a column, and discovery stops.
              if (doSchemaDiscovery && RootPath.Equals(sdElements.CurrentName())) {
                this.PageName = sdElements.CurrentFrame(); // So won't update columns later
                doSchemaDiscovery = false;
              } else {
                this.OutputState.AddPrefixedColumn(sdElements.CurrentName(), (string) this.NameMap.W(sdElements.CurrentName()), sdElements.CurrentFrame());
              }
              sdElements.Pop();
              // The closing array bracket already produced the column, so no pending value is left
              // to emit.
              this.PendingValue = false;
            }
          } else if (str.Equals("}")) {
            sdElements.CloseAll(); // Done at object's end; qualify anything that occurred directly on it
            if (sdElements.IsCurrentEmpty()) {
              if (doSchemaDiscovery && RootPath.Equals(sdElements.CurrentName())) {
                this.PageName = sdElements.CurrentFrame(); // So won't update columns later
                doSchemaDiscovery = false;
              } else {
                this.OutputState.AddPrefixedColumn(sdElements.CurrentName(), (string) this.NameMap.W(sdElements.CurrentName()), sdElements.CurrentFrame());
              }
              sdElements.Pop();
            }
          } else if (StringUtil.Xh(str) || !(Parser.GetLength() == 0 || Parser.GetLength() == 1)) {
            if (!sdElements.IsCurrentEmpty()) {
              sdElements.AddAttributeToAll(str, lastFieldName);
              IsEndingValue = true;
            }
          }
        }
 
        base.HandleToken(str);

      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
      finally {
        // Both flags are cleared in the finally block, so a value that fails cannot carry over
        // into the next token.
        lastFieldName = null; // Clear each end element to be safe
        IsEndingValue = false;
      }
    }

    protected internal override void EmitValue(string str) {
      // An empty ending value inside a tracked frame is written only as an indexed column
      // "path[n]"; both path forms are tried.
      if (IsEndingValue && StringUtil.Xh(str)) {
        if (this.HasBracketSuffix) {
          int i = this.Parser.GetPosition() - 1;
          string s = this.PathFormatter.J(this.ArrayPathBuffer) + '[' + this.Parser.GetIndex(i) + ']';
          if (this.NameMap.ContainsKey(s)) {
            this.OutputState.AddPrefixedColumn(s, (string) this.NameMap.W(s), this.CurrentValue);
          }
        
          i = this.Parser.GetPosition() - 1;
          s = this.PathFormatter.J(base.RelationalPathBuffer) + '[' + this.Parser.GetIndex(i) + ']';
          if (this.NameMap.ContainsKey(s)) {
            this.OutputState.AddPrefixedColumn(s, (string) this.NameMap.W(s), this.CurrentValue);
          }
        }
      }
      else {
        // Removing every path form of the value shrinks the first-row set; if the set held a.b and
        // a.c, after both arrive it is empty and first-row tracking turns off.
        if (this.inFirstRow && TheFirstRow != null && TheFirstRow.e() > 0) {
          string s, ss, sss;

          s = this.PathFormatter.J(this.PathBuffer);
          if (TheFirstRow.ContainsKey(s)) {
            TheFirstRow.Remove(s);
          }
          if (this.HasInnerIndex) {
            ss = this.PathFormatter.J(this.ArrayPathBuffer);
            if (TheFirstRow.ContainsKey(ss)) {
              TheFirstRow.Remove(ss);
            }
            sss = this.PathFormatter.J(base.RelationalPathBuffer);
            if (TheFirstRow.ContainsKey(sss)) {
              TheFirstRow.Remove(sss);
            }
          }

          if (TheFirstRow.e() == 0) {
            TheFirstRow = null;
            inFirstRow = false;   // Basically we found a value for all key column names found in the doc, so we are done.
          }
        }
        base.EmitValue(str);
      }
    }
  }
}

/*
 * Turns a streamed JSON document into result rows by reacting to the reader's property-name, start
 * and end events. Callers set paths and column names, call Initialize, feed text through
 * WriteChars or WriteBuffer, and finish with Complete. The pathBuilder and its levelMarks stack
 * hold the slash path of the current element. KeyPath gathers column names found under the repeat
 * path, while ValuePath gathers row values found under the row path. Finished rows from either
 * writer become context result items, pushed directly or handed to the row handler, and value rows
 * are flushed only once the column names are known.
 */
namespace SqlFunctions {
 using System;

 /**
  * This class is used as a state machine to parse JSON streams
  * and return them as an flattened object, aka rows and columns.
  **/
 internal class JsonStreamRow : JsonHandler, ITextSink, IEventHandler {
    /// <summary>
    /// Key under which each discovered column name is stored in KeyPath rows; each instance copies
    /// it into COLUMN_NAME.
    /// </summary>
    public static string ColumnNameKey = "columnname";
    /// <summary>
    /// Values for currentReadPos; ArrayLevel makes updateColumns rebuild the row's column map from
    /// column positions.
    /// </summary>
    public static int NoneLevel = 0;
    public static int ArrayLevel = 1;

    protected internal IScriptContext Context;
    protected internal TextSession Reader;
    /// <summary>
    /// When null, finished rows go to Context.PushResult; otherwise this runner receives them.
    /// </summary>
    protected internal IScriptRunner RowHandler;
    /// <summary>
    /// Indexed by columnIndex; either supplied by the caller or filled by AddColumnValue while a
    /// KeyPath group is open.
    /// </summary>
    protected internal GrowList<string> ColumnNames = new GrowList<string>();
    /// <summary>
    /// Must be non-empty when no column names are supplied, which Initialize enforces; OnEndElement
    /// may shorten it at its last slash.
    /// </summary>
    protected internal string ColumnRepeatPath = null;
    /// <summary>
    /// Path whose scalar value becomes a column name; Initialize defaults it to ColumnRepeatPath.
    /// </summary>
    protected internal string ColumnNameElement = null;
    /// <summary>
    /// Initialize defaults this to "/json"; SetRowPath shortens it when it holds a wildcard.
    /// </summary>
    protected internal string RowPath = null;
    protected internal string ColumnPath = null;
    /// <summary>
    /// Maps element paths to output column names; paths found here bypass column-index naming in
    /// AddColumnValue.
    /// </summary>
    protected internal ColumnCollection ColumnMap = null;
    /// <summary>
    /// Consulted only when usesElementMap is set, to rename discovered column names.
    /// </summary>
    protected internal ColumnCollection ElementMap = null;

    /* Variables used to keep track of states */
    private string COLUMN_NAME = ColumnNameKey;
    private string tableName = null;
    /// <summary>
    /// Passed to the reader in Initialize, so it has to be set before that call.
    /// </summary>
    protected internal int inputFormat = 0;
    protected internal ColumnWriter KeyPath = new ColumnWriter();
    protected internal ColumnWriter ValuePath = new ColumnWriter();
    /// <summary>
    /// Scalar text from the last OnPropertyName; cleared on each start element and after each
    /// commit, so a container never commits a stale value.
    /// </summary>
    protected internal string currentValue = null;
    /// <summary>
    /// Stack of element paths tracked as a whole; when a tracked element closes with an empty
    /// current frame, that frame is written as one column value.
    /// </summary>
    private OutputStack sdElements = new OutputStack();
    private string lastFieldName = null;
    protected internal SqlTextBuilder pathBuilder = new SqlTextBuilder(1024);
    /// <summary>
    /// levelMarks[sp] holds the builder length before each PushPath; sp is -1 while the stack is
    /// empty.
    /// </summary>
    private int[] levelMarks = new int[64];
    private int sp = -1;
    protected internal bool hasElementMapRows = false;
    protected internal bool usesElementMap = false;
    private int currentReadPos = NoneLevel;
    /// <summary>
    /// Becomes true once column names are known, either supplied up front or completed by closing
    /// the repeat group.
    /// </summary>
    internal bool columnsReady = false;
    /// <summary>
    /// Position of the current column in the row; it starts at -1, rises with each scalar and
    /// resets to -1 when the row group exits.
    /// </summary>
    internal int columnIndex = -1; /* Keep track of which column we are on */
    /// <summary>
    /// Reader position whose element index OnEndElement reads to pad missing ColumnPath values.
    /// </summary>
    internal int rowDepth = 0; /* Track the depth of the element we started pulling up the column ref */
    internal bool isRelativePath = false;
    /// <summary>
    /// Cache of object paths already matched to RowPath by matchRowPath.
    /// </summary>
    protected internal ColumnCollection ElementNames = new ColumnCollection();
    /// <summary>
    /// Set when an array opens inside an active row group; any later property name or start event
    /// clears it, so only a bracket closing right after lets OnEndElement take a row.
    /// </summary>
    protected internal bool PendingRowEnd = false;
    protected internal bool IsObjectStart = false;
    protected internal bool IsArrayStart = false;

   /**
    * Constructor. User can change parameters after this call, but before calling
    * the Initialize() function.
    *
    * context - Reference to the context interface
    */
    public JsonStreamRow(IScriptContext context)  {
      // Result items are drawn from the context, so construction fails without one.
      if (context == null) {
        throw new LogException("JsonStreamRow", "The context must be specified for JsonStreamRow to create items.");
      }

      this.Context = context;
    }

    /// <summary>
    /// Must run after the setters and before any text is written.
    /// </summary>
    public void Initialize() {
      this.Reader = new TextSession(this);
      this.Reader.SetFlag(false);
      this.Reader.Translate("CacheContent=False");
      this.Reader.Translate("TrackNameStackIndexes=True");
      this.Reader.Translate("FireEndElementBeforeStackUpdate=True");
      this.Reader.Translate("Charset=" + base.DefaultEncoding);
      this.Reader.Translate("InputFormat=" + inputFormat);
      if (StringUtil.Xh(ColumnRepeatPath)) {
        if (ColumnNames.I() == 0) {
          throw new LogException("JsonStreamRow", "Either a ColumnRepeatElement or the Column Name Vector must be specified.");
        }
      }
      else {
        if (StringUtil.Xh(ColumnNameElement)) {
          ColumnNameElement = ColumnRepeatPath;
        }
      }

      if (StringUtil.Xh(RowPath)) {
        RowPath = "/json";
      }

      this.KeyPath.Reset();
      this.ValuePath.Reset();

      if (ColumnNames.I() > 0) {
        columnsReady = true;
      }

      // Bracket events are required, because OnStartElement and OnEndElement branch on "{", "[",
      // "}" and "]".
      this.Reader.Translate("FireEventsOnBrackets=True");

      // A non-null but empty ColumnMap leaves mapping off.
      hasElementMapRows = ColumnMap != null && ColumnMap.e() > 0;
    }

    /// <summary>
    /// Runs the error and content-type checks, then feeds the reader, which fires the event
    /// callbacks synchronously. Exceptions whose text contains "Invalid JSON" become a formatted
    /// 500 error; any other exception is rewrapped with code "500".
    /// </summary>
    public void WriteBuffer2(char[] cuf, int offset, int length) {
      this.ThrowIfError();
      this.EnsureJsonContentType();

      try {
        this.Reader.WriteChars(cuf, offset, length);
      } catch (Exception ex) {
        if (StringUtil.qD(ex).Contains("Invalid JSON"))
            throw NameResolver.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.qD(ex) });
        else throw new LogException("500", StringUtil.qD(ex));
      }
    }

    /// <summary>
    /// Called by Complete; resets the value writer and then checks for an error recorded during
    /// parsing, because event callbacks store exceptions in ParseError instead of throwing.
    /// </summary>
    public void FlushRows() {
      this.ValuePath.Reset();
      this.ThrowIfError();
    }

    public void SetRowHandler(IScriptRunner c) {
      this.RowHandler = c;
    }

    public void SetColumnRepeatPath(string column_repeat_element) {
      ColumnRepeatPath = JsonHandler.ConvertToJsonPath(column_repeat_element);
    }

    public void SetColumnNameElement(string content_element) {
      ColumnNameElement = JsonHandler.ConvertToJsonPath(content_element);
    }

    /// <summary>
    /// A non-empty list turns off column discovery; a null or empty list leaves columnsReady as it
    /// was.
    /// </summary>
    public void SetColumnNames(GrowList<string> column_name_vector) {
      ColumnNames = column_name_vector;
      if (ColumnNames != null && ColumnNames.I() > 0) {
        columnsReady = true;
      }
    }

    /// <summary>
    /// A wildcard after position 0 makes the full path the ColumnPath and cuts RowPath with
    /// StringUtil2.U at one past the last wildcard index; rows are then matched through
    /// matchRowPath.
    /// </summary>
    public void SetRowPath(string table_element) {
      RowPath = JsonHandler.ConvertToJsonPath(table_element);

      if (RowPath.IndexOf(JsonHandler.WildcardReplacement) > 0) {
        SetColumnPath(RowPath);
        RowPath = StringUtil2.U(RowPath, 0, RowPath.LastIndexOf(JsonHandler.WildcardReplacement)+1);
        isRelativePath = true;
      }
      else {
        isRelativePath = false;
      }
    }

    public void SetColumnPath(string content_wild_array) {
      ColumnPath = JsonHandler.ConvertToJsonPath(content_wild_array);
    }

    /// <summary>
    /// Entries are rehashed according to base.UseIndentation; a null map turns mapping off.
    /// </summary>
    public virtual void SetColumnMap(ColumnCollection aColumnOrdinals) {
      ColumnMap = RehashEntries(aColumnOrdinals, base.UseIndentation);
      hasElementMapRows = (aColumnOrdinals != null) ? (aColumnOrdinals.e() > 0) : false;
    }

    /// <summary>
    /// Stores the scalar for the next end event to commit; the reader's current length decides
    /// whether the value is dropped, passed through StringUtil.KO, or kept as is. PendingRowEnd is
    /// cleared because more content follows.
    /// </summary>
    public virtual void OnPropertyName(string str) {
      if (this.ParseError != null) {
        return;
      }

      try {
        if (this.Reader.GetLength() == 5) {
         this.currentValue = null;
        }
        else if (this.Reader.GetLength() == 2) {
          this.currentValue = StringUtil.KO(str, true);
        }
        else {
          this.currentValue = str;
        }

        if (!sdElements.IsRoot()) {
         // Set the last fieldname, since on endElement we don't know the value.
         this.lastFieldName = str;
        }

        this.PendingRowEnd = false;
      } catch (Exception ex) {
        this.ParseError = ex;
      }
    }

    public virtual void OnStartElement(string str) {
      string namepathOfItem;

      if (this.ParseError != null) {
        return;
      }

      this.PendingRowEnd = false;

      try {
        // Grows the stack before it is full, so the PushPath below never writes past the array.
        if (this.sp == this.levelMarks.Length - 1) { // Grow the level stack if it is full
          growLevelStack();
        }

        // The flags describe only this event.
        this.IsObjectStart = false;
        this.IsArrayStart = false;

        if (str.Equals("{")) {
          this.IsObjectStart = true;
        }
        else if (str.Equals("[")) {
          this.IsArrayStart = true;
        }
        else {
          // Only names extend the path; a bracket reuses the path of the name before it, so after
          // "rows" then "[" the path ends in "/rows".
          PushPath("/" + str);
        }

        if (this.IsObjectStart || this.IsArrayStart) {
          // Before a new container opens, pending output is flushed: column rows while names are
          // still unknown and no KeyPath group is open, otherwise value rows once no ValuePath
          // group is open.
          if (!this.KeyPath.HasCurrentNode() && !this.columnsReady) {
            this.updateTables();
          }
          else if (!this.ValuePath.HasCurrentNode()) {
            this.updateColumns();
          }

          namepathOfItem = pathBuilder.ToString();

          // columnsReady is tested first, so ColumnRepeatPath is compared only when Initialize has
          // required it.
          if (!this.columnsReady && this.ColumnRepeatPath.Equals(namepathOfItem)) {
            this.KeyPath.EnterGroup(namepathOfItem);
          }
          else {
            if (isRelativePath) {
              namepathOfItem = matchRowPath(namepathOfItem);
            }
            if (this.RowPath.Equals(namepathOfItem)) {
              this.ValuePath.EnterGroup(namepathOfItem);
              // Records where the row starts; an object start steps back one more position.
              rowDepth = Reader.GetPosition() - 1;

              if (this.IsObjectStart) {
                rowDepth--;  // Filter out the element we've just pulled in
              }
              // Tracking starts only for a row element two positions after an array bracket, and
              // that element takes the next column slot.
              if (this.sdElements.IsRoot() && JsonHandler.IsTwoBeforeArrayBracket(this.Reader, this.Reader.GetPosition() - 1)) {
                this.sdElements.Push(namepathOfItem);
                columnIndex++;
              }
              if (!this.columnsReady) {
                currentReadPos = ArrayLevel;
              }
            }
          }

          // An array opening inside a row group may close a row when it ends.
          if (this.IsArrayStart && this.ValuePath.HasCurrentNode()) {
            PendingRowEnd = true;
          }

          if (!sdElements.IsRoot()) {
            if (this.IsArrayStart) {
              sdElements.AppendToAll(this.Reader.GetString(this.Reader.GetPosition() - 2)); // Track that we actually found this element
            }
            else if (IsObjectStart) {
              sdElements.AddToAll(this.Reader.GetString(this.Reader.GetPosition() - 2)); // Track that we actually found this element
            }
          }
        }

        // Containers carry no scalar of their own.
        currentValue = null;
      }
      catch (Exception ex) {
        this.ParseError = ex;
      }
    } // End startElement


    /// <summary>
    /// Works in three phases: close tracked elements, handle container or document ends, and
    /// otherwise commit a scalar.
    /// </summary>
    public virtual void OnEndElement(string str) {
      bool isTableElement;
      int pathPosition;
      string columnName;
      bool isWritingProcs;

      if (this.ParseError != null) {
        return;
      }

      isTableElement = false;

      /* Capture new counter for ending stream */
      pathPosition = Reader.GetPosition() - 1;

      // Handle SchemaDiscovery
      try {
        // A tracked element whose frame is complete is written as one column, and the event stops
        // there.
        if (!sdElements.IsRoot()) {
          if (str.Equals("]")) {
            sdElements.FinishAll(); // Done at array's end; qualify anything that started this way
            if (sdElements.IsCurrentEmpty()) {
              AddColumnValue(sdElements.CurrentName(), sdElements.CurrentFrame());
              sdElements.Pop();
              return;
            }
          }
          else if (str.Equals("}")) {
            sdElements.CloseAll(); // Done at object's end; qualify anything that occurred directly on it
            if (sdElements.IsCurrentEmpty()) {
              AddColumnValue(sdElements.CurrentName(), sdElements.CurrentFrame());
              sdElements.Pop();
              return;
            }
          }
          else if (StringUtil.Xh(str) || !(Reader.GetLength() == 0 || Reader.GetLength() == 1)) {
            if (!sdElements.IsCurrentEmpty()) {
              sdElements.AddAttributeToAll(str, lastFieldName);
            }
          }
        }
      } catch (Exception ex) {
        this.ParseError = ex;
      } finally {
        // The name is cleared even after the early returns above.
        lastFieldName = null;
      }

      columnName = pathBuilder.ToString();

      if (str.Equals("}") || str.Equals("]") || pathPosition == 0) {
        try {
          // Closing the repeat group flushes column rows; names count as ready when no separate
          // name element is set.
          if (this.KeyPath.HasCurrentNode() && columnName.Equals(this.KeyPath.GetCurrentPath())) {
            this.KeyPath.ExitGroup();
            this.updateTables();
            if (StringUtil.Xh(ColumnNameElement) || ColumnNameElement.Equals(ColumnRepeatPath)) {
              columnsReady = true;
            }
          }
          else if (this.ValuePath.HasCurrentNode()
          && ((isRelativePath && StringUtil.Of(this.ValuePath.GetCurrentPath(), columnName + "/" + JsonHandler.WildcardReplacement))
           || this.ValuePath.GetCurrentPath().Equals(columnName))) {
            // Without ColumnPath, or on an array close, the row group ends and the row is taken if
            // one is pending. On an object close with ColumnPath, a null is added for a skipped
            // column: with columnIndex 1 and reader index 3, index 2 gets null on this event.
            if (StringUtil.Xh(ColumnPath) || !str.Equals("}")) {
              this.ValuePath.ExitGroup();
              columnIndex = -1;
              if (PendingRowEnd && !this.ValuePath.HasCurrentNode() && this.ValuePath.HasRows() && !JsonHandler.IsAfterArrayBracket(Reader, pathPosition)) {
                this.ValuePath.TakeRow();
              }
            }
            else if (columnIndex < Reader.GetIndex(rowDepth)) {
              columnIndex++;
              AddColumnValue(ColumnPath, null);
            }
          }
          else if (this.KeyPath.HasRows()) {
            updateTables();
          }

          PendingRowEnd = false;
          // Document end flushes remaining value rows.
          if (pathPosition == 0) {
            updateColumns();
            this.PopPath();
          }
        }
        catch (Exception ex) {
          this.ParseError = ex;
        }
      }
      else {
        // When StringUtil.Xh holds for str, the event counts as a table element.
        if (StringUtil.Xh(str)) {
          isTableElement = true;
          // Exiting, flushing and re-entering the group gives each repeat its own column row.
          if (this.KeyPath.HasCurrentNode() && columnName.Equals(this.KeyPath.GetCurrentPath())) {
            try {
              this.KeyPath.ExitGroup();
              this.updateTables();
              this.KeyPath.EnterGroup(columnName);
            }
            catch (Exception ex) {
              this.ParseError = ex;
            }
          }
          else if (this.ValuePath.HasCurrentNode()) {
            columnIndex++;
          }
        }
        else if (this.ValuePath.HasCurrentNode() && !StringUtil.Xh(ColumnPath)) {
          if (isRelativePath && StringUtil.Of(ColumnPath, columnName)) {
            columnIndex++;
          }
          else if (ColumnPath.Equals(columnName)) {
            columnIndex++;
          }
          else {
            this.PopPath();
            return;
          }
        }

        // If no repeat group is open and no names exist, the repeat path is cut at its last slash
        // and the group is opened on that parent; otherwise column discovery is complete.
        if (!columnsReady && !isTableElement && columnName.Equals(ColumnRepeatPath)) {
          if (!this.KeyPath.HasCurrentNode() && ColumnNames.I() == 0) {
            ColumnRepeatPath = StringUtil2.U(ColumnRepeatPath, 0, ColumnRepeatPath.LastIndexOf('/'));
            this.KeyPath.EnterGroup(ColumnRepeatPath);
          }
          else {
            columnsReady = true;
          }
        }

        // At reader length 0 or 1 nothing is committed; only the path segment is dropped.
        if (!isTableElement && (Reader.GetLength() == 1 || Reader.GetLength() == 0)) {
          this.PopPath();
        }
        else {
          try {
            // A value written while tracking ends that tracked frame.
            isWritingProcs = CommitCurrentValue();
            if (isWritingProcs && (!sdElements.IsRoot())) {
              sdElements.Pop();
            }
          } catch (Exception ex) {
            this.ParseError = ex;
          }

          currentValue = null;
          // A table element directly after "[" keeps its path for the next item.
          if (!(isTableElement && Reader.GetString(pathPosition).Equals("["))) {
            this.PopPath();
          }
        }
      }
    } //End endElement

    /// <summary>
    /// These callbacks are required by the implemented interfaces and do nothing here.
    /// </summary>
    public void OnAttribute(int i, string code) { } //Not used, so just needs to be implemented
    public void OnComment(string code) { } //Not used, so just needs to be implemented
    public void OnProcessingInstruction(string code) { } //eventHandler callback, not used, so leave unimplemented
    public void OnStartDocument() { } //Empty event call back, not used so just implement it
    public void OnEndDocument() { } //Empty event call back, not used so just implement it

    /// <summary>
    /// Commits the stored scalar under the current path; returns whether any writer took it.
    /// </summary>
    protected internal virtual bool CommitCurrentValue() {
      bool ret = AddColumnValue(pathBuilder.ToString(), currentValue);
      return ret;
    }

    /// <summary>
    /// Routes a value: inside a KeyPath group it becomes a column name or a key column; otherwise a
    /// ColumnMap entry names it, or inside a value group outside tracked content it is keyed by
    /// path and columnIndex. With path "/json/rows" and columnIndex 2 the key is "/json/rows[2]",
    /// named ColumnNames[2] once names are ready. Returns false when nothing is written.
    /// </summary>
    protected internal virtual bool AddColumnValue(string path, string val) {
      string columnName;
      bool ret;

      if (this.KeyPath.HasCurrentNode()) {
        if (ColumnNameElement.Equals(path)) {
          // The name comes from the stored scalar, not from val.
          columnName = currentValue;

          if (usesElementMap && this.ElementMap.ContainsKey(columnName)) {
            columnName = (string) this.ElementMap.W(columnName);
          } else if (!StringUtil.Xh(tableName)) {
            columnName = tableName + ":" + columnName;
          }

          ColumnNames.Add(columnName);
          this.KeyPath.AddPrefixedColumn(path, COLUMN_NAME, columnName);
          ret = true;
        }
        else {
          this.KeyPath.AddColumn(path, val);
          ret = true;
        }
      } else {
        if (hasElementMapRows && ColumnMap.ContainsKey(path)) {
          this.ValuePath.AddPrefixedColumn(path, (string) this.ColumnMap.W(path), val);
          ret = true;
        } else if (this.ValuePath.HasCurrentNode() && (sdElements.IsRoot() || sdElements.IsCurrentEmpty())) {
          if (!columnsReady) {
            this.ValuePath.AddColumn(path + "[" + columnIndex + "]", val);
          } else {
            // Once names are ready, each value needs a matching name; an index outside the list
            // aborts with an error.
            if (columnIndex < 0 || columnIndex >= ColumnNames.I()) {
              throw new LogException("JsonStreamRow", "Invalid column index (" + columnIndex + ") for the identified columns (size = " + ColumnNames.I() + ").");
            }
            if (isRelativePath && !StringUtil.Xh(ColumnPath)) {
              this.ValuePath.AddPrefixedColumn(ColumnPath + "[" + columnIndex + "]", ColumnNames.W(columnIndex), val);
            } else {
              this.ValuePath.AddPrefixedColumn(path + "[" + columnIndex + "]", ColumnNames.W(columnIndex), val);
            }
          }
          ret = true;
        } else {
          ret = false;
        }
      }

      return ret;
    }

    /// <summary>
    /// Saves the builder length, then appends; PopPath truncates back to it. With "/a",
    /// PushPath("/b") stores 2 and gives "/a/b", and PopPath restores "/a".
    /// </summary>
    protected internal void PushPath(string path) {
      sp = sp + 1;
      levelMarks[sp] = pathBuilder.U();
      pathBuilder.Ym(path);
    }
    protected internal void PopPath() {
      pathBuilder.C(levelMarks[sp]);
      sp = sp - 1;
    }

    /// <summary>
    /// Drains every finished KeyPath row into a result item that carries KeyPath's column map.
    /// </summary>
    private void updateTables()  {
      while (this.KeyPath.HasRows()) {
        IValueNode tableRow = Context.GetResultItem();
        tableRow.SetFlag(true);
        tableRow.SetValueRows(this.KeyPath.TakeRow());
        tableRow.SetHashtable(this.KeyPath.GetColumnMap());
        if (RowHandler == null) {
          Context.PushResult();
        } else {
          this.RowHandler.MapColumns(Context);
        }
      }
    }

    /// <summary>
    /// Emits nothing until names are ready; rows stay in ValuePath until then.
    /// </summary>
    private void updateColumns() {
      if (!columnsReady) {
        return;
      }

      while (this.ValuePath.HasRows()) {
        IValueNode colRow = Context.GetResultItem();
        colRow.SetFlag(true);
        colRow.SetValueRows(this.ValuePath.TakeRow());
        // Rebuilds the column map as name to position, so ["id","name"] gives id→0 and name→1.
        if (currentReadPos == ArrayLevel) {
          ColumnCollection columnSizesMap = new ColumnCollection();
          int i = 0;
          for(; i < ColumnNames.I(); i++) {
            columnSizesMap.o(ColumnNames.W(i), i); // Keep track of what index the column had
          }

          // When the row has more columns than names, entries from ColumnMap that appear in the
          // row keep their existing positions, lower-cased first when UseIndentation is set.
          if (hasElementMapRows && this.ValuePath.GetColumnMap().e() > ColumnNames.I()) {
            for(IValueSource columnIt = this.ColumnMap.G(); columnIt.YO(); ) {
              string key = (string) columnIt.Yi();
              string col = base.UseIndentation ? ((string) this.ColumnMap.W(key)).ToLower() : (string) this.ColumnMap.W(key);

              if (this.ValuePath.GetColumnMap().ContainsKey(col)) {
                columnSizesMap.o(col, (int) this.ValuePath.GetColumnMap().W(col));
              }
            }
          }

          colRow.SetHashtable(columnSizesMap);
          this.ValuePath.SetColumnMap(columnSizesMap);
        }
        colRow.SetHashtable(this.ValuePath.GetColumnMap());

        if (RowHandler == null) {
          Context.PushResult();
        }
        else {
          this.RowHandler.CheckErrorStatus(Context);
        }
      }
    }

    /// <summary>
    /// Doubles the capacity and copies entries 0 through sp, so 64 becomes 128.
    /// </summary>
    private void growLevelStack() {
      int newlen = levelMarks.Length * 2;
      int[] newLevelMarks = new int[newlen];
      int i = 0;
      for(; i <= sp; i++) {
        newLevelMarks[i] = levelMarks[i];
      }
      levelMarks = newLevelMarks;
    }

    /// <summary>
    /// Returns RowPath for a path that StringUtil.Of relates to it, and caches the match. A RowPath
    /// ending in the wildcard also needs the same slash count. Any other path yields an empty
    /// string, so it fails the caller's comparison with a non-empty RowPath.
    /// </summary>
    private string matchRowPath(string objPath) {
      string columnPath;
      if (ElementNames.ContainsKey(objPath)) {
        columnPath = (string) ElementNames.W(objPath);
      } else if (StringUtil.Of(RowPath, objPath)
              && (!RowPath.EndsWith(JsonHandler.WildcardReplacement) || HasSameSlashCount(objPath, RowPath))) {
        ElementNames.o(objPath, RowPath);
        columnPath = RowPath;
      } else {
        columnPath = "";
      }
      return columnPath;
    }

    public void WriteChars(char[] cuf) {
      this.WriteBuffer2(cuf, 0, cuf.Length);
    }

    public void WriteBuffer(char[] c, int start, int length) {
      this.WriteBuffer2(c, start, length);
    }

    public void ResetState() {
    }

    /// <summary>
    /// Marks the end of input by flushing through FlushRows.
    /// </summary>
    public void Complete() {
      this.FlushRows();
    }
  }
}

/*
 * Extends the JSON row builder with indexed and relational column paths and with generated id
 * columns. Alongside PathBuffer it keeps ArrayPathBuffer, which restarts from PathBuffer at group
 * level and gains index segments for nested array items. It also keeps RelationalPathBuffer, which
 * is only ever pushed and popped from the root and only while UseRelational is set. EmitValue
 * looks up NameMap under these paths before falling back to the base behaviour. When
 * EmitIndexedNames is on, ProcessRecordEnd adds counter-based id columns: parent and child ids in
 * FlattenMode 2, and one counter per group path in FlattenMode 1.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Linq;
using System.Dynamic;

namespace SqlFunctions {
	internal class RelationalJsonStream : JsonStreamBase {
		/// <summary>
		/// Set by SetNameMap: HasInnerIndex when a key has '[' after its first character, and
		/// HasBracketSuffix when a key ends with ']'; EmitValue's indexed lookups run only when
		/// these are set.
		/// </summary>
		protected internal  bool HasInnerIndex = false;
		protected internal  bool HasBracketSuffix = false;
		protected internal SqlTextBuilder ArrayPathBuffer = new SqlTextBuilder();
		private  int[] ArrayPathMarks = new int[64];
		private  int ArrayPathDepth = -1;
		protected internal SqlTextBuilder RelationalPathBuffer = new SqlTextBuilder();
		private  int[] RelationalPathMarks = new int[64];
		private  int RelationalPathDepth = -1;
		protected internal  bool EmitIndexedNames = false;
		protected internal  string IdSuffix = "_id";
		protected internal  bool UseRelational = false;
		private  string RecordPath = "";
		/// <summary>
		/// Stays -1 until AppendText sets a record path, so in FlattenMode 2 every path counts as
		/// being at or below the record level.
		/// </summary>
		private  int RecordPathLength = -1;
		private  string IdElement = null;
		protected internal  int FlattenMode = 0;
		private  string KeySeparator = ":";
		/// <summary>
		/// In FlattenMode 2 slot 0 counts parent records and slot 1 counts child records across the
		/// whole stream, not per parent. In FlattenMode 1 each group path owns a slot recorded in
		/// CounterIndexes, with its column name in CounterNames.
		/// </summary>
		private  int[] RecordCounters = new int[12];
		private  string[] CounterNames = new string[12];
		private TypedHashtable<string, int> CounterIndexes = new TypedHashtable<string, int>();
		/// <summary>
		/// Column-map position of the child id column, found once; FlushRecords in mode 2 reads
		/// each row's value at this position.
		/// </summary>
		private  int IdColumnIndex = -1;

		public RelationalJsonStream(IScriptContext context) : base(context) {
		}

		/// <summary>
		/// Scans every key once, so the per-value checks in EmitValue can skip indexed lookups when
		/// no key uses brackets.
		/// </summary>
		public override void SetNameMap(ColumnCollection map) {
			base.SetNameMap(map);
			if(HasNameMap) {
				for(IValueSource entries = base.NameMap.G(); entries.YO();) {
					string key = (string)entries.Yi();
					if(!HasBracketSuffix && key.EndsWith("]")) {
						HasBracketSuffix = true;
					}
					if(!HasInnerIndex && key.IndexOf('[') > 0) {
						HasInnerIndex = true;
					}
				}
			}
		}

		public void SetEmitIndexes(bool enabled) {
			this.EmitIndexedNames = enabled;
		}

		public void SetIdName(string name) {
			if(StringUtil.Xh(name)) {
				return;
			}
			IdSuffix = name;
		}

		/// <summary>
		/// An explicit element set here is kept by a later AppendText; one set after AppendText
		/// replaces the default that AppendText derived.
		/// </summary>
		public  void SetIdElement(string element) {
			if(StringUtil.Xh(element)) {
				return;
			}
			IdElement = element;
		}

		/// <summary>
		/// This hides rather than overrides the base AppendText, so a call through a JsonStreamBase
		/// reference still sets the separator. RecordPath goes through ConvertToJsonPath, and when
		/// no IdElement is set, one is taken from RecordPath just past its last '/'.
		/// </summary>
		public  void AppendText(string path) {
			if(StringUtil.Xh(path)) {
				return;
			}
			RecordPath = ConvertToJsonPath(path);
			this.RecordPathLength = RecordPath.Length;
			if(StringUtil.Xh(IdElement)) {
				IdElement = StringUtil2.d(RecordPath, RecordPath.LastIndexOf('/')+1);
			}
		}

		/// <summary>
		/// Matching ignores case: "RELATIONAL" gives 2, "FLATTENEDDOCUMENTS" gives 1 and anything
		/// else gives 0. A null mode throws on ToUpper.
		/// </summary>
		public  void SetFlattenMode(string mode) {
			mode = mode.ToUpper();
			if(mode.ToUpper().Equals("RELATIONAL")) {
				FlattenMode = 2;
			}
			else if(mode.ToUpper().Equals("FLATTENEDDOCUMENTS")) {
				FlattenMode = 1;
			}
			else {
				FlattenMode = 0;
			}
		}

		public override void AppendToken(string token) {
			if(ParseError != null) {
				return;
			}
			// The base call runs first because it sets IsArrayStart and IsObjectStart, which both
			// path updates read. The relational path is tracked even outside a group, while the
			// array path is tracked only inside one.
			base.AppendToken(token);
			if(UseRelational) {
				try {
					UpdateRelationalPath(token, IsArrayStart, IsObjectStart);
				}
				catch(Exception ex) {
					ParseError = ex;
					return;
				}
			}
			if(!OutputState.HasCurrentNode()) {
				return;
			}
			try {
				UpdateArrayPath(token, IsArrayStart, IsObjectStart);
				// On an object start, counter columns are added at once, so each array element
				// gets its id as it opens.
				if(this.EmitIndexedNames && IsObjectStart) {
					ProcessRecordEnd();
				}
			}
			catch(Exception ex) {
				ParseError = ex;
			}
		}

		public override void HandleToken(string token) {
			if(ParseError != null) {
				return;
			}
			try {
				// A value token gets its array segment pushed before the base class emits it, as
				// long as ArrayPathBuffer.U() does not exceed the group path length.
				if(StringUtil.Xh(token) && ArrayPathBuffer.U() <= OutputState.GetCurrentPath().Length) {
						UpdateArrayPath(token, false, false);
				}
				base.HandleToken(token);
				// The base class has already popped PathBuffer, so the extra stacks are popped
				// only for non-empty tokens to keep them in step.
				if(StringUtil.Xh(token) == false) {
					this.PopArrayPath();
					if(UseRelational) {
						this.PopRelationalPath();
					}
				}
			}
			catch (Exception ex) {
				ParseError = ex;
			}
		}

		protected internal override void EmitValue(string token) {
			// For an isEmpty token the map is also tried under the indexed key: array path + "[" +
			// parser index + "]". At index 2 under "/json/tags" the key is "/json/tags[2]".
			if(HasBracketSuffix && StringUtil.Xh(token)) {
				int depth = Parser.GetPosition() - 1;
				string indexedPath = PathFormatter.Get(ArrayPathBuffer) + "[" + Parser.GetIndex(depth) + "]";
				if(NameMap.ContainsKey(indexedPath)) {
					OutputState.AddPrefixedColumn(indexedPath, (string)NameMap.W(indexedPath), CurrentValue);
				}
				if(UseRelational) {
					string relationalPath = PathFormatter.Get(RelationalPathBuffer) + "[" + Parser.GetIndex(depth) + "]";
					if(NameMap.ContainsKey(relationalPath)) {
						OutputState.AddPrefixedColumn(relationalPath, (string)NameMap.W(relationalPath), CurrentValue);
					}
				}
			}
			// A match on an indexed key writes the mapped column and returns. The base pass with
			// skipColumn still runs when the key has '[' and differs in length from
			// PathBuffer.U(), so RootPath and plain NameMap handling are not lost.
			if(HasInnerIndex) {
				string arrayPath = PathFormatter.Get(ArrayPathBuffer);
				if(NameMap.ContainsKey(arrayPath)) {
					OutputState.AddPrefixedColumn(arrayPath, (string)NameMap.W(arrayPath), CurrentValue);
					if(arrayPath.IndexOf("[") > 0 && arrayPath.Length != PathBuffer.U()) {
						base.EmitFlatValue(token, true);
					}
					return;
				}
				if(UseRelational) {
					string relationalPath = PathFormatter.Get(RelationalPathBuffer);
					if(NameMap.ContainsKey(relationalPath)) {
						OutputState.AddPrefixedColumn(relationalPath, (string)NameMap.W(relationalPath), CurrentValue);
						if(relationalPath.IndexOf("[") > 0 && relationalPath.Length != PathBuffer.U()) {
							base.EmitFlatValue(token, true);
						}
						return;
					}
				}
			}
			// Inside a repeating group the base rules apply unchanged. Elsewhere the plain column
			// is keyed by the array path, unless NameMap already maps that path.
			if(NameCaching && OutputState.HasCurrentNode()) {
				if(HasRepeatPaths && RepeatingPaths.Contains(OutputState.GetCurrentPath())) {
					base.EmitValue(token);
					return;
				}
				string columnPath = PathFormatter.Get(ArrayPathBuffer);
				if(!(HasNameMap && NameMap.ContainsKey(columnPath))) {
					OutputState.AddColumn(columnPath, CurrentValue);
				}
			}
			// skipColumn is true so the base class does not add a second unmapped column for the
			// same value.
			base.EmitFlatValue(token, true);
		}

		protected internal override void FlushRecords() {
			while(OutputState.HasRows()) {
				this.EnsurePageProvider();
				IValueNode item = Context.GetResultItem();
				item.SetFlag(true);
				item.SetValueRows(OutputState.TakeRow());
				item.SetHashtable(OutputState.GetColumnMap());
				// In FlattenMode 2 with an IdElement, a row is passed on only when IdColumnIndex
				// is known and StringUtil.Xh does not flag that row's id value. Every other row is
				// still taken from OutputState.
				if(FlattenMode != 2 || StringUtil.Xh(IdElement) || (IdColumnIndex >= 0 && !StringUtil.Xh(item.GetValueByIndex(IdColumnIndex)))) {
					if(OutputHandler == null) {
						Context.PushResult();
					}
					else {
						OutputHandler.ProcessResponse(Context);
					}
				}
			}
		}

		/// <summary>
		/// Deeper than the group, brackets push an index segment built from the parser entry two
		/// below, or an empty segment when that entry is not "[", so each later pop stays paired.
		/// Names push "/" and the name. For example, a "{" inside "/json/items/tags" whose parent
		/// entry is "[" at index 1 pushes "[", "1", "]".
		/// </summary>
		private void UpdateArrayPath(string token, bool arrayStart, bool objectStart) {
			if(ArrayPathBuffer.U() > OutputState.GetCurrentPath().Length) {
				if(arrayStart || objectStart) {
					int position = Parser.GetPosition() - 2;
					if(Parser.GetString(position).Equals("[")) {
						PushArrayPathTriple("[", StringUtil.Xv(Parser.GetIndex(position)), "]");
					}
					else {
						this.PushArrayPath("");
					}
				}
				else {
					PushArrayPathPair("/", token);
				}
			}
			else {
				// At group level, an array directly inside another array gets an index segment;
				// anything else restarts ArrayPathBuffer from the current PathBuffer.
				if(arrayStart && JsonHandler.IsTwoBeforeArrayBracket(Parser, Parser.GetPosition() - 1)) {
					int position = Parser.GetPosition() - 2;
					if(Parser.GetString(position).Equals("[")) {
						PushArrayPathTriple("[", StringUtil.Xv(Parser.GetIndex(position)), "]");
					}
					else {
						this.PushArrayPath("");
					}
				}
				else {
					ArrayPathDepth = -1;
					ArrayPathBuffer.C(0);
					this.PushArrayPath(PathFormatter.Get(PathBuffer));
				}
			}
		}

		/// <summary>
		/// Both bracket branches push the same segments. RelationalPathBuffer is never restarted,
		/// so it keeps the full path from the root with an index at every array level.
		/// </summary>
		private void UpdateRelationalPath(string token, bool arrayStart, bool objectStart) {
			if(arrayStart && JsonHandler.IsTwoBeforeArrayBracket(Parser, Parser.GetPosition() - 1)) {
				int position = Parser.GetPosition() - 2;
				if(Parser.GetString(position).Equals("[")) {
					PushRelationalPathTriple("[", StringUtil.Xv(Parser.GetIndex(position)), "]");
				}
				else {
				this.PushRelationalPath("");
				}
			}
			else if(arrayStart || objectStart) {
				int position = Parser.GetPosition() - 2;
				if(Parser.GetString(position).Equals("[")) {
					PushRelationalPathTriple("[", StringUtil.Xv(Parser.GetIndex(position)), "]");
				}
				else {
					this.PushRelationalPath("");
				}
			}
			else {
				this.PushRelationalPathPair("/", token);
			}
		}

		/// <summary>
		/// Each push records ArrayPathBuffer.U() before its pieces go to Ym, so PopArrayPath
		/// restores exactly one push.
		/// </summary>
		private void PushArrayPath(string segment) {
			ArrayPathDepth++;
			ArrayPathMarks[ArrayPathDepth] = ArrayPathBuffer.U();
			ArrayPathBuffer.Ym(segment);
		}

		private void PushArrayPathPair(string separator, string segment) {
			ArrayPathDepth++;
			ArrayPathMarks[ArrayPathDepth] = ArrayPathBuffer.U();
			ArrayPathBuffer.Ym(separator).Ym(segment);
		}

		private  void PushArrayPathTriple(string open, string index, string close) {
			ArrayPathDepth++;
			ArrayPathMarks[ArrayPathDepth] = ArrayPathBuffer.U();
			ArrayPathBuffer.Ym(open).Ym(index).Ym(close);
		}

		private  void PushRelationalPath(string segment) {
			RelationalPathDepth++;
			RelationalPathMarks[RelationalPathDepth] = RelationalPathBuffer.U();
			RelationalPathBuffer.Ym(segment);
		}

		private void PushRelationalPathPair(string separator, string segment) {
			RelationalPathDepth++;
			RelationalPathMarks[RelationalPathDepth] = RelationalPathBuffer.U();
			RelationalPathBuffer.Ym(separator).Ym(segment);
		}

		private  void PushRelationalPathTriple(string open, string index, string close) {
			RelationalPathDepth++;
			RelationalPathMarks[RelationalPathDepth] = RelationalPathBuffer.U();
			RelationalPathBuffer.Ym(open).Ym(index).Ym(close);
		}

		/// <summary>
		/// Returns when nothing is pushed, because HandleToken pops for tokens whose matching push
		/// was skipped outside a group.
		/// </summary>
		private void PopArrayPath() {
			if(ArrayPathDepth < 0) {
				return;
			}
			ArrayPathBuffer.C(ArrayPathMarks[ArrayPathDepth]);
			ArrayPathDepth--;
		}

		private void PopRelationalPath() {
			if(RelationalPathDepth < 0) {
				return;
			}
			RelationalPathBuffer.C(RelationalPathMarks[RelationalPathDepth]);
			RelationalPathDepth--;
		}

		protected internal override void ProcessRecordEnd() {
			EmitCounterNames(false);
		}

		/// <summary>
		/// Runs only when EmitIndexedNames is set and FlattenMode is not 0. It also requires
		/// ArrayPathBuffer.U() to equal the group path length, unless the group is a repeating
		/// path.
		/// </summary>
		protected internal void EmitCounterNames(bool nested) {
			if(this.EmitIndexedNames && FlattenMode != 0) {
				string path;
				int length;
				if(!(ArrayPathBuffer.U() != OutputState.GetCurrentPath().Length && (!HasRepeatPaths || !RepeatingPaths.Contains(OutputState.GetCurrentPath())))) {
					if(FlattenMode == 2) {
						// With repeat paths and an ArrayPathBuffer.U() of 0, PathBuffer supplies
						// the path.
						path = ArrayPathBuffer.U() == 0 && HasRepeatPaths ? PathFormatter.Get(PathBuffer) : PathFormatter.Get(ArrayPathBuffer);
						length = path.Length;
						// A path as long as RecordPath is a parent record and bumps the parent
						// count. A deeper path that is level with the group is a child: it gets
						// IdElement + IdSuffix holding the parent count and IdSuffix holding the
						// next child count. With IdElement "orders" and the default suffix, the
						// columns are "orders_id" and "_id".
						if(length >= this.RecordPathLength) {
							if(length == this.RecordPathLength) {
								RecordCounters[0]++;
							}
							else if(path.Length + (nested ? 2 : 0) == OutputState.GetCurrentPath().Length) {
								if(!StringUtil.Xh(IdElement)) {
									string parentIdPath = path.ToString() + "/" + IdElement + IdSuffix;
									if(NameMap.ContainsKey(parentIdPath)) {
										OutputState.AddPrefixedColumn(parentIdPath, (string)NameMap.W(parentIdPath), StringUtil.Xv(RecordCounters[0]));
									}
									else {
										OutputState.AddPrefixedColumn(parentIdPath, IdElement + IdSuffix, StringUtil.Xv(RecordCounters[0]));
									}
								}
								RecordCounters[1]++;
								string idPath = path + "/" + IdSuffix;
								if(NameMap.ContainsKey(idPath)) {
									string columnName = (string)NameMap.W(idPath);
									OutputState.AddPrefixedColumn(idPath, columnName, StringUtil.Xv(RecordCounters[1]));
									if(IdColumnIndex < 0 && OutputState.GetColumnMap().ContainsKey(columnName)) {
										IdColumnIndex = (int)OutputState.GetColumnMap().W(columnName);
									}
								}
								else {
									OutputState.AddPrefixedColumn(idPath, IdSuffix, StringUtil.Xv(RecordCounters[1]));
									if(IdColumnIndex < 0 && OutputState.GetColumnMap().ContainsKey(IdSuffix)) {
										IdColumnIndex = (int)OutputState.GetColumnMap().W(IdSuffix);
									}
								}
							}
							else if(OutputState.GetCurrentPath().Equals(StringUtil2.U(path, 0, path.LastIndexOf("/")) + "/" + WildcardReplacement)) {
								if(!StringUtil.Xh(IdElement)) {
									string parentIdPath = OutputState.GetCurrentPath() + "/" + IdElement + IdSuffix;
									if(NameMap.ContainsKey(parentIdPath)) {
										OutputState.AddPrefixedColumn(parentIdPath, (string)NameMap.W(parentIdPath), StringUtil.Xv(RecordCounters[0]));
									}
									else {
										OutputState.AddPrefixedColumn(parentIdPath, IdElement + IdSuffix, StringUtil.Xv(RecordCounters[0]));
									}
								}
								RecordCounters[1]++;
								string idPath = StringUtil2.U(path, 0, path.LastIndexOf("/")) + "/" + WildcardReplacement + "/" + IdSuffix;
								if(NameMap.ContainsKey(idPath)) {
									string columnName = (string)NameMap.W(idPath);
									OutputState.AddPrefixedColumn(idPath, columnName, StringUtil.Xv(RecordCounters[1]));
									if(IdColumnIndex < 0 && OutputState.GetColumnMap().ContainsKey(columnName)) {
										IdColumnIndex = (int)OutputState.GetColumnMap().W(columnName);
									}
								}
								else {
									OutputState.AddPrefixedColumn(idPath, IdSuffix, StringUtil.Xv(RecordCounters[1]));
									if(IdColumnIndex < 0 && OutputState.GetColumnMap().ContainsKey(IdSuffix)) {
										IdColumnIndex = (int)OutputState.GetColumnMap().W(IdSuffix);
									}
								}
							}
						}
					}
					else if(FlattenMode == 1) {
						int counter;
						// The first record of a group path claims the next slot. Its column name
						// is built with NameFormatter.BuildKey and KeySeparator plus IdSuffix.
						if(!CounterIndexes.ContainsKey(OutputState.GetCurrentPath())) {
							counter = CounterIndexes.GetCount();
							if(counter >= RecordCounters.Length) {
								GrowCounters();
							}
							CounterIndexes.Put(OutputState.GetCurrentPath(), counter);
							RecordCounters[counter] = 0;
							CounterNames[counter] = NameFormatter.BuildKey(OutputState.GetCurrentPath(), KeySeparator, HasRepeatPaths) + KeySeparator + IdSuffix;
							// If another group already produced the same name, the name is rebuilt
							// with BuildKeyWithFlag so the two columns stay distinct.
							if(HasRepeatPaths) {
								int previous = counter - 1;
								while(previous >= 0) {
									if(CounterNames[counter].Equals(CounterNames[previous])) {
										CounterNames[counter] = NameFormatter.BuildKeyWithFlag(OutputState.GetCurrentPath(), KeySeparator, HasRepeatPaths, true) + KeySeparator + IdSuffix;
										break;
									}
									previous--;
								}
							}
						}
						else {
							counter = CounterIndexes.GetItem(OutputState.GetCurrentPath());
						}
						RecordCounters[counter]++;
						string idPath;
						// The id column sits under the repeating group path, or otherwise under
						// the array path; a NameMap entry for that id path supplies the column
						// name.
						if(HasRepeatPaths && RepeatingPaths.Contains(OutputState.GetCurrentPath())) {
							idPath = OutputState.GetCurrentPath() + "/" + IdSuffix;
						}
						else {
							idPath = PathFormatter.Get(ArrayPathBuffer) + "/" + IdSuffix;
						}
						if(NameMap.ContainsKey(idPath)) {
							OutputState.AddPrefixedColumn(idPath, (string)NameMap.W(idPath), StringUtil.Xv(RecordCounters[counter]));
						}
						else {
							OutputState.AddPrefixedColumn(idPath, CounterNames[counter], StringUtil.Xv(RecordCounters[counter]));
						}
					}
				}
			}
		}

		/// <summary>
		/// Doubles both arrays together and copies only the slots already assigned in
		/// CounterIndexes; it is called before the new slot at that count is written.
		/// </summary>
		private  void GrowCounters() {
			int size = RecordCounters.Length * 2;
			int[] counters = new int[size];
			string[] names = new string[size];
			int index = 0;
			while(index < CounterIndexes.GetCount()) {
				counters[index] = RecordCounters[index];
				names[index] = CounterNames[index];
				index++;
			}
			RecordCounters = counters;
			CounterNames = names;
		}
	}
}

using System;
using EvdeFen.Sql;
using System.Xml;

namespace SqlFunctions {
	/// <summary>
	/// Parses an XML change set of &lt;sync&gt; blocks holding &lt;before&gt; and &lt;after&gt; blocks into <see cref="ChangeBlock"/> objects.
	/// </summary>
	internal class ChangeSetParser : IFolderEvents {

		private const int STATE_NONE = 0;
		private const int STATE_BEFORE = 1;
		private const int STATE_AFTER = 2;
		private const int STATE_COLUMN_DATA = 3;
		private const int STATE_SYNC = 4;

		private int state;

		private ScriptParseContext reader;
		private System.Exception last;
		private SqlTextBuilder text;

		private RecordList<ColumnBinding> activeColumns;

		private string source = null;
		private string columnName = "";
		private string columnType = "";

		private RecordList<ChangeBlock> blocks = new RecordList<ChangeBlock>();
		private ChangeBlock currentBlock = null;

		/// <summary>
		/// Initializes the parser object.
		/// </summary>
		/// <param name="id">The change set source to parse.</param>
		public ChangeSetParser(string id) {
			// The parser calls back into this object; GetResults starts the parse.
			reader = new ScriptParseContext(this, new object());
			reader.r();
			reader.T("CacheContent=false");
			state = STATE_NONE;
			source = id;
			text = new SqlTextBuilder();
		}

		/// <summary>
		/// Parses the source and returns the change blocks found.
		/// </summary>
		/// <returns>The parsed change blocks.</returns>
		public ChangeBlock[] GetResults() {
			reader.M(source);
			// Parsing does not stop at the first error; callbacks skip work once last is set and
			// the error is thrown here.
			if (last != null)
				throw last;
			return blocks.ToTypedArray(typeof(ChangeBlock));
		}

		/// <summary>
		/// Event delegate for text encountered while parsing the document.
		/// </summary>
		/// <param name="value">The text contained in the element.</param>
		public void AppendText(string value) {
			if (state == STATE_COLUMN_DATA) {
				if (text == null)
					text = new SqlTextBuilder();
				// Text is kept only inside a column element; text elsewhere is ignored.
				text.Ym(StringUtil.no(value));
			}
		}

		public void OnComment(string value) {
		}

		/// <summary>
		/// Event delegate for the end of an element.
		/// </summary>
		/// <param name="nsUri">The namespace of the element.</param>
		/// <param name="name">The name of the element that ended.</param>
		/// <param name="qualifiedName">The qualified name of the element.</param>
		/// <param name="empty">Whether the element is empty.</param>
		public void OnElementEnd(string nsUri, string name, string qualifiedName, bool empty) {
			if (last != null)
				return;

			string block = GetLocalName(name);
			// The end of a column element records the collected text under the name and type read
			// at its start.
			if (state == STATE_COLUMN_DATA && StringUtil2.J(block, this.columnName)) {
				if (activeColumns != null)
					activeColumns.Add(new ColumnBinding(this.columnName, (text != null) ? text.ToString() : "", columnType));
			} else if (StringUtil2.J(block, "after")) {
				// Clearing pending after an after block makes the next before or after start a new
				// change.
				if (currentBlock != null)
					currentBlock.pending = null;
				state = STATE_AFTER;
			} else if (StringUtil2.J(block, "before")) {
				state = STATE_BEFORE;
			} else if (StringUtil2.J(block, "sync")) {
				currentBlock = null;
				activeColumns = null;
				state = STATE_NONE;
			}
			// Reset after every end tag so text does not carry over into the next column.
			text = null;
		}

		public void OnDocumentStart(string value) {
		}

		public void OnError(int code, string message) {
		}

		public void OnAttributes(string name, string[] attributes) {
		}

		public void OnProcessing(string value) {
		}

		public void OnDeclaration(string value) {
		}

		public void OnWhitespace(string value) {
		}

		public void OnEntity(string value, string name) {
		}

		/// <summary>
		/// Event delegate for the start of an element.
		/// </summary>
		/// <param name="nsUri">The namespace of the element.</param>
		/// <param name="name">The name of the element encountered.</param>
		/// <param name="qualifiedName">The qualified name of the element.</param>
		/// <param name="empty">Whether the element is empty.</param>
		public void OnElementStart(string nsUri, string name, string qualifiedName, bool empty) {
			if (last != null)
				return;

			string block = GetLocalName(name);

			if (StringUtil2.J(block, "after")) {
				// An after block following a before block adds to that same change; an after block
				// alone starts a new change.
				if (currentBlock.pending == null)
					currentBlock.pending = currentBlock.AddChange();

				state = STATE_AFTER;

				if (!currentBlock.pending.useUpsert) {
					for (int index = 0; index < reader.d(); index++) {
						try {
							// Attribute names are decoded and compared as "isupsert"; bad values
							// are ignored and leave upsert off.
							if (StringUtil.sx(DecodeName(reader.b(index)), "isupsert") && StringUtil.su(StringUtil.no(reader.x(index)), false)) {
								currentBlock.pending.useUpsert = true;
								break;
							}
						} catch (System.Exception) { }
					}
				}
			} else if (StringUtil2.J(block, "before")) {
				currentBlock.pending = currentBlock.AddChange();
				state = STATE_BEFORE;
			} else if (StringUtil2.J(block, "sync")) {
				currentBlock = new ChangeBlock();
				blocks.Add(currentBlock);
				state = STATE_SYNC;
			} else if (state == STATE_AFTER || state == STATE_BEFORE) {
				// A table element reached with no pending change means before and after blocks are
				// out of order.
				if (currentBlock.pending == null) {
					last = new System.Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + reader.chr + "," + reader.G() + ").");
				} else {
					bool isTableOnly = false;
					ChangeStatement upsert = currentBlock.pending;
					string matchName = upsert.tableName;
					// A table element with exactly catalog, schema and name attributes, in that
					// order, gives a qualified table name.
					if ("table".Equals(block) && reader.d() == 3 && "catalog".Equals(DecodeName(reader.b(0))) && "schema".Equals(DecodeName(reader.b(1))) && "name".Equals(DecodeName(reader.b(2)))) {
						isTableOnly = true;
					}

					if (isTableOnly) {
						upsert.catalog = StringUtil.no(reader.x(0));
						upsert.schema = StringUtil.no(reader.x(1));
						upsert.tableName = StringUtil.no(reader.x(2));
						upsert.qualifiedName = true;
					} else if (matchName.Length == 0) {
						upsert.tableName = block;
					} else if (!StringUtil2.J(matchName, block)) {
						last = new System.Exception("The table name does not match. Expected: [" + matchName + "]. Error Position: (" + reader.chr + "," + reader.G() + ").");
					}
					activeColumns = (state == STATE_AFTER) ? upsert.afterBindings : upsert.beforeBindings;

					if (!isTableOnly) {
						// Attributes on the table element also become column bindings with an
						// empty type.
						for (int index = 0; index < reader.d(); index++) {
							activeColumns.Add(new ColumnBinding(DecodeName(reader.b(index)), StringUtil.no(reader.x(index)), ""));
						}
					}

					state = STATE_COLUMN_DATA;
				}
			} else if (state == STATE_COLUMN_DATA) {
				this.columnName = block;
				text = null;
				// Child elements of a table element are columns; the type attribute goes with the
				// column value.
				this.columnType = reader.h("type");
			} else if (state != STATE_NONE) {
				last = new System.Exception("Unexpected element encountered: [" + name + "]");
			}
		}

		public void OnNamespace(string prefix, string uri) {
		}

		/// <summary>
		/// Returns the name without its namespace prefix.
		/// </summary>
		/// <param name="name">The element name.</param>
		/// <returns>The name after the first colon, or the name itself.</returns>
		private static string GetLocalName(string name) {
			String source = name;
			int colonIdx;
			// Keeps the text after the first colon, so "ns:table" becomes "table".
			if ((colonIdx = source.IndexOf(':')) > -1) {
				source = StringUtil2.d(name, colonIdx + 1);
			}
			return source;
		}

		/// <summary>
		/// Decodes an XML-encoded name.
		/// </summary>
		/// <param name="name">The encoded name.</param>
		/// <returns>The decoded name.</returns>
		private static string DecodeName(string name) {
			String index = XmlConvert.DecodeName(name);
			return index;
		}
	}
}

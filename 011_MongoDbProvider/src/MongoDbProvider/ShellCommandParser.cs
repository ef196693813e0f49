using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
	/// <summary>
	/// Parses the shell-like mongodb query.
	/// </summary>
	/// <remarks>
	/// http://docs.mongodb.org/manual/tutorial/getting-started-with-the-mongo-shell/
	/// </remarks>
	internal sealed class ShellCommandParser
	{
		/// <summary>
		/// The command text.
		/// </summary>
		private readonly string commandText;

		/// <summary>
		/// Holds tokens in the command.
		/// </summary>
		private CommandTokenizer tokenizer;

		/// <summary>
		/// The mongodb shell command.
		/// </summary>
		private ParsedCommand result;

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public ShellCommandParser(string commandText)
		{
			this.commandText = commandText;
		}


		/// <summary>
		/// Whether this tokenizer contains more tokens.
		/// </summary>
		private bool HasMoreTokens()
		{
			bool hasMore = tokenizer.lj();
			return hasMore;
		}

		/// <summary>
		/// Parse the command string.
		/// </summary>
		public void Parse()
		{
			// The last ".json()" is cut off and only switches the output to JSON; the rest of the
			// text is tokenized on dots.
			int jsonIndex = this.commandText.LastIndexOf(".json()");
			bool jsonOutput = false;
			if (jsonIndex != -1)
			{
				string text = this.commandText;
				tokenizer = new CommandTokenizer(StringHelper.p(text, 0, jsonIndex), ".");
				jsonOutput = true;
			}
			else
				tokenizer = new CommandTokenizer(this.commandText, ".");
			// The first token must be "db", otherwise parsing stops here.
			if (!(HasMoreTokens() && StringUtil.eX("db", tokenizer.x())))
			{
				throw new ProviderException("ShellCmdParser", "The command must start with the 'db' keyword.");
			}
			ItemList<String> arguments = new ItemList<String>();
			TextBuilder find = new TextBuilder();
			while (HasMoreTokens())
			{
				string token = tokenizer.x();
				// Tokens before find( become the argument path (for example the collection name).
				// Because dots inside the find arguments were split apart, the following tokens
				// are joined back with "." until a token ends in ")".
				if (token.StartsWith("find("))
				{
					find.lz(token);
					if (token.EndsWith(")"))
					{
						break;
					}
				}
				else if (find.n() > 0)
					find.lz(".").lz(token);
				else
					arguments.Add(token);
			}
			// Tokens left after find(...), or a command with no find(...), are rejected.
			if (tokenizer.v() || find.n() == 0)
				throw new ProviderException("ShellCmdParser", "Only the find command is currently supported.");
			string findText = find.ToString();
			if (!findText.EndsWith(")"))
				throw new ProviderException("ShellCmdParser", StringUtil.th("The command '{0}' is missing closing symbol ')'.", new string[] { findText }));
			// Passes the text between the first "(" and the final ")" as the find arguments.
			this.result = new FindCommand3(arguments, StringHelper.p(findText, findText.IndexOf("(") + 1, findText.Length - 1), jsonOutput);
		}

		/// <summary>
		/// Returns the FindCommand for this parser.
		/// </summary>
		public ParsedCommand GetResult()
		{
			ParsedCommand command = result;
			return command;
		}

		/// <summary>
		/// Splits a JSON text at its top-level commas.
		/// </summary>
		public static string[] SplitTopLevel(string text)
		{
			// Only curly braces change the depth, so commas inside brackets or quoted strings
			// still split the text.
			int depth = 0;
			ItemList<String> parts = new ItemList<String>();
			TextBuilder builder = new TextBuilder();
			for (int i = 0; text != null && i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '{')
				{
					depth++;
				}
				if (ch == '}')
				{
					depth--;
				}
				if (',' == ch && 0 == depth)
				{
					parts.Add(builder.ToString());
					// The separating comma is dropped; a trailing empty part is not added, while
					// an empty part before a comma is kept.
					builder.F(0);
				}
				else
					builder.lz(ch);
			}
			if (builder.n() > 0)
			{
				parts.Add(builder.ToString());
			}
			string[] result = parts.H(typeof(System.String));
			return result;
		}
	}

	/// <summary>
	/// Base query.
	/// </summary>
	internal abstract class ParsedCommand
	{
		/// <summary>
		/// Holds tokens in the command.
		/// </summary>
		protected internal ItemList<string> arguments;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal ParsedCommand(ItemList<String> arguments)
		{
			this.arguments = arguments;
		}

		/// <summary>
		/// Get the path.
		/// </summary>
		public ItemList<string> GetArguments()
		{
			ItemList<string> result = this.arguments;
			return result;
		}
	}

	/// <summary>
	/// Find command.
	/// </summary>
	internal sealed class FindCommand3 : ParsedCommand
	{
		/// <summary>
		/// Filter json.
		/// </summary>
		private string filter;

		/// <summary>
		/// Projection json.
		/// </summary>
		private string projection;
		// Json output
		private bool jsonOutput;

		/// <summary>
		/// With no arguments both filter and projection stay "{}"; with one part only the filter is
		/// set, and parts beyond the second are ignored.
		/// </summary>
		public FindCommand3(ItemList<String> arguments, string text, bool jsonOutput) : base(arguments)
		{
			filter = "{}";
			projection = "{}";
			this.jsonOutput = jsonOutput;
			string[] parts = ShellCommandParser.SplitTopLevel(text);
			if (parts != null)
			{
				if (parts.Length > 1)
				{
					filter = parts[0];
					projection = parts[1];
				}
				else if (parts.Length > 0)
				{
					filter = parts[0];
				}
			}
		}

		public FindCommand3(ItemList<String> arguments, string filter, string projection) : base(arguments)
		{
			this.filter = filter;
			this.projection = projection;
		}

		/// <summary>
		/// Get the filter statement.
		/// </summary>
		public string GetFilter()
		{
			string result = filter;
			return result;
		}

		/// <summary>
		/// Get the projection statement.
		/// </summary>
		public string GetProjection()
		{
			string result = projection;
			return result;
		}

		/// <summary>
		/// Get the json output flag.
		/// </summary>
		public bool IsJsonOutput()
		{
			bool result = this.jsonOutput;
			return result;
		}
	}

	/// <summary>
	/// Dynamically detect the metadata from the collection.
	/// </summary>
	internal sealed class MetaInfoProvider : MetadataProviderBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal MetaInfoProvider(ServerConnection client, string databaseName, ParsedCommand command) : base(client, databaseName)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override ColumnInfo[] GetColumnsForTable(string tableName, string path)
		{
			ColumnInfo[] result = new ColumnInfo[0];
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override ColumnInfo[] GetColumnsByValue(string tableName, object value)
		{
			FindCommand3 find;
			MetadataProviderBase provider;
			string path;
			ColumnInfo[] result;
			if (!(value is FindCommand3))
				result = new MetaInfo[0];
			else
			{
				find = (FindCommand3)value;
				// More than one path argument uses MongoColumnInfoProvider; a single argument uses
				// DefaultColumnReader.
				if (find.GetArguments().MW() > 1)
					provider = new MongoColumnInfoProvider(Client, DatabaseName);
				else
					provider = new DefaultColumnReader(Client, DatabaseName);
				if (ResultSink != null)
					provider.SetResultSink(ResultSink);
				// The argument path is joined with the periods separator to form the path passed
				// to the column provider.
				path = StringUtil.tw(del.PeriodsSeparator, find.GetArguments().H(typeof(System.String)));
				result = InfoUtilities.ConvertToMetaInfos(provider.GetColumnsForTable(tableName, path));
			}
			return result;
		}
	}

	/// <summary>
	/// Local json packet parser.
	/// </summary>
	internal sealed class DocumentWriter : ResponseParser, IParameterBinder
	{
		/// <summary>
		/// Document builder.
		/// </summary>
		private readonly DocumentBuilder builder;

		/// <summary>
		/// Column list.
		/// </summary>
		private readonly PathNode[] columns;

		protected internal DocumentWriter(MongoConnectionSettings settings, IRowBatch rows, PathNode[] columns) : base(settings, rows)
		{
			this.builder = new DocumentBuilder(this);
			this.columns = columns;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			this.builder.FeedBytes(buffer, offset, count);
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetStringValue(string value)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void CloseContainer(string name)
		{
			// A null name marks the end of a top-level document; nested containers close with a
			// name and are skipped.
			if (name == null)
			{
				int count = builder.GetChildren().MW();
				// The just-completed document is the last child; it is turned into one row, then
				// cleared and removed so memory does not grow with the reply size.
				ElementNode document = builder.GetChildren().sV(count - 1);
				object[] values = new object[columns.Length];
				foreach (PathNode column in columns)
				{
					ParameterBinder.BindParameter(values, document, column, connection.StrictMode, connection.SerializeDateTimeAsUnixTs);
				}
				results.AddRow(values);
				document.ClearChildren();
				builder.GetChildren().Remove(document);
			}
		}

		#region Unused.

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void WriteTypedValue(int type, string value)
		{
		}

		/// <summary>
		/// This starts a JSON object definition.
		/// </summary>
		public void BeginElement(string name, int type)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetInt64Value(long value)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetInt32Value(int value)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetDecimalValue(decimal? value)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetDoubleValue(double? value)
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void SetBooleanValue(bool value)
		{
		}

		#endregion
	}

	/// <summary>
	/// Package the extracted data.
	/// </summary>
	internal sealed class ColumnMapping
	{
		/// <summary>
		/// Column definitions for the extracted data.
		/// </summary>
		public readonly PathNode[] mappings;

		/// <summary>
		/// Default constructor.
		/// </summary>
		private ColumnMapping(PathNode[] mappings)
		{
			this.mappings = mappings;
		}

		/// <summary>
		/// Creates the mapping from the columns of the statement.
		/// </summary>
		public static ColumnMapping FromStatement(SqlStatement statement, MongoConnectionSettings settings)
		{
			PathNode[] nodes = new PathNode[statement.GetColumns().Size()];
			for (int i = 0; i < nodes.Length; i++)
			{
				SqlColumn column = statement.GetColumns().Get(i);
				PathNode node = null;
				// The formula column DOCUMENT maps to the whole document ("$ROOT") rather than to
				// a path.
				if (column is SqlFormulaColumn && StringUtil.eq("DOCUMENT", column.GetColumnName()))
				{
					node = new PathNode();
					node.Name = "$ROOT";
					node.Index = i;
					node.IsLeaf = true;
					node.Path = column.GetAlias();
				}
				else
				{
					// Column names are split on commas and on the first character of the periods
					// separator into nested path nodes.
					node = PathNode.ParseDelimited(column.GetColumnName(), column.GetAlias(), ",", settings.PeriodsSeparator[0]);
					node.Index = i;
				}
				nodes[i] = node;
			}
			ColumnMapping result = new ColumnMapping(nodes);
			return result;
		}
	}

	/// <summary>
	/// Row set implemented for insert result.
	/// </summary>
	internal sealed class DataResultSet : IResultSet
	{
		/// <summary>
		/// Batch data.
		/// </summary>
		private readonly ResultBatch batch;

		private int rowsAffected = 0;

		/// <summary>
		/// The current row index.
		/// </summary>
		private int currentRow = -1;

		/// <summary>
		/// Basic Constructor.
		/// </summary>
		protected internal DataResultSet(ResultBatch batch)
		{
			this.batch = batch;
			// The affected-row count is the number of rows in the batch when it is built.
			rowsAffected = batch.Rows.MW();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public bool Previous()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public bool Next()
		{
			// The cursor only moves forward; Previous and Absolute always return false.
			bool hasNext = currentRow + 1 < batch.Rows.MW();
			bool result;
			if (hasNext)
			{
				currentRow++;
			}
			result = hasNext;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public bool Absolute(int row)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void Close()
		{
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] result = batch.Columns;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public object GetValue(int index)
		{
			ColumnInfo info = batch.Columns[index];
			object value = GetValue(index, info.GetDataType());
			return value;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public object GetValue(int index, int dataType)
		{
			ResultRow row = batch.Rows.sV(currentRow);
			ColumnInfo info = batch.Columns[index];
			// Cells are looked up by a key derived from the column name, so rows must be stored
			// under the same form of the name.
			string key = StringUtil.oc(info.GetColumnName());
			string text = row.lC(key);
			object value;
			value = BsonOptions.ValueConverter.T(text, dataType, 255);
			return value;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public int GetColumnCount()
		{
			int result = batch.Columns.Length;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public int GetRowsAffected()
		{
			int result = rowsAffected;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}

		// Column names
		public static readonly string IndexField = "index";

		public static readonly string CodeField = "code";

		public static readonly string ErrMsgField = "errmsg";
	}

	/// <summary>
	/// Batch data container.
	/// </summary>
	internal sealed class ResultBatch
	{
		public readonly EvdeFen.Sql.ColumnInfo[] Columns;

		public ItemList<ResultRow> Rows = new ItemList<ResultRow>();

		protected internal ResultBatch(EvdeFen.Sql.ColumnInfo[] columns)
		{
			this.Columns = columns;
		}
	}
}

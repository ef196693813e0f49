namespace MongoDbProvider
{
	using System;

	using System.Data;

	using EvdeFen.Sql;

	/// <summary>
	/// The base class implements the exchange of data between MongoDB and the driver.
	/// </summary>
	abstract class StatementTranslatorBase : ITextWriter
	{
		#region Protected Fields

		/// <summary>
		/// The table to be referenced
		/// </summary>
		protected internal SqlTable Table;

		/// <summary>
		/// The connection.
		/// </summary>
		protected internal readonly EvdeFen.Sql.IDataConnection Connection;

		/// <summary>
		/// The sql statement.
		/// </summary>
		protected internal SqlStatement Statement;

		/// <summary>
		/// The columns to be obtained.
		/// </summary>
		protected internal SqlCollection<SqlColumn> Columns = new SqlCollection<SqlColumn>();

		/// <summary>
		/// The condition.
		/// </summary>
		protected internal SqlConditionNode Condition;

		/// <summary>
		/// The relation between sql and mongodb.
		/// </summary>
		protected internal readonly MongoConnectionSettings Settings;

		/// <summary>
		/// Options obtained from the connection.
		/// </summary>
		protected internal readonly ValueProvider PrimaryOptions;

		/// <summary>
		/// Options obtained from the connection.
		/// </summary>
		protected internal readonly ValueProvider SecondaryOptions;

		/// <summary>
		/// The column ordinal.
		/// </summary>
		protected internal int ColumnOrdinal = -1;

		/// <summary>
		/// The row ordinal.
		/// </summary>
		protected internal int RowOrdinal = -1;

		/// <summary>
		/// True if a filter is present.
		/// </summary>
		protected internal bool HasFilter = false;

		#endregion

		#region Private Fields
		/// <summary>
		/// The buffer that collects error messages.
		/// </summary>
		private readonly TextBuffer errors;

		#endregion

		#region Internal Constructors
		/// <summary>
		/// Creates a translator for the given connection and settings.
		/// </summary>
		protected internal StatementTranslatorBase(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, TextBuffer errorBuffer)
		{
			Connection = connection;
			Settings = settings;
			// Only a MongoDbConnection2 supplies its own formatters; any other connection falls
			// back to the default value provider for both option sets.
			bool g = !(connection is MongoDbConnection2);

			if (!g)
			{
				// The primary options take the connection's secondary formatter and the secondary
				// options take its primary formatter, so swapping these two lines changes which
				// formatter each caller gets.
				this.PrimaryOptions = ((MongoDbConnection2)connection).GetSecondaryFormatter();
				this.SecondaryOptions = ((MongoDbConnection2)connection).GetPrimaryFormatter();
			}
			else
			{
				this.PrimaryOptions = ValueProvider.Default;
				this.SecondaryOptions = ValueProvider.Default;
			}

			this.errors = errorBuffer;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Initializes this object with sql statement.
		/// </summary>
		/// <param name="source">The sql statement to be executed.</param>
		protected internal virtual void Initialize(SqlStatement source)
		{
			Statement = source;
			// The table must be set before the criteria are used, because WriteCriteria falls back
			// to this table for columns that name none.
			this.SetTable(source.GetTable());
			this.SetColumns(source.GetColumns());
			SetCondition(source.GetCriteria());
		}

		/// <summary>
		/// Adds the read preference to command.
		/// </summary>
		/// <param name="query">The query to be added to.</param>
		/// <param name="mode">The read preference mode.</param>
		protected internal static void WriteReadPreference(BsonWriter query, string mode)
		{
			// The type codes passed here are BSON element types: 3 opens an embedded document and
			// 2 a string, so the mode string is written inside the $readPreference document.
			query.WriteStartElement("$readPreference", 3);
			query.WriteStartElement("mode", 2);
			query.SetValue(mode);
			query.CloseElement();
			query.CloseElement();
		}

		/// <summary>
		/// Gets the bytes placed before the command; an empty document by default.
		/// </summary>
		/// <returns>The bytes.</returns>
		protected internal virtual byte[] GetHeaderBytes()
		{
			byte[] bytes = EmptyDocument;
			return bytes;
		}

		/// <summary>
		/// Gets the bytes placed after the command; an empty document by default.
		/// </summary>
		/// <returns>The bytes.</returns>
		protected internal virtual byte[] GetFooterBytes()
		{
			byte[] bytes = EmptyDocument;
			return bytes;
		}

		/// <summary>
		/// Writes a comparison criteria to the bson query.
		/// </summary>
		/// <param name="query">The query to be added to.</param>
		/// <param name="criteria">The sql object.</param>
		protected internal virtual void WriteCriteria(BsonWriter query, SqlCriteria criteria)
		{
			// The left side is always cast to SqlColumn, so a criteria whose left operand is not a
			// column throws InvalidCastException here.
			SqlExpression left = criteria.GetLeft();
			SqlExpression right = criteria.GetRight();
			SqlColumn column = (SqlColumn)left;
			int valueType;

			if (right.IsEvaluatable())
			{
				SqlValue value = right.Evaluate();
				valueType = value.GetDataType();
			}
			else
			{
				// When the right side cannot be evaluated, type 16 is assumed for it, which
				// GetTypeName names "integer".
				valueType = 16;
			}

			TextOperator textOperator;
			string groupName, groupTable;
			int columnDataType;
			string columnDataTypeName;
			SqlValue val;

			// A formula column that the factory turns into a text operator writes its own element
			// and returns, and skips schema and type resolution entirely.
			if (left is SqlFormulaColumn)
			{
				SqlFormulaColumn form = (SqlFormulaColumn)left;

				textOperator = TextOperatorFactory.Create(form.GetColumnName(), form.GetParameters());

				if (textOperator != null)
				{
					textOperator.WriteTo(query);
					return;
				}
			}

			if (column.GetTable() != null)
			{
				groupName = SqlHelpers.ResolveSchema(column.GetTable(), this.Settings);
				groupTable = column.GetTable().GetName();
			}
			else
			{
				groupName = SqlHelpers.ResolveSchema(this.Table, this.Settings);
				groupTable = this.Table.GetValidName();
			}

			// A data source type name stored in the column metadata takes precedence over the
			// generic type name, and only when both are missing is the numeric data type mapped.
			if (column.GetMetadata() != null)
			{
				columnDataTypeName = column.GetMetadata().GetInfo().GetExtraInfo("other:datasourcedatatype");

				if (columnDataTypeName == null)
				{
					columnDataTypeName = column.GetMetadata().GetInfo().GetDataTypeName();
				}

				if (columnDataTypeName != null)
				{
					columnDataType = MetadataProviderBase.GetBsonTypeCode(columnDataTypeName);
				}
				else
				{
					columnDataType = MetadataProviderBase.MapToSqlType(column.GetMetadata().GetInfo().GetDataType());
				}
			}
			else
			{
				// Without metadata the column type is resolved from the server using schema, table
				// and column name, with the value type as a hint.
				columnDataType = MongoQueryHelpers.ResolveColumnType(this.Connection, groupName, groupTable, column.GetColumnName(), valueType);
			}

			// For range comparisons against the literal string "[]", the column is treated as type
			// 4, an array.
			if ((criteria.GetOperator() == ComparisonType.BIGGER || criteria.GetOperator() == ComparisonType.BIGGER_EQUAL || criteria.GetOperator() == ComparisonType.SMALLER || criteria.GetOperator() == ComparisonType.SMALLER_EQUAL) && right.IsEvaluatable())
			{
				val = right.Evaluate();

				if (val.GetValueType() == SqlValueType.STRING && StringUtil.EqualsIgnoreCase("[]", val.GetValueAsString("")))
				{
					columnDataType = 4;
				}
			}

			// The column name is split on the configured period separator and rebuilt with dots,
			// because the server addresses nested fields by dot paths.
			PathNode pathKey = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", this.Settings.PeriodsSeparator[0]);

			// Type 7 is an ObjectId; the actual right-hand value decides whether it is compared as
			// an ObjectId or as something else, depending on the ObjectId format setting.
			if (columnDataType == 7)
			{
				val = right.Evaluate();
				columnDataType = MongoQueryHelpers.ResolveValueType(columnDataType, val, this.Settings.ObjectIdFormat);
			}

			MongoQueryHelpers.WriteComparison(PathNode.BuildPathString(pathKey, "."), criteria.GetOperator(), right, columnDataType, query);
		}
		/// <summary>
		/// Removes duplicate column names.
		/// </summary>
		/// <param name="columns">The column this object contains.</param>
		/// <returns>The unique column.</returns>
		protected internal virtual ItemList<ColumnEntry> BuildColumnEntries(SqlCollection<SqlColumn> columns)
		{
			char chr = this.Settings.PeriodsSeparator[0];
			ItemList<ColumnEntry> column = new ItemList<ColumnEntry>();
			TextBuffer tempColumn = new TextBuffer();
			int ij = 0;

			while (ij < columns.Size())
			{
				SqlColumn sqlColumn = columns.Get(ij);
				string str = sqlColumn.GetColumnName();
				object[] arr = new object[] { str };

				// If the path cannot be split, the whole column name is kept as a single segment.
				try
				{
					arr = StringUtil.SplitPath(str, chr, true);
				}
				catch (System.Exception)
				{
				}

				tempColumn.SetLength(0);
				object[] arr1 = arr;

				for (int i = 0; i < arr1.Length; i++)
				{
					object obj = arr1[i];

					// An integer segment is an array index, so the key stops at the array field
					// itself; "a.b.0.c" becomes "a.b".
					if (obj is int)
					{
						break;
					}

					if (tempColumn.GetLength() > 0)
					{
						tempColumn.Append(".");
					}

					tempColumn.Append(obj);

					// When UseDefaults is off, only the first path segment forms the key, so "a.b"
					// and "a.c" both collapse to "a".
					if (!this.Settings.UseDefaults)
					{
						break;
					}
				}

				string key = tempColumn.ToString();

				if (null == ColumnEntry.FindByName(column, key))
				{
					ColumnEntry entry = new ColumnEntry();

					entry.Name = key;

					column.Add(entry);
				}

				ij++;
			}

			return column;
		}
		#endregion

		#region Private Methods

		private void SetColumns(SqlCollection<SqlColumn> source)
		{
			Columns = source;
		}

		private void SetTable(SqlTable source)
		{
			Table = source;
		}

		private void SetCondition(SqlConditionNode source)
		{
			Condition = source;
		}
		/// <summary>
		/// Appends where clause to the specified bson object.
		/// </summary>
		/// <param name="query">The bson object.</param>
		/// <param name="node">The node to be appended.</param>
		protected internal void WriteCondition(BsonWriter query, SqlExpression node)
		{
			if (node is SqlCriteria)
			{
				this.WriteCriteria(query, (SqlCriteria)node);
			}
			else if (node is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)node;
				String op = MongoQueryHelpers.LogicalOperatorName(sqlCondition.GetLogicOp());

				query.WriteStartElement(op, 4);
				query.WriteStartElement("0", 3);
				this.WriteCondition(query, sqlCondition.GetLeft());
				query.CloseElement();
				query.WriteStartElement("1", 3);
				this.WriteCondition(query, sqlCondition.GetRight());
				query.CloseElement();
				query.CloseElement();
			}
			else if (node is SqlConditionNot)
			{
				SqlConditionNot sqlNot = (SqlConditionNot)node;
				query.WriteStartElement("$nor", 4);
				query.WriteStartElement("0", 3);
				this.WriteCondition(query, sqlNot.GetCondition());
				query.CloseElement();
				query.CloseElement();
			}
		}
		#endregion

		/// <summary>
		/// Messages are separated by a newline, so the buffer ends up with one "Error code N,
		/// message" line per call.
		/// </summary>
		public void LogError(int code, String message)
		{
			if (this.errors.GetLength() > 0)
			{
				this.errors.Append(StringUtil.NewLine);
			}

			this.errors.Append("Error code " + code + ", " + message);
		}

		#region Internal Fields

		/// <summary>
		/// The empty bson document.
		/// </summary>
		protected internal static byte[] EmptyDocument = new byte[] { 5, 0, 0, 0, 0 };
		#endregion
	}
}

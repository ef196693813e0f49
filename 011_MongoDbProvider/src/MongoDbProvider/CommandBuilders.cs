/*
 * Translates parsed SQL statements into MongoDB command documents and serializes them with a
 * BsonWriter. The command types are insert, batch insert, delete, update, upsert, drop,
 * raw-document insert, eval and find. Each command overrides GetHeaderBytes: it opens a document,
 * writes the command name and target, adds one sub-document per supplied row (or a single one
 * built from the statement itself when there are no rows), closes everything and returns the
 * bytes. Insert values go through an AddColumnValue step that chooses a type code, then places the
 * value at a field path split on the configured period separator. The file also contains a $text
 * operator builder, a base class that holds per-batch results, and schema readers that list
 * collection names by one of two strategies chosen by server major version.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Builds an insert command of the form { insert: table, documents: [ ... ], ordered? }, taking
	/// values either from result rows or from the statement's VALUES expressions.
	/// </summary>
	internal sealed class InsertCommand3 : StatementTranslatorBase
	{
		/// <summary>
		/// Source rows to insert. When this is null or empty, one document is built from the
		/// statement's column value expressions.
		/// </summary>
		private readonly ResultRow[] Rows;

		protected internal InsertCommand3(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, ResultRow[] rows, TextBuffer buffer) : base(connection, settings, buffer)
		{
			this.Rows = rows;
		}

		/// <summary>
		/// Elements must close in the reverse order they were opened. Each WriteStartElement is
		/// paired with a CloseElement, and CloseCurrent ends the top-level document before
		/// ToByteArray runs.
		/// </summary>
		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(this);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("insert", 2);
			bsonBuilder.SetValue(this.Statement.GetTableName());
			bsonBuilder.CloseElement();
			bsonBuilder.WriteStartElement("documents", 4);
			// No rows means a plain INSERT ... VALUES, so exactly one document named "0" is built.
			if ((this.Rows == null) || (this.Rows.Length <= 0))
			{
				ElementNode bsonBuilder2 = new ElementNode();
				bsonBuilder2.Name = "0";
				bsonBuilder2.Type = 3;
				for (int i = 0; i < this.Columns.Size(); i++)
				{
					EvdeFen.Sql.SqlColumn sqlColumn = this.Columns.Get(i);
					EvdeFen.Sql.SqlExpression valueExpr = sqlColumn.GetValueExpr();
					// Constant expressions are written directly. A formula column has each
					// evaluatable parameter stored under the column name plus the separator plus
					// its index. For example, column "loc" with separator "." gives "loc.0" and
					// "loc.1", which AddColumnValue turns into nested fields. Non-evaluatable
					// parameters are skipped, which can leave gaps in the indices.
					if (valueExpr.IsEvaluatable())
					{
						EvdeFen.Sql.SqlValue value = valueExpr.Evaluate();
						this.AddColumnValue(bsonBuilder2, sqlColumn, value);
					} else if (valueExpr is EvdeFen.Sql.SqlFormulaColumn)
					{
						EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)valueExpr;
						for (int j = 0; j < sqlFormulaColumn.GetParameters().Size(); j++)
						{
							EvdeFen.Sql.SqlExpression sqlExpression = sqlFormulaColumn.GetParameters().Get(j);
							if (!sqlExpression.IsEvaluatable()) {
								continue;
							}
							EvdeFen.Sql.SqlGeneralColumn sqlGeneralColumn = new EvdeFen.Sql.SqlGeneralColumn(sqlColumn.GetColumnName() + Settings.PeriodsSeparator + j);
							this.AddColumnValue(bsonBuilder2, sqlGeneralColumn, sqlExpression.Evaluate());
						}
					}
				}
				// Serializes the finished node tree into the open "documents" element.
				MongoQueryHelpers.WriteNode(bsonBuilder2, bsonBuilder);
			}
			else
			{
				// Each row becomes a document named by its position ("0", "1", ...), matching
				// array-style element keys.
				for (int k = 0; k < this.Rows.Length; k++)
				{
					ElementNode bsonBuilder3 = new ElementNode();
					bsonBuilder3.Name = k.ToString();
					bsonBuilder3.Type = 3;
					ResultRow linkedDataReaderRecord = this.Rows[k];
					foreach (EvdeFen.Sql.SqlColumn sqlColumn2 in this.Columns)
					{
						// Values are looked up by column alias. If the lookup throws, the
						// exception is swallowed and the value stays "", so the field is still
						// written, as an empty string rather than null.
						string resultRowValue = "";
						try
						{
							string alias = sqlColumn2.GetAlias();
							resultRowValue = linkedDataReaderRecord.GetString(alias);
						}
						catch (Exception ex)
						{
						}
						EvdeFen.Sql.SqlValue resultRowSqlValue;
						// Only a null string from the row produces a null-typed field. Every other
						// value is passed on as a STRING and retyped in AddColumnValue.
						if (resultRowValue != null)
						{
							resultRowSqlValue = new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, resultRowValue);
						} else
						{
							resultRowSqlValue = EvdeFen.Sql.SqlValue.GetNullValueInstance();
						}
						this.AddColumnValue(bsonBuilder3, sqlColumn2, resultRowSqlValue);
					}
					MongoQueryHelpers.WriteNode(bsonBuilder3, bsonBuilder);
				}
			}
			bsonBuilder.CloseElement();
			// With ContinueOnError, ordered is set to false so the server keeps inserting after
			// one document fails.
			if (Settings.ContinueOnError)
			{
				bsonBuilder.WriteStartElement("ordered", 8);
				bsonBuilder.SetValue("false");
				bsonBuilder.CloseElement();
			}
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}

		/// <summary>
		/// Resolves a type code and writes one value into the document tree. Null values get code
		/// 10. Otherwise the column's metadata type is used when present, or else a lookup through
		/// the connection. If the lookup still yields 10 for a non-null value, it is retried
		/// without a connection. Code 7 is then refined using ObjectIdFormat. The column name is
		/// parsed into a path on "," and the first character of PeriodsSeparator, and BuildNodeTree
		/// creates any intermediate nodes.
		/// </summary>
		private void AddColumnValue(ElementNode node, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlValue sqlValue)
		{
			string collection = SqlHelpers.ResolveSchema(this.Table, this.Settings);
			int dataType;
			// Matches either the shared null instance by reference or any value whose type is
			// NULL.
			if (((object)sqlValue == (object)EvdeFen.Sql.SqlValue.GetNullValueInstance()) || (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.NULL))
			{
				dataType = 10;
			}
			else
			{
				if (column.GetMetadata() != null)
				{
					dataType = MetadataProviderBase.MapToSqlType(column.GetMetadata().GetInfo().GetDataType());
				}
				else
				{
					dataType = MongoQueryHelpers.ResolveColumnType(this.Connection, collection, this.Table.GetName(), column.GetColumnName(), sqlValue.GetDataType());
				}
				if (dataType == 10)
				{
					dataType = MongoQueryHelpers.ResolveColumnType(null, collection, this.Table.GetName(), column.GetColumnName(), sqlValue.GetDataType());
				}
			}
			if (dataType == 7)
			{
				dataType = MongoQueryHelpers.ResolveValueType(dataType, sqlValue, this.Settings.ObjectIdFormat);
			}
			PathNode pathNode = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", this.Settings.PeriodsSeparator[0]);
			string value = MongoQueryHelpers.FormatValue(sqlValue, dataType, false);
			ResultTreeHelper.BuildNodeTree(pathNode, node, dataType, value);
		}
	}

	/// <summary>
	/// Writes the same insert shape into a writer supplied by the caller and returns an empty
	/// array, so the caller reads the command from that writer. With null or empty Rows nothing is
	/// written at all.
	/// </summary>
	internal sealed class BatchInsertCommand : StatementTranslatorBase
	{
		private readonly ResultRow[] Rows;
		private readonly BsonWriter Writer;

		public BatchInsertCommand(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, ResultRow[] rows, TextBuffer buffer, BsonWriter writer) : base(connection, settings, buffer)
		{
			this.Rows = rows;
			this.Writer = writer;
		}

		protected internal override byte[] GetHeaderBytes()
		{
			if ((this.Rows == null) || (this.Rows.Length == 0)) {
				return new byte[0];
			}
			this.Writer.WriteStartDocument();
			this.Writer.WriteStartElement("insert", 2);
			this.Writer.SetValue(this.Statement.GetTableName());
			this.Writer.CloseElement();
			this.Writer.WriteStartElement("documents", 4);
			// Maps each column position to its field index in the row values. The map is built
			// once from the first row's index table, keyed by lower-cased alias, so every row is
			// assumed to share that layout. Example: columns [Name, Age] with indexes {age:0,
			// name:1} give colMap [1, 0]. An alias missing from the table makes the cast of a null
			// entry to int throw.
			int[] colMap = new int[this.Columns.Size()];
			Hashtable columnIndexes = this.Rows[0].GetColumnIndexes();
			int mapIndex = 0;
			foreach (EvdeFen.Sql.SqlColumn column in this.Columns)
			{
				string alias = column.GetAlias().ToLower();
				colMap[mapIndex] = (int)columnIndexes[alias];
				mapIndex++;
			}
			for (int i = 0; i < this.Rows.Length; i++)
			{
				ElementNode document = new ElementNode();
				document.Name = i.ToString();
				document.Type = 3;
				ResultRow linkedDataReaderRecord = this.Rows[i];
				ArrayList resultRow = linkedDataReaderRecord.GetValues();
				for (int n = 0; n < this.Columns.Size(); n++)
				{
					EvdeFen.Sql.SqlColumn sqlColumn = this.Columns.Get(n);
					int fieldIdx = colMap[n];
					// Row values are cast to string. A non-string entry throws
					// InvalidCastException, and a null entry becomes a null-typed field.
					string resultRowValue = (string)resultRow[fieldIdx];
					EvdeFen.Sql.SqlValue resultRowSqlValue;
					if (resultRowValue != null) {
						resultRowSqlValue = new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, resultRowValue);
					} else {
						resultRowSqlValue = EvdeFen.Sql.SqlValue.GetNullValueInstance();
					}
					this.AddColumnValue(document, sqlColumn, resultRowSqlValue);
				}
				MongoQueryHelpers.WriteNode(document, this.Writer);
			}
			this.Writer.CloseElement();
			if (Settings.ContinueOnError) {
				this.Writer.WriteStartElement("ordered", 8);
				this.Writer.SetValue("false");
				this.Writer.CloseElement();
			}
			this.Writer.CloseCurrent();
			// The built command lives in Writer, not in this return value.
			byte[] synQueryBytes = new byte[0];
			return synQueryBytes;
		}

		/// <summary>
		/// Same type resolution and placement as InsertCommand3.AddColumnValue. A change to one
		/// does not reach the other.
		/// </summary>
		private void AddColumnValue(ElementNode node, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlValue sqlValue)
		{
			string collection = SqlHelpers.ResolveSchema(this.Table, this.Settings);
			int dataType;
			if (((object)sqlValue == (object)EvdeFen.Sql.SqlValue.GetNullValueInstance()) || (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.NULL))
			{
				dataType = 10;
			}
			else
			{
				if (column.GetMetadata() != null)
				{
					dataType = MetadataProviderBase.MapToSqlType(column.GetMetadata().GetInfo().GetDataType());
				}
				else
				{
					dataType = MongoQueryHelpers.ResolveColumnType(this.Connection, collection, this.Table.GetName(), column.GetColumnName(), sqlValue.GetDataType());
				}
				if (dataType == 10)
				{
					dataType = MongoQueryHelpers.ResolveColumnType(null, collection, this.Table.GetName(), column.GetColumnName(), sqlValue.GetDataType());
				}
			}
			if (dataType == 7)
			{
				dataType = MongoQueryHelpers.ResolveValueType(dataType, sqlValue, this.Settings.ObjectIdFormat);
			}
			PathNode pathNode = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", this.Settings.PeriodsSeparator[0]);
			string value = MongoQueryHelpers.FormatValue(sqlValue, dataType, false);
			ResultTreeHelper.BuildNodeTree(pathNode, node, dataType, value);
		}
	}

	/// <summary>
	/// Builds { delete: table, deletes: [ { q, limit } ... ] }, with one delete statement per row,
	/// or one from the WHERE clause when no rows are given.
	/// </summary>
	internal sealed class DeleteCommand3 : StatementTranslatorBase
	{
		private readonly ResultRow[] Rows;

		protected internal DeleteCommand3(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, ResultRow[] rows) : base(connection, settings, new TextBuffer())
		{
			Rows = rows;
		}

		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("delete", 2);
			bsonBuilder.SetValue(this.Table.GetName());
			bsonBuilder.CloseElement();
			bsonBuilder.WriteStartElement("deletes", 4);
			// Each row produces a statement matching _id equal to the row's "_id" read as a
			// string. WriteCondition decides how that string is encoded.
			if (Rows != null && Rows.Length > 0)
			{
				for (int i = 0; i < Rows.Length; i++)
				{
					// A failed read is passed on to the caller.
					string delVal = Rows[i].GetString("_id");
					bsonBuilder.WriteStartElement(i.ToString(), 3);
					bsonBuilder.WriteStartElement("q", 3);
					EvdeFen.Sql.SqlCriteria crit = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlGeneralColumn("_id"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, delVal)));
					this.WriteCondition(bsonBuilder, crit);
					bsonBuilder.CloseElement();
					bsonBuilder.WriteStartElement("limit", 1);
					// limit 1 removes at most one matching document per statement. limit 0 removes
					// every match.
					if (Settings.SingleRemove)
					{
						bsonBuilder.SetValue("1");
					} else
					{
						bsonBuilder.SetValue("0");
					}
					bsonBuilder.CloseElement();
					bsonBuilder.CloseElement();
				}
			} else
			{
				// Without rows, the statement's own condition becomes the single query.
				bsonBuilder.WriteStartElement("0", 3);
				bsonBuilder.WriteStartElement("q", 3);
				this.WriteCondition(bsonBuilder, this.Condition);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("limit", 1);
				if (Settings.SingleRemove)
				{
					bsonBuilder.SetValue("1");
				} else
				{
					bsonBuilder.SetValue("0");
				}
				bsonBuilder.CloseElement();
				bsonBuilder.CloseElement();
			}
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}
	}

	/// <summary>
	/// Builds { update: table, updates: [ { q, u: { $set }, multi, upsert } ... ] }, one entry per
	/// row, or one entry from the statement's SET and WHERE clauses.
	/// </summary>
	internal sealed class UpdateCommand2 : StatementTranslatorBase
	{
		private readonly ResultRow[] Rows;

		protected internal UpdateCommand2(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, ResultRow[] rows) : base(connection, settings, new TextBuffer())
		{
			Rows = rows;
		}

		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("update", 2);
			bsonBuilder.SetValue(this.Table.GetName());
			bsonBuilder.CloseElement();
			bsonBuilder.WriteStartElement("updates", 4);
			if (Rows != null && Rows.Length > 0)
			{
				for (int i = 0; i < Rows.Length; i++)
				{
					// Splits a row's columns: the _id column (matched case-insensitively) becomes
					// the query criterion and every other column becomes a $set pair. If no column
					// is _id, sCrit stays null when passed to WriteCondition.
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ColCol = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					EvdeFen.Sql.SqlCriteria sCrit = null;
					foreach (EvdeFen.Sql.SqlColumn sCol in this.Columns)
					{
						var ColumnName = sCol.GetColumnName();
						// Row values are read by column name, not alias; a failed read is
						// passed on to the caller.
						var upVal = Rows[i].GetString(ColumnName);
						var SetExpr = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(SqlValueType.STRING, upVal));
						if (StringUtil.EqualsIgnoreCase("_id", sCol.GetColumnName())) {
							sCrit = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlGeneralColumn("_id"), EvdeFen.Sql.ComparisonType.EQUAL, SetExpr);
						} else {
							var col2set = new EvdeFen.Sql.SqlGeneralColumn(sCol.GetColumnName(), SetExpr);
							ColCol.Add(col2set);
						}
					}
					bsonBuilder.WriteStartElement(i.ToString(), 3);
					bsonBuilder.WriteStartElement("q", 3);
					this.WriteCondition(bsonBuilder, sCrit);
					bsonBuilder.CloseElement();
					bsonBuilder.WriteStartElement("u", 3);
					WriteSetClause(bsonBuilder, ColCol);
					bsonBuilder.CloseElement();
					bsonBuilder.WriteStartElement("multi", 8);
					// Concatenating a bool yields "True" or "False", which is the text handed to
					// SetValue.
					bsonBuilder.SetValue(""+Settings.MultiUpdate);
					bsonBuilder.CloseElement();
					bsonBuilder.WriteStartElement("upsert", 8);
					bsonBuilder.SetValue(""+Settings.Upsert);
					bsonBuilder.CloseElement();
					bsonBuilder.CloseElement();
				}
			} else
			{
				bsonBuilder.WriteStartElement("0", 3);
				bsonBuilder.WriteStartElement("q", 3);
				this.WriteCondition(bsonBuilder, this.Condition);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("u", 3);
				// Without rows, $set is built from the statement's columns with their own value
				// expressions, and the filter from its WHERE condition.
				this.WriteSetClause(bsonBuilder, this.Columns);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("multi", 8);
				bsonBuilder.SetValue("" + Settings.MultiUpdate);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("upsert", 8);
				bsonBuilder.SetValue("" + Settings.Upsert);
				bsonBuilder.CloseElement();
				bsonBuilder.CloseElement();
			}
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}

		/// <summary>
		/// Writes { $set: { col: value, ... } }. Each pair is emitted as an equality criterion
		/// through WriteCondition, so the same condition writer produces the field/value pairs.
		/// </summary>
		private void WriteSetClause(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
		{
			writer.WriteStartElement("$set", 3);
			foreach (EvdeFen.Sql.SqlColumn sqlColumn in columns)
			{
				EvdeFen.Sql.SqlCriteria crit = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlGeneralColumn(sqlColumn.GetColumnName()), EvdeFen.Sql.ComparisonType.EQUAL, sqlColumn.GetValueExpr());
				this.WriteCondition(writer, crit);
			}
			writer.CloseElement();
		}
	}

	/// <summary>
	/// Builds an update command that, for each row, matches _id from the row's P_id column and
	/// appends the other columns as one element via $addToSet. upsert is always true.
	/// </summary>
	internal sealed class UpsertCommand2 : StatementTranslatorBase
	{
		private readonly ResultRow[] Rows;

		protected internal UpsertCommand2(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings, ResultRow[] rows) : base(connection, settings, new TextBuffer())
		{
			this.Rows = rows;
		}

		protected internal override byte[] GetHeaderBytes()
		{
			// The parsed table reference supplies two names: DatabaseName is written as the update
			// target, and GetQualifiedName is used as the array field path in $addToSet.
			TableReference bsonMetaCollection = TableReference.ParseTableName(this.Table);
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("update", 2);
			bsonBuilder.SetValue(bsonMetaCollection.DatabaseName);
			bsonBuilder.CloseElement();
			bsonBuilder.WriteStartElement("updates", 4);

			// Rows is not checked here, so null Rows throws on Length.
			for (int i = 0; i < this.Rows.Length; i++)
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ColCol = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.SqlCriteria sCrit = null;
				foreach (EvdeFen.Sql.SqlColumn sCol in this.Columns)
				{
					// Row values are read by the normalized column name, while the P_id test and
					// the $addToSet field use the raw name.
					var ColumnName = StringUtil.NormalizeName(sCol.GetColumnName());
					var upVal = this.Rows[i].GetString(ColumnName);
					// P_id defaults to type code 16 with no metadata. Both are replaced by the
					// table's P_id column metadata when that lookup succeeds. Any failure in the
					// lookup is swallowed and the defaults stay.
					if (StringUtil.EqualsIgnoreCase("P_id", sCol.GetColumnName()))
					{
						var dataType = 16;
						EvdeFen.Sql.SqlColumnMeta sCM = null;
						try
						{
							string sCat = SqlHelpers.ResolveSchema(this.Table, this.Settings);
							TableMetadata mInfo = DataTypeMapper.GetTableMetadata(this.Connection, (string)null, sCat, this.Table.GetName());
							var metaInfo = mInfo.GetColumn("P_id");
							dataType = metaInfo.GetDataType();
							sCM = new EvdeFen.Sql.SqlColumnMeta(metaInfo);
						}
						catch (Exception idrEx)
						{
						}
						// The key value is built with the resolved type code and the default
						// date-time format, unlike the other columns, which are always STRING.
						var SetExpr = new EvdeFen.Sql.SqlValue(dataType, upVal, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMAT);
						var PrimaryCol = new EvdeFen.Sql.SqlGeneralColumn("_id");
						PrimaryCol.SetMetadata(sCM);
						sCrit = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)PrimaryCol, EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(SetExpr));
					}
					else
					{
						var SetExpr = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(SqlValueType.STRING, upVal));
						var col2set = new EvdeFen.Sql.SqlGeneralColumn(sCol.GetColumnName(), SetExpr);
						ColCol.Add(col2set);
					}
				}
				bsonBuilder.WriteStartElement(i.ToString(), 3);
				bsonBuilder.WriteStartElement("q", 3);
				this.WriteCondition(bsonBuilder, sCrit);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("u", 3);
				this.WriteAddToSetClause(bsonBuilder, ColCol, bsonMetaCollection);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("multi", 8);
				bsonBuilder.SetValue(""+Settings.MultiUpdate);
				bsonBuilder.CloseElement();
				bsonBuilder.WriteStartElement("upsert", 8);
				// Settings.Upsert is ignored here. A missing document is always created.
				bsonBuilder.SetValue("true");
				bsonBuilder.CloseElement();
				bsonBuilder.CloseElement();
			}
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}

		/// <summary>
		/// Writes { $addToSet: { &lt;qualified name&gt;: { col: value, ... } } }. All non-key
		/// columns form one sub-document that the server appends to that array only if an identical
		/// element is not already present.
		/// </summary>
		private void WriteAddToSetClause(BsonWriter writer, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, TableReference metaCollection)
		{
			writer.WriteStartElement("$addToSet", 3);
			writer.WriteStartElement(metaCollection.GetQualifiedName(), 3);
			foreach (EvdeFen.Sql.SqlColumn sqlColumn in columns)
			{
				EvdeFen.Sql.SqlCriteria crit = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression) new EvdeFen.Sql.SqlGeneralColumn(sqlColumn.GetColumnName()), EvdeFen.Sql.ComparisonType.EQUAL, sqlColumn.GetValueExpr());
				this.WriteCondition(writer, crit);
			}
			writer.CloseElement();
			writer.CloseElement();
		}
	}

	/// <summary>
	/// Builds { drop: table } for the statement's table name.
	/// </summary>
	internal sealed class DropCommand : StatementTranslatorBase
	{
		protected internal DropCommand(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings) : base(connection, settings, new TextBuffer())
		{
		}

		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("drop", 2);
			bsonBuilder.SetValue(this.Table.GetName());
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}
	}

	/// <summary>
	/// Inserts a document given as text. Parameter 0 is the collection name, and parameter 1 is
	/// parsed with ElementNode.Parse and becomes the single document "0".
	/// </summary>
	internal sealed class InsertDocumentCommand : StatementTranslatorBase
	{
		protected internal InsertDocumentCommand(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings) : base(connection, settings, new TextBuffer())
		{
		}

		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("insert", 2);
			EvdeFen.Sql.SqlValueExpression ve1 = Statement.GetParameterList().Get(0);
			bsonBuilder.SetValue(ve1.Evaluate().GetValueAsString(""));
			bsonBuilder.CloseElement();
			bsonBuilder.WriteStartElement("documents", 4);
			bsonBuilder.WriteStartElement("0", 3);
			EvdeFen.Sql.SqlValueExpression ve2 = Statement.GetParameterList().Get(1);
			// If the text does not parse, the parse error is passed on to the caller.
			ElementNode document = ElementNode.Parse(ve2.Evaluate().GetValueAsString(""));
			// BsonDocumentWriter wraps bsonBuilder, so the parsed fields are written inside the
			// open "0" element.
			BsonDocumentWriter jsonBuilder = new BsonDocumentWriter(bsonBuilder);
			jsonBuilder.Serialize(document);
			bsonBuilder.CloseElement();
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}
	}

	/// <summary>
	/// Builds { $eval: &lt;text of parameter 0&gt; }, written with element type 13.
	/// </summary>
	internal sealed class EvalCommand : StatementTranslatorBase
	{
		protected internal EvalCommand(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings) : base(connection, settings, new TextBuffer())
		{
		}

		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("$eval", 13);
			EvdeFen.Sql.SqlValueExpression ve1 = Statement.GetParameterList().Get(0);
			bsonBuilder.SetValue(ve1.Evaluate().GetValueAsString(""));
			bsonBuilder.CloseElement();
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}
	}

	internal sealed class FindCommand : StatementTranslatorBase
	{
		/// <summary>
		/// Replaced in Initialize by the statement's ORDER BY. It stays empty only until then.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> OrderBy = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
		protected internal FindCommand(EvdeFen.Sql.IDataConnection connection, MongoConnectionSettings settings) : base(connection, settings, new TextBuffer())
		{
		}

		/// <summary>
		/// Requires a select statement; any other statement type fails the cast. LIMIT is stored in
		/// ColumnOrdinal and OFFSET in RowOrdinal, which GetHeaderBytes later writes as limit and
		/// skip.
		/// </summary>
		protected internal override void Initialize(EvdeFen.Sql.SqlStatement statement)
		{
			base.Initialize(statement);
			EvdeFen.Sql.SqlSelectStatement ss = (EvdeFen.Sql.SqlSelectStatement)this.Statement;
			this.SetOrderBy(ss.GetOrderBy());
			this.ColumnOrdinal = ss.GetLimit();
			this.RowOrdinal = ss.GetOffset();
		}

		/// <summary>
		/// Builds { find, filter?, sort?, projection, skip?, limit? }. filter and sort are written
		/// only when present, and projection is always written.
		/// </summary>
		protected internal override byte[] GetHeaderBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.WriteStartDocument();
			bsonBuilder.WriteStartElement("find", 2);
			bsonBuilder.SetValue(this.Table.GetName());
			bsonBuilder.CloseElement();
			if (this.Condition != null) {
				bsonBuilder.WriteStartElement("filter", 3);
				this.WriteCondition(bsonBuilder, this.Condition);
				bsonBuilder.CloseElement();
			}
			// Each sort key uses the resolved column name, with 1 for Asc and -1 for any other
			// order.
			if (OrderBy != null && OrderBy.Size() > 0)
			{
				bsonBuilder.WriteStartElement("sort", 3);
				foreach (EvdeFen.Sql.SqlOrderSpec os in this.OrderBy)
				{
					bsonBuilder.WriteStartElement(os.GetResolvedColumnName(), 16);
					if (os.GetOrder() == EvdeFen.Sql.SortOrder.Asc)
					{
						bsonBuilder.SetValue("1");
					}
					else
					{
						bsonBuilder.SetValue("-1");
					}
					bsonBuilder.CloseElement();
				}
				bsonBuilder.CloseElement();
			}
			bsonBuilder.WriteStartElement("projection", 3);
			MongoQueryHelpers.WriteProjection(bsonBuilder, this.BuildColumnEntries(this.Columns));
			bsonBuilder.CloseElement();
			// skip and limit are written only when positive, so 0 means no skip and no limit.
			if(RowOrdinal>0){
				bsonBuilder.WriteStartElement("skip", 16);
				bsonBuilder.SetValue(RowOrdinal+"");
				bsonBuilder.CloseElement();				
			}
			if(ColumnOrdinal>0){
				bsonBuilder.WriteStartElement("limit", 16);
				bsonBuilder.SetValue(ColumnOrdinal+"");
				bsonBuilder.CloseElement();				
			}
			
			bsonBuilder.CloseCurrent();
			byte[] synQueryBytes = bsonBuilder.ToByteArray();
			return synQueryBytes;
		}
		
        private void SetOrderBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy)
        {
            this.OrderBy = orderBy;
        }
		
	}

	/// <summary>
	/// Base for function-style query operators that write themselves into an open BSON element.
	/// Expressions holds the function's arguments in call order.
	/// </summary>
	internal abstract class TextOperator
	{
		protected internal readonly EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> Expressions;

		internal abstract void WriteTo(BsonWriter writer);

		protected internal TextOperator(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> expressions)
		{
			this.Expressions = expressions;
		}
	}

	internal sealed class TextSearchOperator : TextOperator
	{
		public TextSearchOperator(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> expressions) : base(expressions)
		{
		}

		/// <summary>
		/// Writes $text with up to four positional arguments: search, language, caseSensitive and
		/// diacriticSensitive. Missing trailing arguments are omitted and extra ones ignored.
		/// Example: TEXT('coffee', 'en') gives { $text: { $search: "coffee", $language: "en" } }.
		/// </summary>
		internal override void WriteTo(BsonWriter bsonBuilder)
		{
			bsonBuilder.WriteStartElement("$text", 3);
			if (this.Expressions.Size() > 0)
			{
				bsonBuilder.WriteStartElement("$search", 2);
				bsonBuilder.SetValue(this.Expressions.Get(0).Evaluate().GetValueAsString(""));
				bsonBuilder.CloseElement();
			}
			if (this.Expressions.Size() > 1)
			{
				bsonBuilder.WriteStartElement("$language", 2);
				bsonBuilder.SetValue(this.Expressions.Get(1).Evaluate().GetValueAsString(""));
				bsonBuilder.CloseElement();
			}
			if (this.Expressions.Size() > 2)
			{
				bsonBuilder.WriteStartElement("$caseSensitive", 8);
				bsonBuilder.SetValue(this.Expressions.Get(2).Evaluate().GetValueAsString(""));
				bsonBuilder.CloseElement();
			}
			if (this.Expressions.Size() > 3)
			{
				bsonBuilder.WriteStartElement("$diacriticSensitive", 8);
				bsonBuilder.SetValue(this.Expressions.Get(3).Evaluate().GetValueAsString(""));
				bsonBuilder.CloseElement();
			}
			bsonBuilder.CloseElement();
		}
	}

	internal sealed class TextOperatorFactory
	{

		/// <summary>
		/// Only "TEXT", in any case, is recognized. Any other name returns null, which the caller
		/// must handle.
		/// </summary>
		internal static TextOperator Create(string _functionName, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> _arguments)
		{
			if (StringUtil.EqualsIgnoreCase("TEXT", _functionName))
			{
				return new TextSearchOperator(_arguments);
			}
			return null;
		}
	}

	/// <summary>
	/// Base for commands executed as a batch. It holds the shared writer, target database and
	/// table, and per-statement results that are indexed by batch position.
	/// </summary>
	internal abstract class BatchQueryCommand : ITextWriter
	{
		protected internal BsonWriter Writer;
		protected internal readonly EvdeFen.Sql.IDataConnection Connection;
		protected internal readonly MongoConnectionSettings Config;
		protected internal readonly ServerConnection Owner;
		protected internal string Database;
		protected internal EvdeFen.Sql.SqlTable Statement;
		protected internal int[] AffectedRows;
		protected internal System.Exception[] Errors;
		protected internal int BatchSize = 0;

		protected internal BatchQueryCommand(EvdeFen.Sql.IDataConnection connection, ServerConnection owner)
		{
			this.Connection = connection;
			this.Config = owner.GetSettings();
			this.Owner = owner;
		}

		/// <summary>
		/// Writes a "q" element for a key lookup. The condition must be a single comparison with an
		/// _id column on one side and a value expression on the other, in either order. Anything
		/// else throws "not supported". A literal is written as a comparison. A parameter
		/// placeholder is looked up by name in _params, and its original value is sent as a string,
		/// or null if the parameter is absent or has no value.
		/// </summary>
		protected internal void WriteKeyCriteria(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection _params)
		{
			EvdeFen.Sql.SqlConditionNode criteria = statement.GetCriteria();
			if (!(criteria is EvdeFen.Sql.SqlCriteria))
			{
				throw MessageResources.CreateException(null, "The query '{0}' is not supported.", new object[] { statement.ToString() });
			}
			EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)statement.GetCriteria();
			EvdeFen.Sql.SqlValueExpression valueExpr = null;
			EvdeFen.Sql.SqlGeneralColumn col = null;
			if (sqlCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && StringUtil.EqualsIgnoreCase("_id", sqlCriteria.GetResolvedLeftName()) && sqlCriteria.GetRight() is EvdeFen.Sql.SqlValueExpression)
			{
				col = (EvdeFen.Sql.SqlGeneralColumn)sqlCriteria.GetLeft();
				valueExpr = (EvdeFen.Sql.SqlValueExpression)sqlCriteria.GetRight();
			} else if (sqlCriteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn && StringUtil.EqualsIgnoreCase("_id", sqlCriteria.GetResolvedRightName()) && sqlCriteria.GetLeft() is EvdeFen.Sql.SqlValueExpression)
			{
				col = (EvdeFen.Sql.SqlGeneralColumn)sqlCriteria.GetRight();
				valueExpr = (EvdeFen.Sql.SqlValueExpression)sqlCriteria.GetLeft();
			}
			else
			{
				throw MessageResources.CreateException(null, "The query '{0}' is not supported.", new object[] { statement.ToString() });
			}
			this.Writer.WriteStartElement("q", 3);
			// The _id type is resolved through the connection, starting from the column's metadata
			// type, so the column must carry metadata.
			int dataType = MongoQueryHelpers.ResolveColumnType(this.Connection, this.Database, statement.GetTable().GetName(), "_id", col.GetMetadata().GetInfo().GetDataType());
			if (valueExpr.IsEvaluatable())
			{
				MongoQueryHelpers.WriteComparison("_id", EvdeFen.Sql.ComparisonType.EQUAL, valueExpr, dataType, this.Writer);
			}
			else
			{
				EvdeFen.Sql.SqlValue value = EvdeFen.Sql.SqlValue.GetNullValueInstance();
				if (_params != null)
				{
					EvdeFen.Sql.QueryParameter p = DataTypeMapper.FindParameter(_params, valueExpr.GetParameterName());
					if (p != null && p.GetOriginalValue() != null)
					{
						value = new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, p.GetOriginalValue().ToString());
					}
				}
				MongoQueryHelpers.WriteValueCondition("_id", value, dataType, false, this.Writer);
			}
			this.Writer.CloseElement();
		}
		
		/// <summary>
		/// Throws instead of logging: any call aborts with the message, and level is not used.
		/// </summary>
		public void LogError(int level, string message)
		{
			throw new System.Exception(message);
		}

		/// <summary>
		/// Reads the result for one batch position. Index is not range-checked beyond the array's
		/// own bounds.
		/// </summary>
		public int GetBatchAffectedRows(int index)
		{
			int rows = AffectedRows[index];
			return rows;
		}

		public System.Exception GetBatchError(int index)
		{
			System.Exception e = this.Errors[index];
			return e;
		}

		public int GetBatchCount()
		{
			int count = BatchSize;
			return count;
		}

		/// <summary>
		/// Resets the count and drops the writer, so a new Writer must be assigned before the next
		/// batch writes. AffectedRows and Errors are left as they are.
		/// </summary>
		public void ClearBatch()
		{
			BatchSize = 0;
			this.Writer = null;
		}
	}

	/// <summary>
	/// Base for readers that list tables. Context and CollectionName must be set before GetTables.
	/// SchemaName keeps its default unless SetSchemaName is called.
	/// </summary>
	internal abstract class SchemaReader
	{
		protected internal string CollectionName;
		protected internal ServerConnection Context;
		protected internal string SchemaName = "EvdeFen";

		public abstract EvdeFen.Sql.TableInfo[] GetTables();
		
		
		public void SetSchemaName(string database)
		{
			this.SchemaName = database;
		}

		public void SetContext(ServerConnection connection)
		{
			this.Context = connection;
		}

		public void SetCollectionName(string name)
		{
			this.CollectionName = name;
		}

		/// <summary>
		/// "Relational", in any case, selects SqlTableReader. Every other value falls back to
		/// CollectionSchemaReader.
		/// </summary>
		public static SchemaReader Create(string type)
		{
			if (StringUtil.EqualsIgnoreCase("Relational", type))
			{
				return new SqlTableReader();
			}
			else
			{
				return new CollectionSchemaReader();
			}
		}
	}

	internal class CollectionSchemaReader : SchemaReader
	{
		/// <summary>
		/// Static, public and mutable, so these names are shared by every instance and every
		/// TableInfo built here. The static constructor adds the two entries once.
		/// </summary>
		public static ItemList<string> CollectionNames = new ItemList<string>();
		private static PathNode NameField = PathNode.ParseRecord("name", "name");

		static CollectionSchemaReader()
		{
			CollectionSchemaReader.CollectionNames.Add("____INTERNAL_TYPE");
			CollectionSchemaReader.CollectionNames.Add("____SOURCE_COLLECTION");
		}

		/// <summary>
		/// Reads names from system.namespaces with an empty filter. Entries look like
		/// "db.collection". Names ending in ".$_id_" are skipped, and names with the database
		/// prefix have everything up to the first "." removed. Example: for database "shop",
		/// "shop.orders" gives "orders". Errors are logged at level 0 and the names gathered so far
		/// are returned.
		/// </summary>
		private ItemList<string> ReadNamespaceNames(string database)
		{
			string core = "system.namespaces";
			ReadRequest bsonQ = new ReadRequest(database, core, this.Context.GetSettings().SlaveOk);
			ItemList<string> table = new ItemList<string>();
			try
			{
				BsonWriter builder = new BsonWriter(null);
				builder.WriteStartDocument();
				builder.CloseCurrent();
				var synQueryBytes = builder.ToByteArray();
				bsonQ.HeaderBytes = synQueryBytes;
				ChunkedReader bsonC = new ChunkedReader(this.Context, bsonQ, new SingleRootReaderFactory(this.Context.GetSettings(), NameField));
				string dbPref = database + ".";
				while (bsonC.Advance())
				{
					var tabName = (string)bsonC.GetFieldValue(NameField.GetIndex("name"));
					if (tabName.EndsWith(".$_id_")){
						// skip table
					}else if (tabName.StartsWith(dbPref))
					{
						// remove DB Name and add Table Name
						table.Add(NameEquality.Substring(tabName, tabName.IndexOf(".") + 1));
					}
				}
				bsonC.ReleaseAll();
			}
			catch (Exception ex3)
			{
				this.Context.Log(StringUtil.GetMessage(ex3), 0);
			}
			return table;		
		}

		/// <summary>
		/// Runs listCollections against the command collection and pages through cursor.firstBatch,
		/// then cursor.nextBatch. Positions 0 to 3 are ok, code, errmsg and cursor.id; fields2
		/// leaves those four slots empty so that name and type land at 4 and 5. fields.Length - 1
		/// is 3, the position of cursor.id. MaxRows -1 is passed on the request.
		/// </summary>
		private ItemList<string> ReadListedCollectionNames(string database)
		{
			ItemList<string> names = new ItemList<string>();
			ReadRequest bsonQ = new ReadRequest(database, MessageBuilder.CommandCollection, this.Context.GetSettings().SlaveOk);
			bsonQ.HeaderBytes = MessageBuilder.BuildListCollectionsCommand(this.Context.GetSettings().ApiVersion.Major);
			bsonQ.MaxRows = -1;
			try
			{
				PathNode[] fields = PathNode.ParseDotRecords("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
				PathNode firstBatchName = PathNode.ParseRecord("cursor.firstBatch", "cursor.firstBatch");
				PathNode nextBatchName = PathNode.ParseRecord("cursor.nextBatch", "cursor.nextBatch");
				PathNode[] fields2 = PathNode.ParseDotRecords(",,,,name,type", ",,,,name,type");
				ReaderFactory firstBatch = new MultiRootReaderFactory(this.Context.GetSettings(), firstBatchName, fields2, fields);
				ReaderFactory nextBatch = new MultiRootReaderFactory(this.Context.GetSettings(), nextBatchName, fields2, fields);
				IRecordCursor cursor = new KeyPageResultSet(Context, bsonQ, firstBatch, nextBatch, fields.Length - 1);
				while (cursor.Advance())
				{
					// A reply whose ok field is not one is logged with its code and message, and
					// reading continues. Otherwise views are skipped and only the name is kept.
					if (!MetadataProviderBase.HasValueOne(cursor, 0))
					{
						this.Context.Log(MessageResources.Format("Error code: [{0}] - \"{1}\".", new object[]
						{
							cursor.GetFieldValue(1),
							cursor.GetFieldValue(2)
						}), 0);
					}
					else
					{
						string type = (string)cursor.GetFieldValue(5);
						if (!StringUtil.EqualsIgnoreCase("VIEW", type))
						{
							names.Add((string)cursor.GetFieldValue(4));
						}
					}
				}
			}
			catch (Exception ex3)
			{
				this.Context.Log(StringUtil.GetMessage(ex3), 0);
			}
			return names;
		}

		protected internal ItemList<string> ReadNames()
		{
			ItemList<string> text;
			// Servers at or above Version3's major number use listCollections, and older ones use
			// system.namespaces. The CollectionName field is passed as the database argument.
			if (this.Context.GetSettings().ApiVersion.Major >= ServerVersion.Version3.Major)
			{
				text = this.ReadListedCollectionNames(base.CollectionName);
			}else
			{
				text = this.ReadNamespaceNames(base.CollectionName);
			}
			return text;
		}

		/// <summary>
		/// Wraps each name in a TableInfo of type "TABLE", with SchemaName and CollectionName as
		/// its first two parts and the shared CollectionNames list attached. Both readers return a
		/// list, so an empty list gives an empty array.
		/// </summary>
		public override EvdeFen.Sql.TableInfo[] GetTables()
		{
			ItemList<string> names = ReadNames();
			EvdeFen.Sql.TableInfo[] result;
			if (names == null)
			{
				result = new EvdeFen.Sql.TableInfo[0];
			} else
			{
				TableInfo[] tableInfos = new TableInfo[names.Count()];
				for (int i = 0; i < names.Count(); i++)
				{
					string tableName = names.Get(i);
					TableInfo tableInfo = new TableInfo(this.SchemaName, base.CollectionName, tableName, "TABLE", null, null, false, CollectionNames);
					tableInfos[i] = tableInfo;
				}
				result = tableInfos;
			}
			return result;
		}
	}

}

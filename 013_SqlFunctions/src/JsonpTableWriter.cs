/*
 * Writes rows as a JSONP call whose payload has a data array of value arrays, plus arrays of
 * column names and column types. OnFinish writes the callback name and "({"data":[" and loads the
 * columns from the aliases. HandleChange then appends one array per row, and OnStart closes the
 * data array and writes the names and types. The output is therefore well formed only when
 * OnFinish runs before the rows and OnStart runs after them. OnData wraps the base error output in
 * the callback.
 */
using System;

namespace SqlFunctions
{
	internal sealed class JsonpTableWriter : JsonResponseWriter, IResponseHandler, IEventListener
	{
		public MirorelItem Parameters = null;
		private bool hasWildcard = false;
		private ObjectList columnNames = new ObjectList();
		private PropertyMap columnTypes = new PropertyMap();
		private bool isFirstRow = true;
		public override void HandleChange(RequestContext context, MirorelItem item)
		{
			if (!isFirstRow){base.Output.Write(",");}
			base.Output.Write("[");
			// With a "*" alias, each entry from ResolveAllValues that is not yet listed becomes a
			// column, so the columns can grow as rows arrive. Without aliases, no columns exist
			// and each row is written as "[]".
			if (hasWildcard)
			{
				ObjectList values = item.ResolveAllValues(null, false);
				for (int index = 0; index < values.GetCount(); index++)
				{
					if (!columnNames.Contains(values.GetItem(index))){columnNames.Add(values.GetItem(index));}
				}
			}
			bool first = true;
			for (int index = 0; index < columnNames.GetCount(); index++)
			{
				// A column is written when nothing is selected, when it is selected by name, or
				// when "*" is selected. OnStart uses the same test, so names and types line up
				// with the row values.
				bool selected = selectedColumns.GetCount() <= 0 || selectedColumns.ContainsKey(columnNames.GetItem(index)) || selectedColumns.ContainsKey("*");
				if (!selected){continue;}
				if (!first){base.Output.Write(",");}
				else{first = false;}
				base.Output.Write("\"");
				base.Output.Write(EscapeJson(item.GetAttribute((string)columnNames.GetItem(index))));
				base.Output.Write("\"");
			}
			base.Output.Write("]");
			isFirstRow = false;
			Flush(context);
		}
		public override void OnFinish(RequestContext context)
		{
			context.PeekItem().SetAttr("jsonp", "true");
			base.OnFinish(context);
			LoadColumns();
			base.Output.Write(context.Settings.JsonpCallback);
			base.Output.Write("({\"data\":[");
		}
		public override void OnStart(RequestContext context)
		{
			base.Output.Write("],");
			base.Output.Write("\"columnnames\":[");
			bool first = true;
			for (int index = 0; index < columnNames.GetCount(); index++)
			{
				bool selected = selectedColumns.GetCount() <= 0 || selectedColumns.ContainsKey(columnNames.GetItem(index)) || selectedColumns.ContainsKey("*");
				if (!selected){continue;}
				if (!first){base.Output.Write(",");}
				else{first = false;}
				base.Output.Write("\"");
				// The column's alias is used when it is not empty; otherwise the raw column name
				// is used.
				base.Output.Write(EscapeJson(Utilities.FirstNonEmpty(GetColumnAlias(columnNames.GetItem(index).ToString()).ToString(), columnNames.GetItem(index).ToString())));
				base.Output.Write("\"");
			}
			base.Output.Write("],\"columntypes\":[");
			first = true;
			for (int index = 0; index < columnNames.GetCount(); index++)
			{
				bool selected = selectedColumns.GetCount() <= 0 || selectedColumns.ContainsKey(columnNames.GetItem(index)) || selectedColumns.ContainsKey("*");
				if (!selected){continue;}
				if (!first){base.Output.Write(",");}
				else{first = false;}
				// A column whose alias gives no format is typed "string".
				string type = "string";
				string column = (string)columnNames.GetItem(index);
				if (columnTypes.ContainsKey(column)){type = (string)columnTypes.GetValue(column);}
				base.Output.Write("\"");
				base.Output.Write(EscapeJson(type));
				base.Output.Write("\"");
			}
			base.Output.Write("]})");
			Flush(context);
		}
		public override void OnData(RequestContext context, DetailedException error)
		{
			base.Output.Write(context.Settings.JsonpCallback);
			base.Output.Write("(");
			base.OnData(context, error);
			base.Output.Write(")");
			Flush(context);
		}
		private void LoadColumns()
		{
			// Keys are taken in the order of columnAliases. A "*" key only sets hasWildcard and
			// never becomes a column. An alias with a Format records that format as the column's
			// type.
			if (this.columnAliases == null){return;}
			IObjectHolder keys = this.columnAliases.GetKeys();
			while (keys.IsDirty())
			{
				string column = keys.GetObject().ToString();
				if (column.Equals("*")){this.hasWildcard = true;}
				else
				{
					this.columnNames.Add(column);
					ResponseWriterBase.ColumnAlias alias = (ResponseWriterBase.ColumnAlias)this.columnAliases.GetValue(column);
					if (!Utilities.IsNullOrEmpty(alias.Format)){this.columnTypes.ReplaceValue(column, alias.Format);}
				}
			}
		}
	}
}

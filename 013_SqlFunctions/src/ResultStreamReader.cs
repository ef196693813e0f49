/*
 * Feeds raw JSON text into a JsonResponseParser that is set up to flatten the response and repeat
 * over the rowtype, rowset, chunks and chunkHeaders arrays. Each repeated item is routed to the
 * matching IResultSink call: column descriptions go to AddColumn, rowset entries to AddRowIfAny,
 * chunk entries to AddChunk and chunk headers to SetHeaders. Finish closes parsing and passes any
 * result URL on as the async query id.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ResultStreamReader : IJsonSink
	{
		private IResultSink sink;

		private ISchemaEditor schemaEditor;

		private JsonResponseParser parser;

		private PropertyMap propertyMap;

		private ItemList<string> repeatPaths;

		private PropertyMap nameMap;

		public ResultStreamReader(ISchemaEditor editor, IResultSink resultSink)
		{
			schemaEditor = editor;
			sink = resultSink;
			propertyMap = new PropertyMap();
			repeatPaths = new ItemList<string>();
			nameMap = new PropertyMap();
			repeatPaths.Add("/json/data/rowtype");
			repeatPaths.Add("/json/data/rowset");
			repeatPaths.Add("/json/data/chunks");
			repeatPaths.Add("/json/data/chunkHeaders");
			propertyMap.ReplaceValue("/json/data/qrmk", "chunkheader:qrmk");
			parser = new JsonResponseParser(schemaEditor);
			parser.SetFlushTarget(this);
			parser.InitializePaths(repeatPaths);
			parser.SetFlattened(true);
			parser.SetPropertyMap(propertyMap);
			parser.SetNameMap(nameMap);
		}

		public void PushText(string text)
		{
			parser.SetRoot(text);
		}

		public void PushChars(char[] buffer, int offset, int count)
		{
			parser.ProcessChars(buffer, offset, count);
		}

		public void Finish()
		{
			// The sink hears of a result URL only when one was found. A caller that cleared its id
			// beforehand therefore sees it stay empty when the response was final.
			parser.Reset();
			string url = parser.GetResultUrl();
			bool empty = Utilities.IsNullOrEmpty(url);
			if (!empty)
			{
				sink.SetAsyncQueryId(url);
			}
		}

		public void DispatchByRepeatPath(ISchemaEditor editor)
		{
			// The repeat path may sit at the top level or under the rowset, chunks or chunkheaders
			// prefix, and the locations are checked in that order. A row with no recognised path
			// is ignored.
			ResultRow row = editor.GetInputItem();
			string repeatPath = null;
			bool flag = row.uT("_repeatpath") == null;
			if (!flag)
			{
				repeatPath = row.uT("_repeatpath");
			}
			else
			{
				flag = row.uT("rowset._repeatpath") == null;
				if (!flag)
				{
					repeatPath = row.uT("rowset._repeatpath");
				}
				else
				{
					flag = row.uT("chunks._repeatpath") == null;
					if (!flag)
					{
						repeatPath = row.uT("chunks._repeatpath");
					}
					else
					{
						flag = row.uT("chunkheaders._repeatpath") == null;
						if (!flag)
						{
							repeatPath = row.uT("chunkheaders._repeatpath");
						}
					}
				}
			}
			flag = !Utilities.EqualsIgnoreCase(repeatPath, "/json/data/rowtype");
			if (!flag)
			{
				AddColumnInfo(row);
			}
			else
			{
				flag = !Utilities.EqualsIgnoreCase(repeatPath, "/json/data/rowset");
				if (!flag)
				{
					AddRowset(row);
				}
				else
				{
					flag = !Utilities.EqualsIgnoreCase(repeatPath, "/json/data/chunks");
					if (!flag)
					{
						AddChunkInfo(row);
					}
					else
					{
						flag = !Utilities.EqualsIgnoreCase(repeatPath, "/json/data/chunkHeaders");
						if (!flag)
						{
							AddChunkHeaders(row);
						}
					}
				}
			}
		}

		private void AddColumnInfo(ResultRow row)
		{
			((RssItem)(object)row).SetUseEncoding(false);
			sink.AddColumn(RestRequestHandler.ParseColumnInfo(row));
		}

		private void AddRowset(ResultRow row)
		{
			// Values are collected by position up to the reported count. They are forwarded only
			// when one of the row's names is exactly "rowset", so an item without that field
			// produces no row.
			int count = row.uF("rowset");
			ObjectList values = new ObjectList();
			values.Truncate(count);
			int index = 0;
			while (index < count)
			{
				values.SetAt(index, row.TX("rowset", index));
				index++;
			}
			bool found = false;
			string[] names = row.dl();
			bool flag;
			index = 0;
			while (index < names.Length)
			{
				flag = !names[index].Equals("rowset");
				if (!flag)
				{
					found = true;
					break;
				}
				index++;
			}
			flag = !found;
			if (!flag)
			{
				sink.AddRowIfAny(values);
			}
		}

		private void AddChunkInfo(ResultRow row)
		{
			// A null result from chunk parsing is skipped.
			ChunkInfo chunk = RestRequestHandler.ParseChunkInfo(row);
			bool empty = chunk == null;
			if (!empty)
			{
				sink.AddChunk(chunk);
			}
		}

		private void AddChunkHeaders(ResultRow row)
		{
			// Only headers whose names start with x-amz or x-ms and whose values are non-empty are
			// kept. The sink is called even when none qualify, and then receives an empty table.
			TypedHashtable<string, string> headers = new TypedHashtable<string, string>();
			string[] names = row.dl();
			int index = 0;
			while (index < names.Length)
			{
				string name = names[index];
				string value;
				bool flag = !Utilities.StartsWithOption(name, "x-amz", true) && !Utilities.StartsWithOption(name, "x-ms", true);
				if (!flag)
				{
					value = row.uT(name);
					flag = Utilities.IsNullOrEmpty(value);
					if (!flag)
					{
						headers.SetItem(name, value);
					}
				}
				index++;
			}
			sink.SetHeaders(headers);
		}
	}
}

using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	internal class JsonEntryWriter : AtomFeedWriter2
	{
		// variable declarations
		private int writtenCount = 0;

		// Name of the entity type
		private string entityTypeName = null;
		// This can uniquely identifies an item in the collection
		private string entityUri = null;
		// Set once an error has been reported
		private bool errorReported = false;

		// constructors
		public JsonEntryWriter() { }

		public static string MetadataPropertyName = "__metadata";
		public static string UriPropertyName = "uri";
		public static string TypePropertyName = "type";


		// member function overriden to set up the entity type name and uri
		public override void OnFinish(RequestContext context)
		{
			base.OnFinish(context);
			this.entityTypeName = this.SchemaNamespace + "." + this.ResourceName; // Name of the entity-type hacked as the collection name
			this.entityUri = this.BaseUri + this.ResourceTitle;

		}

		// property overriden to allow writing the entries
		protected internal override bool CanWriteEntries()
		{
			bool result = true;
			return result;
		}

		// member function overriden to remember that an error was reported
		protected internal override void OnUnhandledError(RequestContext context, DetailedException error)
		{
			base.OnUnhandledError(context, error);
			this.errorReported = true;
		}

		// member function overriden to send callback wrapper, open array bracket for collection etc.
		protected internal override void WriteFeedHeader(RequestContext context, MirorelItem item)
		{
			string callback = this.GetCallbackName();
			bool flag = MelmeTroUtils.IsEmpty(callback);

			if (!flag)
			{
				this.Output.Append(callback).Append("(");
			}

			if (this.Version >= FeedWriterBase.Version3)
			{
				if (this.Version >= FeedWriterBase.Version4)
				{
					this.Output.Append("{\"@odata.context\":\"");
				}
				else
				{
					this.Output.Append("{\"odata.metadata\":\"");
				}
				this.Output.Append(this.BaseUri).Append("$metadata#").Append(Utilities.EncodeUrlQuotes(this.ResourceTitle)).Append("\",");

				String retcount = "";
				String retVal = base.Query.TryGetAttr("odata:return_count", true);
				if (this.Version < FeedWriterBase.Version4)
				{
					String count = base.Query.TryGetAttr("odata:inlinecount", true);
					if (Utilities.EqualsInvariant(count, "allpages"))
					{
						retcount = "\"odata.count\":" + (retVal == null ? "0" : retVal) + ",";
					}
				}
				else
				{
					if (Utilities.ParseBoolStrict(base.Query.TryGetAttr("odata:count", true), false) || !Utilities.IsNullOrEmpty(base.Query.TryGetAttr("odata:return_count", false)))
					{
						retcount = "\"@odata.count\":" + (retVal == null ? "0" : retVal) + ",";
					}
				}
				if (!Utilities.IsNullOrEmpty(retcount))
				{
					this.Output.Append(retcount);
				}

				this.Output.Append("\"value\":[");
			}
			else
			{
				if (this.Version == FeedWriterBase.Version1)
				{
					this.Output.Append("{\r\n");
					this.Output.Append("");
				}
				else
				{
					this.Output.Append("{\r\n");
					this.Output.Append("");
					this.Output.Append("\"results\": ");

				}
				this.Output.Append("[");

			}
		}

		// member function to write the collection record. The buffer is flushed every 150 records
		protected internal override void WriteEntry(RequestContext context, MirorelItem item)
		{
			this.RowCounter++;
			this.WriteKeyPredicate(item);

			if (this.FormatAsEntry == true)
			{
				string callback = this.GetCallbackName();
				if (!MelmeTroUtils.IsEmpty(callback))
				{
					this.Output.Append(callback).Append("(");
				}

			}
			if (this.writtenCount > 0)
			{
				this.Output.Append(", ");
			}
			this.Output.Append("{");

			if (this.FormatAsEntry == true)
			{
				if (this.Version >= FeedWriterBase.Version3)
				{
					if (this.Version >= FeedWriterBase.Version4)
					{
						this.Output.Append("\"@odata.context\":\"").Append(this.BaseUri).Append("$metadata#").Append(Utilities.EncodeUrlQuotes(this.ResourceTitle)).Append("/$entity\"");
					}
					else
					{
						this.Output.Append("\"odata.metadata\":\"").Append(this.BaseUri).Append("$metadata#").Append(Utilities.EncodeUrlQuotes(this.ResourceTitle)).Append("/@Element\"");
					}
					this.WriteSeparator();
				}
				else
				{
					this.Output.Append("");
				}
			}

			// Verbose JSON responses carry a __metadata block
			if (this.Version < FeedWriterBase.Version3)
			{
				this.WriteMetadata(this.entityUri, this.entityTypeName, ""); // __metadata.uri and __metadata.type
			}

			MirorelItem outputItem = context.PeekItem();
			// Its ok to do an index loop as 
			// (a) the list of generated relationships is not empty and 
			// (b) the list of relationships will not change during a query
			for (int i = 1; i <= item.CountAttr("relationship:name"); i++)
			{
				string relationshipName = item.GetAttrIndexed("relationship:name", i);
				string propertyKey = Utilities.ToLowerInvariantCulture(relationshipName);
				string relatedTable = item.GetAttrIndexed("relationship:table", i);
				string relationshipType = item.GetAttrIndexed("relationship:type", i);

				ObjectList navigationProperties = outputItem.ResolveValues(propertyKey + ":*"); // get all the navigation properties we've discovered
				if (navigationProperties.GetCount() <= 0)
				{
					continue; // nothing to return for this navigation property
				}

				// specific navigation properties requested (note this is relatively inefficient)
				TypedList<string> requestedProperties = (TypedList<string>)this.ExpandedColumns.Get(propertyKey);

				int rowCount = Utilities.ParseIntOrDefault(item.GetAttribute(propertyKey + "_count"), 0);
				if (Utilities.ParseInt(relationshipType) == 1)
				{
					// This can be returned as an object without an array
					rowCount = 1;
				}
				if (this.Version < FeedWriterBase.Version3)
				{
					this.WriteSeparator();
				}

				this.Output.Append("\"").Append(relationshipName).Append("\": ");
				bool allNull = true;

				// build fields+template from @relationship.foo_table.bar: {key: 1234567} (note this is used only as a template, for expansion, to do fill-down)
				TextBuilder rows = new TextBuilder();
				// these arrays map out the column value/type/current_value associated with a navigation property
				string[] columnNames = new string[navigationProperties.GetCount()];
				string[] columnFields = new string[navigationProperties.GetCount()];
				string[] columnTypes = new string[navigationProperties.GetCount()];
				for (int j = 0; j < navigationProperties.GetCount(); j++)
				{
					String par = navigationProperties.GetItem(j).ToString();
					if ((requestedProperties != null) && (!requestedProperties.Contains(par))) // skip ones we don't need
					{
						continue;
					}
					if (!par.StartsWith(propertyKey + ":"))
					{
						continue;
					}
					columnNames[j] = par;
					columnFields[j] = outputItem.TryGetAttr(par, true);
					columnTypes[j] = outputItem.GetAttribute(propertyKey + "_" + StringSlicer.SubstringFrom(par, propertyKey.Length + 1) + "_type");
				}

				// write one object per row of the navigation property
				for (int i2 = 0; i2 < rowCount; i2++)
				{
					rows.Append("{");
					if (this.Version < FeedWriterBase.Version3)
					{
						string keyValue = item.GetAttrIndexed(propertyKey + "_key", i2 + 1);
						if (!Utilities.IsNullOrEmpty(keyValue))
						{
							if (Utilities.EqualsIgnoreCase(item.GetAttrIndexed(propertyKey + "_key_type", i2 + 1), "string"))
							{
								keyValue = "'" + keyValue + "'";
							}
							keyValue = "(" + keyValue + ")";
						}
						this.WriteMetadataTo(this.BaseUri + relatedTable, this.SchemaNamespace + "." + relatedTable, keyValue, rows);
						this.AppendSeparator(rows);
					}

					bool separatorNeeded = false;
					// Write all elements of a complex type inline
					for (int j = 0; j < navigationProperties.GetCount(); j++)
					{
						if (null != columnNames[j])
						{
							string rowValue = item.GetAttribute(columnNames[j] + "_" + i2); // get value for nth row
							if (allNull && !Utilities.IsNullOrEmpty(rowValue))
							{
								allNull = false;
							}
							if (separatorNeeded)
							{
								this.AppendSeparator(rows);
							}
							this.WriteValue(columnFields[j], columnTypes[j], rowValue, rows);
							separatorNeeded = true;
						}
					}
					rows.Append("}");
					// if more than one row, need commas before every record other than first
					if (i2 < rowCount - 1)
					{
						this.AppendSeparator(rows);
					}
				}
				if (allNull)
				{
					// all the fields end up being null
					if (Utilities.ParseInt(relationshipType) == 0)
					{
						this.Output.Append("[]");
					}
					else
					{
						this.Output.Append("null");
					}
				}
				else
				{
					if (Utilities.ParseInt(relationshipType) == 0)
					{
						this.Output.Append("[").Append(rows).Append("]");
					}
					else
					{
						// a single row rather than an array
						this.Output.Append(rows);
					}
				}
				if (this.Version > FeedWriterBase.Version2)
				{
					this.WriteSeparator();
				}
			}

			// Is this entity expanded
			bool expanded = false;
			IObjectHolder columnIterator;
			if (this.ProjectAll)
			{
				columnIterator = item.ResolveAllValues(null, false).CreateIterator();
			}
			else
			{
				columnIterator = this.ColumnMappings.GetKeys();
			}
			while (columnIterator.IsDirty())
			{
				string columnName = (string)columnIterator.GetObject();
				AtomFeedWriter2.PropertyMapping mapping = this.GetMappingOrEmpty(columnName);
				string propertyKey = Utilities.ToLowerInvariantCulture(mapping.Alias);
				if (this.SelectedColumns.GetCount() > 0 && !this.SelectedColumns.ContainsKey("*") && !this.SelectedColumns.ContainsKey(propertyKey))
				{
					continue; // skip ones we don't need
				}
				ObjectList values = item.FindValues(columnName, true);
				if (null == values)
				{
					values = item.FindValues(propertyKey, true);
				}
				if (this.Version < FeedWriterBase.Version3 || expanded)
				{
					this.WriteSeparator();
				}
				string typeName = mapping.TypeName;
				if (!this.ProjectAll)
				{
					columnName = mapping.Alias;
				}
				this.WriteProperty(columnName, typeName, values == null ? null : (string)values.GetAt(0));
				expanded = true;
			}
			if (!expanded)
			{
				this.TrimTrailingSeparator(this.Output);
			}
			if (this.FormatAsEntry == true && this.Version <= FeedWriterBase.Version2)
			{
				this.Output.Append("}");
			}
			this.Output.Append("}");

			this.EntryCount++;
			if (this.EntryCount > 150)
			{
				this.FlushBuffer(context);
				this.EntryCount = 0;

			}
			this.writtenCount++;
		}

		// member function overriden to close the wrapping opening under WriteFeedHeader and finish the client call.
		protected internal override void WriteFeedFooter(RequestContext context)
		{
			if (this.errorReported == true)
			{
				return;
			}

			if (!this.FormatAsEntry)
			{

				if (this.Version >= FeedWriterBase.Version3)
				{
					string nextlink = GetNextPageLink(context);
					if (MelmeTroUtils.IsEmpty(nextlink))
					{
						this.Output.Append("]}"); // End of the collection
					}
					else
					{
						this.Output.Append("],\r\n"); // End of the collection
						if (this.Version >= FeedWriterBase.Version4)
						{
							this.Output.Append("\"@odata.nextLink\":\"");
						}
						else
						{
							this.Output.Append("\"odata.nextLink\":\"");
						}

						this.Output.Append(nextlink).Append("\"\r\n}");
					}
				}
				else
				{
					this.Output.Append("\r\n]"); // End of the collection
					if (this.Version == FeedWriterBase.Version1)
					{
						this.Output.Append("}");
					}
					else
					{
						String nextlink = context.PeekItem().GetAttribute("odata:nexturl");
						if (MelmeTroUtils.IsEmpty(nextlink))
						{
							nextlink = GetNextPageLink(context);
						}
						if (!MelmeTroUtils.IsEmpty(nextlink))
						{
							this.Output.Append(",\r\n\"__next\": \"").Append(nextlink).Append("\"");
						}
						String count = base.Query.TryGetAttr("odata:count", true);
						if (MelmeTroUtils.IsEmpty(count))
						{
							count = base.Query.TryGetAttr("odata:return_count", true);
						}
						if (!MelmeTroUtils.IsEmpty(count))
						{
							this.Output.Append(",\r\n\"__count\": \"").Append(count).Append("\"");
						}
						this.Output.Append("\r\n}\r\n");
						this.Output.Append("}");
					}
				}
			}

			// Send the closing function wrapper if this is JSON-P
			string callback = this.GetCallbackName();
			if (!MelmeTroUtils.IsEmpty(callback))
			{
				this.Output.Append(");");
			}

			this.FlushBuffer(context);
		}

		// JSON-P callback name, used only when it is a JavaScript identifier or dotted identifier path
		private string GetCallbackName()
		{
			string callback = base.Query.TryGetAttr("odata:callback", true);
			if (!MelmeTroUtils.IsEmpty(callback) && !Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
			{
				return null;
			}
			return callback;
		}

		private void WriteMetadata(string uri, string typeName, string keyPredicate)
		{
			this.WriteMetadataTo(uri, typeName, keyPredicate, this.Output);
		}

		private void WriteMetadataTo(string uri, string typeName, string keyPredicate, TextBuilder builder)
		{
			builder.Append("\r\n\"").Append(MetadataPropertyName).Append("\": {\r\n");

			// Craft optional uri element
			if (uri != null)
			{
				if (Utilities.IsNullOrEmpty(keyPredicate))
				{
					keyPredicate = KeySuffix.ToString();
				}
				builder.Append("\"").Append(UriPropertyName).Append("\": \"").Append(uri).Append(keyPredicate).Append("\"");
			}

			if (typeName != null)
			{
				if (uri != null)
				{
					this.AppendSeparator(builder);
				}
				builder.Append("\"").Append(TypePropertyName).Append("\": \"").Append(typeName).Append("\"\r\n");
			}
			builder.Append("}");
		}

		private void TrimTrailingSeparator(TextBuilder builder)
		{
			if (Utilities.EqualsInvariant(", ", StringSlicer.TailFrom(builder, builder.GetLength() - ", ".Length)))
			{
				builder.Delete(builder.GetLength() - ", ".Length, builder.GetLength());
			}
		}
	}
}

/*
 * Writes JSON output for a collection result. OnFinish builds on the entry writer's setup: it
 * switches off single-entry formatting, renames the resource title to a Collection(...Output)
 * type, and rebuilds the column mappings from the output schema's columns. OnStart produces a body
 * only when there is something to describe. Otherwise it marks the response as 204 No Content.
 */
using System;

namespace SqlFunctions
{
	internal sealed class JsonCollectionWriter : JsonEntryWriter
	{
		public override void OnFinish(RequestContext context)
		{
			base.OnFinish(context);
			this.FormatAsEntry = false;
			this.ResourceTitle = "Collection(" + this.SchemaNamespace + "." + this.ResourceName + "Output)";

			// list of referenced complex entities
			if (this.OutputSchema != null && this.OutputSchema.Columns != null)
			{
				// to store the complex type elements, if they exist
				this.ColumnMappings.Clear();

				int index;
				for (index = 0; index < this.OutputSchema.Columns.GetCount(); index++)
				{
					TemplateOptions column = (TemplateOptions)this.OutputSchema.Columns.GetItem(index);
					string columnName, alias;
					columnName = column.separator;
					alias = column.key;
					if (Utilities.IsNullOrEmpty(alias))
					{
						alias = column.separator;
					}
					string typeName;
					typeName = column.name;
					this.ColumnMappings.Put(columnName.ToLower(), new AtomFeedWriter2.PropertyMapping(alias, typeName)); // all lower case storage of complex type column/name cross-reference
				}
			}
		}

		public override void OnStart(RequestContext context)
		{
			// Skips the base start and sets 204 only when metadata is not applied, a schema
			// exists, its column list is null or empty, and no rows were counted.
			if (this.MetadataApplied ||
					this.OutputSchema == null ||
					(this.OutputSchema.Columns != null && this.OutputSchema.Columns.GetCount() != 0) ||
					this.RowCounter > 0)
			{
				base.OnStart(context);
			}
			else
			{
				MirorelItem response = context.GetItem("_response");
				if (null != response)
				{
					response.SetAttr("statuscode", "" + 204);
				}
			}
		}

		/// <summary>
		/// A failure maps to 400 and anything else to 200. Nothing is set when the request has no
		/// _response item.
		/// </summary>
		protected internal override void SetResponseStatus(RequestContext context, bool failed)
		{
			MirorelItem response = context.GetItem("_response");
				if (null != response)
				{
					if (failed)
					{
						response.SetAttr("statuscode", "400");
					}
					else
					{
						response.SetAttr("statuscode", "200");

					}
				}
		}


	}
}

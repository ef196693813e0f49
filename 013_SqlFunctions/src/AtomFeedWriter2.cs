/*
 * Writes the rows of a query result as an OData Atom/XML document, either as a feed of entries or
 * as one standalone entry when FormatAsEntry is set. OnFinish reads the request attributes in
 * Query into ColumnMappings, SelectedColumns, ExpandedColumns, keyColumns and TopLimit.
 * HandleChange then turns each row into an entry through WriteEntry, BuildEntry,
 * WriteKeyPredicate, WriteProperty and FormatValue. OnStart and WriteFeedFooter close the output
 * and flush it. KeySuffix, SelectClause and entryBuilder are rebuilt for each row. The HTTP status
 * is set once, on the first flush or error, as tracked by MetadataApplied.
 */
namespace SqlFunctions
{
	using System;
	using System.Data;

    /// <summary>
    /// OData handler for Atom/XML.
    /// </summary>
	internal class AtomFeedWriter2 : FeedWriterBase {
        
        /// <summary>
        /// Generate appropriate beginning of file element.
        /// </summary>
		public override void OnStart(RequestContext context)
		{
            // BeginFeed sets bjp, so the header is written at most once. In single-entry mode
            // (FormatAsEntry) no feed header is written at all.
            bool headerWritten = bjp || FormatAsEntry;
			if (!(headerWritten))
			{
				BeginFeed(context, null);
			}
			
			// This runs after the header check, so a result with no rows still gets a header
			// before WriteFeedFooter writes the closing output.
			this.WriteFeedFooter(context);
		}

        /// <summary>
        /// Prepare for next request.
        /// </summary>
		public override void OnFinish(RequestContext context)
		{
            // The base class runs first. Everything after it reads Query and fills the maps and
            // key list that WriteFeedHeader, BuildEntry and SetResponseStatus read later, so this
            // must run before rows are written.
            base.OnFinish(context);
			
			ScriptNode2 scriptNode;
			string opName;
			int rscIndex;
			string catalog;
			string[] parts;
			int index;
			string[] fields;
			string columnName, columnType, alias, list, selectName, relationName;
			TypedList<string> expandList;
			TemplateOptions column;
			int keyCount;
			string keyName;
			
			if (MelmeTroUtils.ContainsText("FormatAsEntry", context.bol))
			{
			    FormatAsEntry = true;
			}
			
			//Parameter map.
			if (Query == null)
			{
			    // Query falls back to the context's top item, so the rest of the method can
			    // dereference it.
			    Query = context.PeekItem();
			}

			//Get operation name by trigger, query, or table name.
			requestMethod = Query.GetAttribute("");
			
			// bjr comes from the ScriptNode2 that context.bol.g.r() returns when context.bol.g.V()
			// is positive. Otherwise it comes from context.bol.q, looked up by the _opname
			// attribute. It stays unchanged when neither source yields a value.
			if (context.bol.g.V() > 0)
			{			
				scriptNode = (ScriptNode2)context.bol.g.r();
				if (scriptNode != null)
				{
					bjr = scriptNode.GetInfo();
				}
			}
			else
			{
				opName = Query.TryGetAttr("_opname", false);
				if (opName != null)
				{
					bjr = (EntityDefinition)context.bol.q.p(opName);
				}
			}
			
			// BaseUri and ResourceTitle are taken only when odata:title is present; otherwise they
			// keep their empty defaults.
			if (Query != null && Query.GetAttribute("odata:title") != null)
			{
				ResourceTitle = Query.GetAttribute("odata:title");
				BaseUri = Query.GetAttribute("odata:link");
   
                //Trim out the unique name of the RSD.
                if (BaseUri == null)
                {
                	BaseUri = "";
                }
				// rscIndex + 4 points just past the four characters of ".rsc". A URI without that
				// suffix is left as it is.
				rscIndex = BaseUri.IndexOf(".rsc");
				if (rscIndex > -1)
				{
					BaseUri = StringSlicer.g(BaseUri, 0, rscIndex + 4) + "/";
   				}
				catalog = RestrictFilter.ExtractPathKey(NullProviderFactory.Create());
				
				// A non-empty catalog is appended as "@catalog/". For example, "svc/x.rsc/" with
				// catalog Main becomes "svc/x.rsc/@Main/".
				if (!(Utilities.IsNullOrEmpty(catalog)))
				{
					BaseUri = BaseUri + "@" + catalog + "/";
				}
			}
			
			//In case Atom/XML metadata is directly requested, generate response header.
			if (FormatAsEntry && entryAttributes != null)
			{
				// BuildEntry places these attributes inside the opening entry element, so a
				// standalone entry carries the namespace declarations that the feed element
				// supplies in feed mode.
				entryAttributes.uS(" xml:base=\"").uS(U()).uS("\"");
				entryAttributes.uS(" xmlns=\"http://www.w3.org/2005/Atom\"");
				entryAttributes.uS(" xmlns:m=\"").uS(f()).uS("\"");
				entryAttributes.uS(" xmlns:info=\"http://ns.vendor.example/ns?Ops/v2/\"");
				entryAttributes.uS(" xmlns:mirorel=\"").uS(MelmeTroUtils.XmlEscape(BaseUri)).uS("\"");
			}
				
			//Get column_name@type@alias entries.
			if (!(Utilities.IsNullOrEmpty(Query.GetAttribute("priv:columninfo"))))
			{
				// Each comma-separated item has the form name@type@alias. For example,
				// "cust_id@int@" is stored under key "cust_id" with alias cust_id, because an
				// empty alias falls back to the name, and type int. Keys are lower-cased, so
				// lookups through GetColumnName and GetColumnType need lower-case names.
				parts = Utilities.SplitString(Query.GetAttribute("priv:columninfo"), ",");
				for (index = 0 ; index < parts.Length ; index++)
				{
					fields = Utilities.SplitString(parts[index], "@");
					columnName = fields[0];
					columnType = fields[1];
					alias = fields[2];
					if (Utilities.IsNullOrEmpty(alias))
					{
						alias = columnName;
					}
					
					ColumnMappings.ReplaceValue(columnName.ToLower(), new AtomFeedWriter2.PropertyMapping(alias, columnType));
				}
			}
			
			//Correspinding to select statement.
			list = Query.TryGetAttr("odata:select", true);
			if (!(MelmeTroUtils.IsEmpty(list)))
			{
				parts = Utilities.SplitComma(list, true);
				for (index = 0 ; index < parts.Length ; index++)
				{
					// Each select term is stored under its lower-cased alias. Selecting "cust_id"
					// maps through ColumnMappings to alias CustomerID. Selecting "CustomerID" is
					// not a mapping key, so the raw text is kept. Both become key "customerid",
					// which is what BuildEntry compares against.
					selectName = GetColumnName(parts[index].ToLower());
					if (MelmeTroUtils.IsEmpty(selectName))
					{
						selectName = parts[index];
					}
					
					this.SelectedColumns.ReplaceValue(selectName.ToLower(), parts[index]);
				}
			}
			
			//Expansion within select statement.
			list = Query.TryGetAttr("odata:expand_select", true);
			if (!(MelmeTroUtils.IsEmpty(list)))
			{
				parts = Utilities.SplitComma(list, true);
				for (index = 0 ; index < parts.Length ; index++)
				{
					// Entries have the form relation:column and are grouped by the text before the
					// first colon. Each list keeps the whole entry text. For example,
					// "orders:total" and "orders:date" both go into the list for "orders", and
					// BuildEntry matches related column keys against that list.
					relationName = parts[index].Substring(0, parts[index].IndexOf(':'));
					if (!(this.ExpandedColumns.ContainsKey(relationName)))
					{
						this.ExpandedColumns.ReplaceValue(relationName, new TypedList<string>());
					}
					
					expandList = (TypedList<string>)this.ExpandedColumns.GetValue(relationName);
					expandList.Add(parts[index]);
				}
			}			
			
			// ProjectAll can be true only when no select list was given. When bjr exists and
			// ProjectAll is false, mappings and key flags come from bjr.s and replace same-named
			// entries from priv:columninfo. Otherwise the keys come from the odata:key attributes,
			// counted from 1.
			ProjectAll = this.SelectedColumns.GetCount() <= 0 && FeedWriterBase.A(bjr);
			if (bjr != null && !(ProjectAll))
			{
				for (index = 0 ; index < bjr.s.m() ; index++)
				{
					// Each TemplateOptions supplies the column name in separator, the alias in key
					// and the type in name. isEnabled marks it as a key column.
					column = (TemplateOptions)bjr.s.K(index);
					columnName = column.separator;
					alias = column.key;
					if (Utilities.IsNullOrEmpty(alias))
					{
						alias = columnName;
					}
					columnType = column.name;
					ColumnMappings.ReplaceValue(columnName.ToLower(), new AtomFeedWriter2.PropertyMapping(alias, columnType));
					if (column.isEnabled)
					{
						this.keyColumns.Add(columnName);
					}
				}
			}
			else if (Query.CountAttr("odata:key") > 0)
			{
				keyCount = Query.CountAttr("odata:key");
				for (index = 1 ; index <= keyCount ; index++)
				{
					this.keyColumns.Add(Query.GetAttrIndexed("odata:key", index));
				}
			}
			
			for (index = 0 ; index < this.keyColumns.GetCount() ; index++)
			{
				keyName = this.keyColumns.GetElement(index);
				// Only key names that contain a colon are rewritten. The new value is stored at
				// the same index, so the key order that WriteKeyPredicate follows is kept.
				if (keyName != null && keyName.IndexOf(':') > -1)
				{
					this.keyColumns.SetTyped(StringSlicer.c(keyName, keyName.IndexOf(':') + 1), index);
				}
			}
			// TopLimit is -1 when odata:top is absent or unparseable. HandleChange suppresses
			// entries only when the value is exactly 0; other values do not cap the row count
			// here.
			TopLimit = Utilities.ParseIntOrDefault(Query.GetAttribute("odata:top"), -1);
		}

        /// <summary>
        /// Generate an Atom respose, using Atom XML schema.
        /// </summary>
        public override void HandleChange(RequestContext context, MirorelItem row)
		{
            bool writeEntry;
			
			//Generate beginning of a feed if not already included.
            bool skip = bjp || FormatAsEntry;
			if (!skip)
			{
				// The row is passed so that the header is written lazily, just before the first
				// entry.
				BeginFeed(context, row);
			}
			
			writeEntry = true;
			if (TopLimit == 0)
			{
				writeEntry = false;
			}
			
			skip = !writeEntry;
			if (!skip)
			{
				WriteEntry(context, row);
			}
		}

        /// <summary>
        /// Rebuilds KeySuffix and SelectClause for the current row. BuildEntry calls it first
        /// because the entry title, id, edit link and expansion hrefs all use them. For example,
        /// keys id (int) and name (string) with values 5 and Bob give "(id=5,name='Bob')" and
        /// SelectClause "5,Bob"; a single int key gives "(5)".
        /// </summary>
        protected internal void WriteKeyPredicate(MirorelItem row)
		{
			KeySuffix.U(0);
			KeySuffix.uS("(");
			SelectClause = "";

            //Handle multiple columns.
			int keyCount = 0;
			int index = 0;
			
			// Null entries in keyColumns are skipped both here and when writing. keyCount
			// therefore decides whether the predicate uses name=value pairs.
			for (; index < this.keyColumns.GetCount() ; index++)
			{
				if (this.keyColumns.GetElement(index) != null)
				{
					keyCount++;
				}
			}
			
			if (keyCount > 0)
			{
                string keyName;
				string keyValue, keyType;
				
				for (index = 0 ; index < this.keyColumns.GetCount() ; index++)
				{
					keyName = this.keyColumns.GetElement(index);
					if (keyName != null)
					{
						keyValue = row.GetAttribute(keyName);
						if (keyValue == null)
						{
							// A missing key value falls back to RowCounter. WriteEntry has already
							// incremented it, so the first row uses 1.
							keyValue = string.Concat(RowCounter);
						}
						
						if (!(MelmeTroUtils.IsEmpty(SelectClause)))
						{
							SelectClause = SelectClause + ",";
							KeySuffix.uS(",");
						}
						SelectClause = SelectClause + keyValue;
						
						//If a column of type string (don't need to encode byte arrays).
						keyType = GetColumnType(keyName.ToLower());
						if (keyCount > 1)
						{
							KeySuffix.uS(keyName).uS("=");
						}
						
                        //Encode selected arguments.
						if (MelmeTroUtils.IsEmpty(keyType) || keyType.ToLower().Equals("string"))
						{
							KeySuffix.uS("'" + MelmeTroUtils.XmlEscape(keyValue) + "'");
						}
						else
						{
							KeySuffix.uS(keyValue);
						}
					}
				}
			}
			else
			{
				// With no usable keys, the row position becomes the key. The third row, for
				// example, yields "(3)" and title 3.
				SelectClause = string.Concat(RowCounter);
				KeySuffix.uS(SelectClause);
			}
			
			KeySuffix.uS(")");
		}

        protected internal string GetEdmType(string columnName)
		{
			// The type is always resolved from ColumnMappings, because a null type forces
			// ResolveEdmType to look it up there.
			string edmType = ResolveEdmType(columnName, (string)null);
			
			return edmType;
		}

        /// <summary>
        /// Maps a loose type name to a FeedWriterBase type constant. It takes the first of each
        /// pair when bjn is below FeedWriterBase.T and the second otherwise. An unmapped column
        /// yields "", which matches no branch and falls to the final else, the same pair as string.
        /// For example, "Integer" lower-cases to "integer" and picks a or bjf.
        /// </summary>
        protected internal string ResolveEdmType(string columnName, string columnType)
		{
			if (columnType == null)
			{
				columnType = GetColumnType(columnName);
			}
			
			string edmType;
			if (columnType == null || columnType.ToLower().Equals("string"))
			{
				edmType = bjn < FeedWriterBase.T ? FeedWriterBase.m : FeedWriterBase.bje;
			}
			else
			{
				columnType = columnType.ToLower();
				// date is tested before the datetime branch. So at bjn >= T a date column gets R,
				// which FormatValue renders as yyyy-MM-dd; below T it shares the datetime pair.
				if (bjn >= FeedWriterBase.T && columnType.Equals("date"))
				{
					edmType = FeedWriterBase.R;
				}
				else if (columnType.Equals("datetime") || columnType.Equals("date"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.bjc : FeedWriterBase.E;
				}
				else if (columnType.Equals("int") || columnType.Equals("integer"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.a : FeedWriterBase.bjf;
				}
				else if (columnType.Equals("bool") || columnType.Equals("boolean"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.bjd : FeedWriterBase.l;
				}
				else if (columnType.Equals("double"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.G : FeedWriterBase.i;
				}
				else if (columnType.Equals("decimal"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.j : FeedWriterBase.o;
				}
				else if (columnType.Equals("binary") || columnType.Equals("base64binary") || columnType.Equals("hexbinary"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.d : FeedWriterBase.bjg;
				}
				else if (columnType.Equals("guid"))
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.w : FeedWriterBase.bjh;
				}
				else
				{
					edmType = bjn < FeedWriterBase.T ? FeedWriterBase.m : FeedWriterBase.bje;
				}
			}
			
			return edmType;
		}

        /// <summary>
        /// Close up the result set and flush the output.
        /// </summary>
		protected internal override void FlushBuffer(RequestContext context)
		{
            // The status is set only on the first flush. MetadataApplied is shared with
            // OnUnhandledError, so whichever runs first decides the status.
            bool applied = MetadataApplied;
			//If no other write has occurred before, need to set up HTTP response parameters.
			if (!(applied))
			{
				SetStatusCodes(context);
				MetadataApplied = true;
			}
			
			base.FlushBuffer(context);
		}

        protected internal void SetStatusCodes(RequestContext context)
		{
			this.SetResponseStatus(context, false);
		}

        protected internal virtual void SetResponseStatus(RequestContext context, bool isError)
		{
			IDocumentModel document;
            // Nothing is set unless FeatureFlags.V(0) is true. On error the status becomes 400
            // unless document.GetBuffer().a() is already 400 or more. The success branches depend
            // on requestMethod and query:keyword, and each needs a non-null item from
            // context.GetItem("").
            bool skip = !FeatureFlags.V(0);
			
			if (!(skip))
			{
				skip = !isError;
				if (!skip)
				{
					document = NullProviderFactory.Create();
					if (document == null || document.GetBuffer().a() < 400)
					{
						context.GetItem("_response").SetAttr("statuscode", "400");
					}
				}
				else if (Utilities.EqualsInvariant(requestMethod, "post") && Utilities.IsNullOrEmpty(Query.GetAttribute("query:keyword")) || Utilities.EqualsInvariant(Query.GetAttribute("query:keyword"), "insert"))
				{
                    // By C# precedence the condition is (post with no query:keyword) or (keyword
                    // insert), so an insert keyword gives 201 for any method. Location joins
                    // BaseUri, ResourceTitle and the KeySuffix of the last row written, for
                    // example "svc/Orders(5)".
                    skip = context.GetItem("") == null;
					if (!(skip))
					{
						if (KeySuffix != null && KeySuffix.B() > 0)
						{
							context.GetItem("").SetAttr("Location", BaseUri + ResourceTitle + KeySuffix);
						}
						
						context.GetItem("_response").SetAttr("statuscode", "201");
					}
				}
				else if (Utilities.EqualsInvariant(requestMethod, "put") || Utilities.EqualsInvariant(requestMethod, "patch") || Utilities.EqualsInvariant(requestMethod, "merge"))
				{
                    skip = context.GetItem("") == null;
					if (!(skip))
					{
						// Update statuses are set only when bjn equals FeedWriterBase.T exactly.
						// The status is 200 when bjo.B() is positive, else 204.
						skip = !(bjn == FeedWriterBase.T);
						if (!skip)
						{
							if (bjo != null && bjo.B() > 0)
							{
								context.GetItem("_response").SetAttr("statuscode", "200");
							}
							else
							{
								context.GetItem("_response").SetAttr("statuscode", "204");
							}
						}
					}
				}
				else
				{
                    // A delete gets 204. Any other method leaves the status untouched.
                    skip = !Utilities.EqualsInvariant(requestMethod, "delete");
					if (!(skip))
					{
                        skip = context.GetItem("") == null;
						if (!(skip))
						{
							context.GetItem("_response").SetAttr("statuscode", "204");
						}
					}
				}
			}
		}

        protected internal override void OnUnhandledError(RequestContext context, DetailedException error)
		{
			try
			{
                // Any failure while setting the status is swallowed, so base.OnUnhandledError
                // still runs. Setting FormatAsEntry afterwards sends WriteFeedFooter down the
                // single-entry path, so no closing feed tag follows, and HandleChange no longer
                // begins a feed.
                bool applied = MetadataApplied;
				if (!(applied))
				{
					this.SetResponseStatus(context, true);
					MetadataApplied = true;
				}
			}
			catch (System.Exception)
			{
			}
			
			base.OnUnhandledError(context, error);
			
			FormatAsEntry = true;
		}

        protected internal virtual void WriteFeedHeader(RequestContext context, MirorelItem row)
		{
			// Writes, in this order: the XML declaration, the feed root with its namespaces,
			// title, id, updated, an optional bjr.L() line, the self link and an optional count.
			// Entries follow through WriteEntry and the closing tag through WriteFeedFooter.
			bjo.uS("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			
			bjo.uS("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			bjo.uS("xml:base=\"" + MelmeTroUtils.XmlEscape(BaseUri) + "\" ");
			bjo.uS("xmlns:m=\"" + f() + "\" ");
			bjo.uS("xmlns:info=\"http://ns.vendor.example/ns?Ops/v2/\" ");
			bjo.uS("").uS(U()).uS("\"");
			bjo.uS(">\n");
			
			bjo.uS(FeedWriterBase.bji + "<title type=\"text\">");
			bjo.uS(MelmeTroUtils.XmlEscape(ResourceTitle));
			bjo.uS("</title>\n");
			bjo.uS(FeedWriterBase.bji + "<id>" + MelmeTroUtils.XmlEscape(BaseUri) + MelmeTroUtils.XmlEscape(ResourceTitle) + "/</id>\n");
			
			bjo.uS(FeedWriterBase.bji + "<updated>");
            // atom:updated, when present, replaces the current ISO timestamp. BuildEntry applies
            // the same rule to inline feeds.
            bool skip = !(Query.TryGetAttr("atom:updated", true) == null);
			if (!(skip))
			{
				bjo.uS(MelmeTroUtils.GetIsoTimestamp());
			}
			else
			{
				bjo.uS(MelmeTroUtils.XmlEscape(Query.TryGetAttr("atom:updated", true)));
			}
			bjo.uS("</updated>\n");
			
            bool disableInfo = Utilities.ParseBoolOrDefault(Query.TryGetAttr("odata:atomdisablersbinfo", true), false);
            // The bjr.L() line is written unless odata:atomdisablersbinfo parses as true or bjr is
            // null.
            skip = disableInfo || (bjr == null);
			if (!(skip))
			{
				bjo.uS(FeedWriterBase.bji).uS(bjr.L()).uS("\n");
			}
			
			bjo.uS(FeedWriterBase.bji + "<link rel=\"self\" title=\"" + MelmeTroUtils.XmlEscape(ResourceTitle) + "\" href=\"" + MelmeTroUtils.XmlEscape(ResourceTitle) + "\" />\n");
			
			//Generate a count if relatively simple.
			string countElement = "";
			string returnCount = Query.TryGetAttr("odata:return_count", true);
			// Below T, a count is written only when odata:inlinecount is allpages. At or above T,
			// it is written when odata:count parses true or odata:return_count is present. The
			// value is return_count, or 0 when that is absent.
			if (bjn < FeedWriterBase.T)
			{
				string inlineCount = Query.TryGetAttr("odata:inlinecount", true);
				skip = !(Utilities.EqualsInvariant(inlineCount, "allpages"));
				if (!skip)
				{
					countElement = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
				}
			}
			else
			{
				skip = !(Utilities.ParseBoolStrict(Query.TryGetAttr("odata:count", true), false)) && Utilities.IsNullOrEmpty(Query.TryGetAttr("odata:return_count", false));
				if (!skip)
				{
					countElement = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
				}
			}
			
			skip = Utilities.IsNullOrEmpty(countElement);
			if (!(skip))
			{
				bjo.uS(FeedWriterBase.bji + countElement);
			}
		}

        protected internal virtual void WriteEntry(RequestContext context, MirorelItem row)
		{
			// RowCounter counts every row, in both modes, before BuildEntry can use it as a
			// fallback key.
			this.RowCounter++;
			
            bool skip = !(FormatAsEntry);
			if (!skip)
			{
				// Single-entry mode allows one row. That row is stored with its own XML
				// declaration and written later by WriteFeedFooter. A second row sets v and
				// throws.
				skip = singleEntryWritten;
				if (!skip)
				{
					singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					singleEntry += BuildEntry(context, row);
					singleEntryWritten = true;
				}
				else
				{
					v = true;
					throw new DetailedException("mirorel:dataservices", "Multiple entries found for key-based query.");
				}
			}
			else
			{
				bjo.uS(BuildEntry(context, row));
				EntryCount++;
				// EntryCount is incremented before the test, so the flush happens after every
				// 151st entry and then the count restarts from 0.
				skip = EntryCount <= 150;
				if (!skip)
				{
					this.FlushBuffer(context);
					EntryCount = 0;
				}
			}
		}

        protected internal virtual void WriteFeedFooter(RequestContext context)
		{
			string nextLink;
			
            // In feed mode this adds the next-page link, closes the feed and flushes. In
            // single-entry mode it writes the stored entry, if one was built, and flushes.
            bool skip = FormatAsEntry;
			if (!skip)
			{
				nextLink = GetNextPageLink(context);
				skip = nextLink == null;
				if (!skip)
				{
					// Ampersands are escaped because the link is placed inside an XML attribute.
					bjo.uS("<link rel=\"next\" href=\"").uS(nextLink.Replace("&", "&amp;")).uS("\" />\n");
				}
				
				bjo.uS("</feed>\n");
				this.FlushBuffer(context);
			}
			else
			{
				skip = !singleEntryWritten;
				if (!skip)
				{
					bjo.uS(singleEntry);
					this.FlushBuffer(context);
				}
			}
		}

        protected internal string GetNextPageLink(RequestContext context)
		{
			string skipToken;
			int pageSize, offset, count;
			string link;
			
            bool skip = !Utilities.ParseBoolStrict(context.PeekItem().TryGetAttr("prov:usepagingtoken", true), false);
			if (!skip)
			{
				skipToken = context.PeekItem().TryGetAttr("prov:skiptoken", true);
				skip = !Utilities.IsNullOrEmpty(skipToken);
				if (!skip)
				{
					link = null;
				}
				else
				{
					link = BuildPageLink("$skiptoken", skipToken);
				}
			}
			else
			{
				// Offset paging needs a positive odata:serverpagingsize. A next link is made only
				// when the page came back full. For example, page size 100, skip 200 and count 100
				// give $skip=300; a count of 40 gives no link.
				pageSize = Utilities.ParseIntOrDefault(context.PeekItem().TryGetAttr("odata:serverpagingsize", true), 0);
				skip = pageSize <= 0;
				if (!skip)
				{
					offset = Utilities.ParseIntOrDefault(context.PeekItem().TryGetAttr("odata:skip", true), 0);
					count = Utilities.ParseIntOrDefault(context.PeekItem().TryGetAttr("prov:count", true), 0);
					skip = count < pageSize;
					if (!skip)
					{
						link = BuildPageLink("$skip", string.Concat(offset + count));
					}
					else
					{
						link = null;
					}
				}
				else
				{
					link = null;
				}
			}
			
			return link;
		}

        protected internal AtomFeedWriter2.PropertyMapping GetMappingOrEmpty(string key)
		{
			AtomFeedWriter2.PropertyMapping mapping;
			
            // An empty or unknown key returns an empty mapping instead of null. Keys must be
            // lower-case to match the entries stored in OnFinish.
            bool found = !MelmeTroUtils.IsEmpty(key) && ColumnMappings.ContainsKey(key);
			if (!found)
			{
				mapping = new AtomFeedWriter2.PropertyMapping("", "");
			}
			else
			{
				mapping = (AtomFeedWriter2.PropertyMapping)ColumnMappings.GetValue(key);
			}
			
			return mapping;
		}

        protected internal string GetColumnName(string key)
		{
			AtomFeedWriter2.PropertyMapping mapping;
			string name;
			
            // Returns "" rather than null for an unknown key. Callers test the result with IsEmpty
            // or lower-case it directly.
            bool found = !MelmeTroUtils.IsEmpty(key) && ColumnMappings.ContainsKey(key);
			if (!found)
			{
				name = "";
			}
			else
			{
				mapping = (AtomFeedWriter2.PropertyMapping)ColumnMappings.GetValue(key);
				name = mapping.Alias;
			}
			
			return name;
		}

        protected internal string GetColumnType(string key)
		{
			AtomFeedWriter2.PropertyMapping mapping;
			string typeName;
			
            // Returns "" rather than null for an unknown key. ResolveEdmType therefore treats
            // unmapped columns like strings.
            bool found = !MelmeTroUtils.IsEmpty(key) && ColumnMappings.ContainsKey(key);
			if (!found)
			{
				typeName = "";
			}
			else
			{
				mapping = (AtomFeedWriter2.PropertyMapping)ColumnMappings.GetValue(key);
				typeName = mapping.TypeName;
			}
			
			return typeName;
		}

        private void BeginFeed(RequestContext context, MirorelItem row)
		{
			// bjp is set before writing, so a header that fails is not retried on the next row. A
			// DetailedException from the header goes to OnData instead of propagating.
			bjp = true;
			
			try
			{
				this.WriteFeedHeader(context, row);
			}
			catch (DetailedException error)
			{
				OnData(context, error);
			}
		}

        private string BuildPageLink(string name, string value)
		{
            TextBuilder link = new TextBuilder();
			bool found;
			
            // Builds the escaped base link plus name=value, using "?" when the link has no query
            // yet. For example, "svc/" and Orders with $skip and 300 give "svc/Orders?$skip=300".
            // When name already occurs past the start, the text from the character before it
            // onward is dropped first.
            string baseLink = MelmeTroUtils.XmlEscape(BaseUri) + MelmeTroUtils.XmlEscape(ResourceTitle);
			int start = baseLink.IndexOf(name);
			if (start > 0)
			{
				int end = baseLink.IndexOf("&;", start + 1);
				
				link.uS(baseLink.Substring(0, start - 1));
				
				found = end > start;
				if (found)
				{
					link.uS(StringSlicer.c(baseLink, end));
				}
			}
			else
			{
				link.uS(baseLink);
			}
			
			found = link.ToString().IndexOf('?') > -1;
			if (found)
			{
				link.uS("&;");
			}
			else
			{
				link.uS("?");
			}
			
			link.uS(name).uS("=").uS(value);
			
			return link.ToString();
		}

        private string BuildEntry(RequestContext context, MirorelItem row)
		{
			// entryBuilder is reused for every entry and reset here. The returned string is a
			// copy, so the next call does not alter earlier output.
			entryBuilder.U(0);
			
			// This must come first because the title, id and links below read KeySuffix and
			// SelectClause.
			WriteKeyPredicate(row);
            bool flag = FormatAsEntry;
			if (!(flag))
			{
				entryBuilder.uS(FeedWriterBase.bji + "<entry>\n");
			}
			else
			{
				entryBuilder.uS(FeedWriterBase.bji + "<entry");
				entryBuilder.uS(entryAttributes.ToString());
				entryBuilder.uS(">\n");
			}
			
			entryBuilder.uS(FeedWriterBase.bjj + "<title>").uS(Utilities.EncodeHtml(SelectClause)).uS("</title>\n");
			entryBuilder.uS(FeedWriterBase.bjj + "<id>").uS(MelmeTroUtils.XmlEscape(BaseUri) + MelmeTroUtils.XmlEscape(ResourceTitle) + KeySuffix.ToString()).uS("</id>\n");
			
			// A category element is written only when bjq is non-empty. Its term is bjq, a dot and
			// the resource title.
			flag = bjq != null && bjq.Length > 0;
			if (flag)
			{
				entryBuilder.uS(FeedWriterBase.bjj);
				entryBuilder.uS("<category term=\"");
				entryBuilder.uS(bjq);
				entryBuilder.uS(".");
				entryBuilder.uS(MelmeTroUtils.XmlEscape(ResourceTitle));
				entryBuilder.uS("\" scheme=\"");
				entryBuilder.uS(K());
				entryBuilder.uS("\"/>\n");
			}
			
			flag = false;
            int index = 0;
			// The edit link is written only when at least one key column has a non-empty value in
			// this row. The loop stops at the first such key.
			for (; index < this.keyColumns.GetCount() && !flag ; index++)
			{
				flag = !(MelmeTroUtils.IsEmpty(this.keyColumns.GetElement(index))) && !(MelmeTroUtils.IsEmpty(row.GetAttribute(this.keyColumns.GetElement(index))));
			}
			
			flag = !flag;
			if (!flag)
			{
				entryBuilder.uS(FeedWriterBase.bjj + "<link rel=\"edit\" title=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS(KeySuffix.ToString()).uS("\"/>\n");
			}
			
			//Print any expanded content.
			MirorelItem parameters = context.PeekItem();
			// Relationship attributes on the row are indexed from 1. Each relationship gets a link
			// element, and its inline feed goes inside that link.
			for (index = 1 ; index <= row.CountAttr("relationship:name") ; index++)
			{
				string relationName = row.GetAttrIndexed("relationship:name", index);
                string relationKey = Utilities.ToLowerInvariantCulture(relationName);
				string relationTable = row.GetAttrIndexed("relationship:table", index);
				string relationType = row.GetAttrIndexed("relationship:type", index);
				entryBuilder.uS(FeedWriterBase.bjj + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").uS(MelmeTroUtils.XmlEscape(relationName)).uS("\" type=\"application/atom+xml;type=feed\" ");
				entryBuilder.uS("title=\"").uS(MelmeTroUtils.XmlEscape(relationName)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS(KeySuffix.ToString()).uS("/").uS(MelmeTroUtils.XmlEscape(relationName)).uS("\">\n");
				
                // This is null when odata:expand_select named nothing for the lower-cased
                // relation, and then every related column is written.
                TypedList<string> expandList = (TypedList<string>)this.ExpandedColumns.GetValue(relationKey);
				
                TextBuilder feedHeader = new TextBuilder();
                TextBuilder feedEntries = new TextBuilder();
                bool noValues = true;
				
				feedHeader.uS(FeedWriterBase.P).uS("<inline>\n");
				feedHeader.uS(FeedWriterBase.bjk).uS("<feed>\n");
				feedHeader.uS(FeedWriterBase.x).uS("<id>" + MelmeTroUtils.XmlEscape(BaseUri) + MelmeTroUtils.XmlEscape(ResourceTitle) + KeySuffix.ToString() + "/" + MelmeTroUtils.XmlEscape(relationName) + "</id>\n");
				feedHeader.uS(FeedWriterBase.x).uS("<title>" + MelmeTroUtils.XmlEscape(relationName) + "</title>\n");
				
				feedHeader.uS(FeedWriterBase.x).uS("<updated>");
				flag = !(Query.TryGetAttr("atom:updated", true) == null);
				if (!(flag))
				{
					feedHeader.uS(MelmeTroUtils.GetIsoTimestamp());
				}
				else
				{
					feedHeader.uS(MelmeTroUtils.XmlEscape(Query.TryGetAttr("atom:updated", true)));
				}
				feedHeader.uS("</updated>\n");
				
				feedHeader.uS(FeedWriterBase.x).uS("<link rel=\"self\" ");
				feedHeader.uS("title=\"").uS(MelmeTroUtils.XmlEscape(relationName)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS(KeySuffix.ToString()).uS("/").uS(MelmeTroUtils.XmlEscape(relationTable)).uS("\"/>\n");
				
                // Related columns are the parameter entries matching "relation:*". With none, the
                // inline feed has no entries.
                ObjectList relatedColumns = parameters.ResolveValues(relationKey + ":*");
				flag = relatedColumns.GetCount() > 0;
				if (flag)
				{
					int relatedCount = Utilities.ParseIntOrDefault(row.GetAttribute(relationKey + "_count"), 0);
					// A relationship type that parses to 1 is limited to one related entry,
					// whatever the row's "_count" attribute says.
					flag = !(Utilities.ParseInt(relationType) == 1);
					if (!(flag))
					{
						relatedCount = 1;
					}
					
					int entryIndex;
					for (entryIndex = 0 ; entryIndex < relatedCount ; entryIndex++)
					{
						// Related keys are read with a 1-based index, but related values use the
						// 0-based entryIndex. For relation orders, the second entry reads
						// orders_key at index 2 and its total from "orders:total_1".
						string relatedKey = row.GetAttrIndexed(relationKey + "_key", entryIndex + 1);
						string keyPredicate = "";
						flag = Utilities.IsNullOrEmpty(relatedKey);
						if (!(flag))
						{
							keyPredicate = MelmeTroUtils.XmlEscape(relatedKey);
							// The key is quoted only when the matching _key_type is string, then
							// wrapped in parentheses. For example, 7 becomes "(7)" and ABC becomes
							// "('ABC')".
							flag = !(Utilities.EqualsIgnoreCase(row.GetAttrIndexed(relationKey + "_key_type", entryIndex + 1), "string"));
							if (!(flag))
							{
								keyPredicate = "'" + keyPredicate + "'";
							}
							
							keyPredicate = "(" + keyPredicate + ")";
						}
						
						feedEntries.uS(FeedWriterBase.x).uS("<entry>\n");
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("<id>" + MelmeTroUtils.XmlEscape(BaseUri) + MelmeTroUtils.XmlEscape(relationName) + keyPredicate + "</id>\n");
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("<title type=\"text\">" + MelmeTroUtils.XmlEscape(relatedKey) + "</title>\n");
						
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("<updated>");
						flag = !(Query.TryGetAttr("atom:updated", true) == null);
						if (!(flag))
						{
							feedEntries.uS(MelmeTroUtils.GetIsoTimestamp());
						}
						else
						{
							feedEntries.uS(MelmeTroUtils.XmlEscape(Query.TryGetAttr("atom:updated", true)));
						}
						feedEntries.uS("</updated>\n");
						
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("<link rel=\"edit\" title=\"").uS(MelmeTroUtils.XmlEscape(relationName)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(relationTable) + keyPredicate).uS("\"/>\n");
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS("\" type=\"application/atom+xml;type=entry\" ");
						feedEntries.uS("title=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(relationTable) + keyPredicate).uS("/").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS("\"/>\n");
						
						//Going the other way.
                        int otherIndex;
						for (otherIndex = 1 ; otherIndex <= row.CountAttr("relationship:name") ; otherIndex++)
						{
                            string otherName = row.GetAttrIndexed("relationship:name", otherIndex);
                            string otherTable = row.GetAttrIndexed("relationship:table", otherIndex);
							// Every relationship except the current one, compared
							// case-insensitively, gets a back link from the related entry.
							flag = Utilities.EqualsIgnoreCase(otherName, relationKey);
							if (!(flag))
							{
								feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").uS(MelmeTroUtils.XmlEscape(otherTable)).uS("\" type=\"application/atom+xml;type=entry\" ");
								feedEntries.uS("title=\"").uS(MelmeTroUtils.XmlEscape(ResourceTitle)).uS("\" href=\"").uS(MelmeTroUtils.XmlEscape(relationTable) + keyPredicate).uS("/").uS(MelmeTroUtils.XmlEscape(otherTable)).uS("\"/>\n");
							}
						}
						
						flag = bjq != null && bjq.Length > 0;
						if (flag)
						{
							feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji);
							feedEntries.uS("<category term=\"");
							feedEntries.uS(bjq);
							feedEntries.uS(".");
							feedEntries.uS(MelmeTroUtils.XmlEscape(relationName));
							feedEntries.uS("\" scheme=\"");
							feedEntries.uS(K());
							feedEntries.uS("\"/>\n");
						}
						
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("<content type=\"application/xml\">\n");
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bjj).uS("<m:properties>\n");
						
                        int columnIndex;
						for (columnIndex = 0 ; columnIndex < relatedColumns.GetCount() ; columnIndex++)
						{
                            string columnKey = relatedColumns.GetItem(columnIndex).ToString();
							
							// When expandList exists, only related columns named in it are
							// written. Each column key is compared in its full relation:column
							// form.
							flag = expandList == null || expandList.Contains(columnKey);
							if (flag)
							{
                                //Ignore other related stuff.
								flag = !(columnKey.StartsWith(relationKey + ":"));
								if (!(flag))
								{
									//Inline content.
									string elementName = parameters.GetAttribute(columnKey);
                                    string value = row.GetAttribute(columnKey + "_" + entryIndex);
                                    string columnName = StringSlicer.c(columnKey, relationKey.Length + 1);
                                    // The element name comes from the parameter value of the
                                    // column key. The type comes from the "relation_column_type"
                                    // parameter and is resolved like any other column.
                                    string edmType = parameters.GetAttribute(relationKey + "_" + columnName + "_type");
									
									edmType = ResolveEdmType(columnName, edmType);
									
									feedEntries.uS(FeedWriterBase.x + FeedWriterBase.P).uS("<d:").uS(elementName);
                                    flag = MelmeTroUtils.IsEmpty(edmType);
									if (!(flag))
									{
										// An empty string counts as null for every type except the
										// string type, so an empty int value is written as
										// m:null="true".
										flag = !("".Equals(value)) || edmType.Equals(bjn < FeedWriterBase.T ? FeedWriterBase.m : FeedWriterBase.bje);
										if (!(flag))
										{
											value = null;
										}
										feedEntries.uS(" m:type=\"").uS(edmType).uS("\"");
										
										flag = !(value == null);
										if (!(flag))
										{
											feedEntries.uS(" m:null=\"true\"");
										}
										else
										{
											value = FormatValue(value, edmType, bjn, L());
										}
									}
									
                                    flag = !(value == null);
									if (!(flag))
									{
										feedEntries.uS("/>\n");
									}
									else
									{
										flag = !noValues;
										if (!(flag))
										{
											// noValues stays true until some related property
											// carries a value. It decides below whether the inline
											// feed keeps its entries.
											noValues = false;
										}
										feedEntries.uS(">" + MelmeTroUtils.XmlEscape(value) + "</d:").uS(elementName).uS(">\n");
									}
								}
							}
						}
						
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bjj).uS("</m:properties>\n");
						feedEntries.uS(FeedWriterBase.x + FeedWriterBase.bji).uS("</content>\n");
						feedEntries.uS(FeedWriterBase.x).uS("</entry>\n");
					}
				}
				
				feedEntries.uS(FeedWriterBase.bjk).uS("</feed>\n");
				feedEntries.uS(FeedWriterBase.P).uS("</inline>\n");
				
				flag = !noValues;
				// When no related value was found, a type-1 relationship gets an empty inline
				// element. Other types get the inline feed header closed with no entries.
				if (!(flag))
				{
					flag = !(Utilities.ParseInt(relationType) == 1);
					if (!(flag))
					{
						entryBuilder.uS(FeedWriterBase.P).uS("<inline/>\n");
					}
					else
					{
						entryBuilder.uS(feedHeader).uS("</feed>\n");
						entryBuilder.uS(FeedWriterBase.P).uS("</inline>\n");
					}
				}
				else
				{
					entryBuilder.uS(feedHeader).uS(feedEntries);
				}
				
				entryBuilder.uS(FeedWriterBase.bjj).uS("</link>\n");
			}
			
			entryBuilder.uS(FeedWriterBase.bjj).uS("<content type=\"application/xml\">\n");
			entryBuilder.uS(FeedWriterBase.P).uS("<m:properties>\n");
			
			//Ordered list of columns.
			IObjectHolder columns;
			flag = !ProjectAll;
			// With ProjectAll the properties follow the row's own values. Otherwise they follow
			// the ColumnMappings keys.
			if (!(flag))
			{
				columns = row.ResolveValues((string)null).CreateIterator();
			}
			else
			{
				columns = ColumnMappings.GetKeys();
			}
			
			for (;columns.IsDirty() ;)
			{
				string columnName = (string)columns.GetObject();
				// A select list writes a column only when it contains "*" or the column's
				// lower-cased alias. Skipped columns continue before the newline, so they leave no
				// blank line.
				flag = this.SelectedColumns.GetCount() <= 0;
				if (!(flag))
				{
                    string mappedName = GetColumnName(columnName).ToLower();
					flag = !(this.SelectedColumns.ContainsKey("*"));
					if (!(flag))
					{
						WriteProperty(row, columnName);
					}
					else
					{
						flag = !(this.SelectedColumns.ContainsKey(mappedName));
						if (!(flag))
						{
							WriteProperty(row, columnName);
						}
						else
						{
							continue;
						}
					}
				}
				else
				{
					WriteProperty(row, columnName);
				}
				
				entryBuilder.uS("\n");
			}
			
			entryBuilder.uS(FeedWriterBase.P).uS("</m:properties>\n");
			entryBuilder.uS(FeedWriterBase.bjj).uS("</content>\n");
			entryBuilder.uS(FeedWriterBase.bji).uS("</entry>\n");
			
			return entryBuilder.ToString();
		}

        private void WriteProperty(MirorelItem row, string columnName)
		{
			// The value is looked up by column name first and then by its alias.
			string value = row.GetAttribute(columnName);
			if (value == null)
			{
				value = row.GetAttribute(GetColumnName(columnName));
			}
			
            string edmType = this.GetEdmType(columnName);
			// Outside ProjectAll the element is named by the alias. An unmapped column would give
			// an empty name here.
			if (!(ProjectAll))
			{
				columnName = GetColumnName(columnName);
			}
			
			entryBuilder.uS(FeedWriterBase.bjk).uS("<d:").uS(columnName);
            bool flag = MelmeTroUtils.IsEmpty(edmType);
			if (!(flag))
			{
				// An empty string is turned into null for every type except the string type. The
				// element then gets m:null="true" and is self-closing.
				flag = !("".Equals(value)) || edmType.Equals(bjn < FeedWriterBase.T ? FeedWriterBase.m : FeedWriterBase.bje);
				if (!(flag))
				{
					value = null;
				}
				
				entryBuilder.uS(" m:type=\"").uS(edmType).uS("\"");
				
				flag = !(value == null);
				if (!(flag))
				{
					entryBuilder.uS(" m:null=\"true\"");
				}
				else
				{
					value = FormatValue(value, edmType, bjn, L());
				}
			}
			
			flag = !(value == null);
			if (!(flag))
			{
				entryBuilder.uS("/>");
			}
			else
			{
				entryBuilder.uS(">").uS(MelmeTroUtils.XmlEscape(value)).uS("</d:").uS(columnName).uS(">");
			}
		}

        public static string FormatValue(string value, string edmType, double version, string dateFormat)
		{
			FlexibleDateTime date;
			string result;
			
            // Date types are parsed with the invariant culture. R is formatted as yyyy-MM-dd and
            // the others with dateFormat. Boolean values become "true" or "false", with anything
            // unparseable becoming "false". All other types pass through unchanged.
            bool flag = !edmType.Equals(version < FeedWriterBase.T ? FeedWriterBase.bjc : FeedWriterBase.E) && !edmType.Equals(FeedWriterBase.R);
			if (!flag)
			{
				date = FlexibleDateTime.ParseCulture(value, false, System.Globalization.CultureInfo.InvariantCulture);
				
				value = date.Format(edmType.Equals(FeedWriterBase.R) ? "yyyy-MM-dd" : dateFormat);
			}
			else
			{
				flag = !edmType.Equals(version < FeedWriterBase.T ? FeedWriterBase.bjd : FeedWriterBase.l);
				if (!flag)
				{
					value = Utilities.ParseBoolStrict(value, false) ? "true" : "false";
				}
			}
			
			result = value;
			
			return result;
		}

		/// <summary>
		/// Set when single-entry mode has stored its one entry. A second row then throws, and
		/// WriteFeedFooter writes singleEntry only when this is true.
		/// </summary>
		private bool singleEntryWritten = false;
		
		/// <summary>
		/// Parameter map, parameter (@) names in lower case.
		/// </summary>
		protected internal MirorelItem Query = null;
		
		/// <summary>
		/// The complete standalone entry, XML declaration included, waiting for WriteFeedFooter.
		/// </summary>
		private string singleEntry = "";
		protected internal string BaseUri = "";
		protected internal string ResourceTitle = "";
		/// <summary>
		/// Switches between feed output and single-entry output. It is set from context.bol in
		/// OnFinish and forced on by OnUnhandledError.
		/// </summary>
		protected internal bool FormatAsEntry = false;
		/// <summary>
		/// Compared case-insensitively against post, put, patch, merge and delete to choose the
		/// success status.
		/// </summary>
		private string requestMethod = null;
		
		/// <summary>
		/// Map of user selected items that must be included in output.
		/// </summary>
		protected internal PropertyMap SelectedColumns = new PropertyMap();
		
		/// <summary>
		/// Map of user selected expanded items in union result sets.
		/// </summary>
		protected internal PropertyMap ExpandedColumns = new PropertyMap();
		
		private TextBuilder entryBuilder = new TextBuilder();
		/// <summary>
		/// Namespace attributes for the opening element in single-entry mode, filled once in
		/// OnFinish.
		/// </summary>
		private TextBuilder entryAttributes = new TextBuilder();
		/// <summary>
		/// Holds "(…)" for the current row. It is reused by BuildEntry hrefs and by the Location
		/// header.
		/// </summary>
		protected internal TextBuilder KeySuffix = new TextBuilder();
		/// <summary>
		/// Comma-joined key values of the current row, used as the entry title.
		/// </summary>
		internal string SelectClause = "";
		
		/// <summary>
		/// Mapping of field names to (alias,type) entities.
		/// </summary>
		protected internal PropertyMap ColumnMappings = new PropertyMap();
		
		/// <summary>
		/// Key column names, used in order by WriteKeyPredicate and by the edit-link test.
		/// </summary>
		private TypedList<string> keyColumns = new TypedList<string>();
		/// <summary>
		/// Number of entries appended since the last flush in feed mode.
		/// </summary>
		protected internal int EntryCount = 0;
		protected internal int RowCounter = 0;
		/// <summary>
		/// -1 means no limit. Only 0 suppresses entries.
		/// </summary>
		protected internal int TopLimit = -1;
		/// <summary>
		/// Ensures the response status is applied once, by either FlushBuffer or OnUnhandledError.
		/// </summary>
		protected internal bool MetadataApplied = false;
		/// <summary>
		/// True only when no select list was given and FeedWriterBase.A(bjr) holds. It makes
		/// BuildEntry output the row's own columns under their raw names.
		/// </summary>
		protected internal bool ProjectAll = false;

        /// <summary>
        /// Used in maps.
        /// </summary>
        protected internal sealed class PropertyMapping
		{
			/// <summary>
			/// The alias is the element name used outside ProjectAll and the key compared with
			/// SelectedColumns.
			/// </summary>
			public string Alias;
			/// <summary>
			/// A loose type name such as int or date, which ResolveEdmType maps to a type constant.
			/// </summary>
			public string TypeName;

            public PropertyMapping(string alias, string typeName)
			{
				Alias = alias;
				TypeName = typeName;
			}
		}
	}
}

/*
 * Writes query results either as an Atom feed of OData-style entries or as a single standalone
 * Atom entry. InitializeQuery reads request attributes such as title, link, select, expand_select,
 * key and top into shared state: the base URI, the selected properties, the property map and the
 * key columns. WriteEntry builds each entry through BuildEntryXml, which uses BuildKeyPredicate
 * for ids and hrefs and WriteProperty with MapEdmType for typed property elements. Feed entries
 * are appended to i and flushed in batches, while a single entry is held until WriteFeedFooter
 * emits it. FlushWithStatus sets a status code from the request's HTTP method once, before the
 * first flush, so InitializeQuery must run before any entry is written.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security;
using System.Security.Permissions;
using SqlFunctions;

namespace SqlFunctions
{
	internal class FeedWriter: ServiceWriterBase
	{
		/// <summary>
		/// Set once the single entry has been built; a second entry in single-entry mode throws,
		/// and WriteFeedFooter emits singleEntryXml only when this is true.
		/// </summary>
		private bool entryWritten = false;

		protected internal AttributeItem QueryParameters = null;
		/// <summary>
		/// Holds the whole single-entry document, an XML declaration followed by the entry, until
		/// WriteFeedFooter writes it out.
		/// </summary>
		private string singleEntryXml = "";

		/// <summary>
		/// Built in InitializeQuery from odata:link; it prefixes the feed id, every entry id and
		/// the next-page links, and stays empty when odata:title is absent.
		/// </summary>
		protected internal string BaseUri = "";
		protected internal string FeedTitle = "";
		/// <summary>
		/// When true, no feed wrapper is written and at most one entry is allowed; it is set by the
		/// FormatAsEntry flag and also by HandleException.
		/// </summary>
		protected internal bool IsSingleEntry = false;
		private string httpMethod = null;
		/// <summary>
		/// Keyed by the lower-cased mapped name, or by the raw select item when no mapping is
		/// found; when empty, every property is written.
		/// </summary>
		protected internal ColumnCollection SelectedProperties = new ColumnCollection();
		/// <summary>
		/// Maps a relation name to the list of full "relation:column" items taken from
		/// odata:expand_select.
		/// </summary>
		protected internal ColumnCollection ExpandedRelations = new ColumnCollection();
		private SqlTextBuilder entryBuffer = new SqlTextBuilder();
		private SqlTextBuilder namespaceAttributes = new SqlTextBuilder();
		/// <summary>
		/// Rebuilt for each entry, e.g. "(5)" for one numeric key or "(Id=7,Code='AB')" for two
		/// keys.
		/// </summary>
		protected internal SqlTextBuilder keyPredicate = new SqlTextBuilder();
		/// <summary>
		/// Comma-joined raw key values of the current entry, used as the entry title.
		/// </summary>
		internal string keyValues = "";
		/// <summary>
		/// Lower-cased column name to ColumnMapping; it supplies the output names and types, and it
		/// is also the property list when UseMappedProperties is false.
		/// </summary>
		protected internal ColumnCollection propertyMap = new ColumnCollection();
		/// <summary>
		/// Key column names, taken from read-only options of brp or from odata:key, with any prefix
		/// up to a colon stripped in InitializeQuery.
		/// </summary>
		private GrowList<string> keyColumns = new GrowList<string>();
		/// <summary>
		/// Counts entries appended since the last flush; WriteEntryXml resets it after flushing.
		/// </summary>
		protected internal int entriesInBatch = 0;
		/// <summary>
		/// Incremented for every entry, and used as the key value when a row has no key column or
		/// lacks a key attribute.
		/// </summary>
		protected internal int entryCounter = 0;
		/// <summary>
		/// Parsed from odata:top with a default of -1; only the value 0 is acted on, and it
		/// suppresses every entry.
		/// </summary>
		protected internal int TopLimit = -1;
		/// <summary>
		/// Ensures the status code is applied only once, whether by a flush or by error handling.
		/// </summary>
		protected internal bool statusWritten = false;
		/// <summary>
		/// True when nothing is selected and ServiceWriterBase.F(brp) holds; property names then
		/// come from the item itself and are written unmapped.
		/// </summary>
		protected internal bool UseMappedProperties = false;

		public override void WriteStart(RequestContext context)
		{
			// brn is set by WriteHeaderSafely, so the header is written here only when no entry
			// has triggered it yet (for example, an empty result) and the output is not a single
			// entry.
			bool headerDone = brn || IsSingleEntry;
			if (!headerDone) {
				WriteHeaderSafely(context, null);
			}
			// The footer closes the feed or emits the held single entry, and flushes either way.
			this.WriteFeedFooter(context);
		}
		public override void InitializeQuery(RequestContext context)
		{
			base.InitializeQuery(context);
			ScriptElement script;
			string opName;
			int rscIndex;
			string connectorName;
			string list;
			string[] items;
			int index;
			string mapped;
			string relation;
			GrowList<string> relationColumns;
			QueryOptions option;
			string columnName;
			string mappedName;
			string typeName;
			int keyCount;
			string keyName;

			// The FormatAsEntry flag switches the output to a single standalone entry.
			bool skip = !TextUtil2.G("FormatAsEntry", context.bwj);
			if (!skip) {
				IsSingleEntry = true;
			}
			// Query parameters that were already assigned are kept; otherwise they are taken from
			// context.q().
			skip = !(this.QueryParameters == null);
			if (!skip) {
				this.QueryParameters = context.q();
			}
			this.httpMethod = this.QueryParameters.GetAttr("data:httpmethod");

			// brp comes from the script element when context.bwj.c has any, otherwise from a
			// lookup by the "_opname" attribute.
			skip = context.bwj.c.l() <= 0;
			if (!skip) {
				script = (ScriptElement)context.bwj.c.r();
				skip = script == null;
				if (!skip) {
					brp = script.GetInfo();
				}
			}
			else {
				opName = this.QueryParameters.TryGetAttr("_opname", false);
				skip = opName == null;
				if (!skip) {
					brp = (ColumnInfo2)context.bwj.f.W(opName);
				}
			}
			// The base URI and feed title are set only when odata:title is present; a missing
			// odata:link becomes an empty base.
			skip = this.QueryParameters == null || this.QueryParameters.GetAttr("odata:title") == null;
			if (!skip) {
				FeedTitle = this.QueryParameters.GetAttr("odata:title");
				BaseUri = this.QueryParameters.GetAttr("odata:link");
				skip = !(BaseUri == null);
				if (!skip) {
					BaseUri = "";
				}
				// When ".rsc" occurs, the URI is cut at rscIndex + 4, the end of ".rsc", and a
				// slash is added; e.g. "a/b.rsc/T" has index 3, is cut at 7 and becomes
				// "a/b.rsc/".
				rscIndex = BaseUri.IndexOf(".rsc");
				skip = rscIndex <= -1;
				if (!skip) {
					BaseUri = StringUtil2.U(BaseUri, 0, rscIndex + 4) + "/";
				}

				// A connector name, unless StringUtil.Xh flags it, is appended as "@name/" so
				// entry ids include it.
				connectorName = RequestHelper.r(NullConnectors.Empty());
				skip = StringUtil.Xh(connectorName);
				if (!skip) {
					BaseUri = BaseUri + "@" + connectorName + "/";
				}
			}
			// In single-entry mode, the entry is the root element, so the namespace attributes
			// that WriteFeedHeader puts on the feed element are gathered here for BuildEntryXml.
			skip = !IsSingleEntry || namespaceAttributes == null;
			if (!skip) {
				namespaceAttributes.Ym("").Ym(this.l()).Ym("\"");
				namespaceAttributes.Ym("").Ym("http://www.w3.org/2005/Atom").Ym("\"");
				namespaceAttributes.Ym("").Ym(W()).Ym("\"");
				namespaceAttributes.Ym("").Ym("http://www.melmetro.com/ns?MirorelOps/v2/").Ym("\"");
				namespaceAttributes.Ym("").Ym(TextUtil2.T(BaseUri)).Ym("\"");
			}

			// Each selected item is looked up in propertyMap by its lower-case form; when
			// GetMappedName returns empty, the raw item is used as the key.
			list = this.QueryParameters.TryGetAttr("odata:select", true);
			skip = TextUtil2.l(list);
			if (!skip) {
				items = StringUtil.Ku(list, true);
				for (index = 0; index < items.Length; index++) {
					mapped = GetMappedName(items[index].ToLower());
					skip = !TextUtil2.l(mapped);
					if (!skip) {
						mapped = items[index];
					}
					this.SelectedProperties.o(mapped.ToLower(), items[index]);
				}
			}

			// Items have the form "relation:column" and are grouped under the text before the
			// first colon, with the whole item kept in the group's list.
			list = this.QueryParameters.TryGetAttr("odata:expand_select", true);
			skip = TextUtil2.l(list);
			if (!skip) {
				items = StringUtil.Ku(list, true);
				for (index = 0; index < items.Length; index++) {
					relation = items[index].Substring(0, items[index].IndexOf(':'));
					skip = this.ExpandedRelations.ContainsKey((object)relation);
					if (!skip) {
						this.ExpandedRelations.o(relation, new GrowList<string>());
					}
					relationColumns = (GrowList<string>)this.ExpandedRelations.W(relation);

					relationColumns.Add((object)items[index]);
				}
			}

			UseMappedProperties = this.SelectedProperties.e() <= 0 && ServiceWriterBase.F(brp);

			// With a brp and no mapped-properties mode, each option gives the column (Where), the
			// output name (Tag, falling back to the column when StringUtil.Xh flags it) and the
			// type (Group); read-only options become key columns.
			skip = brp == null || UseMappedProperties;
			if (!skip) {
				for (index = 0; index < brp.bvo.T(); index++) {
					option = (QueryOptions)brp.bvo.S(index);
					columnName = option.Where;
					mappedName = option.Tag;
					skip = !StringUtil.Xh(mappedName);
					if (!skip) {
						mappedName = columnName;
					}
					typeName = option.Group;
					propertyMap.o(columnName.ToLower(), new FeedWriter.ColumnMapping(mappedName, typeName));

					skip = !option.IsReadOnly;
					if (!skip) {
						keyColumns.Add(columnName);
					}
				}
			}
			else {
				// Otherwise, key columns come from the odata:key values, which are read with
				// 1-based indexes.
				skip = this.QueryParameters.GetValueCount("odata:key") <= 0;
				if (!skip) {
					keyCount = this.QueryParameters.GetValueCount("odata:key");
					for (index = 1; index <= keyCount; index++) {
						keyColumns.Add((object)this.QueryParameters.GetAttrAt("odata:key", index));
					}
				}
			}

			// A key name containing a colon is replaced by what StringUtil2.d returns from just
			// past the first colon, so item attributes are looked up by that shorter name.
			for (index = 0; index < keyColumns.I(); index++) {
				keyName = keyColumns.W(index);
				skip = keyName == null || !(keyName.IndexOf(':') > -1);
				if (!skip) {
					keyColumns.a(StringUtil2.d(keyName, keyName.IndexOf(':') + 1), index);
				}
			}
			TopLimit = StringUtil.sv(this.QueryParameters.GetAttr("odata:top"), -1);
		}
		
		/// <summary>
		/// The header is written lazily on the first entry, so InitializeQuery state such as
		/// BaseUri and brp is available to it.
		/// </summary>
		public override void WriteEntry(RequestContext context, AttributeItem item)
		{
			bool write;
			bool skip = brn || IsSingleEntry;
			if (!skip) {
				WriteHeaderSafely(context, item);
			}

			write = true;

			// TopLimit 0 drops every entry, and entryCounter is then never advanced.
			skip = !(TopLimit == 0);
			if (!skip) {
				write = false;

			}
			skip = !write;
			if (!skip) {
				WriteEntryXml(context, item);
			}
		}
	
		/// <summary>
		/// Resets keyPredicate and keyValues and counts the non-null key columns; with none, the
		/// predicate is "(" plus entryCounter plus ")". With one key, only the value appears; with
		/// several, each value is written as name=value. A value is quoted when its mapped type is
		/// empty or "string", and a missing attribute falls back to entryCounter. E.g. keys Id of
		/// type int and Code of type string, with values 7 and AB, give "(Id=7,Code='AB')" and
		/// keyValues "7,AB".
		/// </summary>
		protected internal void BuildKeyPredicate(AttributeItem item)
		{
			keyPredicate.C(0);
			keyPredicate.Ym("(");
			keyValues = "";

			int keyCount = 0;
			for (int index = 0; index < keyColumns.I(); index++) {
				bool skip = keyColumns.W(index) == null;
				if (!skip) {
					keyCount++;
				}
			}

			bool hasKeys = keyCount > 0;
			if (!hasKeys) {
				keyValues = entryCounter.ToString();
				keyPredicate.Ym(keyValues);
			}
			else {
				for (int index = 0; index < keyColumns.I(); index++) {
					string value;
					string literal;
					string keyName;
					string typeName;
					keyName = keyColumns.W(index);
					bool skip = keyName == null;
					if (!skip) {
						value = item.GetAttr(keyName);
						skip = !(value == null);
						if (!skip) {
							value = entryCounter.ToString();
						}
						// The separator is added only after a value has already been recorded in
						// keyValues.
						skip = TextUtil2.l(keyValues);
						if (!skip) {
							keyValues += ",";
							keyPredicate.Ym(",");
						}

						keyValues += value;
						typeName = GetTypeName(keyName.ToLower());

						skip = keyCount <= 1;
						if (!skip) {
							keyPredicate.Ym(TextUtil2.T(keyName) + "=");
						}
						skip = !TextUtil2.l(typeName) && !typeName.ToLower().Equals("string");
						if (!skip) {
							keyPredicate.Ym("'" + TextUtil2.T(value)+ "'");
						} else {
							literal = TextUtil2.T(value);
							keyPredicate.Ym(literal);
						}
					}
				}
			}
			keyPredicate.Ym(")");
		}
		/// <summary>
		/// Looks up the column's type in propertyMap through MapEdmType; an unknown column yields
		/// an empty type and maps like a string.
		/// </summary>
		protected internal string GetEdmType(string name)
		{
			string edmType = MapEdmType(name, null);
			return edmType;
		}

		/// <summary>
		/// The type is looked up by name only when none is passed. A null or "string" type gives
		/// the string constant; every other type is compared in lower case, and an unrecognised
		/// name falls back to the same string constant. Each result is picked from a pair of
		/// ServiceWriterBase constants depending on whether P is below w.
		/// </summary>
		protected internal string MapEdmType(string name, string type)
		{
			string edmType;
			bool skip = !(type == null);
			if (!skip) {
				type = GetTypeName(name);
			}
			skip = type != null && !type.ToLower().Equals("string");
			if (!skip) {
				edmType = P < ServiceWriterBase.w ? ServiceWriterBase.brg : ServiceWriterBase.brh;
			}
			else {
				type = type.ToLower();
				// "date" is tested here first, so when P is at least w a date maps to bri, and
				// only otherwise shares the date/datetime pair below.
				skip = !(P >= ServiceWriterBase.w) || !type.Equals("date");
				if (!skip) {
					edmType = ServiceWriterBase.bri;
				}
				else {
					skip = !type.Equals("datetime") && !type.Equals("date");
					if (!skip) {
						edmType = P < ServiceWriterBase.w ? ServiceWriterBase.I : ServiceWriterBase.E;
					}
					else {
						skip = !type.Equals("int") && !type.Equals("integer");
						if (!skip) {
							edmType = P < ServiceWriterBase.w ? ServiceWriterBase.f : ServiceWriterBase.a;
						}
						else {
							skip = !type.Equals("bool") && !type.Equals("boolean");
							if (!skip) {
								edmType = P < ServiceWriterBase.w ? ServiceWriterBase.b : ServiceWriterBase.brj;
							} else {
								skip = !type.Equals("double");
								if (!skip) {
									edmType = P < ServiceWriterBase.w ? ServiceWriterBase.S : ServiceWriterBase.O;
								} else {
									skip = !type.Equals("decimal");
									if (!skip) {
										edmType = P < ServiceWriterBase.w ? ServiceWriterBase.m : ServiceWriterBase.V;
									} else {
										skip = !type.Equals("binary") && !type.Equals("base64binary") && !type.Equals("hexbinary");
										if (!skip) {
											edmType = P < ServiceWriterBase.w ? ServiceWriterBase.K : ServiceWriterBase.j;
										} else {
											skip = !type.Equals("guid");
											if (!skip) {
												edmType = P < ServiceWriterBase.w ? ServiceWriterBase.Y : ServiceWriterBase.brk;
											} else {
												edmType = P < ServiceWriterBase.w ? ServiceWriterBase.brg : ServiceWriterBase.brh;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return edmType;
		}

		
		/// <summary>
		/// The status code must be set before the first flush; statusWritten keeps later batch
		/// flushes and the footer flush from setting it again.
		/// </summary>
		protected internal override void FlushWithStatus(RequestContext context)
		{
			bool written = statusWritten;
			if (!written) {
				SetStatusCode(context);
				statusWritten = true;

			}
			base.FlushWithStatus(context);
		}

		protected internal void SetStatusCode(RequestContext context)
		{
			ApplyStatusCode(context, false);
		}


		/// <summary>
		/// Does nothing unless FeatureFlags.o(0) holds. On failure, it sets 400 unless the path is
		/// non-null and path.x().a() is already 400 or more. On success, put, patch and merge get
		/// 200 when i.U() is positive and 204 otherwise, but only when context.r("") is non-null
		/// and P equals w; delete gets 204 when context.r("") is non-null. Any other method leaves
		/// the status untouched.
		/// </summary>
		protected internal virtual void ApplyStatusCode(RequestContext context, bool failed)
		{
			IPathInfo path;
			bool skip = !FeatureFlags.o(0);
			if (!skip) {
				skip = !failed;
				if (!skip) {
					path = NullConnectors.Empty();
					skip = path != null && !(path.x().a() < 400);
					if (!skip) {
						context.r("_response").SetAttr("statuscode", "400");
					}
				}
				else {
					skip = !StringUtil.st(this.httpMethod, "put") && !StringUtil.st(this.httpMethod, "patch") && !StringUtil.st(this.httpMethod, "merge");
					if (!skip) {
						skip = context.r("") == null;
						if (!skip) {
							skip = !(P == ServiceWriterBase.w);
							if (!skip) {
								skip = i == null || !(i.U() > 0);
								if (!skip) {
									context.r("_response").SetAttr("statuscode", "200");
								}
								else {
									context.r("_response").SetAttr("statuscode", "204");
								}
							}
						}
					}
					else {
						skip = !StringUtil.st(this.httpMethod, "delete");
						if (!skip) {
							skip = context.r("") == null;
							if (!skip) {
								context.r("_response").SetAttr("statuscode", "204");
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Errors while setting the status are swallowed so the base exception handling always
		/// runs. Afterwards, IsSingleEntry is true, so a later WriteFeedFooter does not append the
		/// feed closing tags.
		/// </summary>
		protected internal override void HandleException(RequestContext context, LogException error)
		{
			try {
				bool written = statusWritten;
				if (!written) {
					ApplyStatusCode(context, true);
					statusWritten = true;
				}
			}
			catch (System.Exception) {
			}
			base.HandleException(context, error);
			{
				IsSingleEntry = true;
			}
		}
		/// <summary>
		/// Writes the XML declaration, the opening feed element with its namespaces, then the
		/// title, id, updated time, an optional brp.n() line, the self link and an optional count;
		/// the feed element is closed by WriteFeedFooter.
		/// </summary>
		protected internal virtual void WriteFeedHeader(RequestContext context, AttributeItem item)
		{
			i.Ym("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			i.Ym("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			i.Ym("xml:base=\"" + TextUtil2.T(BaseUri) + "\" ");
			i.Ym("xmlns:m=\"" + W() + "\" ");
			i.Ym("xmlns:info=\"http://www.melmetro.com/ns?MirorelOps/v2/\" ");
			i.Ym("").Ym(this.l()).Ym("\"");
			i.Ym(">\n");

			i.Ym(ServiceWriterBase.brl + "<title type=\"text\">");
			i.Ym(TextUtil2.T(FeedTitle));
			i.Ym("</title>\n");
			
			i.Ym(ServiceWriterBase.brl + "<id>"
				+ TextUtil2.T(BaseUri)
				+ TextUtil2.T(FeedTitle)
				+ "/</id>\n");

			i.Ym(ServiceWriterBase.brl + "<updated>");
			// atom:updated from the request wins; otherwise TextUtil2.I() supplies the timestamp.
			// BuildEntryXml uses the same rule for inline feeds and entries.
			bool skip = !(this.QueryParameters.TryGetAttr("atom:updated", true) == null);
			if (!skip) {
				i.Ym(TextUtil2.I());
			}
			else {
				i.Ym(TextUtil2.T(this.QueryParameters.TryGetAttr("atom:updated", true)));
			}
			i.Ym("</updated>\n");
			// odata:atomdisablersbinfo set to true suppresses the brp.n() line.
			bool disableInfo = StringUtil.sI(this.QueryParameters.TryGetAttr("odata:atomdisablersbinfo", true), false);
			skip = disableInfo || brp == null;
			if (!skip) {
				i.Ym(ServiceWriterBase.brl).Ym(brp.n()).Ym("\n");
			}
			
			i.Ym(ServiceWriterBase.brl + "<link rel=\"self\" "
				+ "title=\"" + TextUtil2.T(FeedTitle) + "\" "
				+ "href=\""
				+ TextUtil2.T(FeedTitle)
				+ "\" />\n");

			string countXml = "";
			string returnCount = this.QueryParameters.TryGetAttr("odata:return_count", true);
			// When P is below w, the count appears only for inlinecount "allpages". Otherwise, it
			// appears when odata:count is true or when StringUtil.Xh does not flag return_count. A
			// missing return_count is written as 0.
			skip = !(P < ServiceWriterBase.w);
			if (!skip) {
				string inlineCount = this.QueryParameters.TryGetAttr("odata:inlinecount", true);
				skip = !StringUtil.st(inlineCount, "allpages");
				if (!skip) {
					countXml = "<m:count>" + (returnCount == null ? "0" : TextUtil2.T(returnCount)) + "</m:count>";
				}
			}
			else {
				skip = !StringUtil.su(this.QueryParameters.TryGetAttr("odata:count", true), false) && StringUtil.Xh(this.QueryParameters.TryGetAttr("odata:return_count", false));
				if (!skip) {
					countXml = "<m:count>" + (returnCount == null ? "0" : TextUtil2.T(returnCount)) + "</m:count>";
				}
			}
			skip = StringUtil.Xh(countXml);
			if (!skip) {
				i.Ym(ServiceWriterBase.brl + countXml);
			}
		}
		
		/// <summary>
		/// In single-entry mode, the first entry is kept in singleEntryXml, and a second one sets
		/// bro and throws, since a key-based query must match one row. In feed mode, entries go
		/// straight to i.
		/// </summary>
		protected internal virtual void WriteEntryXml(RequestContext context, AttributeItem item)
		{
			entryCounter++;
			bool skip = !IsSingleEntry;
			if (!skip) {
				skip = entryWritten;
				if (!skip) {
					singleEntryXml = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					singleEntryXml += BuildEntryXml(context, item);
					entryWritten = true;
				}
				else {
					bro = true;
					throw new LogException("mirorel:dataservices", "Multiple entries found for key-based query.");
				}
			}
			else {
				i.Ym(BuildEntryXml(context, item));
				entriesInBatch++;

				// The flush happens once the count exceeds 150, so each batch holds 151 entries
				// before the counter restarts at 0.
				skip = entriesInBatch <= 150;
				if (!skip) {
					FlushWithStatus(context);
					entriesInBatch = 0;
				}
			}
		}
	
		/// <summary>
		/// For a feed, an optional next link, with ampersands escaped for XML, and the closing tag
		/// are written and flushed; for a single entry, the held document is written only if an
		/// entry was built.
		/// </summary>
		protected internal virtual void WriteFeedFooter(RequestContext context)
		{
			string nextLink;
			bool skip = IsSingleEntry;
			if (!skip) {
				nextLink = this.GetNextPageLink(context);
				skip = nextLink == null;
				if (!skip) {
					i.Ym("<link rel=\"next\" href=\"").Ym(nextLink.Replace("&", "&amp;")).Ym("\" />\n");
				}
				i.Ym("</feed>\n");
				this.FlushWithStatus(context);
			}
			else {
				skip = !entryWritten;
				if (!skip) {
					i.Ym(singleEntryXml);
					FlushWithStatus(context);
				}
			}
		}

		/// <summary>
		/// Token paging takes precedence: with prov:usepagingtoken, a link carries $skiptoken,
		/// unless StringUtil.Xh flags the token, which gives no link. Otherwise, server paging
		/// applies, and a full page implies more rows. E.g. odata:skip 40, prov:count 20 and page
		/// size 20 give $skip=60, while a count of 15 gives no link.
		/// </summary>
		protected internal string GetNextPageLink(RequestContext context)
		{
			string skipToken;

			bool skip = !StringUtil.su(context.q().TryGetAttr("prov:usepagingtoken", true), false);
			if (!skip) {
				skipToken = context.q().TryGetAttr("prov:skiptoken", true);
				skip = !StringUtil.Xh(skipToken);
				if (!skip) {
					return null;
				}
				return BuildPageLink("$skiptoken", skipToken);
			}

			int pageSize = StringUtil.sv(context.q().TryGetAttr("odata:serverpagingsize", true), 0);
			skip = pageSize <= 0;
			if (!skip) {
				int skipCount = StringUtil.sv(context.q().TryGetAttr("odata:skip", true), 0);
				int rowCount = StringUtil.sv(context.q().TryGetAttr("prov:count", true), 0);
				skip = rowCount < pageSize;
				if (!skip) {
					return BuildPageLink("$skip", (skipCount + rowCount).ToString());
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns an empty mapping instead of null for an empty or unknown name, so callers can
		/// read its fields directly.
		/// </summary>
		protected internal FeedWriter.ColumnMapping GetColumnMapping(string name)
		{
			FeedWriter.ColumnMapping mapping;
			bool found = !TextUtil2.l(name) && propertyMap.ContainsKey(name);
			if (!found) {
				mapping = new ColumnMapping("", "");
			}
			else {
				mapping = (FeedWriter.ColumnMapping)propertyMap.W(name);
			}
			return mapping;
		}

		/// <summary>
		/// Returns "" for an empty or unknown name; callers treat "" as "no mapping".
		/// </summary>
		protected internal string GetMappedName(string name)
		{
			FeedWriter.ColumnMapping mapping;
			string mappedName;
			bool found = !TextUtil2.l(name) && propertyMap.ContainsKey(name);
			if (!found) {
				mappedName = "";
			}
			else {
				mapping = (FeedWriter.ColumnMapping)propertyMap.W(name);
				mappedName = mapping.MappedName;
			}
			return mappedName;
		}
		protected internal string GetTypeName(string name)
		{
			FeedWriter.ColumnMapping mapping;
			string typeName;
			bool found = !TextUtil2.l(name) && propertyMap.ContainsKey(name);
			if (!found) {
				typeName = "";
			}
			else {
				mapping = (FeedWriter.ColumnMapping)propertyMap.W(name);
				typeName = mapping.TypeName;
			}
			return typeName;
		}

		/// <summary>
		/// brn is set before writing, so a header that throws is not attempted again; a
		/// LogException is handed to LE instead of escaping.
		/// </summary>
		private void WriteHeaderSafely(RequestContext context, AttributeItem item)
		{
			brn = true;
			try {
				WriteFeedHeader(context, item);
			}
			catch (LogException error) {
				LE(context, error);
			}
		}

		/// <summary>
		/// Starts from BaseUri plus FeedTitle. If name occurs after position 0, the text is cut at
		/// position - 1, dropping the character before name, and any text from the next "&amp;;" is
		/// re-appended. Then "&amp;;" or "?" is added, depending on whether a '?' remains, followed
		/// by name=value.
		/// </summary>
		private string BuildPageLink(string name, string value)
		{
			SqlTextBuilder link = new SqlTextBuilder();
			string current = TextUtil2.T(BaseUri) + TextUtil2.T(FeedTitle);
			int position = current.IndexOf(name);
			int nextAmp;
			string result;
			bool skip = position <= 0;
			if (!skip) {
				nextAmp = current.IndexOf("&;", position + 1);
				link.Ym(StringUtil2.U(current, 0, position - 1));
				skip = nextAmp <= position;
				if (!skip) {
					link.Ym(StringUtil2.d(current, nextAmp));
				}
			}
			else {
				link.Ym(current);
			}
			skip = link.ToString().IndexOf('?') <= -1;
			if (!skip) {
				link.Ym("&;");
			} else {
				link.Ym("?");
			}
			link.Ym(name).Ym("=")
				.Ym(value);
			result = link.ToString();
			return result;
		}

		/// <summary>
		/// The key predicate is built first because the entry id, edit link and every relationship
		/// href embed it.
		/// </summary>
		private string BuildEntryXml(RequestContext context, AttributeItem item)
		{
			entryBuffer.C(0);
			BuildKeyPredicate(item);
			bool hasKey;
			int index;
			AttributeItem parameters;
			string relationName;
			string relationKey;
			string relationTable;
			string relationType;
			GrowList<string> selectedColumns;
			SqlTextBuilder feedHead;
			SqlTextBuilder entries;
			bool isEmpty;
			ValueList relationColumns;
			int rowCount;
			int row;
			string rowKey;
			string rowPredicate;
			int other;
			string otherName;

			string otherTable;
			int column;
			string columnName;
			string propertyName;
			string value;
			string shortName;
			string edmType;
			IValueSource names;
			string name;
			string xml;
			bool skip = !IsSingleEntry;
			if (!skip) {
				entryBuffer.Ym(ServiceWriterBase.brl + "<entry");
				entryBuffer.Ym(namespaceAttributes.ToString());
				entryBuffer.Ym(">\n");
			}
			else {
				entryBuffer.Ym(ServiceWriterBase.brl + "<entry>\n");
			}
			entryBuffer.Ym(ServiceWriterBase.r + "<title>").Ym(StringUtil.Xz(keyValues)).Ym("</title>\n");
			entryBuffer.Ym(ServiceWriterBase.r + "<id>")
				.Ym(TextUtil2.T(BaseUri) + TextUtil2.T(FeedTitle) + keyPredicate.ToString())
				.Ym("</id>\n");
			// A category is written only when base.x is non-empty; its term joins base.x and the
			// feed title.
			skip = base.x == null || !(base.x.Length > 0);
			if (!skip) {
				entryBuffer.Ym(ServiceWriterBase.r + "<category term=\""
					+ base.x
					+ "." + TextUtil2.T(FeedTitle)
					+ "\" scheme=\""
					+ this.v() + "\"/>\n");
			}
			hasKey = false;
			// The edit link needs at least one key column that has a non-empty value in this item;
			// counter-based fallback keys do not count.
			for (index = 0; index < keyColumns.I() && !hasKey; index++) {
				hasKey = !TextUtil2.l(keyColumns.W(index)) && !TextUtil2.l(item.GetAttr(keyColumns.W(index)));
			}
			skip = !hasKey;
			if (!skip) {
				entryBuffer.Ym(ServiceWriterBase.r + "<link rel=\"edit\" title=\"")
					.Ym(TextUtil2.T(FeedTitle)).Ym("\" href=\"")
					.Ym(TextUtil2.T(FeedTitle)).Ym(keyPredicate.ToString())
					.Ym("\"/>\n");
			}

			parameters = context.q();
			// Each relationship (1-based) becomes a link that contains an inline feed; the feed
			// head is built separately so it can be written alone when no values are found.
			for (index = 1; index <= item.GetValueCount("relationship:name"); index++) {
				relationName = item.GetAttrAt("relationship:name", index);
				relationKey = StringUtil.Xu(relationName);
				relationTable = item.GetAttrAt("relationship:table", index);
				relationType = item.GetAttrAt("relationship:type", index);

				entryBuffer.Ym(ServiceWriterBase.r + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/")
					.Ym(TextUtil2.T(relationName)).Ym("\" type=\"application/atom+xml;type=feed\" ");
				entryBuffer.Ym("title=\"").Ym(TextUtil2.T(relationName)).Ym("\" href=\"")
					.Ym(TextUtil2.T(FeedTitle)).Ym(keyPredicate.ToString())
					.Ym("/").Ym(TextUtil2.T(relationName))
					.Ym("\">\n");

				selectedColumns = (GrowList<string>)this.ExpandedRelations.W(relationKey);
				feedHead = new SqlTextBuilder();
				entries = new SqlTextBuilder();
				isEmpty = true;

				feedHead.Ym(ServiceWriterBase.c).Ym("<inline>\n");
				feedHead.Ym(ServiceWriterBase.u).Ym("<feed>\n");
				feedHead.Ym(ServiceWriterBase.Q).Ym("<id>" + TextUtil2.T(BaseUri) + TextUtil2.T(FeedTitle) + keyPredicate.ToString() + "/" + TextUtil2.T(relationName) + "</id>\n");
				feedHead.Ym(ServiceWriterBase.Q).Ym("<title>" + TextUtil2.T(relationName) + "</title>\n");
				feedHead.Ym(ServiceWriterBase.Q + "<updated>");
				skip = !(this.QueryParameters.TryGetAttr("atom:updated", true) == null);
				if (!skip) {
					feedHead.Ym(TextUtil2.I());
				} else {
					feedHead.Ym(TextUtil2.T(this.QueryParameters.TryGetAttr("atom:updated", true)));
				}
				feedHead.Ym("</updated>\n");
				feedHead.Ym(ServiceWriterBase.Q + "<link rel=\"self\" ");
				feedHead.Ym("title=\"").Ym(TextUtil2.T(relationName)).Ym("\" href=\"")
					.Ym(TextUtil2.T(FeedTitle)).Ym(keyPredicate.ToString())
					.Ym("/").Ym(TextUtil2.T(relationTable))
					.Ym("\"/>\n");

				// The inline entries come from parameters that match "relationKey:*"; when there
				// are none, only the feed head is written.
				relationColumns = parameters.ResolveValues(relationKey + ":*");
				skip = relationColumns.T() <= 0;
				if (!skip) {
					// The row count comes from "<relation>_count" and is forced to 1 when
					// StringUtil.XM(relationType) is 1.
					rowCount = StringUtil.sv(item.GetAttr(relationKey + "_count"), 0);
					skip = !(StringUtil.XM(relationType) == 1);
					if (!skip) {
						rowCount = 1;
					}
					for (row = 0; row < rowCount; row++) {
						// Row keys are read 1-based from "<relation>_key" and quoted when
						// "_key_type" is "string", giving e.g. "('A1')"; an empty key leaves the
						// id and hrefs without a predicate.
						rowKey = item.GetAttrAt(relationKey + "_key", row + 1);
						rowPredicate = "";
						skip = StringUtil.Xh(rowKey);
						if (!skip) {
							rowPredicate = TextUtil2.T(rowKey);
							skip = !StringUtil.sx(item.GetAttrAt(relationKey + "_key_type", row + 1), "string");
							if (!skip) {
								rowPredicate = "'" + rowPredicate + "'";
							}
							rowPredicate = "(" + rowPredicate + ")";
						}

						entries.Ym(ServiceWriterBase.Q + "<entry>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<id>").Ym(TextUtil2.T(BaseUri) + TextUtil2.T(relationName) + rowPredicate).Ym("</id>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<title type=\"text\">").Ym(StringUtil.Xh(rowKey) ? rowKey : TextUtil2.T(rowKey)).Ym("</title>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<updated>");
						skip = !(this.QueryParameters.TryGetAttr("atom:updated", true) == null);
						if (!skip) {
							entries.Ym(TextUtil2.I());
						}
						else {
							entries.Ym(TextUtil2.T(this.QueryParameters.TryGetAttr("atom:updated", true)));
						}
						entries.Ym("</updated>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<link rel=\"edit\" title=\"")
							.Ym(TextUtil2.T(relationName)).Ym("\" href=\"")
							.Ym(TextUtil2.T(relationTable) + rowPredicate)
							.Ym("\"/>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/")
							.Ym(TextUtil2.T(FeedTitle)).Ym("\" type=\"application/atom+xml;type=entry\" ");
						entries.Ym("title=\"").Ym(TextUtil2.T(FeedTitle)).Ym("\" href=\"")
							.Ym(TextUtil2.T(relationTable) + rowPredicate)
							.Ym("/").Ym(TextUtil2.T(FeedTitle))
							.Ym("\"/>\n");

						// Each other relationship of the item gets a link from the inline entry;
						// the relation being expanded is skipped.
						for (other = 1; other <= item.GetValueCount("relationship:name"); other++) {
							otherName = item.GetAttrAt("relationship:name", other);
							otherTable = item.GetAttrAt("relationship:table", other);
							skip = StringUtil.sx(otherName, relationKey);
							if (!skip) {
								entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/")
									.Ym(TextUtil2.T(otherTable)).Ym("\" type=\"application/atom+xml;type=entry\" ");
								entries.Ym("title=\"").Ym(TextUtil2.T(FeedTitle)).Ym("\" href=\"")
									.Ym(TextUtil2.T(relationTable) + rowPredicate)
									.Ym("/").Ym(TextUtil2.T(otherTable))
									.Ym("\"/>\n");
							}
						}
						skip = base.x == null || !(base.x.Length > 0);
						if (!skip) {
							entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<category term=\"")
								.Ym(base.x).Ym(".").Ym(TextUtil2.T(relationName))
								.Ym("\" scheme=\"")
								.Ym(v() + "\"/>\n");
						}
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "<content type=\"application/xml\">\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.r + "<m:properties>\n");
						for (column = 0; column < relationColumns.T(); column++) {
							columnName = relationColumns.S(column).ToString();
							// With an expand_select list for this relation, columns not in it are
							// skipped; without a list, every column is written.
							skip = selectedColumns == null || selectedColumns.Contains(columnName);
							if (!skip) {
								continue;
							}
							skip = !columnName.StartsWith(relationKey + ":");
							if (!skip) {
								propertyName = parameters.GetAttr(columnName);
								// Row values are read with a 0-based suffix, "column_0" for the
								// first row, unlike the 1-based key attributes.
								value = item.GetAttr(columnName + "_" + row);
								shortName = StringUtil2.d(columnName, relationKey.Length + 1);
								edmType = parameters.GetAttr(relationKey + "_" + shortName + "_type");
								edmType = MapEdmType(shortName, edmType);

								entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.c).Ym("<d:" + propertyName);
								skip = TextUtil2.l(edmType);
								if (!skip) {
									// An empty value with a non-string type becomes null, so it is
									// written with m:null="true" instead of an empty typed
									// element.
									skip = !"".Equals(value) || edmType.Equals(P < ServiceWriterBase.w ? ServiceWriterBase.brg : ServiceWriterBase.brh);
									if (!skip) {
										value = null;
									}
									entries.Ym(" m:type=\"" + edmType + "\"");
									skip = !(value == null);
									if (!skip) {
										entries.Ym(" m:null=\"true\"");
									} else {
										value = FormatValue(value, edmType, P, T());
									}
								}
								skip = !(value == null);
								if (!skip) {
									entries.Ym("/>\n");
								} else {
									skip = !isEmpty;
									if (!skip) {
										isEmpty = false;
									}
									entries.Ym(">").Ym(TextUtil2.T(value)).Ym("</d:" + propertyName + ">\n");
								}
							}
						}
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.r + "</m:properties>\n");
						entries.Ym(ServiceWriterBase.Q + ServiceWriterBase.brl + "</content>\n");
						entries.Ym(ServiceWriterBase.Q + "</entry>\n");
					}
				}
				entries.Ym(ServiceWriterBase.u + "</feed>\n");
				entries.Ym(ServiceWriterBase.c + "</inline>\n");
				// isEmpty stays true only when no value was written. Then, when XM is 1, an empty
				// "<inline/>" is written; otherwise the feed head is closed without entries. The
				// closing tags already appended to entries are then discarded.
				skip = !isEmpty;
				if (!skip) {
					skip = !(StringUtil.XM(relationType) == 1);
					if (!skip) {
						entryBuffer.Ym(ServiceWriterBase.c + "<inline/>\n");
					} else {
						entryBuffer.Ym(feedHead + "</feed>\n");
						entryBuffer.Ym(ServiceWriterBase.c + "</inline>\n");
					}
				} else {
					entryBuffer.Ym(feedHead.ToString() + entries.ToString());
				}
				entryBuffer.Ym(ServiceWriterBase.r + "</link>\n");
			}
			entryBuffer.Ym(ServiceWriterBase.r + "<content type=\"application/xml\">\n");
			entryBuffer.Ym(ServiceWriterBase.c + "<m:properties>\n");
			// In mapped-properties mode, the names come from the item's own values; otherwise they
			// are the keys of propertyMap.
			skip = !UseMappedProperties;
			if (!skip) {
				names = item.ResolveValues(null).x();
			}
			else {
				names = propertyMap.G();
			}
			for (; names.YO(); ) {
				name = (string)names.Yi();
				// With a selection, "*" keeps every property; otherwise the lower-cased mapped
				// name must be selected. Skipped properties emit no newline.
				skip = this.SelectedProperties.e() <= 0;

				if (!skip) {
					columnName = GetMappedName(name).ToLower();
					skip = !this.SelectedProperties.ContainsKey("*");
					if (!skip) {
						WriteProperty(item, name);
					} else {
						skip = !this.SelectedProperties.ContainsKey(columnName);
						if (!skip) {
							WriteProperty(item, name);
						}
						else {
							continue;
						}
					}
				}
				else {
					WriteProperty(item, name);
				}
				entryBuffer.Ym("\n");
			}
			entryBuffer.Ym(ServiceWriterBase.c + "</m:properties>\n");
			entryBuffer.Ym(ServiceWriterBase.r + "</content>\n");
			entryBuffer.Ym(ServiceWriterBase.brl + "</entry>\n");

			xml = entryBuffer.ToString();
			return xml;
		}
		/// <summary>
		/// The value is read by name, falling back to the mapped name. The type is looked up by the
		/// original name, and the element name is mapped unless UseMappedProperties holds.
		/// </summary>
		private void WriteProperty(AttributeItem item, string name)
		{
			string value = item.GetAttr(name);
			string edmType;
			bool skip = !(value == null);
			if (!skip) {
				value = item.GetAttr(GetMappedName(name));
			}
			edmType = this.GetEdmType(name);
			skip = UseMappedProperties;
			if (!skip) {
				name = GetMappedName(name);
			}
			entryBuffer.Ym(ServiceWriterBase.u + "<d:" + name);
			skip = TextUtil2.l(edmType);
			if (!skip) {
				// As for inline properties, an empty non-string value is written as m:null="true".
				skip = !"".Equals(value)
					|| edmType.Equals(P < ServiceWriterBase.w ? ServiceWriterBase.brg : ServiceWriterBase.brh);
				if (!skip) {
					value = null;
				}
				entryBuffer.Ym(" m:type=\"").Ym(edmType).Ym("\"");
				skip = !(value == null);
				if (!skip) {
					entryBuffer.Ym(" m:null=\"true\"");
				} else {
					value = FormatValue(value, edmType, P, T());
				}
			}
			skip = !(value == null);
			if (!skip) {
				entryBuffer.Ym("/>");
			}
			else {
				entryBuffer.Ym(">").Ym(TextUtil2.T(value))
					.Ym("</d:" + name + ">");
			}
		}

		/// <summary>
		/// Date types are parsed with the invariant culture and formatted as "yyyy-MM-dd" for bri,
		/// or with dateFormat otherwise. Boolean values are normalised to "true" or "false" through
		/// StringUtil.su with a default of false. Every other value is returned unchanged.
		/// </summary>
		public static string FormatValue(string value, string edmType, double version, string dateFormat)
		{
			FlexibleDateTime date;

			string result;
			bool skip = !edmType.Equals(version < ServiceWriterBase.w ? ServiceWriterBase.I : ServiceWriterBase.E) && !edmType.Equals(ServiceWriterBase.bri);
			if (!skip) {
				date = FlexibleDateTime.ParseWithCulture(value, false, System.Globalization.CultureInfo.InvariantCulture);
				value = date.Format(edmType.Equals(ServiceWriterBase.bri) ? "yyyy-MM-dd" : dateFormat);
			} else {
				skip = !edmType.Equals(version < ServiceWriterBase.w ? ServiceWriterBase.b : ServiceWriterBase.brj);
				if (!skip) {
					value = StringUtil.su(value, false) ? "true" : "false";
				}
			}

			result = value;

			return result;
		}

		/// <summary>
		/// Pairs the output property name with its type name for one column; an entry in
		/// propertyMap is created in InitializeQuery.
		/// </summary>
		protected internal sealed class ColumnMapping
		{
			public string MappedName;
			public string TypeName;

			public ColumnMapping(string mappedName, string typeName)
			{
				MappedName = mappedName;
				this.TypeName = typeName;
			}
		}

	}
}

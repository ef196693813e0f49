/*
 * Serializes query results as JSON, choosing the shape by comparing P with brf, w, bre and G. When
 * P is at least brf, the feed is an object with @odata.context or odata.metadata, an optional
 * count and a "value" array. Otherwise it is a "results" array, or a bare array when P equals bre,
 * and each entry gets a __metadata block. InitializeQuery must run first to fix the type name and
 * set URI. WriteFeedHeader then opens the wrapper, WriteEntryXml writes each row with its related
 * rows and properties, and WriteFeedFooter closes everything. Output is flushed every 150-odd
 * entries and once at the end.
 */
namespace SqlFunctions {
    using System;
    using System.Text.RegularExpressions;

    internal class JsonFeedWriter : FeedWriter {
        public override void InitializeQuery(RequestContext context) {
            base.InitializeQuery(context);

            entityTypeName = this.x + "." + this.H;
            // FeedTitle must already be set by the base class or a subclass before this line,
            // because it is baked into the URI.
            entitySetUri = BaseUri + FeedTitle;
        }

        protected internal override bool IsBodyRequired() {
            bool required = true;

            return required;
        }

        protected internal override void HandleException(RequestContext context, LogException error) {
            base.HandleException(context, error);

            this.hasError = true;
        }

        protected internal override void WriteFeedHeader(RequestContext context, AttributeItem entry) {
            // A JSONP callback name rejected by GetCallbackName becomes null, so the output is
            // simply not wrapped.
            string callback = GetCallbackName();

            if (!TextUtil2.l(callback)) {
                i.Ym(callback).Ym("(");
            }

            if (P >= brf) {
                if (P >= w) {
                    i.Ym("{\"@odata.context\":\"");
                } else {
                    i.Ym("{\"odata.metadata\":\"");
                }

                // The context URL ends in "$metadata#" plus FeedTitle after StringUtil.XI.
                i.Ym(BaseUri).Ym("$metadata#").Ym(StringUtil.XI(FeedTitle)).Ym("\",");

                string countProperty = "";
                // The count value comes from odata:return_count, and "0" is written when it is
                // absent.
                string count = this.QueryParameters.TryGetAttr("odata:return_count", true);

                // When P is below w, a count appears only when inlinecount matches "allpages".
                // Otherwise @odata.count appears when odata:count passes StringUtil.su or a
                // return_count is present.
                if (P < w) {
                    string inlineCount = this.QueryParameters.TryGetAttr("odata:inlinecount", true);

                    if (StringUtil.st(inlineCount, "allpages")) {
                        countProperty = "\"odata.count\":" + (count == null ? "0" : count) + ",";
                    }
                } else if (StringUtil.su(this.QueryParameters.TryGetAttr("odata:count", true), false) || !StringUtil.Xh(this.QueryParameters.TryGetAttr("odata:return_count", false))) {
                    countProperty = "\"@odata.count\":" + (count == null ? "0" : count) + ",";
                }

                if (!StringUtil.Xh(countProperty)) {
                    i.Ym(countProperty);
                }

                i.Ym("\"value\":[");
            } else if (P == bre) {
                i.Ym("{\r\n");
                i.Ym("");
                i.Ym("[");
            } else {
                i.Ym("{\r\n");
                i.Ym("");
                i.Ym("\"results\": ");
                i.Ym("[");
            }
        }

        protected internal override void WriteEntryXml(RequestContext context, AttributeItem entry) {
            // entryCounter counts every entry and is what CollectionResponseWriter checks.
            // entryCount, incremented at the end, drives the separators.
            entryCounter++;
            // Fills keyPredicate, which WriteMetadata uses whenever it is given an empty
            // predicate.
            BuildKeyPredicate(entry);

            if (IsSingleEntry) {
                string callback = GetCallbackName();
                if (!TextUtil2.l(callback)) {
                    i.Ym(callback).Ym("(");
                }
            }

            if (entryCount > 0) {
                i.Ym(", ");
            }

            i.Ym("{");

            // A single entry carries its own context URL, ending in /$entity or /@Element
            // depending on P.
            if (IsSingleEntry) {
                if (P >= brf) {
                    if (P >= w) {
                        i.Ym("\"@odata.context\":\"").Ym(BaseUri)
                          .Ym("$metadata#")
                          .Ym(StringUtil.XI(FeedTitle))
                          .Ym("/$entity\"");
                    } else {
                        i.Ym("\"odata.metadata\":\"").Ym(BaseUri)
                          .Ym("$metadata#")
                          .Ym(StringUtil.XI(FeedTitle))
                          .Ym("/@Element\"");
                    }

                    p();
                } else {
                    i.Ym("");
                }
            }

            if (P < brf) {
                // The empty predicate makes WriteMetadata fall back to the keyPredicate built
                // above.
                WriteMetadata(entitySetUri, entityTypeName, "");
            }

            //relationships
            AttributeItem request = context.q();

            // Relationship values are read with 1-based indexes, from 1 up to GetValueCount.
            for (int relation = 1; relation <= entry.GetValueCount("relationship:name"); relation++) {
                string relationName = entry.GetAttrAt("relationship:name", relation);
                string relationKey = StringUtil.Xu(relationName);
                string relationTable = entry.GetAttrAt("relationship:table", relation);
                string relationType = entry.GetAttrAt("relationship:type", relation);
                // A relation whose "key:*" lookup yields no columns is skipped and writes no
                // property at all.
                ValueList relationColumns = request.ResolveValues(relationKey + ":*");

                if (relationColumns.T() <= 0) {
                    continue;
                }

                // When ExpandedRelations has a list for this relation, only the columns in it are
                // written. A null list means every column is written.
                GrowList<string> expanded = (GrowList<string>) this.ExpandedRelations.W(relationKey);
                // The row count comes from the "key_count" attribute, defaulting to 0. When
                // StringUtil.XM of the type gives 1, exactly one row is written regardless of that
                // count.
                int rowCount = StringUtil.sv(entry.GetAttr(relationKey + "_count"), 0);

                if (StringUtil.XM(relationType) == 1) {
                    rowCount = 1;
                }

                if (P < brf) {
                    p();
                }

                i.Ym("\"").Ym(relationName).Ym("\": ");

                bool allEmpty = true;
                SqlTextBuilder rows = new SqlTextBuilder();
                // These are parallel arrays indexed by column. Slots for filtered columns, or
                // names lacking the "key:" prefix, stay null and are skipped later.
                string[] columnNames = new string[relationColumns.T()];
                string[] columnLabels = new string[relationColumns.T()];
                string[] columnTypes = new string[relationColumns.T()];

                for (int column = 0; column < relationColumns.T(); column++) {
                    string columnName = relationColumns.S(column).ToString();

                    if (expanded != null && !expanded.Contains(columnName)) {
                        continue;
                    }

                    if (columnName.StartsWith(relationKey + ":")) {
                        columnNames[column] = columnName;
                        columnLabels[column] = request.TryGetAttr(columnName, true);
                        // For key "orders" and column "orders:total", offset 7 (just past the
                        // colon) goes to StringUtil2.d, and the result is wrapped as "orders_" +
                        // ... + "_type".
                        columnTypes[column] = request.GetAttr(relationKey + "_" + StringUtil2.d(columnName, relationKey.Length + 1) + "_type");
                    }
                }

                for (int row = 0; row < rowCount; row++) {
                    rows.Ym("{");

                    if (P < brf) {
                        // Row keys are 1-based while rows are 0-based. A key of 5 becomes "(5)",
                        // and "abc" with a string type becomes "('abc')".
                        string keyValue = entry.GetAttrAt(relationKey + "_key", row + 1);

                        if (!StringUtil.Xh(keyValue)) {
                            if (StringUtil.sx(entry.GetAttrAt(relationKey + "_key_type", row + 1), "string")) {
                                keyValue = "'" + keyValue + "'";
                            }

                            keyValue = "(" + keyValue + ")";
                        }

                        WriteMetadata(BaseUri + relationTable, this.x + "." + relationTable, keyValue, rows);
                        J(rows);
                    }

                    bool hasColumn = false;

                    for (int column = 0; column < relationColumns.T(); column++) {
                        if (null == columnNames[column]) {
                            continue;
                        }

                        // Cell values are stored as column name, underscore and 0-based row, for
                        // example "orders:total_0".
                        string cellValue = entry.GetAttr(columnNames[column] + "_" + row);

                        // allEmpty stays true only if every selected cell in every row fails the
                        // Xh check.
                        if (allEmpty && !StringUtil.Xh(cellValue)) {
                            allEmpty = false;
                        }

                        if (hasColumn) {
                            J(rows);
                        }

                        J(columnLabels[column], columnTypes[column], cellValue, rows);

                        hasColumn = true;
                    }

                    rows.Ym("}");

                    if (row < rowCount - 1) {
                        J(rows);
                    }
                }

                // When every cell is empty, the built rows are discarded. XM value 0 gives "[]",
                // and any other value gives "null".
                if (allEmpty) {
                    if (StringUtil.XM(relationType) == 0) {
                        i.Ym("[]");
                    } else {
                        i.Ym("null");
                    }
                } else {
                    if (StringUtil.XM(relationType) == 0) {
                        i.Ym("[").Ym(rows).Ym("]");
                    } else {
                        i.Ym(rows);
                    }
                }

                if (P > G) {
                    p();
                }
            }

            bool hasProperty = false;
            IValueSource properties;

            // With mapped properties off, iteration follows propertyMap, for example the columns
            // CollectionResponseWriter loads.
            if (UseMappedProperties) {
                properties = entry.MatchValues(null, false).x();
            } else {
                properties = propertyMap.G();
            }

            while (properties.YO()) {
                string propertyKey = (string) properties.Yi();

                ColumnMapping mapping = GetColumnMapping(propertyKey);
                string propertyName = StringUtil.Xu(mapping.MappedName);

                // Properties are filtered only when SelectedProperties.e() is positive and it
                // holds neither "*" nor this property name.
                if (this.SelectedProperties.e() > 0 && !this.SelectedProperties.ContainsKey("*") && !this.SelectedProperties.ContainsKey(propertyName)) {
                    continue;
                }

                // The raw key is tried first, then the mapped name.
                ValueList propertyValues = entry.FindValues(propertyKey, true);

                if (null == propertyValues) {
                    propertyValues = entry.FindValues(propertyName, true);
                }

                // When P is below brf, p() runs before every property because __metadata already
                // precedes them. Otherwise it runs only between properties.
                if (P < brf || hasProperty) {
                    p();
                }

                string typeName = mapping.TypeName;
                if (!UseMappedProperties) {
                    // Properties from propertyMap are output under their mapped name, not the
                    // lowercased lookup key.
                    propertyKey = mapping.MappedName;
                }

                // Only the first value is written, and null is written when neither lookup found
                // any.
                C(propertyKey, typeName, propertyValues == null ? null : (string) propertyValues.J(0));

                hasProperty = true;
            }

            if (!hasProperty) {
                // When no property was written, TrimTrailingSeparator may strip a trailing ", "
                // before the brace closes.
                TrimTrailingSeparator(i);
            }

            if (IsSingleEntry) {
                if (P <= G) {
                    i.Ym("}");
                }
            }

            i.Ym("}");

            entriesInBatch++;

            // The counter is checked after incrementing, so a flush happens on the 151st entry
            // since the last reset.
            if (entriesInBatch > 150) {
                FlushWithStatus(context);
                entriesInBatch = 0;
            }

            entryCount++;
        }

        protected internal override void WriteFeedFooter(RequestContext context) {
            // After HandleException, the footer, the callback close and the final flush are all
            // skipped.
            if (this.hasError) {
                return;
            }

            if (!IsSingleEntry) {
                if (P >= brf) {
                    string nextLink = this.GetNextPageLink(context);

                    // Without a next link the array and object close together. Otherwise the next
                    // link follows as a property, named by P.
                    if (TextUtil2.l(nextLink)) {
                        i.Ym("]}");
                    } else {
                        i.Ym("],\r\n");
                        if (P >= w) {
                            i.Ym("\"@odata.nextLink\":\"");
                        } else {
                            i.Ym("\"odata.nextLink\":\"");
                        }
                        i.Ym(nextLink).Ym("\"\r\n}");
                    }
                } else {
                    i.Ym("\r\n]");

                    if (P == bre) {
                        i.Ym("}");
                    } else {
                        // An explicit odata:nexturl wins over the computed page link.
                        string nextLink = context.q().GetAttr("odata:nexturl");

                        if (TextUtil2.l(nextLink)) {
                            nextLink = this.GetNextPageLink(context);
                        }

                        if (!TextUtil2.l(nextLink)) {
                            i.Ym(",\r\n\"__next\": \"").Ym(nextLink).Ym("\"");
                        }

                        // odata:count is tried before odata:return_count. Unlike the header's
                        // count, __count is written as a quoted string.
                        string count = this.QueryParameters.TryGetAttr("odata:count", true);

                        if (TextUtil2.l(count)) {
                            count = this.QueryParameters.TryGetAttr("odata:return_count", true);
                        }

                        if (!TextUtil2.l(count)) {
                            i.Ym(",\r\n\"__count\": \"").Ym(count).Ym("\"");
                        }

                        // This closes the "results" object and then the outer object opened by
                        // WriteFeedHeader.
                        i.Ym("\r\n}\r\n");
                        i.Ym("}");
                    }
                }
            }

            string callback = GetCallbackName();

            if (!TextUtil2.l(callback)) {
                i.Ym(");");
            }

            // This is the final flush for every path that reaches this point.
            FlushWithStatus(context);
        }

        private void WriteMetadata(string uri, string type, string predicate) {
            WriteMetadata(uri, type, predicate, i);
        }

        /// <summary>
        /// The value is returned unchanged when TextUtil2.l accepts it. Otherwise it must be a
        /// dotted identifier path: "app.cb" passes, while "alert(1)" gives null.
        /// </summary>
        private string GetCallbackName() {
            string callback = this.QueryParameters.TryGetAttr("odata:callback", true);

            if (TextUtil2.l(callback)) {
                return callback;
            }

            return Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$") ? callback : null;
        }

        /// <summary>
        /// Writes "__metadata": {"uri": uri + predicate, "type": type} into the given builder.
        /// J(builder) runs between the two only when both are present, and keyPredicate stands in
        /// for an empty predicate.
        /// </summary>
        private void WriteMetadata(string uri, string type, string predicate, SqlTextBuilder builder) {
            builder.Ym("\r\n\"").Ym(MetadataKey).Ym("\": {\r\n");

            if (uri != null) {
                if (StringUtil.Xh(predicate)) {
                    predicate = keyPredicate.ToString();
                }

                builder.Ym("\"").Ym(UriKey).Ym("\": \"").Ym(uri).Ym(predicate).Ym("\"");
            }

            if (type != null) {
                if (uri != null) {
                    J(builder);
                }

                builder.Ym("\"").Ym(TypeKey).Ym("\": \"").Ym(type).Ym("\"\r\n");
            }

            builder.Ym("}");
        }

        private void TrimTrailingSeparator(SqlTextBuilder builder) {
            // The last ", ".Length characters, located through builder.U(), are compared with ",
            // ". When they match, the same range is passed to builder.b.
            if (StringUtil.st(", ", StringUtil2.n(builder, builder.U() - ", ".Length))) {
                builder.b(builder.U() - ", ".Length, builder.U());
            }
        }

        /// <summary>
        /// Counts entries already written, so every entry except the first is preceded by ", ".
        /// </summary>
        private int entryCount = 0;
        private string entityTypeName = null;
        private string entitySetUri = null;
        private bool hasError = false;

        /// <summary>
        /// These are public and non-readonly, so changing them renames these keys in every
        /// __metadata block that follows.
        /// </summary>
        public static string MetadataKey = "__metadata";
        public static string UriKey = "uri";
        public static string TypeKey = "type";
    }
}

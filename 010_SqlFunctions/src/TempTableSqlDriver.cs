/*
 * Adapts the generic data access base class to a plain SQL backend that creates temp tables and
 * merges them into source tables. Metadata lookups normalize catalog, schema and object names
 * before delegating to the base class. CreateTempTable reads the source table's columns through
 * that same lookup and builds a temp table with those columns. MergeTable reads the source columns
 * again and passes them, with both tables, to TableSql.MergeRows. Failures in both steps are
 * rethrown through ErrorMessages2, tagged with the provider name.
 */
using System;
using System.Data;
using System.Data.CData.Common;
using System.Data.CData.Sql;

namespace SqlFunctions {
	internal class TempTableSqlDriver : DataAccessBase2 {
		public TempTableSqlDriver(IDataConnection conn) : base(conn) { }

		/// <summary>
		/// The query processor receives rebuildOptions only after base.OpenConnection has run.
		/// </summary>
		protected internal override void OpenConnection(bool bEnabled) {
            base.OpenConnection(bEnabled);
			queryProcessor.S(rebuildOptions);
		}

        /// <summary>
        /// Logs the call and returns an empty array, so no catalogs are reported.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            this.S();
            this.LogFormatted(DataAccessBase2.debugLogLevel, "Invoking getCatalogs()", null);

            CatalogInfo[] objs = new CatalogInfo[0];

            return objs;
        }

        public override SchemaInfo[] GetSchemas(string pCatalog) {
            this.S();
            pCatalog = this.NormalizeIdentifier(pCatalog);
            this.LogFormatted(DataAccessBase2.debugLogLevel, "Invoking getSchemas({0})", new string[]{ pCatalog});

            SchemaInfo[] objs = new SchemaInfo[0];

            return objs;
        }

        /// <summary>
        /// Each name part is normalized here, so CreateTempTable and MergeTable can pass the raw
        /// names held by SqlTable objects.
        /// </summary>
        public override ColumnInfo[] GetColumns(string pCatalog, string pSchema, string pTableOrViewName) {
            pCatalog = this.NormalizeIdentifier(pCatalog);
            pSchema  = this.NormalizeIdentifier(pSchema);
            pTableOrViewName = this.NormalizeIdentifier(pTableOrViewName);
            ColumnInfo[] objs = base.GetColumns(pCatalog, pSchema, pTableOrViewName);
            return objs;
        }

        public override IndexInfo[] GetIndexes(string pCatalog, string pSchema, string pTable) {
            pCatalog = this.NormalizeIdentifier(pCatalog);
            pSchema  = this.NormalizeIdentifier(pSchema);
            pTable = this.NormalizeIdentifier(pTable);
            IndexInfo[] objs = base.GetIndexes(pCatalog, pSchema, pTable);
            return objs;
        }

        public override SpParameterInfo[] GetProcedureParameters(string pCatalog, string pSchema, string pProcOrFuncName) {
            pCatalog = this.NormalizeIdentifier(pCatalog);
            pSchema  = this.NormalizeIdentifier(pSchema);
            pProcOrFuncName = this.NormalizeIdentifier(pProcOrFuncName);
            SpParameterInfo[] objs = base.GetProcedureParameters(pCatalog, pSchema, pProcOrFuncName);
            return objs;
        }

		/// <summary>
		/// Works on a clone so the caller's ImportOptions stay unchanged. When parse flag 1 and
		/// match flag 32 are both set, bit 32 is cleared and a warning is logged; for example,
		/// MatchFlags 33 becomes 33 &amp; ~32 = 1 before base.MapRow sees it.
		/// </summary>
		public override AggregateAccumulator MapRow(IResultSet resultSet, SqlTable table, ImportOptions info) {
			ImportOptions tfs = info.Clone();
			AggregateAccumulator tfp;
			if (tfs.HasParseFlag(1) && tfs.HasMatchFlag(32)) {
				tfs.MatchFlags &= ~32;
				this.T(DataAccessBase2.warningLogLevel, "", "The column data type alteration is disabled.", null);
            }
			tfp = base.MapRow(resultSet, table, tfs);
			return tfp;
		}

		/// <summary>
		/// Builds a normalized temp table name with parentheses turned into underscores, optionally
		/// drops any table of that name, then creates it with pTable's columns. Returns the
		/// normalized SqlTable, not pTmpTable.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable pTable, SqlTable pTmpTable, bool pIsDrop) {
			SqlTable tmpTable = new SqlTable(this.NormalizeIdentifier(pTmpTable.GetCatalog()),
				                                this.NormalizeIdentifier(pTmpTable.GetSchema()),
												this.NormalizeIdentifier(this.ReplaceParentheses(pTmpTable.GetName())));
			if (pIsDrop) {
				string fullname = this.BuildTableName(tmpTable);
				// A failed drop is only logged as a warning, so creation is still attempted.
				string sql = StringUtil.Kw("DROP TABLE IF EXISTS {0}", fullname);
				SqlParser psr = new SqlParser(sql, null, StatementType.UNKNOWN);
				try {
					this.ExecuteAndClose(new SQLQuery(psr, 1), null, 0);
				} catch (Exception err) {
					this.LogFormatted(DataAccessBase2.warningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[]{fullname, StringUtil.qD(err)});
				}
			}

			// Every failure in this block, including the missing-name and missing-column checks,
			// is rewrapped with the provider name and the temp table's full name.
			try {
				if (pTable == null || StringUtil.Xh(pTable.GetName()) ||
				    tmpTable == null || StringUtil.Xh(tmpTable.GetName())) {
					throw new Exception("Lack of the original table name or temp table name.");
				}

				// The columns come from the original table, so the temp table copies its column
				// layout.
				ColumnInfo[] columns = this.GetColumns(
				    pTable.GetCatalog(), pTable.GetSchema(), pTable.GetName());
				if (columns == null || columns.Length < 1) {
					throw new Exception("Lack of the column information.");
				}

				TableSql.CreateTable(
				    this, tmpTable, columns);
			} catch (Exception ex) {
				throw ErrorMessages2.CreateException(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[2]{(tmpTable == null ? "" : tmpTable.GetFullName()),StringUtil.qD(ex)});
			}

			return tmpTable;
		}

		/// <summary>
		/// Both table names are required up front; if either is missing, the error names both
		/// tables as UNKNOWN.
		/// </summary>
		public override void MergeTable(SqlTable pSrcTable, SqlTable pTmpTable) {
			if (pSrcTable == null  || StringUtil.Xh(pSrcTable.GetName())  ||
				pTmpTable == null || StringUtil.Xh(pTmpTable.GetName())) {
				throw ErrorMessages2.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
						   new object[3]{"UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."});
			}

			ColumnInfo[] columns = null;
			Exception err        = null;
			// The temp table's names are normalized here, while the source names are normalized
			// inside GetColumns.
			SqlTable scrTable = new SqlTable(
                this.NormalizeIdentifier(pTmpTable.GetCatalog()), 
                this.NormalizeIdentifier(pTmpTable.GetSchema()),
				this.NormalizeIdentifier(pTmpTable.GetName()));
			try {
				columns = this.GetColumns(pSrcTable.GetCatalog(), pSrcTable.GetSchema(), pSrcTable.GetName());
			} catch (Exception ex) {
				err = ex;
			} finally {
				// This check runs in finally, so a thrown lookup error and an empty column list
				// end in the same merge exception, carrying the lookup error's text when there is
				// one and the fixed reason otherwise.
				if (columns == null || columns.Length == 0) {
					string reason = "Failed to retrieve the source table schema";
					throw ErrorMessages2.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
							   new object[3]{pSrcTable.GetFullName(), this.BuildTableName(scrTable), err != null ? StringUtil.qD(err) : reason});
				}
			}

			try {
				TableSql.MergeRows(this, pSrcTable, columns, scrTable);
			} catch (Exception ex) {
				throw ErrorMessages2.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
						   new object[3]{pSrcTable.GetFullName(), this.BuildTableName(scrTable), StringUtil.qD(ex)});
			}
		}

		/// <summary>
		/// Falls back to SQLStandardDriver when StringUtil.Xh returns true for the providername
		/// value; this name tags the errors raised by CreateTempTable and MergeTable.
		/// </summary>
		protected internal override string GetProviderName() {
			string tuk = this.GetConnectionPropertyValue("providername");
			return StringUtil.Xh(tuk) ? "SQLStandardDriver" : tuk;
		}

		/// <summary>
		/// Picks the dialect support from pDialect alone; the name and property arguments are not
		/// used.
		/// </summary>
		protected internal override DialectSupport CreateQueryProcessor(string pDialect, string pStrName, TypedHashtable<string, string> pProps) {
			DialectSupport eevePnp = DialectSupport.n(pDialect);
			return eevePnp;
		}

		protected internal override QueryFormatter CreateSqlModifier() {
			QueryFormatter tuk = null;
			return tuk;
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> pProps) {
			string tuk = null;
			return tuk;
		}

        /// <summary>
        /// FlexibleDateTime values are converted by ReadTimeSpanOrValue using the storeGmtDateTime
        /// setting; any other value passes through unchanged.
        /// </summary>
        protected internal override object ConvertParameterValue(object value, int precision, int scale) {
            object obj;
            if (value is FlexibleDateTime) {
                obj = DataAccessBase2.ReadTimeSpanOrValue((FlexibleDateTime)value, this.storeGmtDateTime);
            } else {
                obj = value;
            }
            return obj;
        }

        /// <summary>
        /// Clones the base options before changing them, so the base class's own object is left as
        /// it was.
        /// </summary>
        protected internal override RebuildOptions CreateRebuildOptions() {
            RebuildOptions op = base.CreateRebuildOptions().Clone();

            string kcl = this.GetConnectionPropertyValue("storeslowercaseidentifiers");
            string kcu = this.GetConnectionPropertyValue("storesuppercaseidentifiers");

            // Both flags come from connection properties, each read with false as the second
            // argument to StringUtil.su.
            op.SetStoresLowercaseIdentifiers(StringUtil.su(kcl, false));
            op.SetStoresUpperCaseIdentifiers(StringUtil.su(kcu, false));

            return op;
        }

        /// <summary>
        /// Replaces each parenthesis with an underscore, so "t(1)" becomes "t_1_"; an input for
        /// which StringUtil.Xh is true is returned as is.
        /// </summary>
        private string ReplaceParentheses(string pInput) {
            if (StringUtil.Xh(pInput)) {
                return pInput;
            }

            SqlTextBuilder sb = new SqlTextBuilder();
            for (int i = 0; i < pInput.Length; ++i) {
                char c = pInput[i];
                if (c == '(' || c == ')') {
                    sb.Ym('_');
                } else {
                    sb.Ym(c);
                }
            }

            return sb.ToString();
        }
	}
}

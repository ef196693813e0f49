using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// A place to store static methods that modify SQL Parsers
	internal sealed class SqlWildcardExpander {

		/// Given a query, replaces the wildcards with the columns known from the column map of the statement.
		/// The SQL Parser with the select statements for the
		/// query.
		/// The statement that provides the column map of the tables.
		/// A modified SQL Parser with the query that now contains the expanded columns.
		public static SqlParser ExpandParserSimple( SqlParser sqlp, DataStatementBase dialect ) {
			return ExpandParserWithTables( sqlp, null, dialect );
		}

		/// Given a query, replaces the wildcards with the columns of the given tables.
		/// The SQL Parser with the select statements for the
		/// query.
		/// A mapping of table names to their columns.
		/// The statement that provides the column map when no mapping is given.
		/// A modified SQL Parser with the query that now contains the expanded columns.
		public static SqlParser ExpandParserWithTables( SqlParser sqlp, TypedHashtable<String, ColumnInfoCollection> tableAliases, DataStatementBase dialect ) {
			// Statements with no wildcard and no complex subquery are returned as the same
			// instance, unchanged.
			if( sqlp.GetSelect() == null || !isComplexSelect( sqlp.GetSelect() ) ) {
				return sqlp;
			}

			SqlQueryStatement normalized = normalizeSelectColumns( sqlp.GetSelect(), tableAliases, dialect );

			return new SqlParser( sqlp.GetOriginal(), normalized, sqlp.GetStatementType() );
		}

		/// Given a query and its results, replaces any asterisks with their actual columns
		/// The SQL Parser with the select statements for the
		/// query.
		/// The metadata and results of the query after it was executed.
		/// A modified SQL Parser with the query that has had its asterisks
		/// resolved.
		public static SqlParser ExpandWildcardColumns( SqlParser sqlp, IResultSet rResults ) {
			SqlQueryStatement resolved = resolveAsterisks( sqlp.GetSelect(), rResults );

			// Reference comparison: a new parser is built only when resolveAsterisks returned a
			// rebuilt statement.
			if( (object) resolved != (object) sqlp.GetSelect() ) {
				return new SqlParser( sqlp.GetOriginal(), resolved, StatementType.SELECT );
			}

			return sqlp;
		}

		/// Resolves non-given wildcards and asterisks in the select list.
		/// Non-given wildcards will be resolved to specific wildcards.
		/// Asterisks will be resolved to their actual columns.
		/// The query to resolve wildcards for.
		/// The resultset returned from the query.
		/// A new query with expanded wildcards.
		private static SqlQueryStatement resolveAsterisks( SqlQueryStatement sqlqs, IResultSet rResults ) {
			// For a union, both branches are resolved and a new union is built from them.
			if( sqlqs != null && isComplexSelect( sqlqs ) ) {
				if( !( sqlqs is SqlSelectUnionStatement ) ) {
					SqlSelectStatement sqlss = (SqlSelectStatement) sqlqs;

					SqlCollection<SqlColumn> cols = sqlss.GetColumns();

					SqlCollection<SqlColumn> workingCols = new SqlCollection<SqlColumn>();

					using( SqlCollectionEnum<SqlColumn> scenum = cols.GetEnumerator() ) {
						while( scenum.MoveNext() ) {
							workingCols.Add( scenum.Current );
						}
					}

					int size = workingCols.Size();

					//run through all of the columns and pick out the wildcards
					for( int i = 0; i < size; i++ ) {
						SqlColumn column = workingCols.Get( i );

						if( !( column is SqlWildcardColumn ) ) {//increment
							continue;
						}

						SqlTable table = column.GetTable();

						// A bare * becomes one table.* entry per table in the FROM clause, put in
						// its place. Then i is stepped back so the next pass expands the first of
						// those entries.
						if( table == null ) {
							//resolve the unspecified wildcard into a specific one
							SqlCollection<SqlTable> tables = SqlUtilities.GetTables( sqlss, new PassThroughTableMatch() );

							workingCols.RemoveAt( i );
							size--;

							for( int j = 0; j < tables.Size(); j++ ) {
								workingCols.Add( i + j, new SqlWildcardColumn( tables.Get( j ) ) );
								size++;
							}

							i--;
						} else {
							//replacing all asterisks with the actual columns on the select
							ColumnInfo[] resultsCols = rResults.GetMetadata();

							ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

							for( int k = 0; k < resultsCols.Length; k++ ) {
								ColumnInfo col = resultsCols[k];

								// Result columns are matched to the wildcard's table by its alias,
								// case-insensitively, using the column's table alias when present
								// and otherwise its table name.
								String tableAlias = table.GetAlias();
								String otherTable = ( col.GetTableAlias() != null )
                                        ? col.GetTableAlias()
                                        : col.GetTableName();

								if( !Utilities.EqualsIgnoreCase( tableAlias, otherTable ) ) {//increment
									continue;
								}

								// The flag marks a name already collected. Columns whose alias or
								// name repeats, ignoring case, are added only once, and the first
								// occurrence wins.
								bool canBodyAdd = false;

								using( SourceEnumerator<ColumnInfo> qlit = columns.GetTypedEnumerator() ) {
									while( qlit.MoveNext() ) {
										ColumnInfo otherCol = qlit.get_Current();
										String otherColAlias = ( otherCol.GetColumnAlias() != null )
                                            ? otherCol.GetColumnAlias()
                                            : otherCol.GetColumnName();

										String colAlias = ( col.GetColumnAlias() != null )
                                            ? col.GetColumnAlias()
                                            : col.GetColumnName();

										if( Utilities.EqualsIgnoreCase( otherColAlias, colAlias ) ) {
											canBodyAdd = true;
											break;
										}
									}
								}

								if( !canBodyAdd ) {
									columns.Add( col );
								}

							}

							// When no result column belongs to this table, the table.* entry is
							// kept as it is.
							if( columns.CountItems() == 0 ) {//increment
								continue;
							}

							//when i find the actual column i replace the old one with it
							workingCols.RemoveAt( i );
							size--;

							for( int k = 0; k < columns.CountItems(); k++ ) {
								ColumnInfo col = columns.GetItem( k );

								String alias = ( col.GetColumnAlias() != null )
                                    ? col.GetColumnAlias()
                                    : col.GetColumnName();

								workingCols.Add( i + k, new SqlGeneralColumn( table, alias ) );
								size += 1;
							}

							// Moves past the columns just inserted so they are not examined again.
							// The loop's own increment accounts for the -1.
							i += columns.CountItems() - 1;
						}
					}

					// Rebuilds the statement with every clause carried over and only the column
					// list swapped, then copies the option across.
					SqlSelectStatement sss = new SqlSelectStatement( workingCols,
                                                                     sqlss.GetHavingClause(),
                                                                     sqlss.GetCriteria(),
                                                                     sqlss.GetOrderBy(),
                                                                     sqlss.GetGroupBy(),
                                                                     sqlss.GetEachGroupBy(),
                                                                     sqlss.GetTables(),
                                                                     sqlss.GetParameterList(),
                                                                     sqlss.GetFromLast(),
                                                                     sqlss.GetLimitExpr(),
                                                                     sqlss.GetOffsetExpr(),
                                                                     sqlss.IsDistinct(),
                                                                     sqlss.GetDialectProcessor() );

					sss.SetOption( sqlss.GetOption() );

					return sss;
				}
				SqlSelectUnionStatement ssus = (SqlSelectUnionStatement) (object) sqlqs;
				SqlQueryStatement newLeft = resolveAsterisks( ssus.GetLeft(), rResults );
				SqlQueryStatement newRight = resolveAsterisks( ssus.GetRight(), rResults );

				SqlSelectUnionStatement newQuery = new SqlSelectUnionStatement(
                                                            newLeft, ssus.GetDialectProcessor() );

				newQuery.SetUnionType( ssus.GetUnionType() );
				newQuery.SetRight( newRight );

				return newQuery;
			}
			return sqlqs;
		}

		/// Given a SqlQueryStatement, returns true if it is not totally specified.
		/// Returns true if the statement, or either side of a union, is a complex select.
		/// The query being evaluated for complexity.
		/// True if the query is complex.
		private static bool isComplexSelect( SqlQueryStatement sqls ) {
			// A union counts as complex if either side is; statement kinds other than select and
			// union never do.
			if( !( sqls is SqlSelectStatement ) ) {
				if( sqls is SqlSelectUnionStatement ) {
					return isComplexSelect( ( (SqlSelectUnionStatement) (object) sqls ).GetLeft() ) ||
                           isComplexSelect( ( (SqlSelectUnionStatement) (object) sqls ).GetRight() );
				}
				return false;
			}

			return isComplexSelect((SqlSelectStatement)(object)sqls);

		}

		/// Given a SqlSelectStatement, returns true if it is not totally specified.
		/// Returns true if there are asterisks in the select list or if complex subqueries are found in
		/// the from, criteria or having clauses.
		/// The select statement being evaluated for complexity.
		/// True if the SqlSelectStatement is complex.
		private static bool isComplexSelect( SqlSelectStatement sqlss ) {
			if( sqlss.IsAsteriskQuery() ) {
				return true;
			}

			if( containsSubQuery( sqlss.GetTable() ) ) {
				return true;
			}

			if( containsSubQueryOnCondNode( sqlss.GetCriteria() ) ) {
				return true;
			}

			if( containsSubQueryOnCondNode( sqlss.GetHavingClause() ) ) {
				return true;
			}

			return false;
		}

		/// Given a SqlTable, returns true if the table or any tables joined into the given table
		/// are complex nested queries.
		/// The table being evaluated.
		/// True if the table or any of its joined tables are complex nested queries.
		private static bool containsSubQuery( SqlTable sqlt ) {
			// Walks the join chain and checks every joined table, including nested-query tables,
			// stopping at the first complex one.
			bool b = false;

			if( sqlt != null ) {
				if( sqlt.IsNestedQueryTable() ) {
					b = isComplexSelect( sqlt.GetQuery() );
				}

				if( !b ) {
					while( sqlt.HasJoin() ) {
						SqlTable next = sqlt.GetJoin().GetTable();

						b = containsSubQuery( next );

						if( b ) {
							break;
						}

						sqlt = next;
					}
				}
			}

			return b;
		}

		/// Given a SqlConditionNode, returns true if the condition contains a
		/// complex subquery.  Only condition that have subqueries are SqlConditionExists and 
		/// SqlConditionInSelect.
		/// The SqlConditionNode being evaluated.
		/// True if the condition contains a complex subquery.
		private static bool containsSubQueryOnCondNode( SqlConditionNode sqln ) {

			// Only a top-level EXISTS or IN (SELECT) condition is inspected; subqueries nested
			// deeper inside AND or OR trees are not found.
			if( sqln is SqlConditionExists ) {

				SqlConditionExists sqlce = (SqlConditionExists) (object) sqln;

				return isComplexSelect( sqlce.GetSubQuery() );
			} else if( sqln is SqlConditionInSelect ) {
				SqlConditionInSelect sqlce = (SqlConditionInSelect) (object) sqln;

				return isComplexSelect( sqlce.GetRightQuery() );
			}

			return false;
		}


		/// Collects the columns of the table and of the tables joined into it into the column map,
		/// normalizing nested queries on the way.
		/// The table being evaluated.
		/// A mapping of table names to their columns.
		/// A mapping of table alias to the columns involved in the query.
		/// The resulting table after applying the subquery optimizations.
		private static SqlTable optimizeTable( SqlTable sqlt, TypedHashtable<String, ColumnInfoCollection> tableAliases, DataStatementBase dialect, TypedHashtable<String, SqlCollection<SqlColumn>> colMap, ItemList<String> currentAliases ) {
			SqlTable retVal = sqlt;

			if( sqlt.IsNestedQueryTable() ) {

				SqlQueryStatement q = sqlt.GetQuery();

				q = normalizeSelectColumns( q, tableAliases, dialect );

				String tableAlias = Utilities.ToLowerInvariant( sqlt.GetAlias() );

				SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();

				using( SqlCollectionEnum<SqlColumn> sqlce = q.GetColumns().GetEnumerator() ) {
					while( sqlce.MoveNext() ) {
						SqlColumn sqlc = sqlce.Current;
						// Columns of a derived table are referenced through the derived table's
						// alias under their select-list aliases.
						SqlTable pt = new SqlTable( retVal.GetAlias() );
						cols.Add( new SqlGeneralColumn( pt, sqlc.GetAlias() ) );
					}
				}

				currentAliases.Add( tableAlias );
				colMap.SetItem( tableAlias, cols );

				retVal = new SqlTable( sqlt.GetCatalog(),
                                       sqlt.GetSchema(),
                                       sqlt.GetName(),
                                       sqlt.GetAlias(),
                                       sqlt.GetJoin(),
                                       sqlt.GetNestedJoin(),
                                       q,
                                       sqlt.GetTableValueFunction(),
                                       sqlt.GetCrossApply() );
			} else if( sqlt.IsNestedJoinTable() ) {
				// The nested join's aliases go straight into the caller's maps. Its rebuilt table
				// is not kept in the result.
				optimizeTable( sqlt.GetNestedJoin(), tableAliases, dialect, colMap, currentAliases );
			} else {
				// determine actual table alias defined by user
				String tableAlias = Utilities.ToLowerInvariant( sqlt.GetName() );

				// retrieve the columns for the user-defined alias
				if( null == tableAliases ) {
					if( dialect != null ) {
						tableAliases = dialect.GetColumnMap();
					}
				}

				if( tableAliases != null && tableAliases.ContainsKey( (Object) tableAlias ) ) {
					ColumnInfoCollection columns = tableAliases.GetItem( tableAlias );
					SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();

					for( int i = 0; i < columns.GetCount(); i++ ) {
						String tmp = (String) columns.GetExtraInfo3( i, "InternalTableName" );

						// Pseudo columns are left out of the expansion.
						if( Utilities.EqualsIgnoreCase( columns.GetExtraInfo3( i, "IsPseudoColumn" ), "true" ) ) {//increment
							continue;
						}

						if( Utilities.IsNullOrEmpty( tmp ) ) {
							tmp = columns.GetTableName2( i );
						}

						if( !Utilities.EqualsIgnoreCase( tmp, tableAlias ) ) {
							tmp = sqlt.GetName();
						}

						// A user alias always wins over the internal or real table name as the
						// column qualifier.
						if( sqlt.HasAlias() ) {
							tmp = sqlt.GetAlias();
						}

						SqlGeneralColumn sqlc = new SqlGeneralColumn( new SqlTable( tmp ), columns.GetColumnName2( i ) );

						cols.Add( sqlc );

					}

					currentAliases.Add( Utilities.ToLowerInvariant( sqlt.GetAlias() ) );
					colMap.SetItem( Utilities.ToLowerInvariant( sqlt.GetAlias() ), cols );

					handleCrossApplies( sqlt, colMap, currentAliases );

				}

			}

			if( sqlt.HasJoin() ) {
				SqlJoin join = sqlt.GetJoin();
				SqlTable table = join.GetTable();

				TypedHashtable<String, SqlCollection<SqlColumn>> combinedMap = new TypedHashtable<String, SqlCollection<SqlColumn>>();
				ItemList<String> ca = new ItemList<String>();

				// Joined tables are collected into separate maps first. An alias already present
				// from an earlier table is not overwritten, so earlier aliases take precedence.
				SqlTable optimizedTable = optimizeTable( table, tableAliases, dialect, combinedMap, ca );
				join = new SqlJoin( join.GetJoinType(), optimizedTable, join.GetCondition(), join.IsEach(), join.HasOuter() );

				retVal = new SqlTable( retVal.GetCatalog(), retVal.GetSchema(), retVal.GetName(), retVal.GetAlias(), join,
					retVal.GetNestedJoin(), retVal.GetQuery(), retVal.GetTableValueFunction(), retVal.GetCrossApply() );

				if( combinedMap.GetCount2() > 0 ) {
					using( SourceEnumerator<String> acit = ca.GetTypedEnumerator() ) {
						while( acit.MoveNext() ) {
							String alias = acit.get_Current();
							SqlCollection<SqlColumn> mapped = combinedMap.GetItem( alias );

							if( !colMap.ContainsKey( (Object) alias ) ) {
								colMap.SetItem( alias, mapped );

								currentAliases.Add( alias );
							}
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Follows the chain of cross applies, adding each one's columns under its own alias.
		/// </summary>
		private static void handleCrossApplies( SqlTable sqlt, TypedHashtable<String, SqlCollection<SqlColumn>> colMap, ItemList<String> currentAliases ) {
			SqlCrossApply sqlca = sqlt.GetCrossApply();
			while( sqlca != null ) {
				handleCrossApply( sqlca, colMap, currentAliases );
				sqlca = sqlca.GetCrossApply();
			}
		}

		private static void handleCrossApply( SqlCrossApply sqlca, TypedHashtable<String, SqlCollection<SqlColumn>> colMap, ItemList<String> currentAliases ) {

			SqlTable pst = sqlca.GetPseudoTable();

			SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();

			using( SqlCollectionEnum<SqlColumnDefinition> sqlce = sqlca.GetColumnDefinitions().GetEnumerator() ) {
				while( sqlce.MoveNext() ) {
					SqlColumnDefinition sqlc = sqlce.Current;
					SqlColumn sqls = new SqlGeneralColumn( pst, sqlc.ColumnName );
					cols.Add( sqls );
				}
			}

			currentAliases.Add( Utilities.ToLowerInvariant( sqlca.GetAlias() ) );
			colMap.SetItem( Utilities.ToLowerInvariant( sqlca.GetAlias() ), cols );

		}

		/// Takes a full SqlSelectStatement and replaces the asterisk columns with their
		/// actual columns.
		/// The query being optimized
		/// A mapping of table names to their columns
		/// An optimized query with full table names, and columns placed in the
		/// appropriate slots.
		private static SqlQueryStatement normalizeSelectColumns( SqlQueryStatement sqlqs, TypedHashtable<String, ColumnInfoCollection> tableAliases, DataStatementBase dialect ) {
			if( sqlqs is SqlSelectStatement && isComplexSelect( sqlqs ) ) {
				SqlSelectStatement sqlss = (SqlSelectStatement) (Object) sqlqs;

				SqlCollection<SqlColumn> columns = sqlss.GetColumns();
				SqlConditionNode cond = sqlss.GetHavingClause();
				SqlConditionNode criteria = sqlss.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = sqlss.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = sqlss.GetGroupBy();
				SqlCollection<SqlTable> tables = sqlss.GetTables();
				SqlCollection<SqlValueExpression> parameters = sqlss.GetParameterList();
				bool fromLast = sqlss.GetFromLast();

				SqlExpression limit = sqlss.GetLimitExpr();
				SqlExpression offset = sqlss.GetOffsetExpr();

				SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
				SqlCollection<SqlTable> newTables = new SqlCollection<SqlTable>();

				TypedHashtable<String, SqlCollection<SqlColumn>> colMap = new TypedHashtable<String, SqlCollection<SqlColumn>>();
				ItemList<String> ca = new ItemList<String>();

				if( null == tableAliases ) {
					if( dialect != null ) {
						tableAliases = dialect.GetColumnMap();
					}
				}

				// handle table aliases if original tablename has been specified
				if( tableAliases == null || 0 >= tableAliases.GetCount2() ) {
					return sqlqs;
				}

				// first need to do necessary transformations to tables
				using( SqlCollectionEnum<SqlTable> sqlte = tables.GetEnumerator() ) {
					while( sqlte.MoveNext() ) {
						SqlTable sqlt = sqlte.Current;

						newTables.Add( optimizeTable( sqlt, tableAliases, dialect, colMap, ca ) );
					}
				}

				for( int i = 0; i < columns.Size(); i++ ) {
					SqlColumn column = columns.Get( i );

					if( column is SqlWildcardColumn ) {
						SqlTable sqlt = column.GetTable();

						if( sqlt != null ) {
							String alias = Utilities.ToLowerInvariant( sqlt.GetAlias() );

							// An alias missing from the map is looked up through the statement's
							// resolved table before the second check. If it is still missing, the
							// table.* is dropped from the output.
							if( !colMap.ContainsKey( (Object) alias ) ) {
								alias = Utilities.ToLowerInvariant( sqlss.GetResolvedTable( alias ).GetAlias() );
							}

							if( colMap.ContainsKey( (Object) alias ) ) {
								SqlCollection<SqlColumn> cols = colMap.GetItem( alias );

								using( SqlCollectionEnum<SqlColumn> sqlce = cols.GetEnumerator() ) {
									while( sqlce.MoveNext() ) {
										SqlColumn sqlc = sqlce.Current;

										newColumns.Add( sqlc );
									}
								}
							}
						} else {
							// A bare * with nothing mapped is dropped from the select list rather
							// than kept.
							if( 0 >= colMap.GetCount2() ) {//increment
								continue;
							}

							// A bare * expands to every collected alias's columns in the order the
							// aliases were added.
							using( SourceEnumerator<String> qcit = ca.GetTypedEnumerator() ) {
								while( qcit.MoveNext() ) {
									String curAlias = qcit.get_Current();
									String alias = curAlias;
									SqlCollection<SqlColumn> cols = colMap.GetItem( alias );

									using( SqlCollectionEnum<SqlColumn> sqlce = cols.GetEnumerator() ) {
										while( sqlce.MoveNext() ) {
											SqlColumn sqlc = sqlce.Current;

											newColumns.Add( sqlc );
										}
									}
								}
							}
						}
					} else {
						newColumns.Add( column );
					}
				}

				// Only a top-level EXISTS or IN (SELECT) in WHERE and HAVING has its subquery
				// normalized.
				if( criteria is SqlConditionExists ) {
					SqlConditionExists ce = (SqlConditionExists) (Object) criteria;

					SqlQueryStatement nested =
                      normalizeSelectColumns( ce.GetSubQuery(), tableAliases, dialect );

					criteria = new SqlConditionExists( nested );
				} else if( criteria is SqlConditionInSelect ) {
					SqlConditionInSelect cis = (SqlConditionInSelect) (Object) criteria;

					SqlQueryStatement nested =
                                        normalizeSelectColumns( cis.GetRightQuery(),
                                                                tableAliases, dialect );

					criteria = new SqlConditionInSelect( cis.GetLeft(),
                                                         nested,
                                                         cis.IsAll(),
                                                         cis.GetOperator() );
				}

				if( cond is SqlConditionExists ) {
					SqlConditionExists ce = (SqlConditionExists) (Object) cond;

					SqlQueryStatement nested =
                                        normalizeSelectColumns( ce.GetSubQuery(),
                                                                tableAliases, dialect );


					cond = new SqlConditionExists( nested );
				} else if( cond is SqlConditionInSelect ) {
					SqlConditionInSelect cis = (SqlConditionInSelect) (Object) cond;

					SqlQueryStatement nested =
                                        normalizeSelectColumns( cis.GetRightQuery(), tableAliases, dialect );

					cond = new SqlConditionInSelect( cis.GetLeft(), nested, cis.IsAll(), cis.GetOperator() );
				}
				SqlSelectStatement sqlss2 = new SqlSelectStatement(
                        newColumns, cond, criteria,
                        orderBy, groupBy, sqlss.GetEachGroupBy(), newTables, parameters,
                        fromLast, limit, offset, sqlqs.IsDistinct(), sqlqs.GetDialectProcessor() );

				sqlss2.SetOption( sqlss.GetOption() );

				return sqlss2;
			}
			if( sqlqs is SqlSelectUnionStatement && isComplexSelect( sqlqs ) ) {
				SqlSelectUnionStatement ssus = (SqlSelectUnionStatement) (Object) sqlqs;
				SqlQueryStatement newLeft = normalizeSelectColumns( ssus.GetLeft(), tableAliases, dialect );
				SqlQueryStatement newRight = normalizeSelectColumns( ssus.GetRight(), tableAliases, dialect );

				SqlSelectUnionStatement newQuery = new SqlSelectUnionStatement(
                                                            newLeft, ssus.GetDialectProcessor() );

				newQuery.SetUnionType( ssus.GetUnionType() );
				newQuery.SetRight( newRight );

				return newQuery;
			}
			return sqlqs;
		}

		/// <summary>
		/// Table match that accepts every table part and rebuilds it from its name, alias, nested
		/// join or query, so GetTables returns the full FROM list.
		/// </summary>
		private sealed class PassThroughTableMatch : ITableMatch {

			public SqlTable Create( SqlTable sqlt, TablePartType tpt ) {
				if( TablePartType.SimpleTable == tpt ) {
					return new SqlTable( sqlt.GetName(), sqlt.GetAlias() );
				}
				if( TablePartType.NestedJoin == tpt ) {
					return new SqlTable( sqlt.GetAlias(), sqlt.GetNestedJoin() );
				}
				if( TablePartType.NestedQuery == tpt ) {
					return new SqlTable( sqlt.GetQuery(), sqlt.GetAlias() );
				}
				if( TablePartType.JoinPart == tpt ) {
					return new SqlTable( sqlt.GetName(), sqlt.GetAlias() );
				}

				return new SqlTable( sqlt.GetName(), sqlt.GetAlias() );
			}

			public bool Accept( SqlTable sqlt, TablePartType tpt ) {
				return true;
			}

			public bool Unwind( SqlTable sqlt, TablePartType tpt ) {
				return false;
			}

		}
	}
}

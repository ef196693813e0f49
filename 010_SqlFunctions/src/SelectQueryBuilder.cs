/*
 * Turns the column nodes of a set of query blocks into parsed SQL SELECT statements against one
 * table or nested join. GetRootNodes lazily gathers the topmost ancestor of every block column. It
 * sets aside an outer-reference root as the leading nodes and, when counting is separate, an
 * ordered but ungrouped root as the trailing nodes, then sorts the rest and caches them with a
 * flat list of query nodes. ApplyColumns binds those nodes to column metadata, expanding '*' into
 * one clone per column. InitBinder creates the filter planner that BuildClauses and the parameter
 * methods depend on, so SetBlocks, SetContext and SetTableGroup(0, ...) must run first.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using SqlFunctions;
using System.IO.IsolatedStorage;
using System.Security;
using System.Security.Permissions;

namespace SqlFunctions
{
	/// <summary>
	/// Holds the per-query state shared by the planner calls: cached root nodes, leaf count, table
	/// groups, aliases and the planner itself.
	/// </summary>
	internal class SelectQueryBuilder : IJoinPlan
	{
		public SelectQueryBuilder() : base()
		{
		}
		/// <summary>
		/// Rebuilds queryNodes in post-order, children before their parent, from every root node
		/// and then from the leading and trailing lists. Each node that has a SQL expression, other
		/// than a subquery operand, is bound to this plan.
		/// </summary>
		private void BuildQueryNodes()
		{
			RecordList<ISqlQueryNode> nodes;
			RecordList<ISqlQueryNode> extraNodes;
			nodes = new RecordList<ISqlQueryNode>();
			foreach (INode root in rootNodes)
			{
				nodes.AddRange(GetQueryNodes(root));
			}
			extraNodes = new RecordList<ISqlQueryNode>();
			// Only the first entry of each list is walked. GetRootNodes puts the root itself at
			// index 0, and walking it already reaches its descendants.
			foreach (INode leading in leadingNodes)
			{
				extraNodes.AddRange(GetQueryNodes(leading));
				break;
			}
			foreach (INode trailing in trailingNodes)
			{
				extraNodes.AddRange(GetQueryNodes(trailing));
				break;
			}
			foreach (ISqlQueryNode extra in extraNodes)
			{
				nodes.Add(extra);
			}
			foreach (ISqlQueryNode node in nodes)
			{
				// Subquery operands are collected but not bound here.
				if (node.HasSqlExpression() && !(node is SubQueryOperand))
				{
					((INode)node).Bind(this);
				}
			}
			queryNodes = nodes;
		}
		
		/// <summary>
		/// Replaces every inner node by its descendants, keeping leaves and keyed join nodes whole.
		/// A keyed join is not opened even if it has children. For example, a child A with children
		/// B (a leaf) and C (a keyed join) yields [B, C], and A itself is dropped.
		/// </summary>
		private RecordList<INode> FlattenChildren(RecordList<IChildNode> children)
		{

			RecordList<INode> result;
			INode node;
			RecordList<IChildNode> grandChildren;
			RecordList<INode> flattened;
			result = new RecordList<INode>();
			foreach (IChildNode child in children)
			{
				node = (INode)child;
				if (node is KeyedJoinNode)
				{
					result.Add(node);
				}
				else
				{
					grandChildren = node.GetChildren();
					// A null child list and an empty one are both treated as a leaf.
					if (grandChildren == null || grandChildren.CountItems() == 0)
					{
						result.Add(node);
					}
					else
					{
						result.AddRange(FlattenChildren(grandChildren));
					}
				}
			}
			flattened = result;
			return flattened;
		}
		/// <summary>
		/// Climbs to the topmost ancestor and reports whether that root is an EXISTS subquery. Only
		/// the root is tested, not the nodes in between.
		/// </summary>
		private bool IsInExistsSubQuery(INode node)
		{
			while (node.GetParent() != null)
			{
				node = node.GetParent();
			}

			bool result;
			result = node is ExistsSubQuery;
			return result;
		}

		/// <summary>
		/// Case-insensitive search of the select list set by SetSelectColumns. While that list is
		/// null, the result is false.
		/// </summary>
		private bool IsSelectAlias(String alias)
		{

			bool result;
			if (selectColumns != null)
			{
				foreach (EvdeFen.Sql.SqlColumn column in selectColumns)
				{
					if (TextUtil.EqualsIgnoreCase(alias, column.GetAlias()))
					{
						
						result = true;
						return result;
					}
				}
			}

			result = false;
			return result;
		}
		/// <summary>
		/// Walks the subtree bottom-up and binds each query node whose table matches the given
		/// table to column metadata. The result is non-null only when a '*' node is expanded. The
		/// caller then splices those clones in place of the node, as is done here for children. A
		/// name that matches no metadata and is not a pseudo-column throws.
		/// </summary>
		private RecordList<ISqlQueryNode> ResolveColumns(bool copyInfo, bool qualified, TypedHashtable<String, RecordList<EvdeFen.Sql.ColumnInfo>> columnsByName, EvdeFen.Sql.ColumnInfo[] columns, INode node, EvdeFen.Sql.SqlTable table, int offset)
		{
			RecordList<IChildNode> children;
			RecordList<ISqlQueryNode> resolved;
			children = node.GetChildren();
			resolved = null;
			if (children != null)
			{
				foreach (IChildNode child in children)
				{
					resolved = ResolveColumns(copyInfo, qualified, columnsByName, columns, (INode)child, table, offset);
					if (resolved != null)
					{
						// Each expanded clone is handed to ReplaceChild in place of the original
						// child.
						foreach (ISqlQueryNode replacement in resolved)
						{
							node.ReplaceChild(child, replacement);
						}

						// Cleared so a later child that returns null cannot leave a stale list to
						// be returned for this node.
						resolved = null;
					}
				}
			}
			ISqlQueryNode column;
			bool inExists;
			string columnTable, tableName;
			int ordinal;
			string key;
			RecordList<EvdeFen.Sql.ColumnInfo> candidates;
			RecordList<ISqlQueryNode> result;
			if (node is ISqlQueryNode)
			{
				column = (ISqlQueryNode)node;

				inExists = this.IsInExistsSubQuery(node);
				// Inside an EXISTS subquery, tables are matched by real name rather than alias.
				columnTable = inExists ? column.GetTable2().GetName() : column.GetTable2().GetAlias();
				tableName = inExists ? table.GetName() : table.GetAlias();
				if (!TextUtil.EqualsIgnoreCase(columnTable, tableName))
				{
					return null;
				}

				bool matched = false;

				// Star expansion gives one clone per metadata row, with the ordinal shifted by
				// offset.
				if (TextUtil.EqualsIgnoreCase(column.GetName2(), "*")) // contains *
				{
					resolved = new RecordList<ISqlQueryNode>();
					matched = true;
					foreach (EvdeFen.Sql.ColumnInfo info in columns)
					{
						// In qualified mode, only metadata rows from this table's alias expand the
						// star.
						if (qualified && !TextUtil.EqualsIgnoreCase(info.GetTableAlias(), table.GetAlias()))
						{
							continue;
						}

						// Columns already named by an alias in the select list are not repeated by
						// the star.
						if (IsSelectAlias(info.GetColumnAlias())) // skip if the alias was specified
						{
							continue;
						}
						ISqlQueryNode clone = column.CloneCurrent();
						resolved.Add(clone);
						int cloneOrdinal = offset + info.GetOrdinal();
						clone.ApplyColumnInfo(cloneOrdinal, CreateColumnInfo(copyInfo, info, table.GetAlias()));
					}

				}
				else
				{
					EvdeFen.Sql.ColumnInfo found = null;
					// A scalar node is first matched by its column alias against the metadata
					// aliases.
					if (column.IsScalar())
					{
						foreach (EvdeFen.Sql.ColumnInfo info in columns)
						{
							if (TextUtil.EqualsIgnoreCase(info.GetColumnAlias(), column.GetColumnAlias()))
							{
								found = info;
								break;

							}
						}
					}

					if (found == null)
					{
						// Lookup key is the lowercased name, with "::alias" in qualified mode. For
						// example, column Id on alias o becomes "id::o". The map's keys must use
						// the same lowercase form to match.
						key = qualified ? column.GetName2() + "::" + column.GetTable2().GetAlias() : column.GetName2();

						key = key.ToLower();
						if (columnsByName.ContainsKey(key))
						{
							candidates = columnsByName.GetItem(key);
							// Several candidates for one key are reported as an ambiguous column.
							// Otherwise the single candidate is used.
							if (candidates.CountItems() > 1)
							{
								ColumnResolver2.ThrowAmbiguousColumn(candidates.GetAt(0).GetColumnAlias(), null);
							}

							found = candidates.GetAt(0);
						}
					}

					if (found != null)
					{
						matched = true;
						// Example: offset 3 and metadata ordinal 2 give ordinal 5.
						ordinal = offset + found.GetOrdinal();
						column.ApplyColumnInfo(ordinal, CreateColumnInfo(copyInfo, found, table.GetAlias()));
					}
				}

				// Pseudo-columns may stay unmatched, because they have no table metadata.
				if (!matched && !column.IsPseudoColumn())
				{
					throw new Exception("Column or function '" + node.GetNameText() + "' is not recognized");
				}
			}

			result = resolved;
			return result;

		}
		/// <summary>
		/// Returns the metadata as is when copying is off or the alias carries the given prefix.
		/// Otherwise it builds a new MetaInfo that is identical except that the table alias is
		/// replaced by tableAlias.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo CreateColumnInfo(bool copyInfo, EvdeFen.Sql.ColumnInfo info, String tableAlias)
		{

			String internalTableName;
			RecordList<String> extraInfo;
			String name;
			EvdeFen.Sql.ColumnInfo result;
			if (!copyInfo)
			{
				result = info;
			}
			else if (tableAlias != null && tableAlias.StartsWith("mq1234567890"))
			{
				result = info;
			}
			else
			{
				internalTableName = info.GetExtraInfo("InternalTableName");
				extraInfo = null;
				// Extra info is passed as a flat name, value, name, value list. The copied pairs
				// come first and an InternalTableName entry is appended last. The list is built
				// only when that entry already has a non-empty value; otherwise null is passed.
				if (internalTableName != null && internalTableName.Length > 0)
				{
					extraInfo = new RecordList<String>();
					String[] names = info.ListExtraInfoNames();
					for (int i = 0; i < names.Length; i++)
					{
						name = names[i];
						extraInfo.Add(name);
						extraInfo.Add(info.GetExtraInfo(name));
					}

					extraInfo.Add("InternalTableName");
					extraInfo.Add("");
				}

				result = new EvdeFen.Sql.MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo);
			}

			return result;
		}
		/// <summary>
		/// Maps each table taking part in the FROM clause to its unique select columns, and appends
		/// those tables in order to the caller's list. A plain table gets the columns for its
		/// alias. A nested join is flattened, and each column is moved to the first joined table
		/// whose alias equals the column's table alias. Columns whose alias matches none are left
		/// out.
		/// </summary>
		private TypedHashtable<EvdeFen.Sql.SqlTable, RecordList<ISqlQueryNode>> GroupColumnsByTable(EvdeFen.Sql.SqlTable table, RecordList<EvdeFen.Sql.SqlTable> tables)
		{
			TypedHashtable<EvdeFen.Sql.SqlTable, RecordList<ISqlQueryNode>> groups;
			RecordList<ISqlQueryNode> columns;
			RecordList<ISqlQueryNode> allColumns;
			RecordList<EvdeFen.Sql.SqlTable> joinedTables;
			String alias;
			RecordList<ISqlQueryNode> tableColumns;
			TypedHashtable<EvdeFen.Sql.SqlTable, RecordList<ISqlQueryNode>> result;
			groups = new TypedHashtable<EvdeFen.Sql.SqlTable, RecordList<ISqlQueryNode>>();
			if (!table.IsNestedJoinTable())
			{
				columns = this.GetUniqueColumns(table.GetAlias());
				groups.Put(table, columns);
				tables.Add(table);
				result = groups;
			}
			else
			{
				allColumns = this.GetUniqueColumns(null);
				joinedTables = ColumnResolver2.FlattenTables(table);
				foreach (EvdeFen.Sql.SqlTable joined in joinedTables)
				{
					alias = joined.GetAlias();
					tableColumns = new RecordList<ISqlQueryNode>();
					groups.Put(joined, tableColumns);
					tables.Add(joined);
					int position = 0;
					// The position only advances when nothing was removed, because RemoveAt shifts
					// the next column into the current slot.
					while (position < allColumns.CountItems())
					{
						ISqlQueryNode column = allColumns.GetAt(position);
						if (StringUtil2.AreEqual(alias, column.GetTableAlias()))
						{
							allColumns.RemoveAt(position);
							tableColumns.Add(column);
						}
						else
						{
							position++;
						}
					}
				}

				result = groups;
			}

			return result;
		}
		
		public void SetFlagged(bool value)
		{
			flagged = value;
		}
		
		public bool IsFlagged()
		{
			bool result;
			result = flagged;
			return result;
		}
		/// <summary>
		/// Must be called before the first GetRootNodes, which reads blocks. The separate flag
		/// decides whether an ordered but ungrouped root is split off as the trailing nodes.
		/// </summary>
		public void SetBlocks(OrderedStore<String, QueryBlock> queryBlocks, bool separate)
		{
			blocks = queryBlocks;
			separateCount = separate;
		}
		/// <summary>
		/// Resolves every root, leading and trailing node against each table's metadata, then
		/// rebuilds the query-node list. The list returned by GetRootNodes is the cached rootNodes
		/// itself, so the splicing below changes the cached roots.
		/// </summary>
		public void ApplyColumns(bool copyInfo, bool qualified, RecordList<EvdeFen.Sql.SqlTable> tables, TypedHashtable<String, 
			RecordList<EvdeFen.Sql.ColumnInfo>> columnsByName, EvdeFen.Sql.ColumnInfo[] columns, int offset)
		{
			RecordList<INode> nodes;
			int position;
			INode node;
			int insertAt;
			RecordList<ISqlQueryNode> resolved;
			int added;
			
			nodes = this.GetRootNodes();
			position = 0;
			while (position < nodes.CountItems())
			{
				node = nodes.GetAt(position);
				foreach (EvdeFen.Sql.SqlTable table in tables)
				{
					resolved = ResolveColumns(copyInfo, qualified, columnsByName, columns, node, table, offset);
					// The expanded root is replaced in place by its clones. The position is moved
					// past them, and the leaf count grows by count minus one. For example, a '*'
					// that expands to 4 columns adds 3 to both.
					if (resolved != null && resolved.CountItems() > 0)
					{
						nodes.RemoveAt(position);
						insertAt = position;
						foreach (ISqlQueryNode column in resolved)
						{
							nodes.InsertAt(insertAt++, column);
						}

						added = -1 + resolved.CountItems();
						position += added;
						this.leafCount += added;
					}
				}

				position++;
			}

			// Results are discarded here. Any expansion below these roots has already been spliced
			// into their children by ResolveColumns.
			foreach (EvdeFen.Sql.SqlTable table in tables)
			{
				foreach (INode leading in leadingNodes)
				{
					ResolveColumns(copyInfo, qualified, columnsByName, columns, leading, table, offset);
					break;
				}

				foreach (INode trailing in trailingNodes)
				{
					ResolveColumns(copyInfo, qualified, columnsByName, columns, trailing, table, offset);
					break;
				}
			}

			// Needed because expansion replaced nodes that the old queryNodes list still held.
			BuildQueryNodes();
		}
		
		/// <summary>
		/// The statement state is later needed by InitBinder to create the planner.
		/// </summary>
		public void SetContext(ISqlStatementState statementState, ValueCache cache)
		{
			context = statementState;
			valueCache = cache;
		}
		
		public ISqlStatementState GetContext()
		{
			// Forces the lazy root build before the context is handed out.
			this.GetRootNodes();
			ISqlStatementState result;
			result = context;
			return result;
		}
		/// <summary>
		/// Post-order collection: all query nodes below the node come first, then the node itself
		/// if it is a query node.
		/// </summary>
		private RecordList<ISqlQueryNode> GetQueryNodes(INode node)
		{
			RecordList<ISqlQueryNode> nodes;
			RecordList<IChildNode> children;
			IChildNode child;
			RecordList<ISqlQueryNode> result;

			nodes = new RecordList<ISqlQueryNode>();
			children = node.GetChildren();
			if (children != null)
			{
				foreach (IChildNode current in children)
				{
					child = current;
					nodes.AddRange(GetQueryNodes((INode)child));
				}
			}

			if (node is ISqlQueryNode)
			{
				nodes.Add((ISqlQueryNode)node);
			}

			result = nodes;
			return result;
		}
		/// <summary>
		/// Writes catalog, schema and name, each bracketed and joined by dots only between the
		/// parts present. A non-empty alias follows as " AS alias", then any cross apply text. For
		/// example, with no catalog, schema dbo, name Orders and alias o, the result is dbo, Orders
		/// and " AS " o.
		/// </summary>
		private SqlTextBuilder AppendTable(SqlTextBuilder builder, EvdeFen.Sql.SqlTable table)
		{
			bool qualified;
			String alias;
			EvdeFen.Sql.SqlCrossApply crossApply;
			EvdeFen.Sql.SqlBuilder sqlBuilder;
			SqlTextBuilder result;

			qualified = false;
			if (table.GetCatalog() != null)
			{
				builder = ColumnReference.AppendBracketed(builder, table.GetCatalog());
				qualified = true;
			}
			if (table.GetSchema() != null)
			{
				if (qualified)
				{
					builder.Append(".");
				}

				builder = ColumnReference.AppendBracketed(builder, table.GetSchema());
				qualified = true;
			}
			if (table.GetName() != null)
			{
				if (qualified)
				{
					builder.Append(".");
				}

				builder = ColumnReference.AppendBracketed(builder, table.GetName());
			}
			alias = table.GetAlias();
			if (TextUtil.IsNullOrEmpty(alias) == false)
			{
				builder.Append(" AS ");
				builder = ColumnReference.AppendBracketed(builder, alias);
			}
			crossApply = table.GetCrossApply();
			if (crossApply != null)
			{
				sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				builder.Append(sqlBuilder.BuildCrossApply(crossApply));
			}

			result = builder;
			return result;
		}
		/// <summary>
		/// Delegates to the planner, so InitBinder must have run. Each returned string becomes one
		/// statement in BuildSelectStatements.
		/// </summary>
		private String[] BuildClauses(RecordList<EvdeFen.Sql.SqlTable> tables, String alias)
		{
			String[] result;
			result = planner.BuildClauses(this.GetRootNodes(), tables, context, alias);
			return result;
		}
		/// <summary>
		/// Builds the root list once and caches it; later calls return the same list.
		/// </summary>
		public RecordList<INode> GetRootNodes()
		{
			RecordList<INode> result;
			INode pseudoRoot;
			INode countRoot;
			HashSet<INode> unique;
			QueryBlock block;
			INode node;
			IChildNode child;
			RecordList<INode> ordered;
			INode current;
			INode[] sorted;

			if (rootNodes != null)
			{
				result = rootNodes;
			}
			else
			{
				pseudoRoot = null;
				countRoot = null;
				unique = new HashSet<INode>();
				foreach (QueryBlock currentBlock in blocks.Values)
				{
					block = currentBlock;
					foreach (IChildNode column in block.GetColumnNodes())
					{
						child = column;
						node = (INode)child;
						// Each column is traced up to its topmost ancestor, which is the unit kept
						// in the root list.
						while (node.GetParent() != null)
						{
							node = node.GetParent();
						}

						if (node.IsOuterReference())
						{
							// If several roots are outer references, the last one seen wins.
							pseudoRoot = node;
							continue;
						}
						if (separateCount && node.HasParentOrder() && !node.HasParentGroup())
						{
							countRoot = node;
							continue;
						}
						// The set removes roots shared by several columns or blocks.
						if(unique.Contains(node))
							continue;
						unique.Add(node);

					}
				}

				if (pseudoRoot != null)
				{
					// The leading list is the outer-reference root followed by its flattened
					// descendants. The trailing list is built the same way from the count root.
					leadingNodes = FlattenChildren(pseudoRoot.GetChildren());
					leadingNodes.Insert(0, pseudoRoot);
				}
				if (countRoot != null)
				{
					trailingNodes = FlattenChildren(countRoot.GetChildren());
					trailingNodes.Insert(0, countRoot);
				}

				ordered = new RecordList<INode>();
				foreach (INode uniqueNode in unique)
				{
					ordered.Add(uniqueNode);
				}

				sorted = (INode[])ordered.ToTypedArray(typeof(INode));
				// The set's iteration order is not defined. Sorting by own index gives a fixed
				// order.
				Array.Sort(sorted, new LevelComparer());
				leafCount = 0;
				foreach (INode sortedNode in sorted)
				{
					current = sortedNode;
					// Roots under a group or order and multi-row roots are not counted as leaves.
					if (current.HasParentGroup() || current.HasParentOrder() || current.IsMultiRow())
					{
						continue;
					}

					leafCount++;
				}

				ordered.Clear();
				ordered.AddRange(sorted);
				rootNodes = ordered;

				// Fills queryNodes, which GetUniqueColumns reads.
				BuildQueryNodes();

				result = ordered;
			}

			return result;
		}
		
		public int GetLeafCount()
		{
			int result;
			result = leafCount;
			return result;
		}
		
		public int GetRowLimit()
		{
			int result;
			result = this.rowLimit;
			return result;
		}
		
		public void SetRowLimit(int limit)
		{
			this.rowLimit = limit;
		}
		
		public int GetRowOffset()
		{
			int result;
			result = rowOffset;
			return result;
		}
		
		public void SetRowOffset(int offset)
		{
			rowOffset = offset;
		}
		
		public RecordList<INode> GetLeadingNodes()
		{
			RecordList<INode> result;
			result = leadingNodes;
			return result;
		}
		
		public RecordList<INode> GetTrailingNodes()
		{
			RecordList<INode> result;
			result = trailingNodes;
			return result;
		}
		
		/// <summary>
		/// Group 0 must be set before InitBinder, which plans joins over it.
		/// </summary>
		public RecordList<EvdeFen.Sql.SqlTable> GetTableGroup(int group)
		{
			RecordList<EvdeFen.Sql.SqlTable> result;
			result = tableGroups.GetItem(group);
			return result;
		}
		public void SetTableGroup(int group, RecordList<EvdeFen.Sql.SqlTable> tables)
		{
			if (tableGroups == null)
			{
				tableGroups = new TypedHashtable<int, RecordList<EvdeFen.Sql.SqlTable>>();
			}

			tableGroups.Put(group, tables);
		}
		/// <summary>
		/// Creates and runs the planner only on the first call; later calls do nothing even with
		/// other arguments. It requires SetContext and table group 0 to be set.
		/// </summary>
		public void InitBinder(int first, int second)
		{
			if (planner == null)
			{
				planner = new SqlFilterPlanner(first, second, context.GetContext());
				planner.PlanJoins(this.GetRootNodes(), tableGroups.GetItem(0), null);
			}

		}
		
		/// <summary>
		/// Delegates to the planner, so InitBinder must have run first; the same holds for the two
		/// parameter methods below.
		/// </summary>
		public bool HasBinding(EvdeFen.Sql.SqlTable table)
		{
			bool result;
			result = planner.HasRemoteFilter(table);
			return result;
		}
		/// <summary>
		/// A null alias is ignored, so any earlier alias for the table stays.
		/// </summary>
		public void SetAlias(EvdeFen.Sql.SqlTable table, String alias)
		{
			if (alias != null)
			{
				aliases.Put(table, alias);
			}
		}
		
		/// <summary>
		/// Returns whether an alias existed before it was removed.
		/// </summary>
		public bool RemoveAlias(EvdeFen.Sql.SqlTable table)
		{
			bool result;
			if (aliases.ContainsKey(table) == false)
			{
				result = false;
			}
			else
			{
				aliases.Remove(table);
				result = true;
			}

			return result;
		}
		
		public ValueCache GetState()
		{
			ValueCache result;
			result = valueCache;
			return result;
		}
		
		public EvdeFen.Sql.QueryParameterCollection GetQueryParameters(EvdeFen.Sql.SqlTable table)
		{
			EvdeFen.Sql.QueryParameterCollection result;
			result = planner.GetParameters(table);
			return result;
		}
		
		public ConditionPlan GetParameterValue(EvdeFen.Sql.SqlTable table, int index)
		{
			ConditionPlan result;
			result = planner.GetTablePlan(table, index, null);
			return result;
		}
		
		/// <summary>
		/// Builds the shared SELECT ... FROM prefix, then creates one parsed statement per clause
		/// from the planner. When a session is given, each statement is normalized with the
		/// session's normalization options.
		/// </summary>
		public EvdeFen.Sql.SqlParser[] BuildSelectStatements(bool distinct, EvdeFen.Sql.SqlTable table, IDataSession session)
		{


			RecordList<EvdeFen.Sql.SqlTable> tables;
			TypedHashtable<EvdeFen.Sql.SqlTable, RecordList<ISqlQueryNode>> columnsByTable;
			SqlTextBuilder builder;

			tables = new RecordList<EvdeFen.Sql.SqlTable>();
			columnsByTable = GroupColumnsByTable(table, tables);
			builder = new SqlTextBuilder();
			builder.Append("SELECT ");
			if (distinct)
			{
				builder.Append("DISTINCT ");
			}

			bool noSelection;
			RecordList<ISqlQueryNode> tableColumns;
			bool useWildcard, hasFunctions;
			bool hasColumns;
			EvdeFen.Sql.SqlBuilder sqlBuilder;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectList;
			EvdeFen.Sql.ColumnInfo[] tableInfo;
			EvdeFen.Sql.SqlWildcardColumn wildcard;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> fallback;
			EvdeFen.Sql.SqlGeneralColumn keyColumn;
			EvdeFen.Sql.SqlGeneralColumn firstColumn;
			EvdeFen.Sql.SqlGeneralColumn anyColumn;
			String[] clauses;
			EvdeFen.Sql.SqlParser[] statements;
			int index;
			SqlTextBuilder statementText;
			EvdeFen.Sql.SqlParser statement;
			String[] normalization;
			EvdeFen.Sql.NormalizationOption option;
			EvdeFen.Sql.SqlParser[] result;
			// True only when no table in the group has any select column.
			noSelection = true;
			foreach (EvdeFen.Sql.SqlTable current in tables)
			{
				if (columnsByTable.GetItem(current).CountItems() > 0)
				{
					noSelection = false;
					break;
				}
			}
			hasColumns = false;
			foreach (EvdeFen.Sql.SqlTable current in tables)
			{
				tableColumns = columnsByTable.GetItem(current);
				// A table falls back to a wildcard when it has no columns, or when any column
				// alias is '*'.
				useWildcard = tableColumns.CountItems() == 0;
				hasFunctions = false;
				foreach (ISqlQueryNode column in tableColumns)
				{
					useWildcard = useWildcard || TextUtil.EqualsIgnoreCase(column.GetColumnAlias(), "*");
					hasFunctions = hasFunctions || column.IsPseudoColumn() || column.IsScalar();
				}

				if (useWildcard)
				{
					sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					selectList = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					// A table without columns gets a wildcard only while nothing has been selected
					// yet. noSelection is cleared below, so only the first such table gets one.
					if (tableColumns.CountItems() > 0 || noSelection)
					{
						wildcard = new EvdeFen.Sql.SqlWildcardColumn(columnsByTable.GetCount() > 0 ? current : null);
						selectList.Add(wildcard);
					}

					// When nothing at all is selected, a single real column replaces the wildcard,
					// looked up from the session. Key columns are chosen first, else the first
					// non-pseudo column, else the first column. This is skipped when the planner
					// holds a remote filter for the FROM table.
					if (noSelection && tableColumns.CountItems() == 0 && session != null && !this.HasBinding(table))
					{
						tableInfo = session.GetColumns( current.GetCatalog(), current.GetSchema(),  current.GetName());
						if (tableInfo.Length > 0)
						{
							fallback = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
							foreach ( EvdeFen.Sql.ColumnInfo  info in tableInfo)
							{
								if (info.GetIsKey())
								{
									keyColumn = new EvdeFen.Sql.SqlGeneralColumn(current, info.GetColumnName());
									fallback.Add(keyColumn);
								}
							}

							if (fallback.Size() == 0)
							{
								foreach ( EvdeFen.Sql.ColumnInfo  info in tableInfo)
								{
									if (TextUtil.EqualsIgnoreCase(info.GetExtraInfo("IsPseudoColumn"), "true") == false)
									{
										anyColumn = new EvdeFen.Sql.SqlGeneralColumn(current, info.GetColumnName());
										fallback.Add(anyColumn);
										break;
									}
								}
							}
							if (fallback.Size() == 0)
							{
								firstColumn = new EvdeFen.Sql.SqlGeneralColumn(current, tableInfo[0].GetColumnName());
								fallback.Add(firstColumn);
							}
							selectList.Clear();
							selectList.AddAll(fallback);
						}
					}

					if (selectList.Size() > 0)
					{
						if (hasColumns)
						{
							builder.Append(", ");
						}
						builder.Append(sqlBuilder.BuildColumns(selectList));
						hasColumns = true;
					}

					noSelection = false;
				}
				// Explicit columns are written unless a wildcard covers them all and none of them
				// is a function or pseudo-column.
				if (!(useWildcard && !hasFunctions))
				{
					foreach (ISqlQueryNode column in tableColumns)
					{
						if (useWildcard && !(column.IsPseudoColumn() || column.IsScalar()))
						{
							continue; // plain columns are covered by the wildcard
						}
						// Columns of a pseudo table are written only when the FROM table has a
						// cross apply.
						if (column.GetTable2().IsPseudoTable() && table.GetCrossApply() == null)
						{
							continue;
						}
						builder = column.AppendTo(hasColumns ? builder.Append(", ") : builder);
						hasColumns = true;
					}
				}
			}

			builder.Append(" FROM ");
			if (table.IsNestedJoinTable())
			{
				builder.Append(EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
			}
			else
			{
				builder = AppendTable(builder, table);
			}

			clauses = this.BuildClauses(tables, aliases.GetItem(table));
			statements = new EvdeFen.Sql.SqlParser[clauses.Length];
			index = 0;
			foreach (String clause in clauses)
			{
				// Each clause gets a fresh copy of the shared prefix, so the statements differ
				// only after the FROM part.
				statementText = new SqlTextBuilder(builder.ToString());
				
				statementText.Append(" ").Append(clause);
				statement = EvdeFen.Sql.SqlParser.Parse(statementText.ToString());
				if (session != null)
				{
					normalization = (string[])session.GetDbOption(EvdeFen.Sql.DbOptions.NormalizationOptions);
					option = EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(normalization);
					// The cast requires the session to also be an IDataConnection.
					EvdeFen.Sql.SqlParser.Normalize(statement, (EvdeFen.Sql.IDataConnection)session, option);
				}

				statements[index] = statement;
				index = index + 1;
			}

			result = statements;
			return result;
		}

		/// <summary>
		/// Returns query nodes with duplicates removed; the first node for each key wins. A null
		/// alias keeps all non-parameter columns and adds the alias to the key. Keys are built
		/// case-insensitively. For example, Price on alias p becomes "PRICE-&gt;P", and a scalar
		/// with alias total becomes "PRICE-&gt;P-&gt;TOTAL".
		/// </summary>
		public RecordList<ISqlQueryNode> GetUniqueColumns(String tableAlias)
		{
			RecordList<ISqlQueryNode> result;
			ISqlQueryNode column;
			Object marker;
			TypedHashtable<String, Object> seen;
			RecordList<ISqlQueryNode> unique;
			String key;
			String alias;
			String columnAlias;
			// Makes sure queryNodes has been built.
			this.GetRootNodes();
			marker = new Object();
			seen = new TypedHashtable<String, Object>();
			unique = new RecordList<ISqlQueryNode>();
			
			foreach (ISqlQueryNode current in this.queryNodes)
			{
				column = current;
				Assertions.Assert(column.GetTable2() != null);
				if (column.GetTable2().IsPseudoTable() == false && (tableAlias != null || column is ParameterReference) && TextUtil.EqualsIgnoreCase(column.GetTable2().GetAlias(), tableAlias) == false)
				{
					continue;
				}
				if (column.IsPseudoColumn())
				{
					// A multi-row pseudo-column is skipped unless it is an outer reference, and an
					// outer reference is then rejected by the test below.
					if (column.IsMultiRow())
					{
						if (column.IsOuterReference() == false)
						{
							continue;
						}

					}
					// A pseudo-column under a negation, sort, order or group, or used as an outer
					// reference, makes the query fail.
					if (column.HasNegatedParent() || column.HasParentSort() || column.HasParentOrder() || column.HasParentGroup() || column.IsOuterReference())
					{
						throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + ((INode)column).GetNameText());
					}
				}
				key = column.GetName2();

				if (key != null)
				{
					alias = column.GetTable2().GetAlias();
					if (tableAlias == null && alias != null)
					{
						key = key + "->" + alias;
					}

					key = key.ToUpper();
				}

				if (column.IsScalar())
				{
					columnAlias = column.GetColumnAlias();
					if (columnAlias != null)
					{
						columnAlias = columnAlias.ToUpper();
						if (key != null)
						{
							key = key + "->" + columnAlias;
						}
						else
						{
							key = columnAlias;
						}
					}
				}

				if (seen.ContainsKey(key) == false)
				{
					seen.Put(key, marker);
					unique.Add(column);
				}
			}

			result = unique;
			return result;
		}
		
		public void SetSelectColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
		{
			selectColumns = columns;
		}
		private bool flagged = false;
		private OrderedStore<String, QueryBlock> blocks;
		/// <summary>
		/// Null until the first GetRootNodes call, which fills it. ApplyColumns later edits the
		/// list in place.
		/// </summary>
		private RecordList<INode> rootNodes;
		/// <summary>
		/// Number of roots that are not grouped, ordered or multi-row, adjusted by star expansion.
		/// </summary>
		private int leafCount = 0;
		/// <summary>
		/// The outer-reference root and its flattened descendants; only the first entry is walked.
		/// trailingNodes holds the count root in the same way.
		/// </summary>
		private RecordList<INode> leadingNodes = new RecordList<INode>();
		private RecordList<INode> trailingNodes = new RecordList<INode>();
		private ISqlStatementState context;
		private bool separateCount = false;
		/// <summary>
		/// Created once by InitBinder. Every method that delegates to it depends on that call.
		/// </summary>
		private SqlFilterPlanner planner;
		private ValueCache valueCache;
		private TypedHashtable<int, RecordList<EvdeFen.Sql.SqlTable>> tableGroups = new TypedHashtable<int, RecordList<EvdeFen.Sql.SqlTable>>();
		private int rowLimit = 0;
		private int rowOffset = 0;
		/// <summary>
		/// Flat, bound list of query nodes, rebuilt by BuildQueryNodes.
		/// </summary>
		private RecordList<ISqlQueryNode> queryNodes;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns;

		/// <summary>
		/// Optional per-table alias passed to the planner when the clauses are built.
		/// </summary>
		private TypedHashtable<EvdeFen.Sql.SqlTable, String> aliases = new TypedHashtable<EvdeFen.Sql.SqlTable, String>();

		/// <summary>
		/// Orders nodes by ascending own index; for example, indexes 2 and 5 give -3, so the first
		/// node comes first.
		/// </summary>
		public sealed class LevelComparer : IComparer<INode>
		{
			public int Compare(INode first, INode second)
			{
				int result;
				result = first.GetOwnIndex() - second.GetOwnIndex();
				return result;
			}
		}


	}


}

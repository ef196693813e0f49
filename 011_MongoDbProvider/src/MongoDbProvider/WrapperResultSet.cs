/*
 * Wraps an inner result set and presents it as the columns of a parsed SQL statement. The optional
 * setters must be called before Initialize. Initialize builds one ColumnInfo per select column and
 * keeps formulas for computed columns. It maps every other column to an index in the inner
 * metadata, using a lowercased alias or name, prefixed with the table alias on joins. Cursor moves
 * clear the context's row state and track rowIndex, which the context reads back through
 * RowCounter. GetValue reads a mapped column from the inner set, or evaluates the column's formula
 * and converts the result. Failures are rethrown as ResolverException.
 */
using System;
namespace MongoDbProvider
{
	internal sealed class WrapperResultSet : ResultSetBase2, RowCounter
	{
		private EvdeFen.Sql.SqlStatement statement;
		private EvdeFen.Sql.SqlTable table;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
		private WrapperResultSet.ColumnMapping[] mappings;
		private EvdeFen.Sql.IFormula[] formulas;
		private ColumnEvaluationContext context;
		private FormulaBuilder formulaBuilder;
		private MetadataResolverBase metadataResolver;
		private bool useAliases;
		/// <summary>
		/// -1 means before the first row. Close resets it to this value.
		/// </summary>
		private int rowIndex;
		public WrapperResultSet(IDbSession a, EvdeFen.Sql.SqlStatement c, EvdeFen.Sql.IResultSet d) : base(a, d)
		{
			this.statement = c;
			bool h = this.statement == null;
			if (!h)
			{
				this.table = this.statement.GetTable();
				this.columns = this.statement.GetColumns();
			}
			this.useAliases = false;
			this.rowIndex = -1;
		}
		public void SetFormulaBuilder(FormulaBuilder a)
		{
			this.formulaBuilder = a;
		}
		public void SetMetadataProvider(MetadataResolverBase a)
		{
			this.metadataResolver = a;
		}
		public void SetExecutionContext(ColumnEvaluationContext a)
		{
			this.context = a;
		}
		public void SetUseAliases(bool a)
		{
			this.useAliases = a;
		}
		public void Initialize()
		{
			bool a = this.context == null;
			if (a)
			{
				// The default context is built from the inner metadata, so _innerRS must be set
				// when no context was supplied.
				this.context = new ColumnEvaluationContext(this.bby, this.table, this.columns, this._innerRS.GetMetadata());
			}
			this.context.SetRowCounter(this);
			a = (this.formulaBuilder == null);
			if (a)
			{
				this.formulaBuilder = new FormulaBuilder();
			}
			// This order is required: BuildColumnMappings reads the formulas array that
			// BuildColumnInfos fills.
			this.BuildColumnInfos(this.columns);
			this.BuildColumnMappings();
		}
		public int GetRowIndex()
		{
			int a = this.rowIndex;
			return a;
		}
		public override bool Previous()
		{
			bool c;
			// When base.e is true, the call returns false without touching the inner set.
			bool d = base.e;
			if (d)
			{
				c = false;
			}
			else
			{
				try
				{
					// Row state is cleared before the move, so it is dropped even when the move
					// fails.
					this.context.ClearRowState();
					d = !this._innerRS.Previous();
					if (d)
					{
						c = false;
					}
					else
					{
						// rowIndex changes only on a successful move, which keeps it in step with
						// the inner cursor.
						this.rowIndex--;
						c = true;
					}
				}
				catch (System.Exception a)
				{
					throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(a), a);
				}
			}
			return c;
		}
		public override bool Next()
		{
			bool c;
			bool d = base.e;
			if (d)
			{
				c = false;
			}
			else
			{
				try
				{
					this.context.ClearRowState();
					d = !this._innerRS.Next();
					if (d)
					{
						c = false;
					}
					else
					{
						this.rowIndex++;
						c = true;
					}
				}
				catch (System.Exception a)
				{
					throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(a), a);
				}
			}
			return c;
		}
		public override bool Absolute(int a)
		{
			bool d;
			bool h = base.e;
			if (h)
			{
				d = false;
			}
			else
			{
				try
				{
					this.context.ClearRowState();
					h = !this._innerRS.Absolute(a);
					if (h)
					{
						d = false;
					}
					else
					{
						// rowIndex takes the requested position as given, in whatever indexing the
						// inner Absolute uses.
						this.rowIndex = a;
						d = true;
					}
				}
				catch (System.Exception c)
				{
					throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(c), c);
				}
			}
			return d;
		}
		public override void Close()
		{
			// Guarded by base.e, so a second Close does nothing. The context must exist here
			// because its state is cleared.
			bool a = base.e;
			if (!a)
			{
				this.table = null;
				this.columns = null;
				this.N = null;
				this.K = null;
				this.mappings = null;
				this.context.ClearRowState();
				this.context = null;
				this.rowIndex = -1;
				base.Close();
			}
		}
		public override object GetValue(int a)
		{
			// -99 stands for "no requested type" and is checked in GetValueInternal.
			object c = this.GetValueInternal(a, -99, -1);
			return c;
		}
		public override object GetValue(int a, int c)
		{
			object d = this.GetValueInternal(a, c, -1);
			return d;
		}
		private void BuildColumnInfos(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> a)
		{
			// There is one slot per statement column, and none when no statement was given.
			int c = (a == null) ? 0 : a.Size();
			this.N = new EvdeFen.Sql.ColumnInfo[c];
			this.formulas = new EvdeFen.Sql.IFormula[c];
			int d = 0;
			while (d < c)
			{
				EvdeFen.Sql.SqlColumn h = a.Get(d);
				EvdeFen.Sql.SqlTable j = h.GetTable();
				EvdeFen.Sql.ColumnInfo m = null;
				string o = (j == null) ? null : j.GetAlias();
				EvdeFen.Sql.IFormula p;
				EvdeFen.Sql.IFunction q;
				bool s = h is EvdeFen.Sql.SqlFormulaColumn;
				if (s)
				{
					p = this.formulaBuilder.Build(h);
					q = null;
					s = (p is FunctionFormula);
					if (s)
					{
						q = ((FunctionFormula)p).GetFunction(this.context);
					}
					// A server-side function gets no formula entry. Its slot stays null, so the
					// column falls through to resolver metadata and is later read from the inner
					// set.
					s = (q != null && q.IsServerSideFunction());
					if (!s)
					{
						m = this.CreateFormulaColumnInfo(d, o, h, p);
						this.formulas[d] = p;
					}
				}
				else
				{
					s = (h is EvdeFen.Sql.SqlConstantColumn);
					if (s)
					{
						this.formulas[d] = this.formulaBuilder.Build(h);
						// A constant column keeps a formula only when the builder returns one.
						s = (this.formulas[d] == null);
						if (!s)
						{
							m = this.CreateFormulaColumnInfo(d, o, h, this.formulas[d]);
						}
					}
				}
				// Plain columns, and computed columns left without formula info, take their
				// metadata from the resolver. That metadata may still be null.
				s = (m == null);
				if (s)
				{
					m = this.CreateColumnInfo(d, o, h);
				}
				this.N[d] = m;
				d++;
			}
		}
		private object GetValueInternal(int a, int c, int d)
		{
			WrapperResultSet.ColumnMapping h;
			int j;
			object m;
			EvdeFen.Sql.ColumnInfo o;
			System.Exception p;
			EvdeFen.Sql.IFormula q;
			EvdeFen.Sql.ResultDataType s;
			EvdeFen.Sql.IValueConverter t;
			object v;
			bool y = (this._innerRS == null);
			if (y)
			{
				v = null;
			}
			else
			{
				h = this.mappings[a];
				j = h.Index;
				// A non-negative index reads from the inner set. Otherwise the value comes from
				// the column's formula.
				y = (j > -1);
				if (y)
				{
					try
					{
						// With no requested type, the column's own data type is passed on when its
						// ColumnInfo exists.
						y = (c == -99);
						if (y)
						{
							o = this.N[a];
							y = (o != null);
							if (y)
							{
								m = this._innerRS.GetValue(j, o.GetDataType());
							}
							else
							{
								m = this._innerRS.GetValue(j);
							}
						}
						else
						{
							m = this._innerRS.GetValue(j, c);
						}
					}
					catch (System.Exception ex)
					{
						p = ex;
						throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(p), p);
					}
					v = m;
				}
				else
				{
					q = this.formulas[a];
					try
					{
						m = q.Evaluate(this.context, this._innerRS);
					}
					catch (System.Exception ex)
					{
						p = ex;
						y = (base.l != null);
						if (y)
						{
							base.l.LogException(0, "", p);
						}
						throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(p), p);
					}
					// With no requested type, or when the formula's result type already matches,
					// the raw value is returned without conversion.
					y = (c == -99);
					if (y)
					{
						v = m;
					}
					else
					{
						try
						{
							s = q.GetResultDataType(this.context);
						}
						catch (System.Exception ex)
						{
							p = ex;
							y = (base.l != null);
							if (y)
							{
								base.l.LogException(0, "", p);
							}
							throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(p), p);
						}
						y = (c == s.DataType);
						if (y)
						{
							v = m;
						}
						else
						{
							try
							{
								t = this.context.GetClientConverter();
								v = t.GetValueAsObject(m, c, d, null);
							}
							catch (System.Exception ex)
							{
								p = ex;
								// A conversion failure is rethrown unless this.x(c) is true. In
								// that case it is logged and null is returned.
								y = this.x(c);
								if (!y)
								{
									throw;
								}
								y = (base.l != null);
								if (y)
								{
									base.l.LogException(0, "", p);
								}
								v = null;
							}
						}
					}
				}
			}
			return v;
		}
		private void BuildColumnMappings()
		{
			// On join queries, lookup keys are qualified with the table alias.
			bool a = (this.statement != null && this.statement.IsJoinQuery());
			ParameterMap c = null;
			EvdeFen.Sql.ColumnInfo[] d;
			int h;
			EvdeFen.Sql.ColumnInfo j;
			string m;
			string o;
			EvdeFen.Sql.SqlTable p;
			string q;
			EvdeFen.Sql.SqlTable t;
			int v;
			int y;
			EvdeFen.Sql.SqlColumn z;
			string ab;
			object ac;
			string ad;
			EvdeFen.Sql.SqlTable af;
			string ag;
			// Phase one builds a map from lowercased alias or name to inner column index. The
			// first occurrence wins. Example on a join, with metadata [A.id, B.id]: the keys are
			// "a.id"→0 and "b.id"→1. Without a join, only "id"→0 is kept.
			bool al = this._innerRS != null;
			if (al)
			{
				try
				{
					d = this._innerRS.GetMetadata();
					al = (d != null && d.Length > 0);
					if (al)
					{
						c = new ParameterMap();
						h = 0;
						EvdeFen.Sql.ColumnInfo[] ar = d;
						int au = 0;
						while (true)
						{
							al = (au < ar.Length);
							if (!al)
							{
								break;
							}
							j = ar[au];
							m = ((j.GetColumnAlias() != null) ? j.GetColumnAlias().ToLower() : j.GetColumnName().ToLower());
							al = a;
							if (al)
							{
								o = j.GetTableAlias();
								al = StringUtil.IsEmpty(o);
								if (al)
								{
									// Columns with no table alias in the metadata use the
									// statement table's alias.
									p = table;
									o = ((p != null) ? p.GetAlias() : null);
								}
								al = StringUtil.IsEmpty(o);
								q = (al ? m : (o.ToLower() + "." + m));
								al = c.ContainsKey(q);
								if (!al)
								{
									c.c(q, h);
								}
							}
							else
							{
								al = c.ContainsKey(m);
								if (!al)
								{
									c.c(m, h);
								}
							}
							h++;
							au++;
						}
					}
				}
				catch (System.Exception ap)
				{
					throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ap), ap);
				}
			}
			// Phase two assigns an inner index to each statement column.
			t = table;
			v = (this.columns == null) ? 0 : this.columns.Size();
			this.mappings = new WrapperResultSet.ColumnMapping[v];
			for (y = 0; y < v; y++)
			{
				z = this.columns.Get(y);
				ab = z.GetColumnName();
				al = (this.formulas[y] != null);
				if (al)
				{
					// Columns that have a formula are evaluated on read and never looked up in the
					// inner set.
					this.mappings[y] = new WrapperResultSet.ColumnMapping(-1, ab);
				}
				else
				{
					ac = null;
					al = (c != null);
					if (al)
					{
						al = (z is EvdeFen.Sql.SqlGeneralColumn);
						if (al)
						{
							// With aliases on, a plain column is looked up by its alias instead of
							// its name, or by its name when it has no alias.
							ad = ((this.useAliases && z.GetAlias() != null) ? z.GetAlias() : z.GetColumnName());
							al = a;
							if (al)
							{
								af = z.GetTable();
								al = (af == null);
								if (al)
								{
									af = t;
								}
								al = (af != null);
								if (al)
								{
									ag = af.GetAlias();
									al = StringUtil.IsEmpty(ag);
									if (!al)
									{
										ad = ag.ToLower() + "." + ad;
									}
								}
							}
							al = (ad != null);
							if (al)
							{
								ac = c.k(ad.ToLower());
							}
						}
						else
						{
							// A computed column left without a formula is found in the inner set
							// by its alias.
							al = (z is EvdeFen.Sql.SqlFormulaColumn);
							if (al)
							{
								ad = z.GetAlias();
								al = a;
								if (al)
								{
									al = (t != null);
									if (al)
									{
										ag = t.GetAlias();
										al = StringUtil.IsEmpty(ag);
										if (!al)
										{
											ad = ag.ToLower() + "." + ad;
										}
									}
								}
								ac = c.k(ad.ToLower());
							}
							else
							{
								// For other columns, a missing alias is taken from the resolver's
								// metadata for the column.
								af = z.GetTable();
								al = (af == null);
								if (al)
								{
									af = t;
								}
								ad = z.GetAlias();
								al = (ad == null);
								if (al)
								{
									ad = this.metadataResolver.yK(af, z).GetColumnAlias();
								}
								al = a;
								if (al)
								{
									ag = af.GetAlias();
									al = StringUtil.IsEmpty(ag);
									if (!al)
									{
										ad = ag.ToLower() + "." + ad;
									}
								}
								ac = c.k(ad.ToLower());
							}
						}
					}
					// -1 is kept when there is no inner metadata or no key matches.
					h = -1;
					al = (ac != null);
					if (al)
					{
						h = (int)ac;
					}
					this.mappings[y] = new WrapperResultSet.ColumnMapping(h, ab);
				}
			}
		}
		private EvdeFen.Sql.ColumnInfo CreateFormulaColumnInfo(int a, string c, EvdeFen.Sql.SqlColumn d, EvdeFen.Sql.IFormula h)
		{
			EvdeFen.Sql.ResultDataType j = h.GetResultDataType(this.context);
			// The column alias is used as both the name and the label. Type, size, precision and
			// scale come from the formula's result type.
			EvdeFen.Sql.ColumnInfo m = new EvdeFen.Sql.MetaInfo(a, "", "", null, null, d.GetAlias(), d.GetAlias(), j.DataType, 0, j.ColumnSize, j.Precision, j.Scale, false, false, false, true, true, false, false, null, null, null);
			return m;
		}
		private EvdeFen.Sql.ColumnInfo CreateColumnInfo(int a, string c, EvdeFen.Sql.SqlColumn d)
		{
			// The first lookup passes no table. The statement table is tried only when that lookup
			// returns nothing.
			EvdeFen.Sql.ColumnInfo h = this.metadataResolver.yK(null, d);
			bool j = (h == null);
			if (j)
			{
				h = this.metadataResolver.yK(this.table, d);
			}
			string j2 = d is EvdeFen.Sql.SqlGeneralColumn ? d.GetColumnName() : d.GetAlias();
			string m = d.GetAlias();
			// When neither a name nor an alias is known, both are taken from the resolved
			// metadata.
			j = (j2 == null && m == null && h != null);
			if (j)
			{
				j2 = h.GetColumnName();
				m = h.GetColumnAlias();
			}
			EvdeFen.Sql.ColumnInfo o;
			j = (h != null);
			if (j)
			{
				// On joins, the argument that otherwise carries GetIsNullable is forced to true,
				// and the ones carrying GetIsKey and GetIsAutoIncrement are forced to false.
				j = this.statement.IsJoinQuery();
				if (j)
				{
					o = new EvdeFen.Sql.MetaInfo(a, h.GetCatalogName(), h.GetSchemaName(), h.GetTableName(), c, j2, m, h.GetDataType(), h.GetBinaryDataType(), h.GetColumnSize(), h.GetPrecision(), h.GetScale(), h.GetIsDbGenerated(), h.GetIsOwnedByDB(), h.GetIsHidden(), true, h.GetIsReadonly(), false, false, h.GetDescription(), h.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(h));
				}
				else
				{
					o = new EvdeFen.Sql.MetaInfo(a, h.GetCatalogName(), h.GetSchemaName(), h.GetTableName(), c, j2, m, h.GetDataType(), h.GetBinaryDataType(), h.GetColumnSize(), h.GetPrecision(), h.GetScale(), h.GetIsDbGenerated(), h.GetIsOwnedByDB(), h.GetIsHidden(), h.GetIsNullable(), h.GetIsReadonly(), h.GetIsKey(), h.GetIsAutoIncrement(), h.GetDescription(), h.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(h));
				}
			}
			else
			{
				o = null;
			}
			return o;
		}
		/// <summary>
		/// Links a statement column to an inner index. An Index of -1 means the column's value is
		/// evaluated from formulas.
		/// </summary>
		private sealed class ColumnMapping
		{
			public readonly int Index;
			public readonly string ColumnName;
			public ColumnMapping(int a, string c)
			{
				this.Index = a;
				this.ColumnName = c;
			}
		}
	}
}

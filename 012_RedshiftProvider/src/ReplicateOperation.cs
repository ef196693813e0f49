/*
 * Runs a replicate statement by turning it into jobs, one per table or one for a cache statement,
 * and copying each job's rows into an output table through generated cache statements. Prepare
 * merges the connection, server-preferred and statement options. Validate builds and initializes
 * the jobs, parses the start and end dates and opens the status store. Execute then locks each
 * job's output table, calls the job's Replicate and adds up its counts. Inside a job, a key column
 * can split the work into date ranges; each range becomes a replicate command, which may follow a
 * get-deleted command, and its result metrics are written to the status record. When Options.p is
 * false, Execute only reads the status.
 */
using System;
using System.Collections.Generic;

namespace RedshiftProvider {
  /// <summary>
  /// The fields at the end of the class are shared by every job through the Owner reference, so
  /// jobs read the options, dates, connection and status store that Prepare and Validate have set
  /// up.
  /// </summary>
  internal sealed class ReplicateOperation : StatementBase {
    /// <summary>
    /// Marker for "no key column". It is compared by reference everywhere, so only this instance
    /// means "none"; another column with a null name would count as a real key.
    /// </summary>
    private static EvdeFen.Sql.SqlGeneralColumn NoKeyColumn = new EvdeFen.Sql.SqlGeneralColumn(null);
    public static string StatusDatabaseFile = "evdefen_sync_status.db";
    /// <summary>
    /// One unit of replication. Subclasses supply the source statement, the cache and output
    /// tables, the key column and the column metadata. CreateJobs calls Initialize on every job
    /// before it applies exclusions or runs Replicate, because the subclass Initialize methods
    /// create Columns and the tables.
    /// </summary>
    internal abstract class ReplicateJob {
      public EvdeFen.Sql.SqlTable Table;
      protected EvdeFen.Sql.SqlTable CacheTable;
      protected EvdeFen.Sql.SqlTable OutputTable;
      protected EvdeFen.Sql.SqlReplicateStatement ReplicateStatement;
      protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> Columns;
      protected ReplicateOperation Owner;
      protected EvdeFen.Sql.ILogger Logger;
      protected ConnectionStringParser Options;
      protected int AffectedRows;
      protected int DeletedRows;
      /// <summary>
      /// Cache for GetKeyColumn. Null means not computed yet and NoKeyColumn means none was found.
      /// Initialize resets it to null, so the key is looked up again after the metadata is rebuilt.
      /// </summary>
      protected EvdeFen.Sql.SqlColumn KeyColumn;
      public abstract void ExcludeColumn(string columnName);
      public abstract EvdeFen.Sql.SqlTable GetCacheTable();
      public abstract EvdeFen.Sql.SqlStatement GetStatement();
      public abstract EvdeFen.Sql.SqlTable GetOutputTable();
      public abstract EvdeFen.Sql.SqlColumn GetKeyColumn();
      protected abstract ColumnSet GetResultMetadata(EvdeFen.Sql.SqlTable table);
      /// <summary>
      /// Options are read from the owner here, so the owner's Prepare must already have run.
      /// ReplicateStatement starts as the query's replicate statement, and TableJob replaces it
      /// with a statement for its own table.
      /// </summary>
      protected ReplicateJob(ReplicateOperation c, EvdeFen.Sql.SqlTable r) {
        Owner = c;
        Table = r;
        Logger = Owner.awd.GetLogger();
        Options = Owner.Options;
        ReplicateStatement = c.GetQuery().GetReplicate();
      }
      public int GetAffectedRows() {
        int c = AffectedRows;
        return c;
      }
      public int GetDeletedRows() {
        int c = DeletedRows;
        return c;
      }
      /// <summary>
      /// Subclasses call this at the end of their own Initialize, after they have set up their
      /// tables and columns.
      /// </summary>
      public virtual void Initialize() {
        AffectedRows = 0;
        DeletedRows = 0;
        KeyColumn = null;
      }
      /// <summary>
      /// Copies rows range by range and returns the total of the row counts reported by each
      /// range's result. c is the string Execute passes to every job; it goes into each command's
      /// options as bht. r holds caller parameters, which are added to every replicate command.
      /// </summary>
      public int Replicate(string c, EvdeFen.Sql.QueryParameterCollection r) {
        // s is taken before each range and handed to UpdateStatus, which can store it as the
        // status date when nothing else is available.
        DateConverter s = DateConverter.P();
        AffectedRows = 0;
        DeletedRows = 0;
        DateConverter z = null;
        DateConverter ab = null;
        bool af;
        ReplicateOperation.ReplicateJob.JobRange ag;
        QueryContext ah;
        ReplicateOperation.ReplicateCommand ai;
        ReplicateOperation.ReplicateCommand aj;
        System.Exception ak;
        int am;
        // z and ab stay null, so JobRange falls back to the configured or initial start date,
        // unless replicateInfo exists, neither Options.bhz nor Options.s is set, and
        // replicateInfo.C() is true after j is given the statement.
        bool support = Owner.replicateInfo == null;
        if (!support) {
          support = Options.bhz || Options.s;
          if (!support) {
            Owner.replicateInfo.j(ReplicateStatement);
            support = !Owner.replicateInfo.C();
            if (!support) {
              z = Owner.replicateInfo.m();
              ab = Owner.replicateInfo.t();
            }
          }
        }
        // ShouldReplicate returns false only when a tolerance applies; the job is then skipped
        // with 0 rows and no status update.
        support = Owner.ShouldReplicate(z);
        if (!support) {
          support = Logger == null;
          if (!support) {
            Logger.Log(2, "", "LastModifiedTime, '" + (ab == null ? "" : z.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.");
          }
          am = 0;
        }
        else {
          // af is false only for the first range. It controls the option bits cleared below on
          // later ranges.
          af = false;
          // The range is seeded from the stored status value ab. JobRange leaves both dates null
          // when intervals are not used, which gives one command with no range conditions.
          ag = new ReplicateOperation.ReplicateJob.JobRange(this, ab);
          ah = Owner.CreateContext();
          // ai is null when the statement has no columns, so the loop never runs and 0 is
          // returned. aj is null whenever get-deleted does not apply.
          ai = CreateReplicateCommand(ag, r);
          aj = CreateDeletedCommand(ag);
          try {
            while (ai != null) {
              // The get-deleted command for a range runs before that range's replicate command, on
              // the same context. Its failure is swallowed only when Options.i is set; otherwise
              // it goes to the outer catch, which records an error status.
              if (aj != null) {
                try {
                  PrepareGetDeleted(ah, c, aj);
                  Owner.RunCommand(ah, aj);
                }
                catch (System.Exception bd) {
                  ak = bd;
                  support = Options.i;
                  if (!support) {
                    throw;
                  }
                }
              }
              // PrepareReplicate builds fresh options on every pass, so the bit clearing below
              // affects only the current range's options.
              PrepareReplicate(ah, c, ai);
              // From the second range on, &= -2 clears bit 0 and keeps every other bit. For
              // example, R of 3 from ApplyOptions becomes 2, a Y of 59 (58 with bit 0 set) becomes
              // 58, and an f of 7 becomes 6.
              if (af) {
                ah.d.R &= -2;
                ah.d.Y &= -2;
                ah.d.f &= -2;
                ah.d.W = true;
              }
              // RunCommand returns the AFFECTED_ROWS value read from the command's result, or 0
              // when that column is missing.
              AffectedRows += Owner.RunCommand(ah, ai);
              // An error reported in the result row, rather than thrown, is raised here so the
              // outer catch records it as a failed status.
              support = StringHelper.Ro(ai.ErrorMessage);
              if (!support) {
                throw new System.Exception(ai.ErrorMessage);
              }
              support = Owner.replicateInfo == null;
              if (!support) {
                // The status is written after each successful range, so a failure in a later range
                // leaves the progress of earlier ranges recorded.
                Owner.UpdateStatus(ReplicateStatement, AffectedRows, ai.RowCount, s, ai.EndParam, ai.ResultDate, ai.ErrorMessage, KeyColumn);
              }
              // AdvanceRange returns false when the last range had no upper date or has reached
              // the end date. Otherwise the next pair of commands is built for the shifted range.
              support = ag.AdvanceRange();
              if (!support) {
                break;
              }
              ai = CreateReplicateCommand(ag, r);
              aj = CreateDeletedCommand(ag);
              s = DateConverter.P();
              af = true;
            }
          }
          catch (System.Exception bk) {
            ak = bk;
            ai.ErrorMessage = StringHelper.Px(ak);
            support = Owner.replicateInfo == null;
            if (!support) {
              Owner.UpdateStatus(ReplicateStatement, AffectedRows, ai.RowCount, s, ai.EndParam, ai.ResultDate, ai.ErrorMessage, KeyColumn);
            }
            throw;
          }
          finally {
            try {
              ah.Release();
            }
            catch (System.Exception bl) {
              ak = bl;
            }
          }
          am = AffectedRows;
        }
        return am;
      }
      /// <summary>
      /// Keeps the catalog and schema only when the configuration says they are supported. For
      /// example, with neither flag set, a table cat.sch.T becomes a table with only the name T.
      /// </summary>
      protected EvdeFen.Sql.SqlTable ToTargetTable(EvdeFen.Sql.SqlTable c) {
        string r = null;
        string s = null;
        EvdeFen.Sql.SqlTable z;
        bool support = !ConfigSource.U.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
        if (!support) {
          r = c.GetCatalog();
        }
        support = !ConfigSource.U.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
        if (!support) {
          s = c.GetSchema();
        }
        z = new EvdeFen.Sql.SqlTable(r, s, c.GetName());
        return z;
      }
      /// <summary>
      /// Applies the case option to column aliases when Options.bic or Options.bid is set; bic wins
      /// because ChangeCase checks it first. A plain column gets its alias, or its name when it has
      /// no alias, case-changed as a new alias, while the original name stays the source. Formula
      /// and constant columns change only if they have an alias. Wildcards and other column types
      /// are returned as they are.
      /// </summary>
      protected EvdeFen.Sql.SqlColumn ToTargetColumn(EvdeFen.Sql.SqlColumn c) {
        bool r = Options.bic;
        bool s = Options.bid;
        string z;
        bool support = !r && !s;
        if (!support) {
          support = !(c is EvdeFen.Sql.SqlGeneralColumn) || c is EvdeFen.Sql.SqlWildcardColumn;
          if (!support) {
            z = c.GetColumnName();
            support = !c.HasAlias();
            if (!support) {
              z = c.GetAlias();
            }
            z = ChangeCase(z, r, s);
            c = new EvdeFen.Sql.SqlGeneralColumn(c.GetTable(), c.GetColumnName(), z, c.GetValueExpr(), true);
          }
          else {
            support = !(c is EvdeFen.Sql.SqlFormulaColumn);
            if (!support) {
              EvdeFen.Sql.SqlFormulaColumn ab;
              ab = (EvdeFen.Sql.SqlFormulaColumn)c;
              support = !ab.HasAlias();
              if (!support) {
                z = ChangeCase(c.GetAlias(), r, s);
                c = new EvdeFen.Sql.SqlFormulaColumn(ab.GetColumnName(), z, ab.GetParameters(), true, ab.GetOverClause());
              }
            }
            else {
              support = !(c is EvdeFen.Sql.SqlConstantColumn);
              if (!support) {
                EvdeFen.Sql.SqlConstantColumn af;
                af = (EvdeFen.Sql.SqlConstantColumn)c;
                support = !af.HasAlias();
                if (!support) {
                  z = ChangeCase(c.GetAlias(), r, s);
                  c = new EvdeFen.Sql.SqlConstantColumn(z, (EvdeFen.Sql.SqlValueExpression)af.GetExpr());
                }
              }
            }
          }
        }
        EvdeFen.Sql.SqlColumn ag = c;
        return ag;
      }
      /// <summary>
      /// Applies the same case rule as ToTargetColumn to the catalog, schema and name; the same
      /// table object is returned when neither option is set.
      /// </summary>
      protected EvdeFen.Sql.SqlTable ToTargetTableName(EvdeFen.Sql.SqlTable c) {
        bool r = Options.bic;
        bool s = Options.bid;
        string z, ab, af;
        EvdeFen.Sql.SqlTable ag;
        bool support = !r && !s;
        if (!support) {
          z = ChangeCase(c.GetCatalog(), r, s);
          ab = ChangeCase(c.GetSchema(), r, s);
          af = ChangeCase(c.GetName(), r, s);
          ag = new EvdeFen.Sql.SqlTable(z, ab, af);
        }
        else {
          ag = c;
        }
        return ag;
      }
      /// <summary>
      /// Decides whether the job is split into date ranges. Intervals are off when Options.O is
      /// true or there is no key column. A select over more than one table always uses intervals.
      /// Otherwise intervals are off if the single table's name equals, ignoring case, any entry of
      /// IgnoreIntervalsOnInitialReplicate.
      /// </summary>
      private bool UsesIntervals() {
        EvdeFen.Sql.SqlColumn c;
        EvdeFen.Sql.SqlStatement r;
        EvdeFen.Sql.SqlTable s;
        string z;
        string[] ab;
        bool ag;
        bool support = !Options.O;
        if (!support) {
          ag = false;
        }
        else {
          c = this.GetKeyColumn();
          support = !(c == ReplicateOperation.NoKeyColumn);
          if (!support) {
            ag = false;
          }
          else {
            r = this.GetStatement();
            support = !(r is EvdeFen.Sql.SqlSelectStatement);
            if (!support) {
              support = ((EvdeFen.Sql.SqlSelectStatement)r).GetTables().Size() <= 1;
              if (!support) {
                return true;
              }
            }
            s = r.GetTable();
            z = s.GetName().ToLower();
            ab = ConfigSource.U.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate);
            support = ab == null;
            if (!support) {
              foreach (string ai in ab) {
                support = !ai.ToLower().Equals(z);
                if (!support) {
                  return false;
                }
              }
            }
            ag = true;
          }
        }
        return ag;
      }
      /// <summary>
      /// Wraps a clone of the job's statement in a cache statement that targets the output table,
      /// then builds and re-parses the SQL. The lower condition is added only when FromDate is set,
      /// and the upper one only when both dates are set. This matches BuildParameters, which adds
      /// replparam2 only after replparam1.
      /// </summary>
      private ReplicateOperation.ReplicateCommand CreateReplicateCommand(ReplicateOperation.ReplicateJob.JobRange c, EvdeFen.Sql.QueryParameterCollection r) {
        EvdeFen.Sql.SqlCacheStatement s;
        EvdeFen.Sql.SqlStatement z;
        EvdeFen.Sql.SqlColumn ab;
        EvdeFen.Sql.SqlBuilder af;
        EvdeFen.Sql.SqlParser ag;
        ReplicateOperation.ReplicateCommand ah;
        bool support = !(GetStatement().GetColumns().Size() == 0);
        if (!support) {
          ah = null;
        }
        else {
          s = new EvdeFen.Sql.SqlCacheStatement(null);
          s.SetTable(GetOutputTable());
          z = (EvdeFen.Sql.SqlStatement)GetStatement().Clone();
          ab = GetKeyColumn();
          support = ab == ReplicateOperation.NoKeyColumn;
          if (!support) {
            // The key column may not appear in the user's WHERE clause, because range conditions
            // on that column are added to it here.
            CheckCriteria(GetStatement().GetCriteria(), ab.GetColumnName());
            support = c.FromDate == null;
            if (!support) {
              z.AddCondition(new EvdeFen.Sql.SqlCriteria(ab, c.LowerComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
              support = c.ToDate == null;
              if (!support) {
                z.AddCondition(new EvdeFen.Sql.SqlCriteria(ab, c.UpperComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
              }
            }
          }
          s.SetCacheStatement(z);
          af = EvdeFen.Sql.SqlBuilder.CreateBuilder();
          af.SetStatement(s);
          ag = EvdeFen.Sql.SqlParser.Parse(af.Build());
          ah = new ReplicateOperation.ReplicateCommand(ag, c.FromDate, c.ToDate, r);
        }
        return ah;
      }
      /// <summary>
      /// Returns null when deleted-row support is off in the configuration, when Options.B,
      /// Options.bhz or Options.s is set, when there is no key column, when there is no cache
      /// table, or when the table's SupportGetDeleted extra info rules it out. The message is
      /// logged only in the Options.B case. GetTableInfo throws if the cache table cannot be found.
      /// </summary>
      private ReplicateOperation.ReplicateCommand CreateDeletedCommand(ReplicateOperation.ReplicateJob.JobRange c) {
        EvdeFen.Sql.SqlColumn r;
        EvdeFen.Sql.SqlTable s;
        EvdeFen.Sql.TableInfo z;
        EvdeFen.Sql.SqlGetDeletedStatement ab;
        EvdeFen.Sql.SqlCacheStatement af;
        ReplicateOperation.ReplicateCommand ag;
        bool support = ConfigSource.U.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationSupportDeleted, false);
        if (!support) {
          ag = null;
        }
        else {
          support = !Options.B && !Options.bhz && !Options.s;
          if (!support) {
            support = !Options.B || Logger == null;
            if (!support) {
              Logger.Log(2, "", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.");
            }
            ag = null;
          }
          else {
            r = this.GetKeyColumn();
            support = !(r == ReplicateOperation.NoKeyColumn);
            if (!support) {
              ag = null;
            }
            else {
              s = GetCacheTable();
              support = !(s == null);
              if (!support) {
                ag = null;
              }
              else {
                z = Owner.GetTableInfo(s);
                // A missing TableInfo counts as support. Otherwise StringHelper.uE decides on the
                // SupportGetDeleted value, with true as its second argument.
                support = z == null || StringHelper.uE(z.GetExtraInfo("SupportGetDeleted"), true);
                if (!support) {
                  ag = null;
                }
                else {
                  ab = new EvdeFen.Sql.SqlGetDeletedStatement(null);
                  ab.SetTable(s);
                  support = c.FromDate == null;
                  if (!support) {
                    // The get-deleted command uses the same range placeholders and comparisons as
                    // the replicate command, so both cover the same slice of the key column.
                    ab.SetCriteria(new EvdeFen.Sql.SqlCriteria(r, c.LowerComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
                    support = c.ToDate == null;
                    if (!support) {
                      ab.AddCondition(new EvdeFen.Sql.SqlCriteria(r, c.UpperComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
                    }
                  }
                  af = new EvdeFen.Sql.SqlCacheStatement(null);
                  af.SetTable(GetOutputTable());
                  af.SetCacheStatement(ab);
                  ag = new ReplicateOperation.ReplicateCommand(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(af)), c.FromDate, c.ToDate, null);
                }
              }
            }
          }
        }
        return ag;
      }
      /// <summary>
      /// Binds the context to the command's parser, the replicate column definitions and the
      /// owner's connection, then sets options from ApplyOptions. W is turned off when Options.bhz
      /// or Options.s is set. V is true only when the range has an upper date.
      /// </summary>
      private void PrepareReplicate(QueryContext c, string r, ReplicateOperation.ReplicateCommand s) {
        ReplicationOptions z;
        bool support = s == null;
        if (!support) {
          c.d(Owner.awd);
          c.Xs(s.Parser);
          c.C(ReplicateStatement.GetColumnDefinitions());
          ((StatementBase)c).m(1);
          c.f(Owner.awd.FL());
          c.K(Owner.dataAccess);
          z = new ReplicationOptions();
          ApplyOptions(z);
          support = !Options.bhz && !Options.s;
          if (!support) {
            z.W = false;
          }
          z.bht = r;
          z.V = !(s.EndParam == null);
          c.d = z;
          c.Prepare();
        }
      }
      /// <summary>
      /// Same setup as PrepareReplicate, except that no column definitions are passed, R is 4
      /// instead of the 3 set by ApplyOptions, and V is always true.
      /// </summary>
      private void PrepareGetDeleted(QueryContext c, string r, ReplicateOperation.ReplicateCommand s) {
        ReplicationOptions z;
        bool support = s == null;
        if (!support) {
          c.d(Owner.awd);
          c.Xs(s.Parser);
          ((StatementBase)c).m(1);
          c.f(Owner.awd.FL());
          c.K(Owner.dataAccess);
          z = new ReplicationOptions();
          ApplyOptions(z);
          z.R = 4;
          z.bht = r;
          z.V = true;
          c.d = z;
          c.Prepare();
        }
      }
      /// <summary>
      /// Walks AND/OR trees through both sides, NOT through its inner condition, and comparisons
      /// through both operands. Any other expression kind, or null, ends that branch without error.
      /// </summary>
      private void CheckCriteria(EvdeFen.Sql.SqlExpression c, string r) {
        EvdeFen.Sql.SqlCondition s;
        EvdeFen.Sql.SqlConditionNot z;
        EvdeFen.Sql.SqlCriteria ab;
        bool support = c == null;
        if (!support) {
          support = !(c is EvdeFen.Sql.SqlCondition);
          if (!support) {
            s = (EvdeFen.Sql.SqlCondition)c;
            CheckCriteria(s.GetLeft(), r);
            CheckCriteria(s.GetRight(), r);
          }
          else {
            support = !(c is EvdeFen.Sql.SqlConditionNot);
            if (!support) {
              z = (EvdeFen.Sql.SqlConditionNot)c;
              CheckCriteria(z.GetCondition(), r);
            }
            else {
              support = !(c is EvdeFen.Sql.SqlCriteria);
              if (!support) {
                ab = (EvdeFen.Sql.SqlCriteria)c;
                CheckExpression(ab.GetLeft(), r);
                CheckExpression(ab.GetRight(), r);
              }
            }
          }
        }
      }
      /// <summary>
      /// Throws only when the operand is a column whose name StringHelper.uf matches to the key
      /// column name; other operands pass.
      /// </summary>
      private void CheckExpression(EvdeFen.Sql.SqlExpression c, string r) {
        bool s = c == null || !(c is EvdeFen.Sql.SqlColumn) || !StringHelper.uf(((EvdeFen.Sql.SqlColumn)c).GetColumnName(), r);
        if (!s) {
          string af = "ReplicationException";
          string ag = "The column [{0}] is not allowed in the WHERE clause of a replication";
          object[] z = new object[1];
          z[0] = r;
          throw ErrorFactory.g(af, ag, z);
        }
      }
      /// <summary>
      /// Date window for one command. The default comparisons give an exclusive lower bound and an
      /// inclusive upper bound. Consecutive ranges therefore share an end point without a row being
      /// read twice, because the next range starts after the previous upper date.
      /// </summary>
      private sealed class JobRange {
        private ReplicateOperation.ReplicateJob job;
        public DateConverter FromDate = null;
        public DateConverter ToDate = null;
        public EvdeFen.Sql.ComparisonType LowerComparison = EvdeFen.Sql.ComparisonType.BIGGER;
        public EvdeFen.Sql.ComparisonType UpperComparison = EvdeFen.Sql.ComparisonType.SMALLER_EQUAL;
        /// <summary>
        /// r is the date from the status store. If there is none, the lower bound becomes inclusive
        /// and the start comes from the configured ReplicateStartDate; failing that, it comes from
        /// GetInitialStartDate. ToDate is set only when a start exists, and AddInterval can still
        /// leave it null. Without intervals, both dates stay null.
        /// </summary>
        public JobRange(ReplicateOperation.ReplicateJob c, DateConverter r) {
          job = c;
          bool support = !c.UsesIntervals();
          if (!support) {
            FromDate = r;
            support = !(FromDate == null);
            if (!support) {
              LowerComparison = EvdeFen.Sql.ComparisonType.BIGGER_EQUAL;
              FromDate = c.Owner.GetStartDate(c);
            }
            support = !(FromDate == null);
            if (!support) {
              FromDate = c.Owner.GetInitialStartDate(c);
            }
            support = FromDate == null;
            if (!support) {
              ToDate = c.Owner.AddInterval(FromDate, c.Options.e());
            }
          }
        }
        /// <summary>
        /// Returns false when there was no upper date or when ToDate.ff(endDate) is not negative.
        /// Otherwise the old upper date becomes the new exclusive lower bound and a new upper date
        /// is computed. When AddInterval returns null, the next command has only a lower bound, and
        /// the call after it returns false.
        /// </summary>
        public bool AdvanceRange() {
          bool c;
          bool support = !(ToDate == null);
          if (!support) {
            c = false;
          }
          else {
            support = ToDate == null || job.Owner.endDate == null;
            if (!support) {
              support = ToDate.ff(job.Owner.endDate) < 0;
              if (!support) {
                return false;
              }
            }
            FromDate = ToDate;
            support = FromDate == null;
            if (!support) {
              LowerComparison = EvdeFen.Sql.ComparisonType.BIGGER;
              ToDate = job.Owner.AddInterval(FromDate, job.Options.e());
            }
            c = true;
          }
          return c;
        }
      }
      /// <summary>
      /// Maps the merged options into ReplicationOptions. For example, Options.bhv plus Options.bhz
      /// gives Y = 58 | 1 = 59. f collects 1 (Options.s without Options.bhz), 2 (Options.c) and 4
      /// (Options.r). d is 1 for bic, else 2 for bid, else 0. F carries the key column name, or
      /// null when there is none. bht is cleared here and set by the Prepare methods afterwards.
      /// </summary>
      private void ApplyOptions(ReplicationOptions c) {
        ConnectionStringParser r = Options;
        c.R = 3;
        bool support = !r.bhv;
        if (!support) {
          c.Y = 58;
        }
        else {
          c.Y = 0;
        }
        support = !r.bhz;
        if (!support) {
          c.Y |= 1;
        }
        c.f = 0;
        support = !r.s || r.bhz;
        if (!support) {
          c.f |= 1;
        }
        support = !r.c;
        if (!support) {
          c.f |= 2;
        }
        support = !r.r;
        if (!support) {
          c.f |= 4;
        }
        support = !r.bic;
        if (!support) {
          c.d = 1;
        }
        else {
          support = !r.bid;
          if (!support) {
            c.d = 2;
          }
          else {
            c.d = 0;
          }
        }
        c.j = r.bif ? 0 : 1;
        c.M = r.U;
        c.bhs = false;
        c.l = r.D;
        c.e = r.k;
        c.B = true;
        c.W = true;
        c.O = r.N;
        c.F = (this.GetKeyColumn() == ReplicateOperation.NoKeyColumn) ? null : this.GetKeyColumn().GetColumnName();
        c.t = r.b;
        c.bht = null;
        c.a = !r.n;
      }
      /// <summary>
      /// Returns the input unchanged when StringHelper.Ro accepts it. Otherwise upper case wins
      /// over lower case when both flags are set.
      /// </summary>
      private string ChangeCase(string c, bool r, bool s) {
        string z = c;
        string ab;
        bool af = !StringHelper.Ro(c);
        if (!af) {
          ab = c;
        }
        else {
          af = !r;
          if (!af) {
            ab = z.ToUpper();
          }
          else {
            af = !s;
            if (!af) {
              ab = z.ToLower();
            }
            else {
              ab = z;
            }
          }
        }
        return ab;
      }
    }
    /// <summary>
    /// Replicates one catalog table. The source is a select built from the table's metadata, and
    /// the output table is named after the table alone.
    /// </summary>
    internal sealed class TableJob : ReplicateOperation.ReplicateJob {
      private ColumnSet metadata;
      private EvdeFen.Sql.SqlSelectStatement selectStatement;
      /// <summary>
      /// Each table job gets its own replicate statement, with the options and column definitions
      /// copied from the query's. Status records are therefore kept per table.
      /// </summary>
      public TableJob(ReplicateOperation c, EvdeFen.Sql.SqlTable r) : base(c, r) {
        ReplicateStatement = new EvdeFen.Sql.SqlReplicateStatement(null);
        ReplicateStatement.SetTable(r);
        ReplicateStatement.SetOptions(c.GetQuery().GetReplicate().GetOptions());
        ReplicateStatement.SetColumnDefinitions(c.GetQuery().GetReplicate().GetColumnDefinitions());
      }
      /// <summary>
      /// Metadata is fetched once here and reused by GetKeyColumn through GetResultMetadata.
      /// Columns whose IsPseudoColumn extra info passes StringHelper.uE are left out of the select.
      /// </summary>
      public override void Initialize() {
        metadata = Owner.GetTableMetadata(Table);
        CacheTable = ToTargetTable(Table);
        Columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        foreach (EvdeFen.Sql.ColumnInfo c in metadata.Q()) {
          bool r = StringHelper.uE(c.GetExtraInfo("IsPseudoColumn"), false);
          if (!r) {
            Columns.Add(ToTargetColumn(new EvdeFen.Sql.SqlGeneralColumn(ToTargetTable(Table), c.GetColumnName())));
          }
        }
        selectStatement = new EvdeFen.Sql.SqlSelectStatement(null);
        selectStatement.SetTable(CacheTable);
        selectStatement.SetColumns(Columns);
        // Only the table name is kept for the output table, before the case option is applied.
        OutputTable = ToTargetTableName(new EvdeFen.Sql.SqlTable(Table.GetName()));
        base.Initialize();
      }
      /// <summary>
      /// Names that match no column are ignored, so excluding an unknown column is not an error.
      /// </summary>
      public override void ExcludeColumn(string c) {
        EvdeFen.Sql.SqlColumn r = FindColumn(c);
        bool s = r == null;
        if (!s) {
          Columns.Remove(r);
        }
      }
      public override EvdeFen.Sql.SqlTable GetCacheTable() {
        EvdeFen.Sql.SqlTable c = CacheTable;
        return c;
      }
      public override EvdeFen.Sql.SqlStatement GetStatement() {
        EvdeFen.Sql.SqlStatement c = selectStatement;
        return c;
      }
      public override EvdeFen.Sql.SqlTable GetOutputTable() {
        EvdeFen.Sql.SqlTable c = OutputTable;
        return c;
      }
      /// <summary>
      /// Takes the first name returned by SettingsParser.L that the table metadata accepts through
      /// K. When none is accepted, NoKeyColumn is cached so the lookup is not repeated.
      /// </summary>
      public override EvdeFen.Sql.SqlColumn GetKeyColumn() {
        string[] c;
        ColumnSet r;
        EvdeFen.Sql.SqlColumn z;
        bool ab = !(KeyColumn == null);
        if (!ab) {
          c = SettingsParser.L(Owner.awd, Table, Owner.logger);
          r = GetResultMetadata(null);
          foreach (string af in c) {
            ab = !r.K(af);
            if (!ab) {
              KeyColumn = new EvdeFen.Sql.SqlGeneralColumn(af);
              break;
            }
          }
          ab = !(KeyColumn == null);
          if (!ab) {
            KeyColumn = ReplicateOperation.NoKeyColumn;
          }
        }
        z = KeyColumn;
        return z;
      }
      protected override ColumnSet GetResultMetadata(EvdeFen.Sql.SqlTable c) {
        ColumnSet r = metadata;
        return r;
      }
      private EvdeFen.Sql.SqlColumn FindColumn(string c) {
        foreach (EvdeFen.Sql.SqlColumn r in Columns) {
          bool support = !StringHelper.uf(c, r.GetColumnName());
          if (!support) {
            return r;
          }
        }
        return null;
      }
    }
    /// <summary>
    /// Replicates the rows of a user cache statement into the table named in the replicate
    /// statement. Key lookup uses the metadata of every source table of the statement.
    /// </summary>
    internal sealed class StatementJob : ReplicateOperation.ReplicateJob {
      private EvdeFen.Sql.SqlStatement statement;
      private AliasDictionary<string, ColumnSet> sourceMetadata;
      public StatementJob(ReplicateOperation c, string r, EvdeFen.Sql.SqlStatement s) : base(c, new EvdeFen.Sql.SqlTable(r)) {
        statement = s;
      }
      /// <summary>
      /// sourceMetadata is keyed by the lower-cased valid name of each source table. The output
      /// table comes from the owner's query statement, after the case option is applied.
      /// </summary>
      public override void Initialize() {
        sourceMetadata = Owner.GetSourceMetadata(statement);
        Columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        foreach (EvdeFen.Sql.SqlColumn c in statement.GetColumns()) {
          Columns.Add(ToTargetColumn((EvdeFen.Sql.SqlColumn)c.Clone()));
        }
        OutputTable = ToTargetTableName(Owner.U.GetStatement().GetTable());
        base.Initialize();
      }
      /// <summary>
      /// Column exclusion does nothing for statement jobs, so excluded columns named for this table
      /// have no effect.
      /// </summary>
      public override void ExcludeColumn(string c) {
      }
      /// <summary>
      /// A select that joins more than one table has no single cache table and returns null. That
      /// null makes CreateDeletedCommand skip get-deleted.
      /// </summary>
      public override EvdeFen.Sql.SqlTable GetCacheTable() {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> c;
        EvdeFen.Sql.SqlTable r;
        bool s = !(statement is EvdeFen.Sql.SqlSelectStatement);
        if (!s) {
          c = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
          s = c.Size() <= 1;
          if (!s) {
            return null;
          }
        }
        r = statement.GetTable();
        return r;
      }
      public override EvdeFen.Sql.SqlStatement GetStatement() {
        EvdeFen.Sql.SqlStatement c = statement;
        return c;
      }
      public override EvdeFen.Sql.SqlTable GetOutputTable() {
        EvdeFen.Sql.SqlTable c = OutputTable;
        return c;
      }
      /// <summary>
      /// Searches the source tables in order. For each one, it takes the first name from
      /// SettingsParser.L that the table's metadata accepts. It stops at that name even if no key
      /// could be built from it, and moves to the next table only while KeyColumn is still null.
      /// Lookup errors are logged, not thrown. If nothing is found, NoKeyColumn is cached.
      /// </summary>
      public override EvdeFen.Sql.SqlColumn GetKeyColumn() {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> c;
        EvdeFen.Sql.SqlStatement r;
        string[] z;
        ColumnSet ab;
        bool ag;
        string ai;
        DataConnectionException aj;
        EvdeFen.Sql.SqlColumn ak, am;
        bool support = !(KeyColumn == null);
        if (!support) {
          r = GetStatement();
          support = !(r is EvdeFen.Sql.SqlSelectStatement);
          if (!support) {
            c = ((EvdeFen.Sql.SqlSelectStatement)r).GetTables();
          }
          else {
            c = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
            c.Add(r.GetTable());
          }
          foreach (EvdeFen.Sql.SqlTable t in c) {
            z = SettingsParser.L(Owner.awd, t, Logger);
            ab = GetResultMetadata(t);
            foreach (string bf in z) {
              support = !ab.K(bf);
              if (!support) {
                ag = false;
                try {
                  // If reading the pseudo-column flag fails, the candidate is treated as an
                  // ordinary column.
                  ag = StringHelper.uE(ab.kU(bf, "IsPseudoColumn"), false);
                }
                catch (System.Exception ah) {
                  support = Logger == null;
                  if (!support) {
                    Logger.Log(2, "", StringHelper.Px(ah));
                  }
                }
                support = !ag;
                if (!support) {
                  try {
                    ai = ab.P(bf);
                    // The key is qualified with its table only when the statement has more than
                    // one table, so that it stays unambiguous in the added range conditions.
                    KeyColumn = new EvdeFen.Sql.SqlGeneralColumn((c.Size() > 1) ? t : null, ai);
                  }
                  catch (DataConnectionException bd) {
                    aj = bd;
                    support = Logger == null;
                    if (!support) {
                      Logger.Log(2, "", StringHelper.Px(aj));
                    }
                  }
                }
                else {
                  // For an ordinary column, a column the statement itself resolves under the
                  // table's alias is cloned. Otherwise the name is taken from metadata only when
                  // the select list has a wildcard that covers this table.
                  ak = r.GetResolvedColumn(t.GetAlias(), bf);
                  support = ak == null;
                  if (!support) {
                    KeyColumn = (EvdeFen.Sql.SqlColumn)ak.Clone();
                  }
                  else {
                    support = !HasWildcardFor(r, t);
                    if (!support) {
                      try {
                        ai = ab.P(bf);
                        KeyColumn = new EvdeFen.Sql.SqlGeneralColumn((c.Size() > 1) ? t : null, ai);
                      }
                      catch (DataConnectionException bj) {
                        aj = bj;
                        support = Logger == null;
                        if (!support) {
                          Logger.Log(2, "", StringHelper.Px(aj));
                        }
                      }
                    }
                  }
                }
                break;
              }
            }
            support = KeyColumn == null;
            if (!support) {
              break;
            }
          }
          support = !(KeyColumn == null);
          if (!support) {
            KeyColumn = ReplicateOperation.NoKeyColumn;
          }
        }
        am = KeyColumn;
        return am;
      }
      /// <summary>
      /// Looks up by the lower-cased table name and returns null when no entry exists.
      /// </summary>
      protected override ColumnSet GetResultMetadata(EvdeFen.Sql.SqlTable c) {
        string r = c.GetName().ToLower();
        ColumnSet s;
        bool z = !sourceMetadata.ContainsKey(r);
        if (!z) {
          s = sourceMetadata.R(r);
        }
        else {
          s = null;
        }
        return s;
      }
      /// <summary>
      /// A wildcard without a table (a bare *) covers every table. A qualified wildcard counts when
      /// its resolved table's name matches r's name through StringHelper.uf.
      /// </summary>
      private bool HasWildcardFor(EvdeFen.Sql.SqlStatement c, EvdeFen.Sql.SqlTable r) {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> s;
        EvdeFen.Sql.SqlTable ab, af;
        s = c.GetColumns();
        foreach (EvdeFen.Sql.SqlColumn t in s) {
          bool support = !(t is EvdeFen.Sql.SqlWildcardColumn);
          if (!support) {
            ab = t.GetTable();
            support = !(ab == null);
            if (!support) {
              return true;
            }
            af = c.GetResolvedTable(ab.GetName());
            support = !StringHelper.uf(af.GetName(), r.GetName());
            if (!support) {
              return true;
            }
          }
        }
        return false;
      }
    }
    /// <summary>
    /// One generated command and its range dates. RunCommand fills ResultDate, RowCount and
    /// ErrorMessage from the result.
    /// </summary>
    internal sealed class ReplicateCommand {
      public readonly EvdeFen.Sql.SqlParser Parser;
      public readonly DateConverter StartParam;
      public readonly DateConverter EndParam;
      public DateConverter ResultDate;
      public int RowCount;
      public string ErrorMessage;
      public EvdeFen.Sql.QueryParameterCollection Parameters;
      public ReplicateCommand(EvdeFen.Sql.SqlParser c, DateConverter r, DateConverter s, EvdeFen.Sql.QueryParameterCollection z) {
        this.Parser = c;
        StartParam = r;
        EndParam = s;
        ResultDate = null;
        RowCount = 0;
        ErrorMessage = null;
        Parameters = z;
      }
      /// <summary>
      /// Builds a new collection so the caller's parameters are not changed. replparam2 is added
      /// only when replparam1 is present, which matches the condition order in the command
      /// builders.
      /// </summary>
      public EvdeFen.Sql.QueryParameterCollection BuildParameters() {
        EvdeFen.Sql.QueryParameterCollection c = new EvdeFen.Sql.QueryParameterCollection();
        EvdeFen.Sql.QueryParameterCollection s;
        bool z = Parameters == null;
        if (!z) {
          foreach (EvdeFen.Sql.QueryParameter ab in Parameters) {
            c.Add(ab);
          }
        }
        z = StartParam == null;
        if (!z) {
          c.Add(new EvdeFen.Sql.QueryParameter("replparam1", 6, StartParam));
          z = EndParam == null;
          if (!z) {
            c.Add(new EvdeFen.Sql.QueryParameter("replparam2", 6, EndParam));
          }
        }
        s = c;
        return s;
      }
    }
    /// <summary>
    /// Reads the single metrics row that a replicate or get-deleted command returns.
    /// </summary>
    internal sealed class ResultReader {
      public DateConverter LastRecordTime;
      public int AffectedRows;
      public string LastErrorMessage;
      private EvdeFen.Sql.IResultSet resultSet;
      public ResultReader(EvdeFen.Sql.IResultSet c) {
        resultSet = c;
      }
      /// <summary>
      /// Only the first row is read. When a column is missing, its index is -1; a missing column or
      /// a null value leaves the field at its default. With no rows at all, the defaults are null,
      /// 0 and null.
      /// </summary>
      public void ReadMetrics() {
        ColumnSet c;
        int r;
        object s;
        bool u = !resultSet.Next();
        if (!u) {
          c = new ColumnSet(resultSet.GetMetadata());
          r = c.h("LAST_RECORD_MAX_TIME", null);
          u = r <= -1;
          if (!u) {
            s = resultSet.GetValue(r, 6);
            u = s == null;
            if (!u) {
              LastRecordTime = (DateConverter)s;
            }
          }
          r = c.h("AFFECTED_ROWS", null);
          u = r <= -1;
          if (!u) {
            s = resultSet.GetValue(r, 11);
            u = s == null;
            if (!u) {
              AffectedRows = (int)s;
            }
          }
          r = c.h("LAST_ERROR_MESSAGE", null);
          u = r <= -1;
          if (!u) {
            LastErrorMessage = (string)resultSet.GetValue(r, 16);
          }
        }
      }
    }
    /// <summary>
    /// Set only in Validate's replicate branch, so it is null when only the status is read; every
    /// use checks for null.
    /// </summary>
    private EvdeFen.Sql.ILogger logger;
    private ReplicateInfo replicateInfo;
    private EvdeFen.Sql.IDataAccess dataAccess;
    private AliasDictionary<string, string> sqlInfo;
    /// <summary>
    /// Holds a failure from Prepare so that it is thrown from Validate instead.
    /// </summary>
    private System.Exception prepareError;
    private StatusTableReader statusReader;
    public ConnectionStringParser Options = null;
    /// <summary>
    /// 0 turns the tolerance check in ShouldReplicate off. Prepare resets it to 0.
    /// </summary>
    public int Tolerance = 0;
    private ReplicateOperation.ReplicateJob[] jobs = null;
    private DateConverter startDate = null;
    /// <summary>
    /// Limits the ranges built by AddInterval and AdvanceRange; when it is null, AddInterval does
    /// not clamp to it.
    /// </summary>
    private DateConverter endDate = null;
    private int affectedRows = 0;
    private int deletedRows = 0;
    /// <summary>
    /// Any failure while connecting or merging options is stored, not thrown, and Validate rethrows
    /// it. The merged options combine awd.N(false), the options written in the statement and the
    /// options preferred by the server.
    /// </summary>
    public override void Prepare() {
      base.Prepare();
      EvdeFen.Sql.IDataAccess c = null;
      try {
        c = OpenConnection();
        ConnectionStringParser r = GetPreferredOptions(GetSqlInfo(c));
        AliasDictionary<string, string> s = GetStatementOptions(U.GetReplicate().GetOptions());
        Options = ConnectionStringParser.j(awd.N(false), s, r);
      }
      catch (System.Exception u) {
        prepareError = u;
      }
      Tolerance = 0;
    }
    protected internal override void Finish() {
    }
    /// <summary>
    /// The stored Prepare error is thrown first. When Options.p is false, only the status store is
    /// opened, and only when Options.H is not set. Otherwise jobs are built and the dates are
    /// parsed, with parse failures wrapped in a message naming the value.
    /// </summary>
    protected internal override void Validate() {
      System.Exception c;
      string r, s;
      StatusTableReader u;
      bool z = prepareError == null;
      if (!z) {
        throw prepareError;
      }
      z = !Options.p;
      if (!z) {
        z = Options.H;
        if (!z) {
          replicateInfo = ReplicateInfo.a(awd, Options);
        }
      }
      else {
        logger = awd.GetLogger();
        jobs = CreateJobs(U.GetReplicate());
        startDate = null;
        z = StringHelper.Ro(Options.bib);
        if (!z) {
          try {
            startDate = DateConverter.Q(Options.bib);
          }
          catch (System.Exception ab) {
            c = ab;
            r = ErrorFactory.x("Failed to parse ReplicateStartDate.", new object[0]);
            string af = "Error parsing date value [{0}].";
            object[] ag = new object[1];
            ag[0] = Options.bib;
            s = ErrorFactory.x(af, ag);
            throw new System.Exception(r + s, c);
          }
        }
        z = StringHelper.Ro(Options.T);
        if (!z) {
          try {
            endDate = DateConverter.Q(Options.T);
          }
          catch (System.Exception ah) {
            c = ah;
            r = ErrorFactory.x("Failed to parse ReplicateEndDate.", new object[0]);
            string ai = "Error parsing date value [{0}].";
            object[] aj = new object[1];
            aj[0] = Options.T;
            s = ErrorFactory.x(ai, aj);
            throw new System.Exception(r + s, c);
          }
        }
        // Skip-deleted on the cache clause sets the same Options.B flag that GetPreferredOptions
        // sets, and CreateDeletedCommand checks that flag.
        z = !U.GetCache().IsSkipDeleted();
        if (!z) {
          Options.B = true;
        }
        z = Options.H;
        if (!z) {
          replicateInfo = ReplicateInfo.a(awd, Options);
          u = GetStatusReader();
          // Throws when g() on the status reader returns true, before any job runs.
          z = !u.g();
          if (!z) {
            throw ErrorFactory.g("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.", new object[0]);
          }
        }
      }
    }
    protected internal override void LogQuery() {
      base.LogQuery();
      bool c = logger == null;
      if (!c) {
        logger.Log(2, "", MessageFormatter.P("Executing query: [{0}].", new object[1]
        { U.GetOriginal() }));
      }
    }
    /// <summary>
    /// When Options.p is false, returns the status rows instead of replicating. Otherwise it runs
    /// the jobs in order under a per-output-table lock. The returned result carries only the
    /// inserted/updated total; deleted rows go only to the log.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet Execute() {
      string c;
      ReplicateOperation.ReplicateJob r;
      DbCommand2 s;
      bool af = !Options.p;
      if (!af) {
        return ReadStatus();
      }
      else {
        c = null;
        affectedRows = 0;
        deletedRows = 0;
        try {
          // c is created from this operation and passed to every job, and YI.d receives it in the
          // outer finally even when a job fails.
          c = YI.u(this, DateConverter.P());
          YI.C(c, true);
          foreach (ReplicateOperation.ReplicateJob ag in jobs) {
            r = ag;
            s = null;
            try {
              try {
                s = LockTable(r.GetOutputTable());
                r.Replicate(c, GetCommandParameters());
              }
              catch (dIq) {
                af = logger == null;
                if (!af) {
                  logger.Log(4, "Warning ", MessageFormatter.P("The [{0}] cache table is locked.", new object[1]
                  { r.GetOutputTable().GetName() }));
                }
                continue;
              }
              catch (System.Exception ai) {
                System.Exception z = ai;
                af = logger == null;
                if (!af) {
                  logger.Log(1, "", MessageFormatter.P("Cache failed: {0}", new object[1]
                  { StringHelper.Px(z) }));
                }
                // A failed job is skipped only when Options.Y is set and there is more than one
                // job. Otherwise the failure ends the whole run.
                af = !Options.Y || !(jobs.Length > 1);
                if (!af) {
                  continue;
                }
                throw;
              }
            }
            finally {
              UnlockTable(s);
            }
            affectedRows += r.GetAffectedRows();
            deletedRows += r.GetDeletedRows();
          }
          return new AffectedRowsResult(affectedRows);
        }
        catch (System.Exception aj) {
          System.Exception z = aj;
          af = logger == null;
          if (!af) {
            logger.Log(0, "", "Replication Failed. Error: " + ArchiveException.Q(z));
          }
          throw;
        }
        finally {
          YI.d(c);
        }
      }
    }
    /// <summary>
    /// The elapsed time is GetUnixTimeMillis minus R, and the deleted and affected totals come from
    /// the last Execute.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet LogResult(EvdeFen.Sql.IResultSet c) {
      string r;
      EvdeFen.Sql.IResultSet s;
      bool u = logger == null;
      if (!u) {
        r = MessageFormatter.P("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[4]
        { U.GetOriginal(), deletedRows, affectedRows, SystemHelper.GetUnixTimeMillis() - R });
        logger.Log(1, "", r);
      }
      s = c;
      return s;
    }
    /// <summary>
    /// Disconnects only a connection that OpenConnection kept because it allows multiple
    /// connections; any other connection is left as it is.
    /// </summary>
    public override void Release() {
      bool c = dataAccess == null || !dataAccess.GetDbOption().AllowMultipleConnections;
      if (!c) {
        dataAccess.Disconnect();
        dataAccess = null;
      }
      base.Release();
    }
    /// <summary>
    /// Opens at most once. A data access that allows multiple connections is kept and connected
    /// here. Otherwise awd.u(false) is stored and not connected here.
    /// </summary>
    public EvdeFen.Sql.IDataAccess OpenConnection() {
      EvdeFen.Sql.IDataAccess c, r;
      bool s = !(dataAccess == null);
      if (!s) {
        c = awd.u(true);
        s = !c.GetDbOption().AllowMultipleConnections;
        if (!s) {
          dataAccess = c;
          dataAccess.Connect();
        }
        else {
          dataAccess = awd.u(false);
        }
      }
      r = dataAccess;
      return r;
    }
    protected internal EvdeFen.Sql.IResultSet RunQuery(QueryContext c, EvdeFen.Sql.QueryParameterCollection r) {
      EvdeFen.Sql.IResultSet s = c.Xp(r);
      return s;
    }
    /// <summary>
    /// On success, the stored date is the range's upper date, else the result's last record time.
    /// If neither exists and there is a key and at least one row, the range start time u is used.
    /// The record has status "S" and a message with the cumulative count. On failure, it has status
    /// "E", a null date and the error text.
    /// </summary>
    private void UpdateStatus(EvdeFen.Sql.SqlReplicateStatement c, int r, int s, DateConverter u, DateConverter z, DateConverter ab, string af, EvdeFen.Sql.SqlColumn ag) {
      DateConverter ah = null;
      string ai, aj;
      bool ak = !StringHelper.Ro(af);
      if (!ak) {
        ak = z == null;
        if (!ak) {
          ah = z;
        }
        ak = !(ah == null);
        if (!ak) {
          ak = ab == null;
          if (!ak) {
            ah = ab;
          }
        }
        ak = ah != null || ag == NoKeyColumn || !(s > 0);
        if (!ak) {
          ah = u;
        }
        ai = "S";
        aj = "Records affected: " + r;
      }
      else {
        ai = "E";
        aj = af;
      }
      replicateInfo.R(c, ah, u, ai, aj, r, "");
    }
    /// <summary>
    /// In replicate-all mode, one table job is created for each table in two metadata lists, and
    /// then the tables listed in ReplicationSkipTables are dropped. Otherwise the included tables
    /// are used, or a single table or statement job.
    /// </summary>
    private ReplicateOperation.ReplicateJob[] CreateJobs(EvdeFen.Sql.SqlReplicateStatement c) {
      ObjectList2<ReplicateOperation.ReplicateJob> r = new ObjectList2<ReplicateOperation.ReplicateJob>();
      MetadataList s;
      ListEnumerator<EvdeFen.Sql.TableInfo> ay;
      EvdeFen.Sql.TableInfo u;
      EvdeFen.Sql.SqlTable z;
      MetadataList ab;
      string[] af;
      string ag;
      string[] ah;
      ReplicateOperation.ReplicateJob ai;
      EvdeFen.Sql.SqlColumn aj;
      EvdeFen.Sql.SqlTable ak;
      ReplicateOperation.ReplicateJob am;
      ReplicateOperation.ReplicateJob[] @as;
      bool ax = !c.IsReplicateAllQuery();
      if (!ax) {
        s = awd.h(null, null, null);
        ay = s.Q().K();
        try {
          while (ay.MoveNext()) {
            u = ay.get_Current();
            z = new EvdeFen.Sql.SqlTable(u.GetCatalogName(), u.GetSchemaName(), u.GetTableName());
            r.Add(new ReplicateOperation.TableJob(this, z));
          }
        }
        finally {
          ax = ay == null;
          if (!ax) {
            ay.Dispose();
          }
        }
        ab = awd.u(null, null, null);
        ay = ab.Q().K();
        try {
          while (ay.MoveNext()) {
            u = ay.get_Current();
            z = new EvdeFen.Sql.SqlTable(u.GetCatalogName(), u.GetSchemaName(), u.GetTableName());
            r.Add(new ReplicateOperation.TableJob(this, z));
          }
        }
        finally {
          ax = ay == null;
          if (!ax) {
            ay.Dispose();
          }
        }
        af = ConfigSource.U.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationSkipTables);
        ax = af == null || !(af.Length > 0);
        if (!ax) {
          foreach (string bb in af) {
            ag = bb;
            // Each skip entry is tokenized and indexed as catalog, schema and name at positions 0,
            // 1 and 2.
            ah = ParameterChecker.C(new EvdeFen.Sql.SqlTokenizer(ag));
            ExcludeTable(r, new EvdeFen.Sql.SqlTable(ah[0], ah[1], ah[2]));
          }
        }
      }
      else {
        ax = c.GetIncludedTables().Size() <= 0;
        if (!ax) {
          foreach (EvdeFen.Sql.SqlTable bc in c.GetIncludedTables()) {
            r.Add(new ReplicateOperation.TableJob(this, bc));
          }
        }
        else {
          ax = c.GetCacheStatement() != null;
          if (!ax) {
            ax = !(c.GetCacheStatement() == null);
            if (!ax) {
              r.Add(new ReplicateOperation.TableJob(this, c.GetTable()));
            }
          }
          else {
            r.Add(new ReplicateOperation.StatementJob(this, c.GetTableName(), c.GetCacheStatement()));
          }
        }
      }
      // Initialize must run before the exclusions below, because ExcludeColumn removes entries
      // from the Columns collection that Initialize creates.
      ListEnumerator<ReplicateOperation.ReplicateJob> bg = r.K();
      try {
        while (bg.MoveNext()) {
          ai = bg.get_Current();
          ai.Initialize();
        }
      }
      finally {
        ax = bg == null;
        if (!ax) {
          bg.Dispose();
        }
      }
      ax = c.GetExcludedTables().Size() <= 0;
      if (!ax) {
        foreach (EvdeFen.Sql.SqlTable bh in c.GetExcludedTables()) {
          ExcludeTable(r, bh);
        }
      }
      ax = c.GetExcludedColumns().Size() <= 0;
      if (!ax) {
        foreach (EvdeFen.Sql.SqlColumn bi in c.GetExcludedColumns()) {
          aj = bi;
          ak = aj.GetTable();
          // An excluded column must name its table or the statement fails. Columns of tables that
          // have no job are ignored.
          ax = ak == null || StringHelper.Ro(ak.GetName());
          if (!ax) {
            am = FindJob(r, ak);
            ax = am == null;
            if (!ax) {
              am.ExcludeColumn(aj.GetColumnName());
            }
          }
          else {
            throw ErrorFactory.g("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new object[1]
            { aj.GetColumnName() });
          }
        }
      }
      @as = r.L();
      return @as;
    }
    private ColumnSet GetTableMetadata(EvdeFen.Sql.SqlTable c) {
      ColumnSet r = awd.F(c.GetCatalog(), c.GetSchema(), c.GetName(), true);
      return r;
    }
    private AliasDictionary<string, ColumnSet> GetSourceMetadata(EvdeFen.Sql.SqlStatement c) {
      AliasDictionary<string, ColumnSet> r = new AliasDictionary<string, ColumnSet>();
      EvdeFen.Sql.SqlTable s;
      foreach (EvdeFen.Sql.SqlTable sourceTable in EvdeFen.Sql.SqlUtilities.GetSourceTables(c)) {
        s = sourceTable;
        r.R(s.GetValidName().ToLower(), awd.F(s.GetCatalog(), s.GetSchema(), s.GetName(), true));
      }
      AliasDictionary<string, ColumnSet> u = r;
      return u;
    }
    /// <summary>
    /// Looks in the list from awd.h first and then in the list from awd.u, taking the first entry.
    /// It throws only when both lists are null or empty.
    /// </summary>
    private EvdeFen.Sql.TableInfo GetTableInfo(EvdeFen.Sql.SqlTable c) {
      MetadataList s;
      MetadataList r = awd.h(c.GetCatalog(), c.GetSchema(), c.GetName());
      EvdeFen.Sql.TableInfo u;
      bool z = r == null || !(r.e() > 0);
      if (!z) {
        u = ((ListBase<EvdeFen.Sql.TableInfo>)r).i(0);
      }
      else {
        s = awd.u(c.GetCatalog(), c.GetSchema(), c.GetName());
        z = s == null || !(s.e() > 0);
        if (!z) {
          u = ((ListBase<EvdeFen.Sql.TableInfo>)s).i(0);
        }
        else {
          string ah = "ListTables";
          string ai = "A table could not be found that matches {0}.";
          object[] ab = new object[1];
          ab[0] = c.GetFullName();
          throw ErrorFactory.g(ah, ai, ab);
        }
      }
      return u;
    }
    /// <summary>
    /// Removes only the first matching job; a table that matches no job just logs a warning.
    /// </summary>
    private void ExcludeTable(ObjectList2<ReplicateOperation.ReplicateJob> c, EvdeFen.Sql.SqlTable r) {
      ReplicateOperation.ReplicateJob s = FindJob(c, r);
      bool u = s == null;
      if (!u) {
        c.Remove(s);
        u = logger == null;
        if (!u) {
          logger.Log(4, "", "Exclude the table '" + r.GetFullName('[', ']') + "'");
        }
      }
      else {
        u = logger == null;
        if (!u) {
          logger.Log(2, "Warning", "Unable to exclude the table '" + r.GetFullName('[', ']') + "'. No such table included in the current Replication.");
        }
      }
    }
    /// <summary>
    /// Tries the configured min-date query first, then the min function, then ReplicationStartDate;
    /// each later source is tried only if the earlier ones gave null. Without a key column there is
    /// no start, so no ranges are built.
    /// </summary>
    private DateConverter GetInitialStartDate(ReplicateOperation.ReplicateJob c) {
      EvdeFen.Sql.SqlColumn r = c.GetKeyColumn();
      DateConverter s, u;
      bool z = !(r == NoKeyColumn);
      if (!z) {
        u = null;
      }
      else {
        s = GetMinDateByQuery(c, r);
        z = !(s == null);
        if (!z) {
          s = GetMinDateByFunction(c, r);
        }
        z = !(s == null);
        if (!z) {
          s = this.GetConfiguredStartDate();
        }
        u = s;
      }
      return u;
    }
    /// <summary>
    /// An unparsable configured date is logged and treated as absent.
    /// </summary>
    private DateConverter GetConfiguredStartDate() {
      string c = ConfigSource.U.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationStartDate, null);
      DateConverter r, u;
      bool z = !StringHelper.Ro(c);
      if (!z) {
        u = null;
      }
      else {
        r = null;
        try {
          r = DateConverter.Q(c);
        }
        catch (System.Exception s) {
          z = logger == null;
          if (!z) {
            logger.Log(2, "", StringHelper.Px(s));
          }
        }
        u = r;
      }
      return u;
    }
    /// <summary>
    /// Runs a query selecting the configured function applied to the key column from the
    /// statement's table, and reads a date from column 0 of the first row. Any failure is logged
    /// and gives null, and closing errors are ignored.
    /// </summary>
    private DateConverter GetMinDateByFunction(ReplicateOperation.ReplicateJob c, EvdeFen.Sql.SqlColumn r) {
      string s = ConfigSource.U.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null);
      QueryCommand u = null;
      EvdeFen.Sql.IResultSet z = null;
      DateConverter ab = null;
      bool af = !StringHelper.Ro(s);
      if (!af) {
        return null;
      }
      else {
        try {
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> ag;
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ah;
          EvdeFen.Sql.SqlSelectStatement ai;
          EvdeFen.Sql.SqlBuilder aj;
          ag = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
          ag.Add(new EvdeFen.Sql.SqlGeneralColumn(r.GetColumnName()));
          ah = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
          ah.Add(new EvdeFen.Sql.SqlFormulaColumn(s, "Min", ag));
          ai = new EvdeFen.Sql.SqlSelectStatement(null);
          ai.SetTable(c.GetStatement().GetTable());
          ai.SetColumns(ah);
          aj = EvdeFen.Sql.SqlBuilder.CreateBuilder();
          aj.SetStatement(ai);
          u = new QueryCommand();
          u.d(awd);
          u.Xs(EvdeFen.Sql.SqlParser.Parse(aj.Build()));
          u.m(1);
          u.Prepare();
          z = ExecuteCacheQuery(u);
          af = !z.Next();
          if (!af) {
            ab = (DateConverter)z.GetValue(0, 6);
          }
        }
        catch (System.Exception ak) {
          System.Exception ao = ak;
          af = logger == null;
          if (!af) {
            logger.Log(2, "", StringHelper.Px(ao));
          }
        }
        finally {
          af = z == null;
          if (!af) {
            try {
              z.Close();
            }
            catch (System.Exception) {
            }
          }
          af = u == null;
          if (!af) {
            try {
              u.Release();
            }
            catch (System.Exception) {
            }
          }
        }
        return ab;
      }
    }
    /// <summary>
    /// The configured query text has its table and time_check_column placeholders filled with built
    /// SQL for the cache table and key column. Any failure is logged and gives null.
    /// </summary>
    private DateConverter GetMinDateByQuery(ReplicateOperation.ReplicateJob c, EvdeFen.Sql.SqlColumn r) {
      string s = ConfigSource.U.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null);
      QueryCommand u = null;
      EvdeFen.Sql.IResultSet z = null;
      DateConverter ab = null;
      bool af = !StringHelper.Ro(s);
      if (!af) {
        return null;
      }
      else {
        try {
          EvdeFen.Sql.SqlBuilder ag;
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ah;
          ObjectDictionary ai;
          EvdeFen.Sql.SqlParser aj;
          ag = EvdeFen.Sql.SqlBuilder.CreateBuilder();
          ah = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
          ah.Add(r);
          ai = new ObjectDictionary();
          ai.SetValue("table", ag.BuildTable(c.GetCacheTable()));
          ai.SetValue("time_check_column", ag.BuildColumns(ah));
          s = StringHelper.DR(s, ai);
          aj = EvdeFen.Sql.SqlParser.Parse(s);
          u = new QueryCommand();
          u.d(awd);
          u.Xs(aj);
          u.m(1);
          u.Prepare();
          z = ExecuteCacheQuery(u);
          af = !z.Next();
          if (!af) {
            ab = (DateConverter)z.GetValue(0, 6);
          }
        }
        catch (System.Exception ak) {
          System.Exception an = ak;
          af = logger == null;
          if (!af) {
            logger.Log(2, "", StringHelper.Px(an));
          }
        }
        finally {
          af = z == null;
          if (!af) {
            try {
              z.Close();
            }
            catch (System.Exception) {
            }
          }
          af = u == null;
          if (!af) {
            try {
              u.Release();
            }
            catch (System.Exception) {
            }
          }
        }
        return ab;
      }
    }
    /// <summary>
    /// Returns false only when Tolerance is non-zero, neither Options.bhz nor Options.s is set, a
    /// last date exists, and DateConverter.P().m(c, 3) is below Tolerance. If that comparison
    /// throws, replication goes ahead.
    /// </summary>
    private bool ShouldReplicate(DateConverter c) {
      long r;
      bool u;
      bool z = !(Tolerance == 0);
      if (!z) {
        u = true;
      }
      else {
        z = !Options.bhz && !Options.s;
        if (!z) {
          u = true;
        }
        else {
          z = !(c == null);
          if (!z) {
            u = true;
          }
          else {
            try {
              r = DateConverter.P().m(c, 3);
              z = r >= Tolerance;
              if (!z) {
                return false;
              }
            }
            catch (System.Exception) {
            }
            u = true;
          }
        }
      }
      return u;
    }
    /// <summary>
    /// The configured start date is used only for jobs that have a key column.
    /// </summary>
    private DateConverter GetStartDate(ReplicateOperation.ReplicateJob c) {
      EvdeFen.Sql.SqlColumn r = c.GetKeyColumn();
      DateConverter s;
      bool u = !(r == NoKeyColumn);
      if (!u) {
        s = null;
      }
      else {
        s = startDate;
      }
      return s;
    }
    /// <summary>
    /// Returns null for a non-positive interval or a null start. With an end date, the result is
    /// clamped to the end date once s.ff(endDate) is not negative. Without one, it is null when
    /// s.ff(DateConverter.P()) is not negative. The start object is not changed, because the
    /// addition is done on a copy.
    /// </summary>
    private DateConverter AddInterval(DateConverter c, int r) {
      DateConverter s, u = null;
      bool z = r <= 0 || c == null;
      if (!z) {
        s = new DateConverter(c.aV());
        s.w(r);
        z = endDate == null;
        if (!z) {
          z = s.ff(endDate) >= 0;
          u = z ? endDate : s;
        }
        else {
          z = s.ff(DateConverter.P()) >= 0;
          if (!z) {
            u = s;
          }
        }
      }
      return u;
    }
    private StatusTableReader GetStatusReader() {
      StatusTableReader c;
      bool r = !(statusReader == null);
      if (!r) {
        statusReader = new StatusTableReader(awd, replicateInfo.L(), Options);
      }
      c = statusReader;
      return c;
    }
    private EvdeFen.Sql.IResultSet ReadStatus() {
      StatusTableReader c = GetStatusReader();
      EvdeFen.Sql.IResultSet r = new AffectedRowsResult(c.P(U.GetReplicate(), replicateInfo.o(), replicateInfo.B()));
      return r;
    }
    /// <summary>
    /// Cache mode 1 is set only on CommandBase statements. The query runs with an empty parameter
    /// collection, and errors are logged and rethrown.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteCacheQuery(StatementBase c) {
      long r;
      EvdeFen.Sql.IResultSet s, z;
      bool ab;
      try {
        ab = logger == null;
        if (!ab) {
          logger.Log(1, "", MessageFormatter.P("Executing cache query: [{0}]", new object[1]
          { c.GetQuery().GetOriginal() }));
        }
        r = SystemHelper.GetUnixTimeMillis();
        ab = !(c is CommandBase);
        if (!ab) {
          ((CommandBase)c).SetCacheMode(1);
        }
        s = c.Xp(new EvdeFen.Sql.QueryParameterCollection());
        ab = logger == null;
        if (!ab) {
          logger.Log(1, "", MessageFormatter.P("Success: ({0} ms).", new object[1]
          { SystemHelper.GetUnixTimeMillis() - r }));
        }
        z = s;
      }
      catch (System.Exception u) {
        ab = logger == null;
        if (!ab) {
          logger.Log(1, "", MessageFormatter.P("Error: {0}", new object[1]
          { StringHelper.Px(u) }));
        }
        throw;
      }
      return z;
    }
    /// <summary>
    /// Metrics are copied into the command before the result set closes. Query errors are logged
    /// and rethrown, while close errors are swallowed.
    /// </summary>
    private int RunCommand(QueryContext c, ReplicateOperation.ReplicateCommand r) {
      EvdeFen.Sql.IResultSet s = null;
      ReplicateOperation.ResultReader u;
      System.Exception z;
      int ab;
      bool af;
      try {
        try {
          s = RunQuery(c, r.BuildParameters());
          u = new ReplicateOperation.ResultReader(s);
          u.ReadMetrics();
          r.ResultDate = u.LastRecordTime;
          r.RowCount = u.AffectedRows;
          r.ErrorMessage = u.LastErrorMessage;
        }
        catch (System.Exception ag) {
          z = ag;
          af = logger == null;
          if (!af) {
            logger.Log(1, "", StringHelper.Px(z));
          }
          throw;
        }
      }
      finally {
        af = s == null;
        if (!af) {
          try {
            s.Close();
          }
          catch (System.Exception ah) {
            z = ah;
          }
        }
      }
      ab = r.RowCount;
      return ab;
    }
    /// <summary>
    /// The wait time comes from the ReplicateWaitTime connection property, with 1200000 as the
    /// fallback given to StringHelper.uw.
    /// </summary>
    private DbCommand2 LockTable(EvdeFen.Sql.SqlTable c) {
      string r = c.GetFullName();
      DbCommand2 s = CommandFactory.a(r, 0);
      int u = StringHelper.uw(awd.GetConnectionProperty("ReplicateWaitTime"), 1200000);
      s.JJ(u);
      DbCommand2 z = s;
      return z;
    }
    /// <summary>
    /// s stays null when LockTable threw, and in that case there is nothing to unlock.
    /// </summary>
    private void UnlockTable(DbCommand2 c) {
      bool r = c == null;
      if (!r) {
        c.JF();
      }
    }
    private QueryContext CreateContext() {
      QueryContext c = new QueryContext();
      QueryContext r;
      bool s = dataAccess == null;
      if (!s) {
        c.K(dataAccess);
      }
      r = c;
      return r;
    }
    /// <summary>
    /// Cached after the first call, even when empty. SYS_SQLINFO is queried only for an oa
    /// connection whose kq().t is true. Rows with a null value are skipped, and query errors are
    /// swallowed, so the dictionary can be partial.
    /// </summary>
    private AliasDictionary<string, string> GetSqlInfo(EvdeFen.Sql.IDataAccess c) {
      EvdeFen.Sql.SqlParser r;
      EvdeFen.Sql.IResultSet s;
      string u, z;
      System.Exception ab;
      AliasDictionary<string, string> af;
      bool ag = !(sqlInfo == null);
      if (!ag) {
        sqlInfo = new AliasDictionary<string, string>();
        ag = !(c is oa) || !((oa)c).kq().t;
        if (!ag) {
          r = EvdeFen.Sql.SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
          s = null;
          try {
            try {
              s = c.ExecuteQuery(new EvdeFen.Sql.SQLQuery(r, 1), null, 0);
              while (s.Next()) {
                u = (string)s.GetValue(0, 16);
                z = (string)s.GetValue(1, 16);
                ag = z == null;
                if (!ag) {
                  sqlInfo.R(u, z);
                }
              }
            }
            catch (System.Exception ai) {
              ab = ai;
            }
          }
          finally {
            ag = s == null;
            if (!ag) {
              try {
                s.Close();
              }
              catch (System.Exception aj) {
                ab = aj;
              }
            }
          }
        }
      }
      af = sqlInfo;
      return af;
    }
    /// <summary>
    /// PREFERRED_CACHE_OPTIONS is parsed like a connection string into the preferred options.
    /// Options.B is set when DELETE is absent from the comma-separated SQL_CAP list, meaning
    /// StringHelper.uh returns -1 for it.
    /// </summary>
    private static ConnectionStringParser GetPreferredOptions(AliasDictionary<string, string> c) {
      ConnectionStringParser r;
      AliasDictionary<string, string> s;
      string u, z;
      string[] ab;
      ConnectionStringParser af;
      bool ag = !c.ContainsKey("PREFERRED_CACHE_OPTIONS");
      if (!ag) {
        s = new AliasDictionary<string, string>();
        u = c.R("PREFERRED_CACHE_OPTIONS");
        ag = StringHelper.Ro(u);
        if (!ag) {
          ConnectionStringParser.R(u, s);
        }
        r = ConnectionStringParser.j("", s, null);
      }
      else {
        r = new ConnectionStringParser();
      }
      ag = !c.ContainsKey("SQL_CAP");
      if (!ag) {
        z = c.R("SQL_CAP");
        ag = StringHelper.Ro(z);
        if (!ag) {
          ab = StringHelper.uQ(z, ',');
          ag = !(StringHelper.uh(ab, "DELETE") == -1);
          if (!ag) {
            r.B = true;
          }
        }
      }
      af = r;
      return af;
    }
    /// <summary>
    /// The name must match. Catalog and schema are compared only when the searched table specifies
    /// them, so an unqualified name matches the first job with that name.
    /// </summary>
    private static ReplicateOperation.ReplicateJob FindJob(ObjectList2<ReplicateOperation.ReplicateJob> c, EvdeFen.Sql.SqlTable r) {
      ReplicateOperation.ReplicateJob s;
      ListEnumerator<ReplicateOperation.ReplicateJob> ab;
      EvdeFen.Sql.SqlTable u;
      ab = c.K();
      bool af;
      try {
        while (ab.MoveNext()) {
          s = ab.get_Current();
          u = s.Table;
          af = r.GetCatalog() != null && !StringHelper.uf(r.GetCatalog(), u.GetCatalog()) || r.GetSchema() != null && !StringHelper.uf(r.GetSchema(), u.GetSchema()) || !StringHelper.uf(r.GetName(), u.GetName());
          if (!af) {
            return s;
          }
        }
      }
      finally {
        af = ab == null;
        if (!af) {
          ab.Dispose();
        }
      }
      return null;
    }
    /// <summary>
    /// Returns null when there are no options. Keys are lower-cased option names, and values are
    /// evaluated to strings, with "" as the fallback.
    /// </summary>
    private static AliasDictionary<string, string> GetStatementOptions(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> c) {
      AliasDictionary<string, string> r;
      AliasDictionary<string, string> u;
      bool z = c == null || !(c.Size() > 0);
      if (!z) {
        r = new AliasDictionary<string, string>();
        foreach (EvdeFen.Sql.SqlCacheOption option in c) {
          r.R(option.GetOpName().ToLower(), option.GetOpValue().Evaluate().GetValueAsString(""));
        }
        u = r;
      }
      else {
        u = null;
      }
      return u;
    }
  }
}

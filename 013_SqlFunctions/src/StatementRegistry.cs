/*
 * Keeps a process-wide registry of statements in a static hashtable keyed by generated GUID
 * strings. Every access to the table locks on the table itself, apart from FindEntryByStatement.
 * Registering the same statement object again returns its existing id. Lookups return clones, so
 * callers get a snapshot of the flag and count, while SetFlag and IncrementCount change the stored
 * entry. Each entry records its connection id as its category and the query's original SQL when it
 * is created.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class StatementRegistry {
        public static string RegisterStatement(DataStatementBase query, FlexibleDateTime sql) {
            string result = null;

            // The search and the insert share one lock, so two threads registering the same
            // statement cannot create two entries.
            lock (entries) {
                StatementEntry info = FindEntryByStatement(query);
                if (info == null) {
                    info = new StatementEntry(query, sql);
                    entries.SetItem(info.Id, info);
                }
                result = info.Id;
            }

            return result;
        }

        /// <exception cref="Exception"/>
        public static StatementEntry[] FindEntries(string cdb, string sid) {
            lock (entries) {
                ItemList<StatementEntry> rows = new ItemList<StatementEntry>();

                // With an id, only that entry can be returned, filtered by category when cdb is
                // given. Otherwise every entry in the category is returned, or all entries when
                // cdb is null. Category and id comparisons ignore case.
                if (!Utilities.IsNullOrEmpty(sid)) {
                    StatementEntry cur;

                    cur = GetEntry(sid);
                    if (cur != null && (cdb == null || Utilities.EqualsIgnoreCase(cur.Category, cdb)))
                        rows.Add(cur.Clone());
                }
                else {
                    IObjectHolder iter = entries.GetKeyList();
                    while (iter.IsDirty()) {
                        StatementEntry cur = entries.GetItem((string)iter.GetObject());
                        if (cdb != null && !Utilities.EqualsIgnoreCase(cdb, cur.Category))
                            continue;
                        if (sid != null && !Utilities.EqualsIgnoreCase(sid, cur.Id))
                            continue;

                        rows.Add(cur.Clone());
                    }
                }

                return rows.ToArray();
            }
        }

        public static bool GetFlag(string sid) {
            bool result = false;

            // A null id returns false without taking the lock.
            if (sid != null) {
                lock (entries) {
                    StatementEntry cur = GetEntry(sid);
                    if (cur != null)
                        result = cur.IsFlagged;
                }
            }

            return result;
        }

        public static void SetFlag(string sid, bool b) {
            if (sid != null) {
                lock (entries) {
                    StatementEntry cur = GetEntry(sid);
                    if (cur != null) {
                        cur.IsFlagged = b;
                    }
                }
            }
        }

        public static void IncrementCount(string sid, long rc) {
            if (sid != null) {
                lock (entries) {
                    StatementEntry cur = GetEntry(sid);
                    if (cur != null) {
                        // rc is added as given, so a negative value lowers the count.
                        cur.Count += rc;
                    }
                }
            }
        }

        public static void RemoveEntry(string sid) {
            lock (entries) {
                // An unknown id is ignored.
                if (entries.ContainsKey(sid)) {
                    entries.RemoveItem(sid);
                }
            }
        }

        /// <summary>
        /// Matches by reference with a linear scan. It takes no lock itself, which is why
        /// RegisterStatement calls it inside its own lock.
        /// </summary>
        public static StatementEntry FindEntryByStatement(IDataStatement stmt) {
            IObjectHolder iter = entries.GetKeyList();
            while (iter.IsDirty()) {
                StatementEntry cur = entries.GetItem((string)iter.GetObject());
                if (stmt == cur.GetStatement())
                    return cur;
            }

            return null;
        }

        private static StatementEntry GetEntry(string sid) {
            // Locking again inside a caller's lock works because C# monitors are reentrant.
            lock (entries) {
                return entries.ContainsKey(sid) ? entries.GetItem(sid) : null;
            }
        }

        /// <summary>
        /// Shared by all connections for the life of the process and used as the lock object.
        /// </summary>
        private static TypedHashtable<string, StatementEntry> entries = new TypedHashtable<string, StatementEntry>();
    }

    /// <summary>
    /// Holds one registered statement. A new entry gets a fresh GUID id, starts unflagged and
    /// starts with a count of 0.
    /// </summary>
    internal class StatementEntry {
        public StatementEntry(DataStatementBase query, FlexibleDateTime _sql) : this(
            query,
            NewId(),
            _sql,
            false,
            0) { }

        private StatementEntry(DataStatementBase query, string cid, FlexibleDateTime _sql, bool confirm, long rowCount) {
            stmt = query;
            Id = cid;
            Options = _sql;
            IsFlagged = confirm;
            Count = rowCount;
            // The category comes from the statement's connection id, and the original SQL from its
            // query.
            Category = stmt.GetConnection().GetConnectionId();
            OriginalSql = stmt.GetQuery().GetOriginal();
        }

        public IDataStatement GetStatement() {
            return stmt;
        }

        /// <summary>
        /// The copy shares the same statement reference and id, and takes the flag and count as
        /// they are at this moment.
        /// </summary>
        public StatementEntry Clone() {
            StatementEntry copy = new StatementEntry(stmt, Id, Options, IsFlagged, Count);
            return copy;
        }

        private static string NewId() {
            return Guid.NewGuid().ToString();
        }

        public readonly string Id;
        public readonly string Category;
        public readonly string OriginalSql;
        public readonly FlexibleDateTime Options;
        public bool IsFlagged;
        public long Count;
        private readonly DataStatementBase stmt;
    }
}

using System;
using System.Data;

namespace RedshiftProvider
{
    internal sealed class XmlPathResultSet : ISelectOptions
    {
        private EvdeFen.Sql.IResultSet resultSet;
        private int columnIndex;
        private EvdeFen.Sql.SqlCrossApply crossApply;
        private string rootPath;
        private int flags;
        private XmlNavigator navigator;
        private bool initialized;
        private int index;
        private bool finished;

        public XmlPathResultSet(EvdeFen.Sql.IResultSet b, int c, EvdeFen.Sql.SqlCrossApply e)
        {
            resultSet = b;
            columnIndex = c;
            rootPath = CrossApplyHelper.GetRootPathArgument(e);
            crossApply = e;
            flags = CrossApplyHelper.GetFlagsArgument(e);

            bool g = !StringHelper.Ro(rootPath);
            if (!g)
            {
                // Used when StringHelper.Ro holds for the RootPath argument.
                rootPath = "/*/*";
            }
        }

        public void Reset(bool b)
        {
            bool c = !b;
            if (!c)
            {
                navigator = null;
                initialized = false;
            }

            // index 0 and finished false let the next MoveNext start again at element 1;
            // Reset(true) also drops the navigator so the column is read again.
            index = 0;
            this.finished = false;
        }

        public bool MovePrevious()
        {
            bool b = false;
            return b;
        }

        public bool MoveNext()
        {
            bool b;

            bool c = initialized;
            if (!c)
            {
                Initialize();
                b = !this.finished;
            }
            else
            {
                Advance();
                b = !this.finished;
            }

            return b;
        }

        public string GetString(string b)
        {
            string c, e;

            bool g = !(navigator == null);
            if (!g)
            {
                e = null;
            }
            else
            {
                c = null;
                g = this.finished;
                
                if (!g)
                {
                    g = !MatchesAttributes();

                    if (!g)
                    {
                        c = FindAttribute(b);
                    }

                    // Elements are searched only when Flags is 0 or 2 and StringHelper.Ro holds
                    // for the attribute result, which stays null when attributes are not searched.
                    // Flags other than 0, 1 and 2 read every column as null.
                    g = !StringHelper.Ro(c) || !MatchesElements();
                    if (!g)
                    {
                        c = FindElement(b);
                    }
                }

                e = c;
            }

            return e;
        }

        public EvdeFen.Sql.SqlColumnDefinition GetColumnDefinition(EvdeFen.Sql.SqlColumn b)
        {
            EvdeFen.Sql.SqlColumnDefinition c = crossApply.GetColumnDef(b);
            return c;
        }

        public bool IsCrossApply(EvdeFen.Sql.SqlCrossApply b)
        {
            bool c = (object)crossApply == (object)b;
            return c;
        }

        private bool MatchesAttributes()
        {
            bool b = flags == 1 || flags == 0;
            return b;
        }

        private bool MatchesElements()
        {
            bool b = flags == 2 || flags == 0;
            return b;
        }

        /// <summary>
        /// Compares the name with each attribute name from L using StringHelper.uO and returns the
        /// matching value from e, or null when none matches.
        /// </summary>
        private string FindAttribute(string b)
        {
            int c = 0;

            while (c < navigator.C())
            {
                bool g = !StringHelper.uO(b, navigator.L(c));
                if (!g)
                {
                    return navigator.e(c);
                }

                c++;
            }

            return null;
        }

        /// <summary>
        /// Any exception during the lookup yields null. The finally block passes rootPath[index]
        /// back to Q, the same path Advance used, so later lookups start from the same place as
        /// this one.
        /// </summary>
        private string FindElement(string b)
        {
            try
            {
                navigator.Q(b);
                return navigator.B();
            }
            catch (System.Exception)
            {
                return null;
            }
            finally
            {
                navigator.Q(this.IndexedPath(rootPath, index));
            }
        }

        private void Initialize()
        {
            initialized = true;
            string b;

            bool c = columnIndex >= 0;
            if (!c)
            {
                return;
            }

            // finished is set from StringHelper.Ro on the text, so such a value gives no rows;
            // otherwise a navigator is built from the text and Advance runs once, trying index 1.
            index = 0;
            this.finished = false;
            b = (string)resultSet.GetValue(columnIndex);

            c = StringHelper.Ro(b);
            this.finished = c;
            if (!c)
            {
                navigator = new XmlNavigator();
                navigator.P(true);
                navigator.o(b);
                navigator.N();
                Advance();
            }
        }

        private string IndexedPath(string b, int c)
        {
            string e;
            object[] g = new object[4];

            g[0] = b;
            g[1] = "[";
            g[2] = c;
            g[3] = "]";

            e = string.Concat(g);

            return e;
        }

        private void Advance()
        {
            // The index is raised before the path is built, so positions start at 1. For example,
            // if Q accepts [1] to [3] and throws for [4], three rows are produced.
            index++;

            try
            {
                navigator.Q(this.IndexedPath(rootPath, index));
            }
            catch (System.Exception)
            {
                this.finished = true;
            }
        }
    }
}

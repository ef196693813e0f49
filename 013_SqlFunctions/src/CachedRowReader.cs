namespace SqlFunctions {
    using System;
    using EvdeFen.Sql;

    /**
    <summary>
    This object reads the rows of a cached table.
    </summary>
    */
    internal sealed class CachedRowReader : RowReader {
        /**
         * Constructor.
        <summary>
        Constructor.
        </summary>
         */
        public CachedRowReader(CachedTable a) {
            // Position starts before the first row, so the first call to Read lands on row zero.
            this.position = -1;
            rowCount = 0;
            // A null table leaves the reader empty: Read returns false at once and GetOrdinal
            // returns -1.
            bool b = a == null;
            if (!b) {
                bindings = a.GetBindings();
                b = a == null;
                if (!b) {
                    rows = a.GetRows();
                    rowCount = rows.CountItems();
                }
            }
        }
        /**
         * This method moves the result set to the next position if one exists.
         * @return  A boolean value indicating that the result set has successfull
         *          moved to the next position.
        <summary>
        This method moves to the next record in the result set. It will return
        a value of <code>true</code>if the result set successfully moved. If not,
        it returns a value of <code>false</code>if there are no more rows to
        iterate.
        </summary>
         */
        public override bool Read() {
            // Position advances even past the end, so once Read returns false every later call
            // also returns false and currentRow keeps the last row read.
            this.position++;
            bool a;
            bool b = this.position >= rowCount;
            if (!b) {
                currentRow = rows.GetItem(this.position);
                a = true;
            } else {
                a = false;
            }
            return a;
        }
        /**
         * This method returns the index of a specified field in the result set.
         * @param   field   A string containing the name of the field (or alias) to
         *          get the index of.
         * @return  An integer containing index at which the specified field was
         *          found in the result set.
        <summary>
        This method takes a field name and returns the index into the array of
        fields. It returns -1 if the field was not found.
        </summary>
         */
        public override int GetOrdinal(string a) {
            int b;
            // The exact name is tried first and then its lower-case form, so bindings stored in
            // lower case still match a mixed-case field name.
            bool c = !(bindings == null);
            if (!c) {
                b = -1;
            } else {
                c = !bindings.ContainsKey((object)a);
                if (!c) {
                    b = (int)bindings.GetValue((object)a);
                } else {
                    a = a.ToLower();
                    c = !bindings.ContainsKey((object)a);
                    if (!c) {
                        b = (int)bindings.GetValue((object)a);
                    } else {
                        b = -1;
                    }
                }
            }
            return b;
        }
        /**
         * This method returns a count of the number of fields in the result set.
         * @return  An integer count of the number of fields in the result set.
        <summary>
        This method returns a count of the number of fields in the result set.
        </summary>
         */
        public override int GetFieldCount() {
            // This returns the number of bound fields of the cached table, as its GetBindingCount does.
            int a = bindings == null ? 0 : bindings.GetCount();
            return a;
        }
        /**
         * This method returns a value of <code>true</code> if the current field
         * value is <code>null</code>.
         *
         * @param   index   An integer containing the index to check for nullness.
         * @return  A boolean which is <code>true</code> if the current field value
         *          is <code>null</code>.
        <summary>
        This method returns a value of <code>true</code> if the value at the
        <code>index</code> parameter is <code>NULL</code>. A value of <code>false
        </code>is returned if the value is <code>NOT NULL</code>.
        </summary>
         */
        public override bool IsNullAt(int a) {
            string b;
            bool c;
            bool d = currentRow == null;
            if (!d) {
                b = currentRow.uT(a);
                // The null marker is matched by reference, so only that shared string instance
                // counts as NULL; an equal string built elsewhere does not.
                d = !object.ReferenceEquals((object)EngineHost.NullCharString, (object)b);
                if (!d) {
                    c = true;
                } else {
                    d = !(b == null);
                    if (!d) {
                        c = true;
                    } else {
                        c = false;
                    }
                }
            } else {
                // Before the first Read, or on an empty table, every index reports NULL.
                c = true;
            }
            return c;
        }
        /**
         * This method returns the value of the current field.
         * @param   index   An integer containing the index into the result set.
         * @return  An object containing the value at this field.
        <summary>
        This method returns the string representation of the field at the
        <code>index</code> parameter. If the field value is <code>NULL</code>,
        a value of <code>null</code> is returned.
        </summary>
         */
        public override string GetText(int a) {
            string b, c;
            bool d = currentRow == null;
            if (!d) {
                // A null from the row is returned unchanged, so both the marker and a plain null
                // come back as null.
                b = currentRow.uT(a);
                d = !object.ReferenceEquals((object)EngineHost.NullCharString, (object)b);
                if (!d) {
                    c = null;
                } else {
                    c = b;
                }
            } else {
                c = null;
            }
            return c;
        }
        private ItemList<ResultRow> rows = null;
        private ResultRow currentRow = null;
        private PropertyMap bindings = null;
        private int position;
        private int rowCount;
    }
}

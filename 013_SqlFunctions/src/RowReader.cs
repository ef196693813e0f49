namespace SqlFunctions {
    using EvdeFen.Sql;

    /**
    <summary>
    This object is a wrapper for a SQL result. It provides the ability
    to traverse the results without the need to take the potential performance
    hit of turning the results into a data structure. This means that as you
    traverse the results that moving forward moves forward through the results
    as provided by the data source.
    </summary>
    */
    internal abstract class RowReader {
        /**
         * This method moves the result set to the next position if one exists.
        <summary>
        This method moves to the next record in the result set. It will return
        a value of <code>true</code>if the result set successfully moved. If not,
        it returns a value of <code>false</code>if there are no more rows to
        iterate.
        </summary>
         */
        public abstract bool Read();
        /**
         * This method returns the index of a field in the data set.
        <summary>
        This method takes a field name and returns the index into the array of
        fields. It returns -1 if the field was not found.
        </summary>
         */
        public abstract int GetOrdinal(string field);
        /**
         * This method returns a count of the number of fields in the result set.
        <summary>
        This method returns a count of the number of fields in the result set.
        </summary>
         */
        public abstract int GetFieldCount();
        /**
         * This method returns a value of <code>true</code> if the current field
         * value is <code>null</code>.
        <summary>
        This method returns a value of <code>true</code> if the value at the
        <code>index</code> parameter is <code>NULL</code>. A value of <code>false
        </code>is returned if the value is <code>NOT NULL</code>.
        </summary>
         */
        public abstract bool IsNullAt(int index);
        /**
         * This method returns the string representation of the field at the index.
        <summary>
        This method returns the string representation of the field at the
        <code>index</code> parameter. If the field value is <code>NULL</code>,
        a value of <code>null</code> is returned.
        </summary>
         */
        public abstract string GetText(int index);
    }
}

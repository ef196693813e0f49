namespace SqlFunctions {
    using System;

    /// <summary>
    /// Event data identifying a column by index and name.
    /// </summary>
    public class ColumnEventArgs : EventArgs {
        /// <summary>
        /// The column index.
        /// </summary>
        private int index;

        /// <summary>
        /// The column name.
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnEventArgs"/> class.
        /// </summary>
        /// <param name="index">The column index.</param>
        /// <param name="name">The column name.</param>
        public ColumnEventArgs(int index, string name) {
            this.index = index;
            this.name = name;
        }

        /// <summary>
        /// Gets the column index.
        /// </summary>
        public int Index {
            get {
                // The index is stored without validation and may be any integer.
                int value = this.index;
                return value;
            }
        }

        /// <summary>
        /// Gets the column name.
        /// </summary>
        public string Name {
            get {
                string value = this.name;
                return value;
            }
        }
    }
}

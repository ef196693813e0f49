namespace EvdeFen.Sql
{
    /// <summary>
    /// Represents various alter actions
    /// </summary>
    public abstract class AlterAction
    {
        /// <summary>
        /// Constructor to force abstract class declaration
        /// </summary>
        protected AlterAction() { }
    }

    /// <summary>
    /// Represents the Alter Column's add action
    /// </summary>
    public sealed class AddColumnAction : AlterTableAction
    {
        /// <summary>
        /// Construcotr for Alter Column's add action
        /// </summary>
        /// <param name="definitions">collection of definition for column</param>
        /// <param name="hasColumnKeyword">indicates if the token COLUMN was used</param>
        /// <param name="hasIfNotExistsForColumn">indicates if the token IF NOT EXISTS was speicifed</param>
        public AddColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool hasColumnKeyword, bool hasIfNotExistsForColumn) 
            : base(SqlAlterOptions.ADD_COLUMN, definitions, hasIfNotExistsForColumn, hasColumnKeyword, false) { }
    }
    /// <summary>
    /// Represents the Add Constraint action
    /// </summary>
    public sealed class AddConstraintAction : AlterTableAction
    {
        /// <summary>
        /// Only the one-argument constructor leaves this null, and GetConstraintName then returns
        /// null. The name is held as a SqlTable.
        /// </summary>
        private readonly SqlTable _cnName;//can be null
        /// <summary>
        /// Held as given; nothing here checks it for null.
        /// </summary>
        private readonly TableConstraint _tCs;
        /// <summary>
        /// Constructor for add constraint
        /// </summary>
        /// <param name="cnName">name of the constraint</param>
        /// <param name="tCst">table constraint, such as check constraint</param>
        public AddConstraintAction(SqlTable cnName, TableConstraint tCst) : base(SqlAlterOptions.ADD_CONSTRAINT)
        {
            // The base receives only the option, with no column definitions.
            _cnName = cnName;
            _tCs = tCst;
        }
        /// <summary>
        /// Constructor without constraint name
        /// </summary>
        /// <param name="tCst">table constraint</param>
        public AddConstraintAction(TableConstraint tCst):this(null, tCst){}

        /// <summary>
        /// Get the table const
        /// </summary>
        /// <returns>table constraint</returns>
        public TableConstraint GetTableConstraint(){ return _tCs; }
        /// <summary>
        /// Get the constraint name
        /// </summary>
        /// <returns>constraint name</returns>
        public SqlTable GetConstraintName() { return _cnName; }
    }

    /// <summary>
    /// Represents Add FK action
    /// </summary>
    public class AddForeignKeyAction : AlterTableAction
    {
        private readonly SqlTable _pTable;
        /// <summary>
        /// Foreign key columns, in the order given. Nothing here checks that the parent column
        /// list, when present, has the same length.
        /// </summary>
        private readonly SqlCollection<SqlColumn> _fk;
        /// <summary>
        /// May be null when no parent columns were named.
        /// </summary>
        private readonly SqlCollection<SqlColumn> _pColumns;//the reference parent columns.

        /// <summary>
        /// Constructor for add FK action
        /// </summary>
        /// <param name="FK">a collection of column as FK columns</param>
        /// <param name="pTable">parent table</param>
        /// <param name="pColumns">a collection of parent column if it is specified
        /// <para>if it is specified, it should match FK columns.</para>
        /// <para>Otherwise, it will be null</para>
        /// </param>
        public AddForeignKeyAction(SqlCollection<SqlColumn> FK, SqlTable pTable, SqlCollection<SqlColumn> pColumns)
            : base(SqlAlterOptions.ADD_FOREIGN_KEY, new SqlCollection<SqlColumnDefinition>(), false, false, false)
        {
            // An empty definition collection and false flags are passed up, since adding a key
            // defines no columns.
            _fk = FK;
            _pTable = pTable;
            _pColumns = pColumns;
        }
        /// <summary>
        /// Get the collection of column names as FK columns
        /// </summary>
        /// <returns>a collection of column names</returns>
        public SqlCollection<SqlColumn> GetForeignKey() { return _fk; }
        /// <summary>
        /// Get the parent table name
        /// </summary>
        /// <returns>parent table</returns>
        public SqlTable GetParentTable() { return _pTable; }
        /// <summary>
        /// Get a collection of parent columns
        /// </summary>
        /// <returns>collection of parent columns</returns>
        public SqlCollection<SqlColumn> GetParentColumns() { return _pColumns; }
    }
    
    /// <summary>
    /// Represents altering a column in Alter Column
    /// </summary>
    public sealed class AlterColumnAction : AlterTableAction
    {
        /// <summary>
        /// Contructor for an alter column action
        /// </summary>
        /// <param name="definitions">a collection of definitions</param>
        public AlterColumnAction(SqlCollection<SqlColumnDefinition> definitions)
            : base(SqlAlterOptions.ALTER_COLUMN, definitions, false, false, false) { }
    }

    /// <summary>
    /// Represent the table constraint in other statements, such as add constraint action
    /// </summary>
    public abstract class TableConstraint
    {
        /// <summary>
        /// Kind of constraint, fixed at construction.
        /// </summary>
        private readonly TableConstraintType _cnType;
        /// <summary>
        /// May be null. CheckConstraint always passes null, so callers must test for null before
        /// reading columns.
        /// </summary>
        private readonly SqlCollection<SqlColumn> _column_list;
        /// <summary>
        /// Constructor for table constraint
        /// </summary>
        /// <param name="cnType">enum type for table constraint class</param>
        /// <param name="column_list">a list of columns related to this constraint if any (can be null)</param>
        protected TableConstraint(TableConstraintType cnType, SqlCollection<SqlColumn> column_list)
        {
            _cnType = cnType;
            _column_list = column_list;            
        }
        /// <summary>
        /// Get the table constraint type
        /// </summary>
        /// <returns>table constraint type</returns>
        public TableConstraintType GetTableCstType() { return _cnType; }
        /// <summary>
        /// Get the related column if any
        /// </summary>
        /// <returns>collection of column</returns>
        public SqlCollection<SqlColumn> GetColumnList() { return _column_list; }
    }

    /// <summary>
    /// Represent Check Constraint in Create Table or Alter Table Add Constraint
    /// </summary>
    public class CheckConstraint : TableConstraint
    {
        /// <summary>
        /// Not checked here to be boolean; any expression is stored.
        /// </summary>
        private SqlExpression _search_condition;
        /// <summary>
        /// Constructor for a check constraint
        /// </summary>
        /// <param name="search_condition">search condition, can be any boolean expresion</param>
        public CheckConstraint(SqlExpression search_condition) : base(TableConstraintType.CHECK, null) 
        {
            // No column list is recorded for a check; the columns it uses appear only inside the
            // condition.
            _search_condition = search_condition;
        }

        /// <summary>
        /// Get the search condition
        /// </summary>
        /// <returns>boolean expression</returns>
        public SqlExpression GetSearchCondition() { return _search_condition; }
    }

    /// <summary>
    /// Represents DataType definition in a column definition, such as NVARCHAR(30) or CHAR (40)
    /// </summary>
    public class DataTypeDefinition
    {
        /// <summary>
        /// Type name held as text, without validation.
        /// </summary>
        private string _dataType;//data type
        /// <summary>
        /// Factors stay as strings and are not parsed into numbers; a type such as NVARCHAR(30)
        /// carries one factor. Null when none were given.
        /// </summary>
        private string[] _factors;//factors for size, scale and precision
        /// <summary>
        /// Constructor for the data type definition
        /// </summary>
        /// <param name="dataType">data type</param>
        /// <param name="factors">a list of factors, can be null.</param>
        public DataTypeDefinition(string dataType, string[] factors)
        {
            _dataType = dataType;
            // The array is stored by reference and GetFactors returns the same array, so a change
            // made by either side is seen by both.
            _factors = factors;
        }
        /// <summary>
        /// Get the data type
        /// </summary>
        /// <returns>data type</returns>
        public string GetDataType() { return _dataType; }
        /// <summary>
        /// Get a list of factors
        /// </summary>
        /// <returns>a list of factors</returns>
        public string[] GetFactors() { return _factors; }
    }
}

/*
 * Shortens column names in a SQL statement and keeps them unique within each table. Visit rewrites
 * each general column under its normalized name and recurses into subquery columns. NormalizeName
 * optionally strips vowels, truncates to the length limit, and, on a clash, asks FindFreeName for
 * a numbered variant. IsTaken detects clashes by scanning the normalizedNames cache. That cache is
 * keyed by lowercased "tablefullname[column]" and is shared across every Visit call on one
 * instance, so names given earlier constrain later ones.
 */
using System;
namespace SqlFunctions
{
  internal class ColumnNameNormalizer : EvdeFen.Sql.SqlModifier
  {
    /// <summary>
    /// Set through SetUseAliases; when true, NormalizeName removes every letter in Vowels before
    /// truncating.
    /// </summary>
    private bool removeVowels;
    /// <summary>
    /// Limit on normalized names; NormalizeName subtracts one from it, and zero or one disables
    /// truncation.
    /// </summary>
    private int maxLength;
    private TypedHashtable<string, string> normalizedNames;

    public ColumnNameNormalizer()
    {
      this.normalizedNames = new TypedHashtable<string, string>();
    }

    public void SetMaxLength(int length)
    {
      this.maxLength = length;
    }

    public void SetUseAliases(bool value)
    {
      this.removeVowels = value;
    }

    protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
    {
      if (column is EvdeFen.Sql.SqlGeneralColumn)
      {
        EvdeFen.Sql.SqlTable table = column.GetTable();
        // The column's own table name, or null when it has none, is resolved through the
        // statement, so the cache key uses the resolved table's full name.
        EvdeFen.Sql.SqlTable resolved = _statement.GetResolvedTable(table == null ? null : table.GetName());
        string columnName = column.GetColumnName();
        string key = Utilities.ToLowerInvariant(resolved.GetFullName() + "[" + columnName + "]");
        string normalized;
        // A cache hit keeps every reference to the same table and column under one normalized name
        // across the statement.
        if (this.normalizedNames.ContainsKey((object) key))
        {
          normalized = this.normalizedNames.GetItem(key);
        }
        else
        {
          normalized = NormalizeName(this.normalizedNames, resolved, columnName, this.maxLength, this.removeVowels);
          // Stored before later columns are visited, so IsTaken sees this name when checking them
          // for clashes.
          this.normalizedNames.SetItem(key, normalized);
        }
        // Only columns in the statement's select list keep their alias; columns elsewhere, such as
        // in conditions, are rebuilt without it.
        if (_statement.GetColumns().IndexOf(column) > -1)
          return new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), normalized, column.GetAlias(), column.GetValueExpr());
        return new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), normalized, column.GetValueExpr());
      }
      if (column is EvdeFen.Sql.SqlSubQueryColumn)
      {
        // The inner query is cloned and modified through a new parser; the original column is
        // returned unchanged when Modify reports no change.
        EvdeFen.Sql.SqlQueryStatement query = (EvdeFen.Sql.SqlQueryStatement) ((EvdeFen.Sql.SqlSubQueryExpression) column.GetExpr()).GetQuery().Clone();
        bool modified = Modify(new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement) query));
        if (modified)
          return new EvdeFen.Sql.SqlSubQueryColumn(column.GetAlias(), new EvdeFen.Sql.SqlSubQueryExpression(query));
        return column;
      }
      return base.Visit(column);
    }

    public static string NormalizeName(TypedHashtable<string, string> existing, EvdeFen.Sql.SqlTable table, string columnName, int maxLength, bool removeVowels)
    {
      string name = columnName;
      if (removeVowels)
      {
        foreach (string vowel in Vowels)
          name = name.Replace(vowel, "");
      }
      // One character is kept in reserve, so a limit of 10 truncates names longer than 9 to 9
      // characters; a limit of 0 or 1 leaves the name at full length.
      maxLength--;
      if (maxLength > 0 && name.Length > maxLength)
        name = StringSlicer.Slice(name, 0, maxLength);
      // Example with removeVowels and no limit: "Name" and "Nme" both become "Nm", so the second
      // one clashes and FindFreeName turns it into "N0".
      if (IsTaken(existing, table, name))
      {
        name = FindFreeName(existing, table, name, maxLength);
        if (name == null)
          throw ErrorFactory.Create("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new object[] { columnName });
      }
      return name;
    }

    private static bool IsTaken(TypedHashtable<string, string> existing, EvdeFen.Sql.SqlTable table, string name)
    {
      if (existing != null)
      {
        // A clash counts only within the same table: the cache key must start with this table's
        // lowercased full name followed by "[".
        string prefix = Utilities.ToLowerInvariant(table.GetFullName() + "[");
        IObjectHolder keys = existing.GetKeyList();
        while (keys.IsDirty())
        {
          string key = (string) keys.GetObject();
          bool sameName = Utilities.EqualsIgnoreCase(name, existing.GetItem(key));
          if (sameName && key.Length > prefix.Length)
          {
            string keyPrefix = StringSlicer.Slice(key, 0, prefix.Length);
            if (Utilities.EqualsIgnoreCase(prefix, keyPrefix))
              return true;
          }
        }
      }
      return false;
    }

    private static string FindFreeName(TypedHashtable<string, string> existing, EvdeFen.Sql.SqlTable table, string name, int maxLength)
    {
      if (Utilities.IsNullOrEmpty(name))
        return null;
      // The last character is dropped and digits are appended, starting at 0. If the limit is 6
      // and the name is "custnm", the candidates run custn0 to custn9. Once suffix 10 no longer
      // fits in room 1, the search restarts on "custn", trying cust0 to cust99. With no limit,
      // room is int.MaxValue, so the loop only ends on a free name.
      string stem = StringSlicer.Slice(name, 0, name.Length - 1);
      int room = maxLength > 0 ? maxLength - stem.Length : int.MaxValue;
      for (int suffix = 0; ; suffix++)
      {
        if (suffix.ToString().Length > room)
          return FindFreeName(existing, table, stem, maxLength);
        string candidate = stem + suffix;
        if (!IsTaken(existing, table, candidate))
          return candidate;
      }
    }

    private static string[] Vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
  }
}

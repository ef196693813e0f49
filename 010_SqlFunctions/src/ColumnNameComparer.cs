/*
 * Orders IValueNode items by their "ColumnName" value and supplies that value as their key. A
 * LogException while reading the value makes the two items compare equal, or gives an empty key.
 */
using System;
using System.Data;
using System.Data.Common;

namespace SqlFunctions
{
	internal class ColumnNameComparer : NamedItemCollection<IValueNode>
	{
    public override int CompareItems(IValueNode x, IValueNode y)
    {
      if (x == null || y == null)
      {
        return 0;
      }
      // Keys are compared in array order and the first non-zero CompareTo result wins; with only
      // "ColumnName" listed, this is a single comparison.
      string[] array = new string[]
      {
        "ColumnName"
      };
      int result;
      try
      {
        for (int i = 0; i < array.Length; i++)
        {
          string text = x.GetValue(array[i]);
          string text2 = y.GetValue(array[i]);
          int num = text.CompareTo(text2);
          if (num != 0)
          {
            result = num;
            return result;
          }
        }
      }
      catch (LogException)
      {
      }
      result = 0;
      return result;
    }

    protected internal override string GetKeyName(IValueNode co)
    {
      string result;
      try
      {
        result = co.GetValue("ColumnName");
      }
      catch (LogException)
      {
        result = "";
      }
      return result;
    }
	}
}

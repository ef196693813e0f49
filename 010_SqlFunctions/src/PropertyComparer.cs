/*
 * Keeps property nodes as a named collection keyed by each node's Name value, orders them by
 * Category and then Name, and raises LogException for a bad index or an unknown key.
 */
using System;

namespace SqlFunctions {
  internal class PropertyComparer : NamedItemCollection<IValueNode> {
    /// <summary>
    /// Returns 0 if either node is null; a LogException while reading a value ends the comparison
    /// with the result so far, so categories that differ decide the order before Name is read.
    /// </summary>
    public override int CompareItems(IValueNode first, IValueNode second) {
      int cop = 0;

      if (first != null && second != null)
      {
          string[] keys = { "Category", "Name" };
          try
          {
              int i = 0;
              while (i < keys.Length)
              {
                  string firstValue = first.GetValue(keys[i]);
                  string secondValue = second.GetValue(keys[i]);
                  if ((cop = firstValue.CompareTo(secondValue)) != 0)
                      break;
                  i++;
              }
          }
          catch (LogException) { }
      }

      return cop;
    }

    protected internal override string GetKeyName(IValueNode item)
    {
        // A node whose Name cannot be read gets the empty string as its key.
        try
        {
            String name = item.GetValue("Name");
            return name;
        }
        catch (LogException) { }

        return "";
    }

    protected internal override void ThrowIndexOutOfRange(int index)
    {
        throw new LogException("SqlException", ErrorFactory.Format("Invalid porperty index [{0}].", index));
    }

    protected internal override void ThrowKeyNotFound(string key)
    {
        throw new LogException("SqlException", ErrorFactory.Format("Invalid property name '{0}'.", key));
    }

    static PropertyComparer()
    {
      // Fixed property names shared by all instances, set once by the static constructor.
      KeyNames = new string[] {
        "Name",
        "ShortDescription",
        "Type",
        "Values",
        "Default",
        "Category",
        "Required",
        "Value",
        "IsSessionProperty",
        "Sensitivity",
        "PropertyName",
        "Ordinal",
        "CatOrdinal",
        "Hierarchy"
      };
    }
  }
}

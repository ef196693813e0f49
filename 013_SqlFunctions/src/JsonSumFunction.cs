/*
 * Sums numbers picked out of a JSON document by a path with an optional bracketed selector.
 * Evaluate turns every argument into text and passes the array to ExpandJsonPaths. That method
 * rewrites the path into a slash-separated node path under /json/, reads the selector between the
 * brackets, loads the JSON into a JsonPathReader and returns each selected child's value text.
 * Evaluate then adds those texts as doubles and skips null entries.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
 internal class JsonSumFunction : ArgumentCheckedFunctionBase
 {
  public JsonSumFunction() : base("JSON_SUM", 8, 1, 2)
  {
  }

  public override object Evaluate(object[] args)
  {
   ValidateArgs(args);

   string[] array = new string[args.Length];

   for (int i = 0; i < args.Length; i++)
   {
    object o = args[i];
    array[i] = ValueConverter.ToText(o, null);
   }

   // An empty or null JSON text yields an empty list, so the loop never runs and the function
   // returns null rather than 0.
   ObjectList jsonSum = ExpandJsonPaths(array);
   object result = null;
   double num = 0.0;

   foreach (object item in jsonSum)
   {
    if (item == null)
    {
     continue;
    }

    string text = (string)item;
    try
    {
     num += Utilities.ParseDoubleOrDefault(text, 0.0);
    }
    catch (Exception)
    {
     throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", text));
    }

    // result is assigned only after a non-null item, so a list holding only nulls also gives null.
    result = num;
   }

   return result;
  }

  public static ObjectList ExpandJsonPaths(string[] args)
  {
   try
   {
    string text = args[0];
    if (Utilities.IsNullOrEmpty(text))
    {
     return new ObjectList();
    }

    string text2 = "";
    if (args.Length >= 2)
    {
     text2 = args[1];
    }

    // A path that does not start with "/" uses zero-based child indexes, and a "/"-prefixed path
    // counts from 1; num7 in the selection loop follows the same rule.
    bool flag = !text2.StartsWith("/");
    if (text2.StartsWith("$"))
    {
     text2 = StringSlicer.SliceFrom(text2, 1);
    }

    TextBuilder textBuilder = new TextBuilder();
    TextBuilder textBuilder2 = new TextBuilder();
    string text3 = "";
    textBuilder.Append("/json/");

    int num = text2.IndexOf("[");
    int num2 = text2.IndexOf("]");
    if (num != -1 && num2 != -1)
    {
     // Example: "items[1..3].price" gives the prefix "/json/items/", the suffix "/price" and the
     // selector "1..3".
     string text4 = StringSlicer.Slice(text2, 0, num).Replace('.', '/');
     textBuilder.Append(text4);
     if (!text4.EndsWith("/") && text4.Length > 0)
     {
      textBuilder.Append("/");
     }

     string text5 = StringSlicer.SliceFrom(text2, num2 + 1).Replace('.', '/');
     if (!text5.StartsWith("/") && text5.Length > 0)
     {
      textBuilder2.Append("/");
     }

     textBuilder2.Append(text5);
     // Without both brackets, text3 stays empty, the node path stays "/json/", and every child is
     // selected.
     text3 = StringSlicer.Slice(text2, num + 1, num2);
    }

    bool flag2 = false;
    bool flag3 = false;
    int num3 = -1;
    int num4 = -1;
    try
    {
     // Selector forms: "a..b" is a range, "x" or an empty selector takes all children, and
     // anything else is a single index. Text that ParseIntOrDefault rejects gets its -1 default,
     // and a -1 upper bound leaves the range open-ended.
     if (text3.Length > 0)
     {
      int num5 = text3.IndexOf("..");
      if (num5 > -1)
      {
       flag3 = true;
       string text6 = StringSlicer.Slice(text3, 0, num5);
       num3 = Utilities.ParseIntOrDefault(text6, -1);
       string value = StringSlicer.SliceFrom(text3, num5 + 2);
       num4 = Utilities.ParseIntOrDefault(value, -1);
      }
      else if (StringSlicer.EqualsIgnoreCase(text3, "x"))
      {
       flag2 = true;
      }
      else
      {
       num3 = Utilities.ParseIntOrDefault(text3, -1);
      }
     }
     else
     {
      flag2 = true;
     }
    }
    catch (DetailedException ex)
    {
     throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid path :{0}, {1}.", text2, ExceptionFormatter.GetMessage(ex)));
    }

    JsonPathReader reader = new JsonPathReader(null, new object());
    reader.SetIgnoreInvalidCharFilter(true);
    reader.Load(args[0]);
    // The index base set on the reader must agree with num7, because each child path is built with
    // num7 inside the brackets.
    reader.SetZeroBasedIndex(flag);

    ObjectList list = new ObjectList();
    JsonPathNode node = reader.SelectNode(textBuilder.ToString());
    if (node != null)
    {
     int num6 = node.GetChildCount();
     for (int i = 0; i < num6; i++)
     {
      // Example: with a "/"-prefixed path, the third child (i = 2) is addressed as [3].
      int num7 = (flag ? i : (i + 1));
      bool flag4 = false;
      if (flag3)
      {
       // Both range ends are inclusive, so a zero-based "1..3" takes children 1, 2 and 3.
       if (num7 >= num3 && (num7 <= num4 || num4 == -1))
       {
        flag4 = true;
       }
      }
      else if (flag2)
      {
       flag4 = true;
      }
      else if (num7 == num3)
      {
       flag4 = true;
      }

      if (flag4)
      {
       string text7 = null;
       JsonPathReader reader2 = reader;
       object[] obj = new object[5]
							{
							 textBuilder.ToString()
							 , "["
							 , num7
							 , "]"
							 , textBuilder2.ToString()
						  };
      JsonPathNode node2 = reader2.SelectNode(string.Concat(obj));
       if (node2 != null)
       {
        text7 = node2.GetValue();
       }

       // A selected child whose path finds no node still adds null, and Evaluate skips that entry.
       list.Add(text7);
      }
     }
    }

    return list;
   }
   catch (Exception ex2)
   {
    // Any failure in here, including the invalid-path exception, is rethrown as a Function error
    // that carries the inner message.
    throw ErrorMessages.CreateException("Function", ExceptionFormatter.GetMessage(ex2));
   }
  }
 }
}

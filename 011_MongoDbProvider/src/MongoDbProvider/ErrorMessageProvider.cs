/*
 * Resolves error message texts for MessageFormatter2 and builds ResolverException objects through
 * it. The constructor fills a table whose entries pair each known message text with that same
 * text. Localize looks a text up only when the resource name matches
 * MessageFormatter2.ResourceName. CreateError hands the shared Instance to
 * MessageFormatter2.CreateException as the IPathResolver, together with the caller's arguments,
 * and returns the resulting exception.
 */
using System;
using System.Resources;

namespace MongoDbProvider
{
  internal class ErrorMessageProvider : IPathResolver
  {
    private TypedHashtable<string, string> messages = null;

    protected internal ErrorMessageProvider()
    {
      messages = new TypedHashtable<string, string>();
      // Key and value are the same text, so a lookup hit returns exactly what was asked for; the
      // table only decides which texts count as known.
      messages.Replace("Invalid JSON markup.", "Invalid JSON markup.");
      messages.Replace("Expects a colon.", "Expects a colon.");
      messages.Replace("Expects a quote.", "Expects a quote.");
      messages.Replace("The function is not defined.", "The function is not defined.");

      messages.Replace("The BSON message is invalid.", "The BSON message is invalid.");
      messages.Replace("The element name can't be empty.", "The element name can't be empty.");
      messages.Replace("The element is not supported.", "The element is not supported.");
      messages.Replace("The element is Deprecated.", "The element is Deprecated.");
      messages.Replace("'{0}' is invalid value for type '{1}'.", "'{0}' is invalid value for type '{1}'.");
      messages.Replace("The key can't be empty.", "The key can't be empty.");
      messages.Replace("The type is not supported. ({0})", "The type is not supported. ({0})");
      messages.Replace("The types do not match. ", "The types do not match. ");
      messages.Replace("The element doesn't exist. ", "The element doesn't exist. ");
      messages.Replace("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
      messages.Replace("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
      messages.Replace("The index is out of range.", "The index is out of range.");
      messages.Replace("The object type is not supported.", "The object type is not supported.");
    }

    public string Localize(string a, string c)
    {
      // Falls back to the input text when the resource name differs or the lookup yields an empty
      // result; a must be non-null for the comparison.
      string ret = c;

      if (a.Equals(MessageFormatter2.ResourceName))
      {
        string b = messages.Get(c);
        if (!StringUtil.IsEmpty(b))
        {
          ret = b;
        }
      }

      return ret;
    }

    public static ResolverException CreateError(string a, string c, params object[] d)
    {
      ResolverException ret = MessageFormatter2.CreateException(Instance, a, c, d);
      return ret;
    }

    /// <summary>
    /// Shared resolver passed to every CreateError call.
    /// </summary>
    public static ErrorMessageProvider Instance = new ErrorMessageProvider();
  }
}

namespace SqlFunctions {
/**
  * This class substitutes values into path templates and looks up
  * the content of the nodes they select.
  */
internal sealed class TemplateFormatter {

   /**
    * Returns the content of the node selected by the given XPath,
    * or "" if the node does not exist or cannot be selected.
    */
   public string LookupValue(XmlTokenizer tokenizer, string xpath) {
      if (tokenizer.HasNode(xpath)) {
         try {
            // Selection can still fail after HasNode succeeds; that failure is reported as "" too.
            tokenizer.ValidateXPath(xpath);
            return tokenizer.GetNodeContent();
         }
         catch (TlsException ) {
            return "";
         }
      }
      else {
         return "";
      }
   }

   /**
    * Substitutes index + 1 into the XPath template and returns the
    * content of the node it selects.
    */
   public string FormatIndexed(XmlTokenizer tokenizer, string template, int index) {
      string path;
       // Callers pass a zero-based index while the path is one-based: index 0 becomes "[1]" in a
       // template such as "/a/b[%d]".
       path = FormatArgs(template, new int[]{ ++index });
      return this.LookupValue(tokenizer,path);
   }

   /**
    * Static method that replaces every "%d" element
    * with the specified list of arguments.
    *
    * if there are fewer arguments than "%d" elements, replace each
    * element starting from the left.
    *
    * @param format The source string to replace from
    * @param args The list of arguments to replace with (Integers will be
    *            converted to strings).
    * @return the full string args replaced into format
    */
   public static string FormatArgs(string format, int[] args) {
      string[] texts = new string[args.Length];

      for (int i = 0;i < args.Length; ++i) {
         texts[i] = (args[i]).ToString();
      }
      return ReplacePlaceholders(format, texts);
   }

   /**
    * Replaces every '%' and the character after it with the next
    * argument; placeholders without an argument are dropped.
    */
   public static string ReplacePlaceholders(string format, string[] args) {
      string result = "";

      // Any character after '%' is consumed, not only 'd', so "%s" and "%%" are placeholders too.
      // Each one uses the next argument.
      for (int argIndex = 0, pos = 0; pos < format.Length; pos++) {
         if (format[pos] == '%') {
            if (argIndex < args.Length) {
               result += args[argIndex];
            }
            // Skips the placeholder's second character. A trailing '%' just ends the loop.
            pos++;
            argIndex++;

         }
         else {
            result += format[pos];
         }
      }
      return result;
   }
}
}

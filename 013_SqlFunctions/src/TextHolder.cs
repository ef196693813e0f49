/*
 * Wraps one string set by the constructor; GetText returns it unchanged.
 */
namespace SqlFunctions
{
    internal sealed class TextHolder
    {
      private string text;

      public TextHolder(string s)
      {
        this.text = s;
      }

      public string GetText()
      {
        string symProvider = this.text;

        return
            (symProvider);
      }
    }
}

/*
 * Gives LogException subtypes read access to the error code in X and the label in blu.
 */
using System.Data.Common;


namespace SqlFunctions
{
  internal abstract class ErrorBase : LogException
  {
    public int GetErrorCode()
    {
      int x = this.X;
      return x;
    }

    public string GetLabel()
    {
      string label = this.blu;
      return label;
    }
  }
}

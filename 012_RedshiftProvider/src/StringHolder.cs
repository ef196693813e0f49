using System;
namespace RedshiftProvider {
using System;

/// <summary> Holds a message string.
/// 
/// </summary>
internal sealed class StringHolder
{

  /// <summary> Constructor with an empty message.  
  /// </summary>
	internal StringHolder() : this("")
	{
	}

  /// <summary> Constructor.</summary>
  /// <param name="message"> The message to hold.
  /// </param>
  internal StringHolder(string message)
  {
    this.message = message;
  }

	private System.String message = "";
}
}

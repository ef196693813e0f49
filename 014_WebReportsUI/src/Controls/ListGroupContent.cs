using System;

namespace WebReports.UI.Controls
{
/// <summary>
/// List content grouping items in the list.
/// </summary>
public class ListGroupContent : ListContentItem
{ 
  /// <summary>
  /// Constructs a new <see cref="ListGroupContent"/>.
  /// </summary>
  /// <param name="tag">The tag to use for the new element.</param>
  public ListGroupContent(string tag)
      : base(tag)
  {
  }

  /// <summary>
  /// Constructs a new <see cref="ListGroupContent"/>.
  /// </summary>
  /// <param name="name">The name of the group.</param>
  /// <param name="key">The key for the group.</param>
  /// <exception cref="ArgumentNullException">If the <paramref name="name"/> is null.</exception>
  public ListGroupContent(string name, string key)
      : base(name, key)
  {
  }
}
}

using System;


namespace WebReports.UI.Controls
{
/// <summary>
/// The content item created in a grouped list.
/// </summary>
public class ListContentItem : ListItemElement
{
  #region Private Fields
  /// <summary>
  /// CSS Class to be attached to the list content.
  /// </summary>
  private string cssClass;

  /// <summary>
  /// whether the list contents are selected or not.
  /// </summary>
  private bool selected;
  #endregion Private Fields

  #region Constructors
  /// <summary>
  /// Constructs a new <see cref="ListContentItem"/>.
  /// </summary>
  /// <param name="tag">The tag to use for the new element.</param>
  public ListContentItem(string tag)
  {
  }

  /// <summary>
  /// Constructs a new <see cref="ListContentItem"/>.
  /// </summary>
  /// <param name="name">The name of the content item element.</param>
  /// <param name="key">The key of the content item element.</param>
  /// <exception cref="ArgumentNullException">If the <paramref name="name"/> is null.</exception>
  public ListContentItem(string name, string key)
      : base(name, key)
  {
  }
  #endregion Constructors

  #region Public Properties
  /// <summary>
  /// Flag indicating that if the content is selected or not.
  /// </summary>
  public bool Selected
  {
    // Starts false because neither constructor sets it, so an item is unselected until this is
    // assigned.
    get { return this.selected; }
    // Only this item's flag changes; nothing here clears other items, so several entries can be
    // selected together.
    set { this.selected = value; }
  }

  /// <summary>
  /// CSS Class to be attached to the list content.
  /// </summary>
  public string CssClass
  {
    // Returns null until assigned, since no constructor sets the class.
    get { return this.cssClass; }
    // Stored exactly as given, with no trimming or check; null and empty strings are accepted.
    set { this.cssClass = value; }
  }
  #endregion Public Properties
}
}

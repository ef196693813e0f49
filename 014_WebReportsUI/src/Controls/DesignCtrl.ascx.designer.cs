namespace WebReports.UI.Controls
{
  /// <summary>The designer's controls its markup builds beside those the code-behind declares.</summary>
  public partial class DesignCtrl
  {
    protected SplitterCtrl DesignSplitter;
    protected SplitterCtrl DesignToolSplitter;
    protected DataFieldsCtrl DataFieldsCtrl;
    protected ImageBtn DesignAddFieldToCellButton;
  }
}

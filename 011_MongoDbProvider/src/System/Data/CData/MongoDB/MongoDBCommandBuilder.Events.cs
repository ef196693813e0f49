namespace System.Data.CData.MongoDB
{
    using global::EvdeFen.Sql;
    /// <summary>
    /// TemplateRowUpdatedEventHandler Delegate
    /// </summary>
    internal delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);

    /// <summary>
    /// TemplateRowUpdatingEventHandler Delegate
    /// </summary>
    internal delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);
}

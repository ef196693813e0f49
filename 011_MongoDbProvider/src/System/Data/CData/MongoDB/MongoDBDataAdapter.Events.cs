namespace System.Data.CData.MongoDB
{
    using global::EvdeFen.Sql;
    /// <summary>
    /// Event handler called when executing a command after a row has updated.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An EventArgs that contains the event data.</param>
    public delegate void RowUpdatedEventHandler(object sender, Data.Common.RowUpdatedEventArgs e);

    /// <summary>
    /// Event handler called when executing a Command before a row is updated.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An EventArgs that contains the event data.</param>
    public delegate void RowUpdatingEventHandler(object sender, Data.Common.RowUpdatingEventArgs e);

    /// <summary>
    ///  Event handler called for each schema transformation needed during an update operation.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">Transform event args that contain the transform operation, and the elements involved.</param>
    public delegate void SyncTransformEventHandler(object sender, TransformEventArgs e);
}

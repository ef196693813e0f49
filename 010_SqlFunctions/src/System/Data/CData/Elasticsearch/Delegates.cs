/*
 * Event handler delegate types. Two use the standard ADO.NET RowUpdatedEventArgs and
 * RowUpdatingEventArgs, one uses EvdeFen.Sql.TransformEventArgs, and two internal ones use the
 * Template row event args.
 */
namespace System.Data.CData.Elasticsearch
{
	public delegate void RowUpdatedEventHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);

	public delegate void RowUpdatingEventHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);

	public delegate void SyncTransformEventHandler(object sender, global::EvdeFen.Sql.TransformEventArgs e);

	internal delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);

	internal delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);
}

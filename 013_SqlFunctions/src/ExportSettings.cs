/*
 * Holds feed-level export metadata. Every text field starts as an empty string rather than null,
 * and each instance gets its own PropertyMap of column settings.
 */
namespace SqlFunctions {
  using System;

  internal sealed class ExportSettings {
    public string Title       = "";
    public string Author      = "";
    public string Description = "";
    public string Link        = "";
    public string Language    = "";
    public string Copyright   = "";
    public string Generator   = "";
    public string Ttl         = "";
    public string Category    = "";
    public string Editor      = "";
    public string Version     = "";
    public string Footer      = "";
    public PropertyMap Columns = new PropertyMap();

    public ExportSettings(){

    }

  }
}

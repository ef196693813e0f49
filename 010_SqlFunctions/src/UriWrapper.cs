/*
 * Wraps a System.Uri built from an address and exposes its host, paths, port, scheme and
 * default-port flag through getter methods.
 */
namespace SqlFunctions
{
using System;

internal class UriWrapper
{
  private Uri uri;
  public UriWrapper(string address) {
    // new Uri(string) throws UriFormatException for an address it cannot parse and
    // ArgumentNullException on null.
    this.uri = new Uri(address);
  }

  public string GetHost() {
    string host = this.uri.Host;
    return host;
  }

  public string GetAbsolutePath() {
    string absolutePath = this.uri.AbsolutePath;
    return absolutePath;
  }

  public string GetLocalPath() {
    string localPath = this.uri.LocalPath;
    return localPath;
  }

  public int GetPort() {
    int port = this.uri.Port;
    return port;
  }

  public string GetScheme() {
    string scheme = this.uri.Scheme;
    return scheme;
  }

  public bool IsDefaultPort() {
    bool isDefaultPort = this.uri.IsDefaultPort;
    return isDefaultPort;
  }
}
}

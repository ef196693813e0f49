/*
 * A stub context provider whose constructor, Render and Close all throw DataConnectionException,
 * so no instance can be created; GetTemplate returns null.
 */
namespace RedshiftProvider {
internal sealed class UnsupportedRichTemplate : IContextProvider {

  public UnsupportedRichTemplate(string name, string content) {
    throw new DataConnectionException( "mirorel:rich_template", "Not supported in this edition." );
  }
  public OperationResult GetTemplate() {
    OperationResult result = null;
    return result;
  }
  public void Render(RequestContext context) {
    throw new DataConnectionException( "mirorel:rich_template", "Not supported in this edition." );
  }

  public void Close() {
    throw new DataConnectionException( "mirorel:rich_template", "Not supported in this edition." );
  }
}
}

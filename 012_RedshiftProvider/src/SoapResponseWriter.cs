/*
 * Collects result rows and an optional error, then writes one SOAP envelope that holds either an
 * Item per row or a fault, and sends it. HandleRow adds EntityReader.Q(row, false) to rows,
 * SetError records the error, and ResolveOperation sets the operation whose column list shapes
 * each Item. WriteResponse builds the whole text in buffer and passes it to Send. WriteItem reads
 * operation, so ResolveOperation has to run first when no error is set.
 */
using System;
namespace RedshiftProvider {
using System;

internal sealed class SoapResponseWriter : IThreadHandler, IStatementHandler {

  /// <summary>
  /// When this is set, WriteResponse writes a fault in place of any rows.
  /// </summary>
  private DataConnectionException error = null;

  private void WriteStartElement(string name) {
    buffer.IT('<').IT(name).
      IT( " xmlns='" ).
      IT( "http://www.ops.example/ns?Ops/v2/anonymous/" ).
      IT( "'>" );
  }

  private void WriteEnvelopeStart(RequestContext context) {
    buffer.IT("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" );
    buffer.IT("<soap:Envelope xmlns:soap='").
      IT("http://schemas.xmlsoap.org/soap/envelope/").
      IT("'>" ).IT("<soap:Body>" );
  }

  private void WriteEndElement(string name) {
    buffer.IT("</").IT(name).IT(">");
  }

  private void WriteEnvelopeEnd() {
    buffer.IT( "</soap:Body></soap:Envelope>" );
  }

  public void HandleRow(RequestContext context, EntityReader row) {
    EntityReader copy = EntityReader.Q(row, false );
    rows.Add( copy );
  }

  public void WriteResponse(RequestContext context) {
    WriteEnvelopeStart( context );
    if ( error == null ) {
      // The wrapper element name is the service name plus "Response", which is the same response
      // name that WsdlGenerator declares.
      string name = WsdlGenerator.GetServiceName() + "Response";
      WriteStartElement( name );
      for ( int index = 0; index < rows.GetCount(); index ++ ) {
        EntityReader row = (EntityReader) rows.GetItemAt( index );
        WriteItem( row );
      }                           
      WriteEndElement( name );
    } else {
      WriteFault();
    }
    WriteEnvelopeEnd();
    Send( context );
  }

  private void Send(RequestContext context) {
    try {
      // Any exception from aq, rr or rE is rethrown as DataConnectionException with the cause's
      // text added; a null bso writes nothing.
      byte[] data = ArchiveUtil.aq( buffer.ToString() );
      ContentStream stream = context.bso;
      if ( stream != null ) {
        stream.rr( data );
        stream.rE();
      }
    } catch ( System.Exception e ) {
      throw new DataConnectionException( "mirorel:soap_repsonse", "Unable to write SOAP to the " +
      		"response.The write failed because of the following error." +
                  ArchiveException.Q( e ));
    }
  }

  public void SetError(RequestContext context, DataConnectionException exception) {
    error = exception;
  }

  private ObjectList rows = new ObjectList();
  private SqlTextBuilder buffer = new SqlTextBuilder();
  private AttributeWriter attributeWriter = new AttributeWriter();
  private ObjectDictionary namespaces = new ObjectDictionary();
  private OperationInfo operation = null;
  public EntityReader RequestContext = null;

  private void WriteItem(EntityReader row) {
    buffer.IT("<Item>");
    // Sorting the names gives wildcard output a stable attribute order.
    ObjectList names = row.w( "*" );
    if ( names.GetCount() > 0 ) {
      names.Sort();
    }
    // Wildcard mode applies when brq is null or holds one column whose D is "*". For example,
    // columns [*] give Attr/Name/Value blocks, while [title, link#] give one title and one link
    // element per value.
    bool allAttributes = (operation.brq == null) || (operation.brq.GetCount() == 1 &&
             ((ColumnInfo2)operation.brq.GetItemAt( 0 )).D.Equals( "*" ));
    if ( allAttributes ) {
      for (int index = 0; index < names.GetCount(); index ++ ) {
        buffer.IT("<Attr>").IT("<Name");
        string name = (string) names.GetItemAt( index );
        int colon = name.IndexOf(':');
        // A prefix such as dc in dc:creator is declared with the URI from row.rz, or with a fixed
        // fallback URI when that returns null.
        if ( colon > 0 ) {
          string prefix = StringUtil3.x( name, 0, colon );
          string uri = row.rz( prefix );
          if ( uri == null ) {
            uri = "http://backend.userland.com/rss2";
          }
          buffer.IT(" xmlns:").IT(prefix).IT("='").IT(uri).IT("'");
        }
        buffer.IT(">").IT(name).IT("</Name>");
        // Indexes run from 1 to row.v(name) inclusive, so a count of 0 writes a Name with no
        // Value.
        for (int valueIndex = 1; valueIndex <= row.v(name); valueIndex ++ ) {
          string value = StringHelper2.e( row.i( name, valueIndex ));
          buffer.IT("<Value>").IT(value).IT("</Value>");
        }
        buffer.IT("</Attr>");
      }
    } else {
      for (int index = 0; index < operation.brq.GetCount(); index ++ ) {
        ColumnInfo2 column = (ColumnInfo2) operation.brq.GetItemAt( index );
        string name = column.W;
        // W is used unless it is null or empty, and a trailing '#' is then dropped; for example,
        // "link#" gives the element link, whose values are looked up by the lower-cased name.
        if ( name == null || name.Length == 0 ) {
          name = column.D;
        }
        if ( name.EndsWith( "#" )) {
          name = StringUtil3.x( name, 0, name.Length - 1 );
        }
        for (int valueIndex = 1; valueIndex <= row.v(name.ToLower()); valueIndex ++ ) {
          string value = StringHelper2.e( row.i( name.ToLower(), valueIndex ));
          buffer.IT("<").IT(name).IT(">").IT(value).IT("</").IT(name).IT(">");
        }
      }
    }
    buffer.IT("</Item>");
  }

  private void WriteFault() {
    string faultCode = "soap:Server";
    // soap:Client is chosen when StringHelper2.R matches "soap:Client" or "Client" against
    // error.m(); otherwise the code is soap:Server.
    if (StringHelper2.R( "soap:Client", error.m()) || StringHelper2.R( "Client", error.m() )) {
      faultCode = "soap:Client";
    }
    buffer.IT("<soap:Fault>").IT("<faultcode>").
      IT(faultCode).
      IT("</faultcode>").
      IT("<faultstring>").
      IT(StringHelper2.e(ArchiveException.Q(error))).
      IT("</faultstring>").
      IT("<detail>").
      IT(StringHelper2.e(error.ToString())).
      IT("</detail>").
      IT("</soap:Fault>");
  }

  public void ResolveOperation(RequestContext context) {
    if ( RequestContext == null ) {
      RequestContext = context.C();
    }
    // The operation comes from the OperationResult returned by w() when context.bsi.e.i() is
    // positive; otherwise it is looked up by the "_opname" value. A null result or a null name
    // leaves operation unchanged.
    if ( context.bsi.e.i() > 0 ) {
      OperationResult result = (OperationResult) context.bsi.e.w();
      if ( result != null ) {
        operation = result.K();
      }
    } else {
      string name = RequestContext.UT( "_opname", false );
      if ( name != null ) {
        operation = (OperationInfo) context.bsi.n.v( name );
      }
    }
  }
}
}

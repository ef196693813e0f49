/*
 * Builds a WSDL document that describes one document-style SOAP operation, and supplies the
 * service name that SoapResponseWriter also uses for its response element. BuildWsdl writes
 * definitions, then the schema types from the operation's input and output column lists, two
 * messages, the port type, the binding and the service, in that order, all into one
 * SqlTextBuilder. When the sample row has more than one attribute, it decides which columns are
 * left out.
 */
using System;
namespace RedshiftProvider {
using System;

internal sealed class WsdlGenerator {

  internal static string GetServiceName() {
    // Falls back to the fixed default name when HostContext.u() is null or when any step inside
    // the try throws.
    if ( HostContext.u() != null ) {
      IPropertyAccessor accessor = HostContext.u().K();
      try {
        ServiceIdentity identity = new ServiceIdentity( accessor.n() );
        string name = StringHelper2.R( identity.C() );
        // Only the part before the first dot is kept, so "orders.svc" becomes "orders"; a leading
        // dot (dot == 0) leaves the name whole.
        int dot = name.IndexOf( '.' );
        if ( dot > 0 ) {
          name = StringUtil3.x( name, 0, dot );
        }
        string result = name;
        return result;
      } catch ( Exception ) {
      }
    }
    return "MIRORELCall";
  }

  public string BuildWsdl(OperationInfo operation, EntityReader row) {
    string baseUrl = GetBaseUrl();
    string ns = "http://www.ops.example/ns?Ops/v2/anonymous/";
    string serviceName = GetServiceName();
    // The request and response element names derive from the service name, for example "Orders"
    // and "OrdersResponse", and the messages refer to them with the tns: prefix.
    string requestName = serviceName;
    string responseName = serviceName + "Response";
                          
    SqlTextBuilder builder = new SqlTextBuilder();
    builder.IT(
         "<definitions name='MelmeTro' ").IT(
                 "targetNamespace='").IT(
                         ns).IT("' " ).IT( 
                 "" ).IT(
                         ns).IT("' ").IT(
                 "" ).IT(
                         "http://schemas.xmlsoap.org/wsdl/soap/").IT("' " ).IT( 
                 "" ).IT(
                         "http://schemas.xmlsoap.org/wsdl/").
                 IT("'>\r\n");
    builder.IT("<types>\r\n" );            
    WriteSchema(builder, requestName, responseName, operation.brp, operation.brq, row );
    builder.IT("</types>\r\n" );        
    WriteMessage( builder, "soapReq", "tns:" + requestName );
    WriteMessage( builder, "soapResp", "tns:" + responseName );
    WritePortType( builder, serviceName, "soapReq", "soapResp" );
    WriteBinding( builder, serviceName );
    // The service address is the base URL with "?@soap=" appended.
    WriteService( builder, serviceName, operation.brs, baseUrl + "?@soap=" );
    builder.IT("</definitions>");
    string result = builder.ToString();
    return result;
  }

  private string GetBaseUrl() {
    string url = StringHelper2.C();
    return url;
  }

  private bool HasMultipleAttributes( EntityReader row) {
    // Returns true when row.w("*") returns more than one name; WriteSchema then drops columns for
    // which the row has no values.
    bool multiple = (row.w( "*" ).GetCount() > 1);
    return multiple;                   
  }

  /// <summary>
  /// The binding and soapAction use the same fixed namespace as the schema, and the soapAction
  /// appends '#' and the service name.
  /// </summary>
  private void WriteBinding(SqlTextBuilder builder,string name) {
    builder.IT("<binding name='").IT(name).IT("Binding' ").IT("type='").
      IT("tns").IT(':').IT(name).IT("PortType'>\r\n" ).
      IT("<soap:binding transport='" ).
      IT("http://schemas.xmlsoap.org/soap/http").
      IT("'/>\r\n" ).
      IT("<operation name='").IT(name).IT("'>\r\n").
      IT("<soap:operation style='document' soapAction='" ).
      IT("http://www.ops.example/ns?Ops/v2/anonymous/").
      IT('#').IT(name).IT("'/>\r\n" ).
      IT("<input>").IT("<soap:body use='literal'/>" ).IT("</input>\r\n" ).
      IT("<output>").IT("<soap:body use='literal'/>" ).IT("</output>\r\n" ).
      IT("</operation>\r\n" ).
      IT("</binding>\r\n" );
  }

  private void WriteMessage(SqlTextBuilder builder,string name,string element) {
    builder.IT("<message name='").IT(name).IT("'>\r\n" ).
      IT("<part name='parameters' element='").IT(element).IT("'/>\r\n" ).
      IT("</message>\r\n");
  }

  private void WritePortType( SqlTextBuilder builder,string name,string inputMessage, string outputMessage) {
    builder.IT("<portType name='").IT(name).IT("PortType'>\r\n" ).
      IT("<operation name='").IT(name).IT("'>\r\n" ).
      IT("<input message='" ).IT("tns").IT(':').IT(inputMessage).IT("'/>\r\n").
      IT("<output message='" ).IT("tns").IT(':').IT(outputMessage).IT("'/>\r\n" ).
      IT("</operation>\r\n" ).
      IT("</portType>\r\n" );
  }

  private void WriteSchema(SqlTextBuilder builder, string requestName, string responseName, ObjectList inputs, ObjectList outputs , EntityReader row) {
    bool skipMissing = HasMultipleAttributes( row);
    builder.IT("<schema targetNamespace='" ).
      IT("http://www.ops.example/ns?Ops/v2/anonymous/" ).
      IT("' " ).IT( 
      "" ).IT(
              "http://www.w3.org/2001/XMLSchema" ).
      IT("' " ).IT( 
      "elementFormDefault='qualified'>\r\n");

    // Any output column whose D is "*" switches the schema to the generic Attr/Name/Value item
    // types in place of a per-column item type.
    bool wildcard = false;
    for (int index = 0; index < outputs.GetCount(); index ++ ) {
      ColumnInfo2 column = (ColumnInfo2) outputs.GetItemAt( index );
      if ( column.D.Equals( "*" )) {
        wildcard = true;
      }
    }
    if ( wildcard ) {
      builder.IT("<complexType name='MIRORELAttr'>\r\n" ).
        IT("<sequence>\r\n" ).
        IT("<element name='Name' type='string' />\r\n" ).
        IT("<element name='Value' type='string' minOccurs='0' " ).IT( 
        "maxOccurs='unbounded' />\r\n" ).
        IT("</sequence>\r\n" ).
        IT("</complexType>\r\n" ).
        IT("<complexType name='MIRORELItem'>\r\n" ).
        IT("<sequence>\r\n" ).
        IT("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n" ).
        IT("</sequence>\r\n" ).
        IT("</complexType>\r\n" );
    } else {
      builder.IT("<complexType name='" + responseName + "Item'>\r\n" ).
        IT("<sequence>\r\n" );
      for (int index = 0; index < outputs.GetCount(); index ++ ) {
        ColumnInfo2 column = (ColumnInfo2) outputs.GetItemAt( index );
        string name = column.D;
        // A failing row.v lookup counts as 0, so with skipMissing set, such a column is left out
        // of the schema.
        int count = 0;
        try {
          count = row.v( name );
        } catch ( System.Exception ) {}
        if ( skipMissing && count <= 0 ) {
          continue;
        }
        string maxOccurs = "1";
        // A '#' after the first character marks a repeating column: the last character is cut off
        // and maxOccurs becomes unbounded, so "tag#" gives element tag with maxOccurs='unbounded'.
        if ( name.IndexOf( '#' ) > 0 ) {
          name = StringUtil3.x( name, 0, name.Length - 1 );
          maxOccurs = "unbounded";
        }
        builder.IT("<element name='" + name + "' type='" + GetTypeName( column ) +		"' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n" );
      }                   
      builder.IT("</sequence>\r\n" ).IT("</complexType>\r\n" );
    }

    builder.IT("<element name='").IT(requestName).IT("'>\r\n" ).
      IT("<complexType><sequence>\r\n" );
    // Input columns get the same skipping and '#' handling as output columns, and are written
    // inside the request element.
    for (int index = 0; index < inputs.GetCount(); index ++ ) {
      ColumnInfo2 column = (ColumnInfo2) inputs.GetItemAt( index );
      string name = column.D;
      int count = 0;
      try {
        count = row.v( name );
      } catch ( System.Exception ) {}
      if ( skipMissing && count <= 0 ) {
        continue;
      }
      string maxOccurs= "1";
      if ( name.IndexOf( '#' ) > 0 ) {
        name = StringUtil3.x( name, 0, name.Length - 1 );
        maxOccurs = "unbounded";
      }
      builder.IT("<element name='" + name + "' type='" + GetTypeName( column ) +		"' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n" );
    }                   
    builder.IT("</sequence></complexType>\r\n" ).IT("</element>\r\n").
      IT("<complexType name='").IT(responseName).
      IT("'><sequence>\r\n");
    // The response type is a sequence of zero or more Item elements, typed by the wildcard or
    // per-column item type chosen above.
    if ( wildcard ) {
      builder.IT("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>");
    } else {
      builder.IT("<element name='Item' type='tns:" + responseName +
           "Item' minOccurs='0' maxOccurs='unbounded'/>");
    }
    builder.IT("</sequence></complexType>\r\n" ).
      IT("<element name='").IT(responseName).IT("' type='tns:").IT(responseName).
      IT("' />\r\n" ).
      IT("</schema>\r\n");                  
  }

  /// <summary>
  /// The service, port and binding names all derive from name, so "Orders" gives OrdersService,
  /// OrdersPort and OrdersBinding.
  /// </summary>
  private void WriteService(SqlTextBuilder builder, string name, string documentation, string location) {
    builder.IT("<service name='" ).IT(name).IT("Service'>\r\n" ).
      IT("<documentation>" ).
      IT(documentation).
      IT("</documentation>\r\n" ).
      IT("<port name='").IT(name).IT("Port' binding='").
      IT("tns").IT(':').IT(name).IT("Binding'>\r\n" ).
      IT("<soap:address location='" ).
      IT(location).
      IT("'/>\r\n" ).
      IT("</port>\r\n" ).
      IT("</service>\r\n" );
  }

  private string GetTypeName(ColumnInfo2 column) {
    string type;
    // Columns whose l passes StringHelper2.j are typed as string; otherwise l is used as the
    // schema type name as it stands.
    if ( StringHelper2.j( column.l )) {
      type = "string";
    } else {
      type = column.l;
    }
    return type;
  }
}
}

/*
 * Produces a WSDL document for one document/literal SOAP operation and supplies the service name
 * that SoapResponseWriter also uses for its response element. GenerateWsdl derives operation,
 * request and response names from GetServiceName and appends, in order, the schema types, two
 * messages, the port type, the binding and the service to one TextBuilder. The schema depends on
 * the entity's two column lists and on a sample item: a * column switches the response item to a
 * generic Attr type, and the sample decides which columns are declared.
 */
using System;
using System.Runtime.CompilerServices;

using SqlFunctions;


namespace SqlFunctions
{
	internal sealed class WsdlGenerator
	{
		/// <summary> Get the operation name
		/// </summary>
		/// <returns>operation name
		/// </returns>
		internal static System.String GetServiceName()
		{
			if (NullProviderFactory.Create() != null)
			{
				IConfigReader con = NullProviderFactory.Create().v();
				try
				{
					// The name is what MelmeTroUtils.GetResolvedFileName returns for the
					// configured section's absolute path, cut before its first dot, e.g.
					// orders.svc gives orders; a dot at position 0 leaves the name whole.
					UriParts url = new UriParts(con.GetSection());
					System.String a = MelmeTroUtils.GetResolvedFileName(url.GetAbsolutePath());
					System.Int32 idot = a.IndexOf('.');
					if (idot > 0)
						a = StringSlicer.g(a, 0, idot);
					return a;
				}
				catch (System.Exception)
				{
				}
			}
			// Reached when there is no provider or any step above throws.
			return "MIRORELCall";
		}
		
		/// <param name="bp"></param>
		/// <param name="rd"></param>
		public System.String GenerateWsdl(EntityDefinition bp, MirorelItem rd)
		{
			// The binding URL is the current request URL; the service address appends ?@soap= to
			// it.
			System.String binding = GetBindingUrl();
			System.String nsuri = "http://www.melmetro.com/ns?MirorelOps/v2/anonymous/";
			System.String oper = GetServiceName();
			System.String req = oper;
			// Must match the element name SoapResponseWriter writes, service name plus Response.
			System.String resp = oper + "Response"; //$NON-NLS-0$
			TextBuilder sb = new TextBuilder();
			sb.uS("<definitions name='MelmeTro' ").uS("targetNamespace='").uS(nsuri).uS("' ").uS("").uS(nsuri).uS("' ").uS("").uS("http://schemas.xmlsoap.org/wsdl/soap/").uS("' ").uS("").uS("http://schemas.xmlsoap.org/wsdl/").uS("'>\r\n"); //$NON-NLS-0$ //$NON-NLS-1$
			//<types>
			sb.uS("<types>\r\n"); //$NON-NLS-0$
			
			// Entries of bp.a become children of the request element and entries of bp.bnr become
			// response columns, both filtered against the sample item rd.
			WriteTypes(sb, req, resp, bp.a, bp.bnr, rd);
			
			sb.uS("</types>\r\n"); //$NON-NLS-0$
			
			// Message names soapReq and soapResp must match the names passed to WritePortType.
			WriteMessage(sb, "soapReq", "tns:" + req); //$NON-NLS-0$ //$NON-NLS-1$
			WriteMessage(sb, "soapResp", "tns:" + resp); //$NON-NLS-0$ //$NON-NLS-1$
			
			WritePortType(sb, oper, "soapReq", "soapResp"); //$NON-NLS-0$ //$NON-NLS-1$
			WriteBinding(sb, oper);
			// bp.C is placed in the service's documentation element.
			WriteService(sb, oper, bp.C, binding + "?@soap="); //$NON-NLS-0$
			
			sb.uS("</definitions>"); //$NON-NLS-0$
			System.String str = sb.ToString();
			return str;
		}
		
		private System.String GetBindingUrl()
		{
			System.String returnString = MelmeTroUtils.GetCurrentRequestUrl();
			return returnString;
		}
		
		/// <param name="rd"></param>
		private bool HasMultipleAttributes(MirorelItem rd)
		{
			// More than one resolved entry in the sample item turns on choice mode, in which
			// columns absent from the sample are left out.
			bool returnBoolean = rd.ResolveValues("*").GetCount() > 1;
			return returnBoolean;
		}
		
		/// <param name="wsdlsb"></param>
		/// <param name="oper"></param>
		private void  WriteBinding(TextBuilder wsdlsb, System.String oper)
		{
			// The binding is named oper plus Binding and points at oper plus PortType;
			// WriteService refers to the same binding name, so these names must change together.
			// The soapAction is the namespace, then #, then the operation name.
			wsdlsb.uS("<binding name='").uS(oper).uS("Binding' ").uS("type='").uS("tns").uS(':').uS(oper).uS("PortType'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$
            .uS("<soap:binding transport='").uS("http://schemas.xmlsoap.org/soap/http").uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<operation name='").uS(oper).uS("'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<soap:operation style='document' soapAction='").uS("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").uS('#').uS(oper).uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<input>").uS("<soap:body use='literal'/>").uS("</input>\r\n") //$NON-NLS-0$ //$NON-NLS-1$ //$NON-NLS-2$
            .uS("<output>").uS("<soap:body use='literal'/>").uS("</output>\r\n") //$NON-NLS-0$ //$NON-NLS-1$ //$NON-NLS-2$
            .uS("</operation>\r\n") //$NON-NLS-0$
            .uS("</binding>\r\n"); //$NON-NLS-0$
		}
		
		/// <param name="wsdlsb"></param>
		/// <param name="req"></param>
		/// <param name="elem"></param>
		private void  WriteMessage(TextBuilder wsdlsb, System.String req, System.String elem)
		{
			wsdlsb.uS("<message name='").uS(req).uS("'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<part name='parameters' element='").uS(elem).uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("</message>\r\n"); //$NON-NLS-0$
		}
		
		/// <param name="wsdlsb"></param>
		/// <param name="oper"></param>
		/// <param name="req"></param>
		/// <param name="resp"></param>
		private void  WritePortType(TextBuilder wsdlsb, System.String oper, System.String req, System.String resp)
		{
			wsdlsb.uS("<portType name='").uS(oper).uS("PortType'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<operation name='").uS(oper).uS("'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<input message='").uS("tns").uS(':').uS(req).uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<output message='").uS("tns").uS(':').uS(resp).uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("</operation>\r\n") //$NON-NLS-0$
            .uS("</portType>\r\n"); //$NON-NLS-0$
		}
		
		/// <param name="wsdlsb"></param>
		/// <param name="req"></param>
		/// <param name="resp"></param>
		/// <param name="capt"></param>
		/// <param name="resa"></param>
		/// <param name="rd"></param>
		private void  WriteTypes(TextBuilder wsdlsb, System.String req, System.String resp, ObjectList capt, ObjectList resa, MirorelItem rd)
		{
			// Computed once and applied to both the response columns and the request element
			// children.
			bool useChoice = this.HasMultipleAttributes(rd);
			
			wsdlsb.uS("<schema targetNamespace='").uS("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").uS("' ").uS("").uS("http://www.w3.org/2001/XMLSchema").uS("' ").uS("elementFormDefault='qualified'>\r\n"); //$NON-NLS-0$ //$NON-NLS-1$
			
			bool anys = false;
			// Any column whose separator is exactly * sets anys, wherever it sits in the list.
			for(int i=0; i<resa.GetCount(); ++i)
			{
				TemplateOptions p = (TemplateOptions) resa.GetItem(i);
				if (p.separator.Equals("*"))
				{
					anys = true;
				}
			}
			if (anys)
			{
				// Generic types: each Attr holds one Name and zero or more Value strings, the same
				// shape SoapResponseWriter emits for * columns.
				wsdlsb.uS("<complexType name='MIRORELAttr'>\r\n") //$NON-NLS-0$
                .uS("<sequence>\r\n") //$NON-NLS-0$
                .uS("<element name='Name' type='string' />\r\n") //$NON-NLS-0$
                .uS("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n") //$NON-NLS-0$
                .uS("</sequence>\r\n") //$NON-NLS-0$
                .uS("</complexType>\r\n") //$NON-NLS-0$
                .uS("<complexType name='MIRORELItem'>\r\n") //$NON-NLS-0$
                .uS("<sequence>\r\n") //$NON-NLS-0$
                .uS("<element name='Attr' type='tns:MIRORELAttr' ") //$NON-NLS-0$
                .uS("minOccurs='0' maxOccurs='unbounded' />\r\n") //$NON-NLS-0$
                .uS("</sequence>\r\n") //$NON-NLS-0$
                .uS("</complexType>\r\n"); //$NON-NLS-0$
			}
			else
			{
				// Typed form: one element per response column, in list order, inside a complex
				// type named resp plus Item.
				wsdlsb.uS("<complexType name='" + resp + "Item'>\r\n") //$NON-NLS-1$ //$NON-NLS-2$
				.uS("<sequence>\r\n"); //$NON-NLS-0$
				
				for (int i = 0; i < resa.GetCount(); ++i)
				{
					TemplateOptions g = (TemplateOptions) resa.GetItem(i);
					System.String n = g.separator;
					System.Int32 rcount = 0;
					
					try
					{
						// If CountAttr throws, rcount stays 0, which drops the column only in
						// choice mode.
						rcount = rd.CountAttr(n);
					}
					catch (System.Exception)
					{
					}
					
					// Outside choice mode every column is declared; in choice mode only columns
					// with at least one value in the sample.
					if (!useChoice || rcount > 0)
					{
						string ocur;
						ocur = "1";
						// When # occurs after the first character, the last character is removed
						// and the element may repeat, e.g. tag# gives tag with maxOccurs
						// unbounded; otherwise maxOccurs is 1, and minOccurs is always 0.
						if (n.IndexOf('#') > 0)
						{
							n = StringSlicer.g(n, 0, n.Length - 1);
							ocur = "unbounded";
						}
						wsdlsb.uS("<element name='" + n + "' type='" + this.GetXsdType(g) + "' " + "minOccurs='0' maxOccurs='"+ocur+"' />\r\n");
					}
				}
				
				wsdlsb.uS("</sequence>\r\n") //$NON-NLS-0$
            		.uS("</complexType>\r\n"); //$NON-NLS-0$
			}
			
			wsdlsb.uS("<element name='").uS(req).uS("'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<complexType><sequence>\r\n"); //$NON-NLS-0$
			
			// Request children follow the same counting and # rules but come from capt and are
			// written whether or not anys is set.
			for (int i = 0; i < capt.GetCount(); ++i)
			{
				TemplateOptions g = (TemplateOptions) capt.GetItem(i);
				System.String n = g.separator;
				System.Int32 rcount = 0;
				
				try
				{
					rcount = rd.CountAttr(n);
				}
				catch (System.Exception)
				{
				}
				
				if (!useChoice || rcount > 0)
				{
					string ocur = "1";
					if (n.IndexOf('#') > 0)
					{
						n = StringSlicer.g(n, 0, n.Length - 1);
						ocur = "unbounded";
					}
					wsdlsb.uS("<element name='" + n + "' type='" + this.GetXsdType(g) + "' " + "minOccurs='0' maxOccurs='"+ocur+"' />\r\n");
				}
			}
			
			wsdlsb.uS("</sequence></complexType>\r\n") //$NON-NLS-0$
			.uS("</element>\r\n") //$NON-NLS-0$
			.uS("<complexType name='").uS(resp).uS("'><sequence>\r\n"); //$NON-NLS-0$ //$NON-NLS-1$
			
			// The response type holds zero or more Item elements of the generic or typed item
			// type, and the top-level element named resp uses that type.
			if (anys)
			{
				wsdlsb.uS("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>"); //$NON-NLS-0$
			}
			else
			{
				wsdlsb.uS("<element name='Item' type='tns:" + resp + "Item' minOccurs='0' maxOccurs='unbounded'/>"); //$NON-NLS-2$ //$NON-NLS-1$ //$NON-NLS-0$
			}
			
			wsdlsb.uS("</sequence></complexType>\r\n") //$NON-NLS-0$
			.uS("<element name='").uS(resp).uS("' type='tns:").uS(resp).uS("' />\r\n") //$NON-NLS-0$ //$NON-NLS-1$ //$NON-NLS-2$
			.uS("</schema>\r\n"); //$NON-NLS-0$
		}
		
		/// <param name="wsdlsb"></param>
		/// <param name="oper"></param>
		/// <param name="doc"></param>
		/// <param name="inurl"></param>
		private void  WriteService(TextBuilder wsdlsb, System.String oper, System.String doc, System.String inurl)
		{
			// Port and binding names reuse oper, matching WriteBinding, and the address is the URL
			// passed in.
			wsdlsb.uS("<service name='").uS(oper).uS("Service'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<documentation>").uS(doc).uS("</documentation>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("<port name='").uS(oper).uS("Port' binding='").uS("tns").uS(':').uS(oper).uS("Binding'>\r\n") //$NON-NLS-0$ //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$ //$NON-NLS-4$ //$NON-NLS-5$
            .uS("<soap:address location='").uS(inurl).uS("'/>\r\n") //$NON-NLS-0$ //$NON-NLS-1$
            .uS("</port>\r\n") //$NON-NLS-0$
            .uS("</service>\r\n"); //$NON-NLS-0$
		}
		
		/// <param name="colm"></param>
		private System.String GetXsdType(TemplateOptions colm)
		{
			/*
			* For the given column, defining the XSD Type
			*/
			System.String returnDatatype;
			// The column's name field serves as the XSD type; when MelmeTroUtils.IsEmpty reports
			// it empty, string is used.
			if (MelmeTroUtils.IsEmpty(colm.name))
			{
				returnDatatype = "string"; //$NON-NLS-0$
			}
			else
			{
				returnDatatype = colm.name;
			}
			return returnDatatype;
		}
	}
}

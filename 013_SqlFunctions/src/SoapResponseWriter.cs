/*
 * Builds a SOAP response from event-listener callbacks and writes it to the request's output
 * stream. HandleChange stores a duplicate of each item, OnData records an error, and OnFinish
 * chooses the entity definition that shapes each item's output. OnStart then writes the whole
 * envelope into one TextBuilder, holding either an operation response with one Item per stored
 * item or a SOAP fault, and sends it UTF-8 encoded. Items are written only after OnFinish has set
 * the entity, because WriteItem reads it.
 */
using System;
using System.Runtime.CompilerServices;

using SqlFunctions;


namespace SqlFunctions
{
	/// <summary>
	/// This class is used to create a SOAP response to the given request
	/// </summary>
	internal sealed class SoapResponseWriter : Mid, IEventListener
	{
		/// <summary>
		/// Items received by HandleChange, written by OnStart in arrival order.
		/// </summary>
		private ObjectList items = new ObjectList();
		private TextBuilder builder = new TextBuilder();
		private AttributeWriter attributeWriter = new AttributeWriter();
		private PropertyMap properties = new PropertyMap();
		/// <summary>
		/// Set by OnFinish; its bnr list decides whether WriteItem emits generic Attr elements or
		/// named column elements.
		/// </summary>
		private EntityDefinition entity = null;
		/// <summary>
		/// When non-null, OnStart writes a fault instead of the items.
		/// </summary>
		private DetailedException error = null;
		/// <summary>
		/// Taken from the request context by OnFinish if still unset; its _opname attribute selects
		/// the entity on the fallback path.
		/// </summary>
		public MirorelItem RequestItem = null;

		/// <summary> Constructor
		/// </summary>
		public SoapResponseWriter()
		{
		}

		/// <param name="opName"></param>
		private void  WriteOperationStart(string opName)
		{
			builder.uS('<').uS(opName).uS("").uS("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").uS("'>");
		}
		
		/// <param name="req"></param>
		private void  WriteEnvelopeStart(RequestContext req)
		{
			builder.uS("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			builder.uS("<soap:Envelope xmlns:soap='").uS("http://schemas.xmlsoap.org/soap/envelope/").uS("'>").uS("<soap:Body>");
		}
		
		/// <param name="opName"></param>
		private void  WriteOperationEnd(string opName)
		{
			builder.uS("</").uS(opName).uS(">");
		}
		
		private void  WriteEnvelopeEnd()
		{
			builder.uS("</soap:Body></soap:Envelope>");
		}
		
		/// <param name="req"></param>
		/// <param name="r"></param>
		public void  HandleChange(RequestContext req, MirorelItem r)
		{
			// The stored item is the result of MirorelItem.Duplicate, not the passed reference.
			MirorelItem c = MirorelItem.Duplicate(r, false);
			this.items.Add(c);
		}
		
		public void  OnStart(RequestContext req)
		{
			// Envelope start and end are written on both the success and fault paths, so the body
			// is always enclosed.
			WriteEnvelopeStart(req);
			if ((object)this.error == null)
			{
				// The response element is the service name plus Response, e.g. Orders gives
				// OrdersResponse, which matches the element WsdlGenerator declares.
				System.String opName = SqlFunctions.WsdlGenerator.GetServiceName() + "Response";
				WriteOperationStart(opName);
				for (int i = 0; i < this.items.GetCount(); i++)
				{
					MirorelItem r = (MirorelItem) this.items.GetItem(i);
					WriteItem(r);
				}
				WriteOperationEnd(opName);
			}
			else
			{
				WriteFault();
			}
			WriteEnvelopeEnd();
			WriteResponse(req);
		}
		
		/// <param name="req"></param>
		private void  WriteResponse(RequestContext req)
		{
			try
			{
				// The whole buffer is encoded at once; when the request has no output stream the
				// text is built but nothing is sent.
				System.Byte[] bytes = Utf8Encoder.xt(builder.ToString());
				StreamWrapper sout = req.a;
				if (null != sout)
				{
					sout.Write(bytes);
					sout.Flush();
				}
			}
			catch (System.Exception ev)
			{
				// Any failure while encoding, writing or flushing is rethrown as a
				// DetailedException that includes the formatted cause.
				throw new DetailedException("mirorel:soap_repsonse", "Unable to write SOAP to the response." + "The write failed because of the following error." + ExceptionFormatter.L(ev)); //$NON-NLS-0$ //$NON-NLS-1$
			}
		}
		
		/// <param name="ex"></param>
		public void  OnData(RequestContext p, DetailedException ex)
		{
			this.error = ex;
		}
		
		/// <param name="r"></param>
		private void  WriteItem(MirorelItem r)
		{
			builder.uS("<Item>");
			
			// Each returned entry is used as an attribute key; sorting puts the Attr elements in
			// ascending key order.
			ObjectList arg = r.ResolveValues("*");
			
			if (arg.GetCount() > 0)
			{
				arg.Sort();
			}
			
			// Generic form applies when the entity has no column list or exactly one column whose
			// separator is *; each key becomes an Attr with its Name and one Value per occurrence.
			if (null == entity.bnr || (entity.bnr.GetCount() == 1 && ((TemplateOptions) entity.bnr.GetItem(0)).separator.Equals("*")))
			{
				for (int j = 0; j < arg.GetCount(); j++)
				{
					builder.uS("<Attr>").uS("<Name");
					
					string k = (string) arg.GetItem(j);
					
					int hj = k.IndexOf(':');
					// A prefix before a colon, e.g. dc in dc:title, gets an xmlns declaration on
					// Name, taken from the item's extra attribute for that prefix or a fixed
					// fallback namespace; a leading colon gives no prefix.
					if (hj > 0)
					{
						System.String axs, ahk;
						axs = StringSlicer.g(k, 0, hj);
						ahk = r.GetExtraAttr(axs);
						if (null == ahk)
						{
							ahk = "http://backend.userland.com/rss2";
						}
						builder.uS(" xmlns:").uS(axs).uS("='").uS(ahk).uS("'");
					}
					builder.uS(">").uS(k).uS("</Name>");
					
					// Occurrences are indexed from 1 up to CountAttr inclusive, and each value is
					// XML-escaped.
					for (int n = 1; n <= r.CountAttr(k); n++)
					{
						string ai = MelmeTroUtils.XmlEscape(r.GetAttrIndexed(k, n));
						builder.uS("<Value>").uS(ai).uS("</Value>");
					}
					
					builder.uS("</Attr>");
				}
			}
			else
			{
				for (int j = 0; j < entity.bnr.GetCount(); j++)
				{
					TemplateOptions d1 = (TemplateOptions) entity.bnr.GetItem(j);
					string aiq;
					// The tag is the column key, or its separator when the key is null or empty; a
					// trailing # is dropped, e.g. tag# gives tag, and values are looked up by the
					// lowercased tag.
					aiq = d1.key;
					if (string.ReferenceEquals(aiq, null) || aiq.Length == 0)
					{
						aiq = d1.separator;
					}
					
					if (aiq.EndsWith("#"))
					{
						aiq = StringSlicer.g(aiq, 0, aiq.Length - 1);
					}
					
					for (int n = 1; n <= r.CountAttr(aiq.ToLower()); n++)
					{
						string ai = MelmeTroUtils.XmlEscape(r.GetAttrIndexed(aiq.ToLower(), n));
						builder.uS("<").uS(aiq).uS(">").uS(ai).uS("</").uS(aiq).uS(">");
					}
				}
			}
			builder.uS("</Item>");
		}
		
		
		private void  WriteFault()
		{
			System.String c = "soap:Server";
			// The fault code is soap:Client only for an error context of soap:Client or Client;
			// any other context gives soap:Server.
			if (MelmeTroUtils.EqualsOrBothNull("soap:Client", error.GetContext()) || MelmeTroUtils.EqualsOrBothNull("Client", error.GetContext())) //$NON-NLS-0$
			{
				c = "soap:Client";
			}
			builder.uS("<soap:Fault>").uS("<faultcode>").uS(c).uS("</faultcode>").uS("<faultstring>").uS(MelmeTroUtils.XmlEscape(ExceptionFormatter.L(error))).uS("</faultstring>").uS("<detail>").uS(MelmeTroUtils.XmlEscape(error.ToString())).uS("</detail>").uS("</soap:Fault>");
		}
		
		/// <param name="mr"></param>
		public void  OnFinish(RequestContext mr)
		{
			if (null == this.RequestItem)
			{
				this.RequestItem = mr.PeekItem();
			}
			
			// When mr.bol.g.V() is positive, the object from mr.bol.g.r() is cast to ScriptNode2
			// and, if non-null, supplies the entity via GetInfo; otherwise the entity comes from
			// mr.bol.q.p using the _opname attribute and stays unchanged when that attribute is
			// missing.
			if (mr.bol.g.V() > 0)
			{
				object jj =  mr.bol.g.r();
				ScriptNode2 bii = (ScriptNode2) jj;
				
				if (bii != null)
				{
					entity = bii.GetInfo();
				}
			}
			else
			{
				string opName = RequestItem.TryGetAttr("_opname", false); //$NON-NLS-0$
				if (null != opName)
				{
					entity = (EntityDefinition) mr.bol.q.p(opName);
				}
			}
		}
	}
}

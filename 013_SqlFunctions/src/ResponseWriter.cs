using System;
using System.IO;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// This is the 'RAW' response object.  
	/// It is used when output is not well understood.
	/// The output is simply dumped straight from
	/// the item to the response stream, with no translation.
	/// </summary>
	internal sealed class ResponseWriter : IResponseHandler, IEventListener
	{
		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="context">The context in which this transformation is taking place.</param>
		/// <param name="output">The output item that is being updated.</param>
		public void HandleChange(RequestContext context, MirorelItem output)
		{
		}

		/// <summary>
		/// Writes the raw data to the response stream.
		/// </summary>
		/// <param name="context">The context in which this transformation is taking place.</param>
		public void OnStart(RequestContext context)
		{
			byte[] blobvalue = context.Flags.RawData;
			try
			{
				if(context.Stream != null && blobvalue != null)
				{
					context.Stream.Write(blobvalue);
					context.Stream.Flush();
				}
			}
			catch(System.IO.IOException ioe) 
			{ 
				throw new DetailedException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ExceptionFormatter.Format(ioe));
			}
		}

		/// <summary>
		/// Writes an exception to the response stream.
		/// </summary>
		/// <param name="context">The context in which this transformation is taking place.</param>
		/// <param name="rsie">The exception that will be written.</param>
		public void OnData(RequestContext context, DetailedException rsie)
		{
			try
			{
				if(context.Stream != null && rsie != null)
				{
					context.Stream.Write(Utf8Encoder.GetBytes("ERROR:" + ExceptionFormatter.Format(rsie)));
					context.Stream.Flush();
				}
			}
			catch(System.IO.IOException ioe) 
			{ 
				throw new DetailedException("mirorel:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ExceptionFormatter.Format(ioe));
			}
		}

		/// <summary>
		/// Do nothing.
		/// </summary>
		/// <param name="context">The context in which this transformation is taking place.</param>
		public void OnFinish(RequestContext context)
		{
		}
	}
}

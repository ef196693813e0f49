/*
 * IMetaProvider that supports no operations: its constructor, Attach and Release each throw a
 * DetailedException reporting the feature is not supported in this edition.
 */
using System;
using System.Runtime.CompilerServices;

using SqlFunctions;


namespace SqlFunctions
{
	internal sealed class RichTemplate : IMetaProvider
	{
		public RichTemplate(System.String mp, System.String op)
		{
			throw new DetailedException("mirorel:rich_template", "Not supported in this edition."); //$NON-NLS-2$ //$NON-NLS-1$
		}
		
		/// <summary>
		/// There is no metadata to supply, so callers always receive null.
		/// </summary>
		public ScriptNode2 GetMeta()
		{
			ScriptNode2 bmy = null;
			return bmy;
		}
		
		/// <param name="reqc"></param>
		public void  Attach(RequestContext reqc)
		{
			throw new DetailedException("mirorel:rich_template", "Not supported in this edition."); //$NON-NLS-2$ //$NON-NLS-1$
		}
		
		public void  Release()
		{
			throw new DetailedException("mirorel:rich_template", "Not supported in this edition."); //$NON-NLS-2$ //$NON-NLS-1$
		}
	}
}

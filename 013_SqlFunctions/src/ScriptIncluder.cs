/*
 * Wraps a compiled script found by a class name that CodeBuilder derives from the script path.
 * Load must run before GetMeta or Attach, which only forward to the loaded provider;
 * ResourceOperation.EnsureLoaded calls Load on first use. Apply resolves the script path against a
 * base directory and records the path and its directory on the provider's meta.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ScriptIncluder : IMetaProvider
	{
		private string scriptPath;
		private string basePath;
		private string className;
		private IMetaProvider inner		= null;
		public ScriptIncluder(string scriptPath, string basePath)
		{
			this.scriptPath		= scriptPath;
			this.basePath		= basePath;
			this.className		= CodeBuilder.ToClassPath(scriptPath) + "." + CodeBuilder.GetClassName(scriptPath);
		}
		public bool IsLoaded()
		{
			bool loaded	= this.inner != null;
			return loaded;
		}
		public void Load(RequestContext context)
		{
			this.inner			= context.FindSerializer(this.className);
			ScriptIncluder.Apply(context, this.inner, this.basePath, this.scriptPath);
		}
		public ScriptNode2 GetMeta()
		{
			ScriptNode2 meta	= this.inner.GetMeta();
			return meta;
		}
		public void Attach(RequestContext context)
		{
			this.inner.Attach(context);
		}
		public static void Apply(RequestContext context, IMetaProvider provider, string directory, string path)
		{
			try
			{
					path			= MelmeTroUtils.NormalizeSlashes(MelmeTroUtils.ResolvePathWithBase(context, directory, path));
					int slash		= path.LastIndexOf('/');
					
					// A slash at index 0 or no slash at all gives an empty directory. For example,
					// "a/b.mirorel" gives the directory "a".
					if (slash > 0){directory	= StringSlicer.Slice(path, 0, slash);}
					else{directory		= "";}
			}
			catch (Exception)
			{
			}
			
			// When resolving throws, the exception is dropped and the meta gets the directory and
			// path as they were passed in.
			provider.GetMeta().SetPendingName(directory);
			provider.GetMeta().SetScriptPath(path);
		}
	}
}

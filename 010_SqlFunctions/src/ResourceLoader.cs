using System;

namespace SqlFunctions
{
    /// <summary>
    /// A wrapper class for a compiled script, keeping the compiled form at runtime
    /// </summary>
    internal sealed class ResourceLoader : IValueHolder
    {
        private string className;
        private string sourceName;
        private string directory;
        private IValueHolder compiled = null;

        /// <summary>
        /// Create an instance
        /// </summary>
        /// <param name="sourceName">name of the code</param>
        /// <param name="directory">directory of the code</param>
        public ResourceLoader(string sourceName, string directory)
        {
            this.sourceName = sourceName;
            this.directory = directory;
            // The class name comes from the source name, using the same rule that
            // ResourceStatement checks before choosing this loader.
            className = CodeBuilder.ToClassPath(sourceName) + "." + CodeBuilder.GetClassName(sourceName);
        }

        /// <summary>
        /// Whether the compiled instance is loaded
        /// </summary>
        public bool IsLoaded()
        {
            bool value = (compiled != null);
            return value;
        }

        /// <summary>
        /// Initialize the compiled instance
        /// </summary>
        /// <param name="context">transform</param>
        public void Load(RequestContext context)
        {
            // The compiled instance comes from the context by class name. Its source path and
            // target are refreshed on every load.
            compiled = context.ei(this.className);
	   LoadSource(context, compiled, directory, sourceName);
        }

        public ScriptElement GetRunInfo()
        {
            ScriptElement info = compiled.GetRunInfo();
            return info;
        }

        /// <summary>
        /// Performs the action given by this keyword
        /// </summary>
        /// <param name="context">transform</param>
        public void Run(RequestContext context)
        {
            compiled.Run(context);
        }

        /// <summary>
        /// Set the document base on to the code instances. Should be called everytime
        /// </summary>
        /// <param name="context">transform</param>
        /// <param name="holder">the compiled instance</param>
        /// <param name="directory">dir</param>
        /// <param name="file">file</param>
        public static void LoadSource(RequestContext context, IValueHolder holder, string directory, string file)
        {
			 // If path resolution fails, the given file and directory are kept as they are. For
			 // example, "a/b/c.mirorel" gives directory "a/b", and "c.mirorel" gives "".
			 try
			 {
	            file = TextUtil2.GN(TextUtil2.r(context, directory, file));
	            int index = file.LastIndexOf('/');
	            if (index > 0)
	            {
	                directory = StringUtil2.U(file, 0, index);
	            }
	            else
	            {
	                directory = "";
	            }
			}
			catch (Exception) {};
	    holder.GetRunInfo().SetTarget(directory);
	    holder.GetRunInfo().SetSourcePath(file);
	}
    }
}

/*
 * Looks up strings by name, first through an optional caller-set callback, then through a lazily
 * created shared resource manager, and formats them with any arguments; a missing string becomes
 * empty, never null.
 */
using System.Resources;

namespace PerCederberg.Grammatica.Parser.Resources
{
    internal sealed class SR
    {
        internal delegate string StringResourceCallback(string resourceName);

        private static SR loader;
        private ResourceManager resources;
        private static StringResourceCallback callback;

        private SR() {
            string rn = "Infragistics.WebUI.UltraWebCalcManager.UltraCalcEngine.Compiler.Grammatica";
            resources = new ResourceManager(rn, GetType().Assembly);
        }

        internal static StringResourceCallback ResourceCustomizer
        {
            get { return callback; }
            set { callback = value; }
        }

        /// <summary>
        /// Double-checked locking creates the single loader once, even when several threads ask for
        /// it at the same time.
        /// </summary>
        private static SR GetLoader() {
            if (loader == null) {
                lock (typeof(SR)) {
                    if (loader == null) {
                        loader = new SR();
                    }
                }
            }
            return loader;
        }

        public static string GetString(string name) {
            return GetString(name, null);
        }

        public static string GetString(string name, params object[] args) {
            string text = null;

            // Copying the callback to a local keeps the null check and the call on one delegate if
            // another thread resets it.
            SR.StringResourceCallback callback = SR.callback;
            if (callback != null) {
                text = callback(name);
            }
            if (text == null)
            {
                SR loader = GetLoader();
                if (loader != null) {
                    text = loader.resources.GetString(name, null);
                }
                if (text == null) {
                    text = string.Empty;
                }
            }
            // Text of two or fewer characters cannot hold a format item such as {0}; a format that
            // throws leaves the text unformatted.
            if ((args != null) && (args.Length > 0) && (text.Length > 2))
            {
                try {
                    text = string.Format(null, text, args);
                }
                catch { }
            }
            return text;
        }
    }
}

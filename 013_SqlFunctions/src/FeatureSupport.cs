/*
 * Answers configuration questions. IsDesktopServer checks whether the document configuration's
 * SERVER_SOFTWARE value begins with a desktop-server prefix. IsFeatureEnabled maps numeric feature
 * codes to on or off, and features 1 and 9 depend on that check in opposite ways.
 */
using System;

namespace SqlFunctions
{
	internal sealed class FeatureSupport
	{
		/// <summary>
		/// Returns false when NullProviderFactory.Create yields no document.
		/// </summary>
		internal static Boolean IsDesktopServer()
		{
		    bool result;
		    IDocumentModel document = NullProviderFactory.Create();
            if (document != null && document.GetConfig().B("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server"))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

        /// <summary>
        /// Codes 2 to 5, 7, 8, 10 and 12 are always on. Code 1 is on except on the desktop server,
        /// and code 9 is on only there. Any other code, such as 0, 6, 11 or a negative number, is
        /// off.
        /// </summary>
        internal static bool IsFeatureEnabled(int feature)
        {
            bool result = false;
            switch (feature)
            {
                case 1:
                    if (FeatureSupport.IsDesktopServer())
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 7:
                case 12:
                    result = true;
                    break;
                case 8:
                    result = true;
                    break;
                case 9:
                    if (FeatureSupport.IsDesktopServer())
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 10:
                    result = true;
                    break;
            }
            bool enabled = result;
            return enabled;
        }
	}
}

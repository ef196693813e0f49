/*
 * Holds three display flags: index and deferred loading on, hidden off.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class DisplayOptions
    {
        public bool UseIndex = true;


        public bool DeferLoad = true;


        public bool ShowHidden = false;
    }
}

namespace SqlFunctions {
    /* Holds a single on/off flag. */
    internal sealed class ToggleFlag {
        /* Methods. */
        /* Constructor. */
        public ToggleFlag() {
        }

        /* Fields. */
        public bool Enabled = false;
    }
}

namespace SqlFunctions
{
    internal sealed class FlagState
    {
        public bool Enabled = false;
    }
}

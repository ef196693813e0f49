/*
 * Collects page tokens in order until a reader takes them all at once.
 */
namespace SqlFunctions
{
    internal class PageTokenList : IFlushable
    {
        private ItemList<string> tokens = new ItemList<string>();

        public void AddToken(string token)
        {
            this.tokens.Add(token);
        }

        /// <summary>
        /// Returns the tokens as an array and clears the list, so each token is taken only once.
        /// </summary>
        public string[] TakeTokens()
        {
            string[] taken = this.tokens.ToArray();
            this.tokens.Clear();
            string[] result = taken;
            return result;
        }

        public void Flush()
        {
            this.tokens.Clear();
        }
    }
}

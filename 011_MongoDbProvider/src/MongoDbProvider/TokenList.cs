/*
 * Holds tokens that TakeTokens returns as an array from J() and clears in one step; ClearTokens
 * discards them.
 */
using System;

namespace MongoDbProvider
{
    using EvdeFen.Sql;

    class TokenList : IResettable
    {
        private ItemList<string> tokens = new ItemList<string>();

        public String[] TakeTokens()
        {
            String[] res = tokens.J();
            tokens.Clear();
            return res;
        }

        public void ClearTokens()
        {
            tokens.Clear();
        }
    }
}

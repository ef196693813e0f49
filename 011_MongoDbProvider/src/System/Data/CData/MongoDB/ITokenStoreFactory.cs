/*
 * Returns the token store for a given context string.
 */
namespace System.Data.CData.MongoDB
{
    using System;

    public interface ITokenStoreFactory
    {
        ITokenStore GetStore(String context);
    }
}

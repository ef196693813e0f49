/*
 * Reads and writes named string tokens, with locking per name whose wait is bounded in
 * milliseconds.
 */
namespace System.Data.CData.MongoDB
{
    using System;

    public interface ITokenStore
    {
        string ReadToken(string TokenName);
        void WriteToken(string TokenName, string Token);
        void AcquireLock(String TokenName, int MaxWaitMs);
        void ReleaseLock(String TokenName);
    }
}

/*
 * Declares a channel that combines public key, hash and key access with a BigInteger channel hash.
 */
using SqlFunctions;

namespace SqlFunctions
{
    /// <summary>
    /// IPublicKey and IHashable both declare GetHash, and IPublicKey and IKeyed both declare
    /// GetKey, so calling either through an IHashedChannel reference is ambiguous in C# and needs a
    /// cast to one base.
    /// </summary>
    internal interface IHashedChannel : IPublicKey, IHashable, IKeyed
    {
        BigInteger GetChannelHash();
    }
}

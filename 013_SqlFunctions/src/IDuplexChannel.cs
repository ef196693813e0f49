/*
 * Declares key, hash and channel contracts that return BigInteger values or byte hashes and
 * combine through interface inheritance into channel types.
 */
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Naming AsymmetricKey, IHashable and IKeyed again adds no members, because ISignedChannel
    /// already extends all three.
    /// </summary>
    internal interface IDuplexChannel : ISignedChannel, AsymmetricKey, IHashable, IKeyed
    {
        BigInteger OpenRead();

        BigInteger OpenWrite();

        BigInteger OpenAppend();

        BigInteger OpenReadWrite();

        BigInteger OpenShared();

        BigInteger OpenExclusive();
    }

    internal interface IKeyed
    {
        BigInteger GetKey();
    }

    internal interface IHashable
    {
        byte[] GetHash();
    }

    /// <summary>
    /// GetHash and GetKey repeat the IHashable and IKeyed signatures without inheriting those
    /// interfaces, so a type must list IPublicKey itself to be used as one.
    /// </summary>
    internal interface IPublicKey
    {
        byte[] GetHash();

        BigInteger GetKey();
    }

    internal interface IStreamProvider
    {
        IStreamSet GetStreams();
    }

    internal interface ISignedChannel : AsymmetricKey, IHashable, IKeyed
    {
        BigInteger GetSignature();
    }
}

/*
 * Gets and sets certificate properties: subject, key usage, flags, version, validity and an
 * extension wrapper. It also reports whether the certificate is an authority or signed, two
 * properties that have no setters.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface ICertificateBuilder
{
    void SetSubject(string str);

    string GetSubject();

    void SetKeyUsage(int intValue);

    int GetKeyUsage();

    void SetFlags(int intValue);

    int GetFlags();

    void SetVersion(int intValue);

    int GetVersion();

    void SetValid(bool groupAddr);

    bool IsValid();

    bool IsCertificateAuthority();

    bool IsSigned();

    void SetExtension(CertificateWrapper snoopVersion);

    CertificateWrapper GetExtension();
}

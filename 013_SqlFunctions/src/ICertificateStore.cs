/*
 * A certificate and key store. It builds EncryptionOptions from a name with bytes or text, looks
 * up strings and bytes by key, and imports certificates and entries from encoded text together
 * with many placement and encoding arguments. It also finds certificates by name, computes
 * fingerprints, signs data, and exposes an nint handle, an entry count and a Hashtable of
 * properties. Free and Release, which takes an nint, appear alongside GetHandle.
 */
using System;
using System.Collections;
using System.Net.Mime;
using nsoftware.Sys.Internal.Public;


using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions {
  internal interface ICertificateStore { 
    EncryptionOptions CreateOptions(string name, byte[] value);
    EncryptionOptions CreateOptions(string name, string value); 
    bool Contains(string key); 
    string GetString(string key);  
    /// <summary>
    /// Takes the same arguments as ImportEntry, plus a provider name at the end.
    /// </summary>
    void ImportCertificate(string certB64data, int length, int immutable, int isVolatile, Certificate location, EncryptionOptions options, AttributeList storeRef, string subject, int type, string encoding, string providerName);
    void SetNameBuilder(CertNameBuilder dn); 
    void SetName(String nextLabel);
    byte[] GetBytes(string key);
    string GetProperty(string name, string scope); 
    IKeyData GetKeyData(string certB64data, string subject);
    string ComputeFingerprint(string certB64data, byte[] subject);
    IKeyParameters GetKeyParameters(string tokenB64data, byte[] aead);
    void ImportEntry(string tokenB64data, int length, int immutable, int isVolatile, Certificate location, EncryptionOptions options, AttributeList storeRef, string subject, int type, string encoding);
    void AddEntry(string subject, string md, string fulltext, int pattern);
    void AddBinaryEntry(byte[] anchor, string subject, string md, int pattern);
    Certificate[] FindCertificates(string name);
    nint GetHandle();
    int GetCount();
    void SetState(int type, byte[] state, string text);
    void Free();
    void Release(nint root);
    string Sign(byte[] subject, long hmac, int i, int mask, string algorithm);
    Hashtable GetProperties();
  }
}

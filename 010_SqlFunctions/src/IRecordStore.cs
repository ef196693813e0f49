/*
 * Certificate-style store keyed by entry name. It offers content descriptors, certificates,
 * subjects, thumbprints, keys, signing, import and encoding, plus a raw IntPtr handle and an
 * untyped entry table.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
    internal interface IRecordStore
    {
        /// <summary>
        /// Configure takes the same ten arguments as Initialize, plus a trailing comment.
        /// </summary>
        void Configure(string name, int storeType, int keyType, int flags, ChainCertEntry certificate, ContentDescriptor descriptor, HeaderList headers, string password, int validity, string subject, string comment);

        void SetCertificateManager(CertificateManager manager);

        void SetStoreName(string name);

        ContentDescriptor GetDescriptor(string name);

        /// <summary>
        /// Descriptors can be created from raw bytes or from a string.
        /// </summary>
        ContentDescriptor CreateDescriptor(string name, byte[] content);

        ContentDescriptor CreateDescriptor(string name, string content);

        byte[] GetContent(string name);

        ChainCertEntry[] GetCertificates(string name);

        /// <summary>
        /// The handle is an unmanaged IntPtr, and its ownership is not expressed in these
        /// signatures.
        /// </summary>
        IntPtr GetHandle();

        int GetCount();

        string GetSubject(string name);

        bool Contains(string name);

        string GetThumbprint(string name);

        IPrivateKey GetPrivateKey(string name);

        string Sign(string name, byte[] data);

        AsymmetricKey GetPublicKey(string name, byte[] data);

        void Import(byte[] data, string name, string password, int flags);

        void Initialize(string name, int storeType, int keyType, int flags, ChainCertEntry certificate, ContentDescriptor descriptor, HeaderList headers, string password, int validity, string subject);

        void StoreEntry(int index, byte[] data, string name);

        void Close();

        void SetHandle(IntPtr handle);

        /// <summary>
        /// Encode works on a byte slice with int flags and a string format, and returns text.
        /// </summary>
        string Encode(byte[] buffer, int offset, int count, int flags, string format);

        /// <summary>
        /// Hashtable is non-generic, so keys and values come back as object and need casts.
        /// </summary>
        Hashtable GetEntries();
    }
}

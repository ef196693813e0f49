/*
 * Wraps raw license bytes as a License whose key is decoded from the whole array on each read;
 * after Dispose drops the bytes, the key reads as empty.
 */
using System;
using System.ComponentModel;

using System.Data.Common;

namespace SqlFunctions {
    internal sealed class EmbeddedLicense : License {
        public Byte[] LicenseData;
        public EmbeddedLicense(Byte[] data) { LicenseData = data; }
        public override String LicenseKey { get { return LicenseData == null ? "" : LicenseKeyCodec.DecodeString(LicenseData, 0, LicenseData.Length); } }
        public override void Dispose() { LicenseData = null; }
    }
}

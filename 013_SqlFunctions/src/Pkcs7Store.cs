/*
 * Loads the certificates of a PKCS7 SignedData blob, reading it from a file when the store type is
 * 11. PEM armour is removed first when the data starts with the begin marker. FindCertificate then
 * selects one loaded entry and copies its properties into a CertificateInfo.
 */
using System;

namespace SqlFunctions {
	/// <summary>
    /// Implements support for PKCS7 files.
	/// </summary>
	internal sealed class Pkcs7Store : CertificateStoreBase, ICertificateStore {
		protected internal Pkcs7Store() {
		}

		public override void Open(int storeType, byte[] data, string password) {
			// The file is read in 64 KiB chunks into a ByteBuffer until a read returns no bytes. A
			// missing file gives error 303 and any read failure gives error 305.
			if(storeType == 11) {
				FileHandle file = new FileHandle(Utf8Encoder.xU(data));
				if(!file.IsPresent()) throw new ExceptionFormatter(303, "Could not open file (" + file.GetFileName() + ").");
				ByteBuffer buffer = new ByteBuffer();
				byte[] chunk = new byte[65536];
				int count = 0;
				try {
					ChunkReader reader = new ChunkReader(file);
					while((count = reader.dG(chunk)) > 0) {
						buffer.h(chunk, 0, count);
					}
					reader.dP();
				} catch (Exception) {
					throw new ExceptionFormatter(305, "Could not read file (" + file.GetFileName() + ").");
                }
				data = buffer.x();
			}
            // Decode the data if it is in the PEM format (-----BEGIN PKCS7-----).
            byte[] beginMarker = Utf8Encoder.xQ("-----BEGIN PKCS7-----");
            byte[] endMarker = Utf8Encoder.xQ("-----END PKCS7-----");

            if( ByteBuffer.i(beginMarker, 0, data, 0, beginMarker.Length) ) {
                // Skip the first line.
                int start;
                for( start=beginMarker.Length ; start<data.Length && (data[start] == 13 || data[start] == 10) ; start++ );

                // Read the last line.
                int end = ByteBuffer.I(data, endMarker);
                if (end < 0) {
                    throw new ExceptionFormatter(0, "Cannot find '" + "-----END PKCS7-----" + "' in the P7B file.");
                }
                // The end index steps back over CR and LF bytes. For "-----BEGIN
                // PKCS7-----\r\nAAAA\r\n-----END PKCS7-----", start is 23, the end marker sits at
                // 29, end stops at 26, and the 4 bytes in between are decoded.
                for(end--;end >= 0 && (data[end] == 13 || data[end] == 10);end--);
                
                // Grab the data between the lines and convert its data from Base64.
                data = Utf8Encoder.U(Utf8Encoder.D(data, start, end - start + 1));
            }
            // Read the ASN1 data in.
            LoadCertificates(data);
        }

		private void LoadCertificates(byte[] data) {
            ContentInfo content = new ContentInfo();
			content.L(data);

			// Anything other than SignedData is rejected with error 271. Each certificate becomes
			// an entry whose LocalKeyId is B's string, and its FriendlyName stays empty.
			if(!(content.u.g is SignedData))
                throw new ExceptionFormatter(271, "Blob is not a correct PKCS7 structure.");
			SignedData signedData = (SignedData) content.u.g;
			for(int i=0;i<signedData.m.K();i++) {
				CertificateEntry entry = new CertificateEntry();
				entry.Certificate = (X509CertificateData) signedData.m.O(i);
				entry.LocalKeyId = CertificateStoreBase.B(entry.Certificate);
				W.Add(entry);
			}
		}

		public override CertificateInfo FindCertificate(string name, byte[] encoded) {
			CertificateEntry found = null;

			// "*" keeps the last entry, and an entry passing either Utf8Encoder.FW test always
			// replaces the choice. A case-insensitive substring hit counts only while nothing is
			// chosen yet. A Utf8Encoder.FU match against encoded is checked last, so it can
			// replace anything.
			for(int i=0;i<W.GetCount();i++) {
				CertificateEntry entry = (CertificateEntry) W.GetItem(i);
				string subject = CertificateStoreBase.B(entry.Certificate);
				if(name.Equals("*")) found = entry;
                else if (Utf8Encoder.FW(subject, name) || Utf8Encoder.FW(CertificateChainHelper.Rv(subject), CertificateChainHelper.Rv(name))) found = entry;
                else if(found == null && (subject.ToLower().IndexOf(name.ToLower()) > -1 ||
                    CertificateChainHelper.Rv(subject).ToLower().IndexOf(CertificateChainHelper.Rv(name.ToLower())) > -1)) found = entry;
                if(Utf8Encoder.FU(encoded, g(entry.Certificate))) found = entry;
            }

            // For a match, every field is filled from that certificate, with the MD5, SHA1 and
            // SHA256 thumbprints computed over the same encoded bytes. With no match, error 272 is
            // thrown before crg or cri change.
            CertificateInfo info = new CertificateInfo();
			if(found != null) {
				crg = CertificateStoreBase.B(found.Certificate);
				byte[] certificateBytes = g(found.Certificate);

				info.SetEncoded(certificateBytes);
				info.SetIssuer(O(found.Certificate));
				info.SetSerialNumber(L(found.Certificate));
				info.SetExtensions(c(found.Certificate));
				info.SetNotBefore(e(found.Certificate));
				info.SetLocalKeyId(found.LocalKeyId);
				info.SetPublicKeyAlgorithm(this.h(found.Certificate));
				info.SetKeySize(K(found.Certificate));
				info.SetUsage(this.t(found.Certificate));
				info.SetThumbprint(this.p(found.Certificate));
				info.SetSubject(crg);
				info.SetMd5Thumbprint(CertificateChainHelper.U("MD5", certificateBytes));
				info.SetSha1Thumbprint(CertificateChainHelper.U("SHA1", certificateBytes));
				info.SetSha256Thumbprint(CertificateChainHelper.U("SHA256", certificateBytes));
                info.SetSignatureAlgorithm(this.z(found.Certificate));
                info.SetFriendlyName(found.FriendlyName);
			} else {
				throw new ExceptionFormatter(272, "Cannot find specified certificate.");
			}
			cri = info.GetEncoded();
			return info;
		}
	}
}

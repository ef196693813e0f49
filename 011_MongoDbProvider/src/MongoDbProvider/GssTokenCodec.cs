/*
 * Turns a GSSAPI wrap token received during negotiation into the reply token. UnwrapToken chooses
 * a handler from the first byte and, for tokens starting with 96, from the signing bytes at
 * offsets 15 and 16. The first-byte-5 handler has a ProtocolClient command compute its checksum
 * and echoes the payload plus an optional name. The DES-MAC handler uses DES in CBC mode. The HMAC
 * handler checks a keyed checksum and a sequence number built from CipherWrapper digests, MD5 and
 * the CipherProvider stream cipher. Both of those handlers answer with SecurityLayer and the
 * optional d bytes. ExtractSubKey gets a subsession key through the same ProtocolClient.
 */
using System;
using System.Security.Cryptography;

namespace MongoDbProvider
{
	/// <summary>	GSSAPI Utility	</summary>
	internal sealed class GssTokenCodec
	{
		private static byte[] ZeroIv;
		private static byte[] KerberosOid;
		/// <summary>
		/// Index k holds k bytes of value k for k from 1 to 8; index 0 stays null, and callers
		/// index with 8 - n % 8, which always falls in 1..8.
		/// </summary>
		private static byte[][] PaddingBytes;
		private static byte[] WrapTokenId;
		private static byte[] SignAlgDesMac;
		private static byte[] SignAlgHmac;
		private static byte[] SealAlgNone;
		private static byte[] SealAlgDes;
		private static byte[] FillerBytes;
		private static byte[] HmacTokenHeader;
		private static byte[] SecurityLayer;

		/// <summary>	Analyzes the negotiation message and returns a response message	</summary>
		public static byte[] UnwrapToken(byte[] b, byte[] d, byte[] e, ProtocolClient h, string j)
		{
			byte[] q;

			try
			{
				// First byte 5 goes to WrapCfxToken; 96 goes to the handler whose signing pair
				// matches bytes 15 and 16; anything else returns an empty array instead of
				// throwing.
				if (b[0] == 5)
				{
					q = GssTokenCodec.WrapCfxToken(b, h, j);

				}
				else if (b[0] == 96)
				{
					if (b[15] == GssTokenCodec.SignAlgDesMac[0] && b[16] == GssTokenCodec.SignAlgDesMac[1])
					{
						q = GssTokenCodec.WrapDesMacToken(b, d, e);

					}
					else if (b[15] == GssTokenCodec.SignAlgHmac[0] && b[16] == GssTokenCodec.SignAlgHmac[1])
					{
						q = GssTokenCodec.WrapHmacToken(b, d, e);
					}
					else
					{
						q = new byte[0];
					}
				}
				else
				{
					q = new byte[0];
				}
			}
			catch (System.Exception obj_0)
			{
				// Every failure, including an ExceptionFormatter thrown by a handler, is rethrown
				// wrapped in a new ExceptionFormatter.
				throw new ExceptionFormatter(obj_0);
			}

			return q;
		}

		/// <summary>	Analyzes the negotiation message without an authorization name	</summary>
		public static byte[] UnwrapTokenWithKey(byte[] b, byte[] d, byte[] e, ProtocolClient h)
		{
			// The null name means WrapCfxToken appends no name bytes; the DES and HMAC handlers
			// take their extra bytes from d either way.
			byte[] obj_0 = GssTokenCodec.UnwrapToken(b, d, e, h, null);

			return obj_0;
		}

		/// <summary>	Calculate the subsession key	</summary>
		public static byte[] ExtractSubKey(byte[] b, ProtocolClient d)
		{
			PacketReaderBase obj_0 = new ByteArrayPacketReader(b);
			int int_0 = obj_0.ReadByte();
			int int_1 = obj_0.ReadByte();
			// Bytes skipped depend on the second byte: below 128 it is 15; otherwise its low four
			// bits are added, e.g. 130 gives 15 + 2 = 17.
			int int_2 = (int_1 >= 128) ? (15 + (int_1 & 15)) : 15;

			byte[] byte_0 = GssTokenCodec.Slice(b, int_2, b.Length - int_2);

			try
			{
				// The rest of the token goes to the ProtocolClient as a ParseAPRep command, and a
				// TransportException becomes a plain Exception with the same message; the key
				// comes from a second Base64SubKey command converted by StringUtil.ok.
				d.SendCommand("ParseAPRep=" + StringUtil.oj(byte_0));
			}
			catch (TransportException obj_1)
			{
				throw new System.Exception(obj_1.Message);
			}

			byte[] byte_1 = StringUtil.ok(d.SendCommand("Base64SubKey"));

			return byte_1;
		}

		/// <summary>	Handle a wrap token of type 0x0504	</summary>
		private static byte[] WrapCfxToken(byte[] b, ProtocolClient d, string e)
		{
			bool bool_0 = false;

			try
			{
				PacketReaderBase obj_0 = new ByteArrayPacketReader(b);
				int int_0 = obj_0.ReadUInt16BE();
				// Only bit 0x02 of the flags byte is examined; the token is accepted only when its
				// id is 1284 (0x0504) and that bit is clear.
				int int_1 = obj_0.ReadByte() & 0x02;

				if (int_1 == 2)
				{
					bool_0 = true;
				}
				if (int_0 != 1284 || bool_0 == true)
				{
					throw new ExceptionFormatter("Unsupported GSS Token Type : [" + int_0 + "]");
				}

				obj_0.ReadByte();
				// int_2 counts trailing bytes left out of the payload, and the next two bytes are
				// skipped; e.g. a 60-byte token with int_2 of 12 leaves 60 - 16 - 12 = 32 payload
				// bytes from offset 16.
				int int_2 = obj_0.ReadUInt16BE();
				obj_0.ReadUInt16BE();
				int int_3 = b.Length - 16 - int_2;

				BufferedMessageWriter obj_1 = new BufferedMessageWriter();
				obj_1.WriteRaw(b, 16, int_3);

				byte[] byte_0 = new byte[0];
				if (e != null && e.Length > 0)
				{
					byte_0 = StringUtil.tY(e, "utf-8");
				}

				// The name's UTF-8 bytes follow the payload and are counted in int_3, so they
				// belong to both the checksummed data and the reply body.
				obj_1.WriteByteArray(byte_0);
				int_3 += byte_0.Length;
				// A 16-byte header of id, 0, 255, four zero bytes and the clock value follows the
				// data for the checksum request; the same clock value is reused in the reply
				// header.
				obj_1.WriteInt16BigEndian(1284);
				obj_1.WriteByte(0);
				obj_1.WriteByte(255);
				obj_1.WriteInt32BigEndian(0);

				long long_0 = Clock.H();
				obj_1.WriteInt64BigEndian(long_0);

				byte[] byte_1 = obj_1.ToArray();
				// The checksum is computed by the ProtocolClient rather than locally, with 24 as
				// the first GSSCalcChecksum argument.
				string string_0 = d.SendCommand("GSSCalcChecksum=" + 24 + "," + StringUtil.tU(ByteTransform.u(byte_1, false), "utf-8"));
				byte[] byte_2 = ByteTransform.Ur(StringUtil.tY(string_0, "utf-8"));

				// The reply starts with a 16-byte header holding the checksum length in the field
				// where int_2 was read, then the payload and name, then the checksum.
				obj_1.Reset();
				obj_1.WriteInt16BigEndian(1284);
				obj_1.WriteByte(0);
				obj_1.WriteByte(255);
				obj_1.WriteInt16BigEndian(byte_2.Length);
				obj_1.WriteInt16BigEndian(0);
				obj_1.WriteInt64BigEndian(long_0);
				obj_1.WriteRaw(byte_1, 0, int_3);
				obj_1.WriteByteArray(byte_2);

				byte[] obj_2 = obj_1.ToArray();

				return obj_2;
			}
			catch (global::System.IO.IOException e3)
			{
				throw new ExceptionFormatter(e3);
			}
		}

		/// <summary>	Handle a DES-MAC-MD5 signed wrap token	</summary>
		private static byte[] WrapDesMacToken(byte[] b, byte[] d, byte[] e)
		{
			bool bool_0;

			// The length byte must equal the number of bytes after the first two; e.g. a 60-byte
			// token needs 58 there.
			if (b[1] != b.Length - 2)
			{
				throw new ExceptionFormatter("GSSAPI: Incorrect GSS Mechanism token data length : " + (b.Length - 2));
			}

			if (b[0] != 96)
			{
				throw new ExceptionFormatter("GSSAPI: Incorrect token identifiers : " + b[0]);
			}

			if (b[13] != GssTokenCodec.WrapTokenId[0] && b[14] != GssTokenCodec.WrapTokenId[1])
			{
				throw new ExceptionFormatter("GSSAPI: Unsupported GSS token type : [" + b[13] + "][" + b[14] + "]");
			}

			if (b[15] != GssTokenCodec.SignAlgDesMac[0] || b[16] != GssTokenCodec.SignAlgDesMac[1])
			{
				throw new ExceptionFormatter("GSSAPI: Unsupported checksum algorithm : [" + b[15] + "][" + b[16] + "]");
			}

			bool_0 = false;
			// Only seal bytes equal to SealAlgDes mark an encrypted body; any other value, known
			// or not, is treated as unencrypted.
			if (b[17] == GssTokenCodec.SealAlgNone[0] && b[18] == GssTokenCodec.SealAlgNone[1])
			{
				bool_0 = false;
			}
			else if (b[17] == GssTokenCodec.SealAlgDes[0] && b[18] == GssTokenCodec.SealAlgDes[1])
			{
				bool_0 = true;
			}

			SymmetricAlgorithm obj_0 = new DesProvider();

			CryptoHelper2.q(obj_0, CipherMode.CBC);
			CryptoHelper2.R(obj_0, PaddingMode.None);

			// Bytes 29..36 are the CBC IV for decrypting the 8 bytes at offset 21; the last four
			// bytes of that result are zeroed before it is re-encrypted into the reply.
			byte[] byte_0 = new byte[8];
			byte_0[0] = b[29];
			byte_0[1] = b[30];
			byte_0[2] = b[31];
			byte_0[3] = b[32];
			byte_0[4] = b[33];
			byte_0[5] = b[34];
			byte_0[6] = b[35];
			byte_0[7] = b[36];
			ICryptoTransform obj_1 = obj_0.CreateDecryptor(e, byte_0);
			byte[] byte_1 = obj_1.TransformFinalBlock(b, 21, 8);

			byte_1[4] = 0;
			byte_1[5] = 0;
			byte_1[6] = 0;
			byte_1[7] = 0;

			byte[] byte_2 = null;
			int int_0 = 0;
			int int_1 = b.Length - 37;

			if (bool_0)
			{
				// The body key is the session key with each byte XORed with 0xf0; blocks of 32
				// bytes are decrypted while more than 32 remain, then the rest goes to
				// TransformFinalBlock, e.g. 72 bytes give 32, 32 and a final 8.
				byte[] byte_3 = new byte[e.Length];
				for (int int_2 = 0; int_2 < e.Length; int_2++)
				{
					byte_3[int_2] = (byte)(e[int_2] ^ 0xf0);
				}

				ICryptoTransform obj_2 = obj_0.CreateDecryptor(byte_3, GssTokenCodec.ZeroIv);
				byte_2 = new byte[b.Length - 37];
				int int_3 = b.Length - 37;
				int int_4 = 37;
				int int_5 = 0;
				for (; int_3 > 32; )
				{
					int int_6 = obj_2.TransformBlock(b, int_4, 32, byte_2, int_5);
					int_3 -= 32;
					int_4 += 32;
					int_5 += int_6;
				}

				byte[] obj_3 = obj_2.TransformFinalBlock(b, int_4, int_3);
				Clock.j(obj_3, 0, byte_2, int_5, int_3);
			}
			else
			{
				byte_2 = b;
				int_0 = 37;
			}

			// The checksum input is the 8-byte header followed by the body; bytes 8..15 of its
			// digest after DES-CBC with ZeroIv must match bytes 29..36 of the token.
			BufferedMessageWriter chu_1 = new BufferedMessageWriter();
			chu_1.WriteByteArray(GssTokenCodec.WrapTokenId);
			chu_1.WriteByteArray(GssTokenCodec.SignAlgDesMac);
			chu_1.WriteByteArray(GssTokenCodec.SealAlgNone);
			chu_1.WriteByteArray(GssTokenCodec.FillerBytes);
			chu_1.WriteRaw(byte_2, int_0, int_1);

			byte[] byte_4 = chu_1.ToArray();
			byte[] byte_5 = GssTokenCodec.ComputeDigest(byte_4, 0, byte_4.Length);
			ICryptoTransform obj_4 = obj_0.CreateEncryptor(e, GssTokenCodec.ZeroIv);
			byte[] byte_6 = obj_4.TransformFinalBlock(byte_5, 0, byte_5.Length);

			long long_0 = PacketReaderBase.GetInt64(b, 29);
			long long_1 = PacketReaderBase.GetInt64(byte_6, 8);
			if (long_0 != long_1)
			{
				throw new ExceptionFormatter("GSSAPI : CheckSum check error.");
			}

			BufferedMessageWriter chu_2 = new BufferedMessageWriter();
			chu_2.WriteByteArray(GssTokenCodec.WrapTokenId);
			chu_2.WriteByteArray(GssTokenCodec.SignAlgDesMac);
			chu_2.WriteByteArray(GssTokenCodec.SealAlgNone);
			chu_2.WriteByteArray(GssTokenCodec.FillerBytes);

			// Reply data is 8 bytes from CryptoHelper2.g, SecurityLayer, optional d, then padding
			// to a multiple of 8: with no d, 8 + 4 = 12, and 8 - 12 % 8 = 4 adds four bytes of 4;
			// a length already divisible by 8 gets eight bytes of 8.
			byte[] byte_7 = CryptoHelper2.g(8);
			chu_2.WriteByteArray(byte_7);
			chu_2.WriteByteArray(GssTokenCodec.SecurityLayer);

			int int_7 = byte_7.Length + GssTokenCodec.SecurityLayer.Length;
			if (d != null && d.Length > 0)
			{
				chu_2.WriteByteArray(d);
				int_7 += d.Length;
			}

			chu_2.WriteByteArray(GssTokenCodec.PaddingBytes[8 - int_7 % 8]);
			byte[] byte_8 = chu_2.ToArray();

			byte_5 = GssTokenCodec.ComputeDigest(byte_8, 0, byte_8.Length);
			obj_4 = obj_0.CreateEncryptor(e, GssTokenCodec.ZeroIv);
			// The new checksum is bytes 8..15 of the encrypted digest and also serves as the IV
			// for encrypting the sequence bytes kept in byte_1.
			byte_6 = GssTokenCodec.Slice(obj_4.TransformFinalBlock(byte_5, 0, byte_5.Length), 8, 8);
			ICryptoTransform obj_5 = obj_0.CreateEncryptor(e, byte_6);

			BufferedMessageWriter byte_Buf = new BufferedMessageWriter();

			byte_Buf.WriteByte(96);
			// 27 plus byte_8 (8-byte header and data) equals the bytes after the length byte: 11
			// OID, 8 header, 8 sequence, 8 checksum and the data, matching the length rule applied
			// to incoming tokens.
			byte_Buf.WriteByte(27 + byte_8.Length);
			byte_Buf.WriteByteArray(GssTokenCodec.KerberosOid);
			byte_Buf.WriteByteArray(GssTokenCodec.WrapTokenId);
			byte_Buf.WriteByteArray(GssTokenCodec.SignAlgDesMac);
			byte_Buf.WriteByteArray(GssTokenCodec.SealAlgNone);
			byte_Buf.WriteByteArray(GssTokenCodec.FillerBytes);
			byte_Buf.WriteByteArray(obj_5.TransformFinalBlock(byte_1, 0, byte_1.Length));
			byte_Buf.WriteByteArray(byte_6);
			byte_Buf.WriteByteArray(byte_7);
			byte_Buf.WriteByteArray(GssTokenCodec.SecurityLayer);

			if (d != null && d.Length > 0)
			{
				byte_Buf.WriteByteArray(d);
			}

			byte_Buf.WriteByteArray(GssTokenCodec.PaddingBytes[8 - int_7 % 8]);
			byte[] obj_6 = byte_Buf.ToArray();

			return obj_6;
		}

		/// <summary>	Handle an HMAC-MD5 signed wrap token	</summary>
		private static byte[] WrapHmacToken(byte[] b, byte[] d, byte[] e)
		{
			// Fixed layout: tag, length, 11-byte OID, four 2-byte fields, 8-byte fields at offsets
			// 21, 29 and 37, then data from offset 45 (43 + 2) to the end.
			PacketReaderBase obj_0 = new ByteArrayPacketReader(b);

			byte[] byte_0 = obj_0.ReadBytes(1);
			byte[] byte_1 = obj_0.ReadBytes(1);
			byte[] byte_2 = obj_0.ReadBytes(11);
			byte[] byte_3 = obj_0.ReadBytes(2);
			byte[] byte_4 = obj_0.ReadBytes(2);
			byte[] byte_5 = obj_0.ReadBytes(2);
			byte[] byte_6 = obj_0.ReadBytes(2);
			byte[] byte_7 = obj_0.ReadBytes(8);
			byte[] byte_8 = obj_0.ReadBytes(8);
			byte[] byte_9 = obj_0.ReadBytes(8);
			int int_0 = 43 + 2;
			byte[] byte_10 = obj_0.ReadBytes(b.Length - int_0);

			// The checksum over byte_9 and the data must equal byte_8, and byte_7, decrypted with
			// a key derived from byte_8, must end in four 255 bytes; either failure throws.
			GssTokenCodec.VerifyToken(byte_9, byte_10, 0, byte_10.Length, null, byte_7, byte_8, e);

			byte[] byte_11 = GssTokenCodec.DecryptSequenceNumber(byte_8, byte_7, e);
			byte_11[4] = 0;
			byte_11[5] = 0;
			byte_11[6] = 0;
			byte_11[7] = 0;

			// Eight bytes from the clock via Asn1Utilities.jT take the place of byte_9 in the
			// reply.
			byte[] byte_12 = Asn1Utilities.jT(Clock.H(), 8);
			byte[] byte_13 = GssTokenCodec.SecurityLayer;
			int int_1 = GssTokenCodec.SecurityLayer.Length;

			if (d != null && d.Length > 0)
			{
				byte_13 = new byte[int_1 + d.Length];
				Clock.j(GssTokenCodec.SecurityLayer, 0, byte_13, 0, int_1);
				Clock.j(d, 0, byte_13, int_1, d.Length);
			}

			// Checksum input is HmacTokenHeader, byte_12, SecurityLayer plus d, and the single
			// padding byte PaddingBytes[1].
			byte[] byte_14 = GssTokenCodec.ComputeChecksum(byte_12, byte_13, 0, byte_13.Length, GssTokenCodec.PaddingBytes[1], e);

			byte[] byte_15 = GssTokenCodec.EncryptSequenceNumber(byte_14, byte_11, e);

			// The reply is 45 header bytes plus SecurityLayer, d and one padding byte, so the
			// length after the first two bytes is 43 + 4 + 1 + d.Length, e.g. 48 with no d.
			int int_2 = 43 + GssTokenCodec.SecurityLayer.Length + 1;
			if (d != null && d.Length > 0)
			{
				int_2 += d.Length;
			}

			BufferedMessageWriter byte_Buf = new BufferedMessageWriter();
			// The first byte is copied from the incoming token rather than written as a constant.
			byte_Buf.WriteByteArray(byte_0);
			byte_Buf.WriteByte(int_2);
			byte_Buf.WriteByteArray(GssTokenCodec.KerberosOid);
			byte_Buf.WriteByteArray(GssTokenCodec.WrapTokenId);
			byte_Buf.WriteByteArray(GssTokenCodec.SignAlgHmac);
			byte_Buf.WriteByteArray(GssTokenCodec.SealAlgNone);
			byte_Buf.WriteByteArray(GssTokenCodec.FillerBytes);
			byte_Buf.WriteByteArray(byte_15);
			byte_Buf.WriteByteArray(byte_14);
			byte_Buf.WriteByteArray(byte_12);
			byte_Buf.WriteByteArray(GssTokenCodec.SecurityLayer);

			if (d != null && d.Length > 0)
			{
				byte_Buf.WriteByteArray(d);
			}
			byte_Buf.WriteByteArray(GssTokenCodec.PaddingBytes[1]);

			byte[] obj_0b = byte_Buf.ToArray();

			return obj_0b;
		}

		/// <summary>	Data verification	</summary>
		private static void VerifyToken(byte[] b, byte[] d, int e, int h, byte[] j, byte[] l, byte[] q, byte[] r)
		{
			byte[] byte_0 = GssTokenCodec.ComputeChecksum(b, d, e, h, j, r);
			// Only the first 8 bytes of the computed checksum and of q are compared, as longs read
			// by GetInt64.
			long long_0 = PacketReaderBase.GetInt64(byte_0, 0);

			long long_1 = PacketReaderBase.GetInt64(q, 0);
			if (long_0 != long_1)
			{
				throw new ExceptionFormatter("GSSAPI : CheckSum check error.");
			}

			byte[] byte_1 = GssTokenCodec.DecryptSequenceNumber(q, l, r);
			if (byte_1[4] == 255 && byte_1[5] == 255 && byte_1[6] == 255 && byte_1[7] == 255)
			{
			}
			else
			{
				throw new ExceptionFormatter("GSSAPI : Sequence number check error.");
			}
		}

		/// <summary>	Performs a byte [] trimming	</summary>
		private static byte[] Slice(byte[] b, int d, int e)
		{
			byte[] byte_0 = new byte[e];
			Clock.j(b, d, byte_0, 0, e);
			return byte_0;
		}

		/// <summary>	Generate exchange data (checksum)	</summary>
		private static byte[] ComputeChecksum(byte[] b, byte[] d, int e, int h, byte[] j, byte[] l)
		{
			byte[] byte_0 = GssTokenCodec.HmacTokenHeader;
			// HmacTokenHeader is prefixed to b; with b null the header alone is passed on.
			if (b != null)
			{
				byte_0 = new byte[GssTokenCodec.HmacTokenHeader.Length + b.Length];
				Clock.j(GssTokenCodec.HmacTokenHeader, 0, byte_0, 0, GssTokenCodec.HmacTokenHeader.Length);
				Clock.j(b, 0, byte_0, GssTokenCodec.HmacTokenHeader.Length, b.Length);
			}

			byte[] obj_0 = GssTokenCodec.ComputeChecksumCore(byte_0, j, d, e, h, l);
			return obj_0;
		}

		/// <summary>	Generate exchange data (checksum)	</summary>
		private static byte[] ComputeChecksumCore(byte[] b, byte[] d, byte[] e, int h, int j, byte[] l)
		{
			byte[] byte_0;

			// With both prefix and suffix null the whole of e is used and the h, j range is
			// ignored; otherwise the buffer is b, then e[h..h+j), then d.
			if (b == null && d == null)
			{
				byte_0 = e;
			}
			else
			{
				int int_0 = b != null ? b.Length : 0;
				int int_1 = d != null ? d.Length : 0;
				int int_2 = int_0 + j + int_1;
				byte_0 = new byte[int_2];
				int int_3 = 0;
				if (b != null)
				{
					Clock.j(b, 0, byte_0, 0, b.Length);
					int_3 = b.Length;
				}

				Clock.j(e, h, byte_0, int_3, j);
				int_3 += j;

				if (d != null)
				{
					Clock.j(d, 0, byte_0, int_3, d.Length);
				}
			}

			byte[] byte_1;

			try
			{
				byte[] byte_2 = GssTokenCodec.ComputeKeyedChecksum(byte_0, l);
				// Only the first 8 bytes of the 16-byte keyed checksum are returned.
				byte[] byte_3 = new byte[8];
				Clock.j(byte_2, 0, byte_3, 0, byte_3.Length);
				byte_1 = byte_3;
			}
			catch (System.Exception ex)
			{
				throw ex;
			}

			return byte_1;
		}

		/// <summary>	Computes the keyed checksum	</summary>
		private static byte[] ComputeKeyedChecksum(byte[] b, byte[] d)
		{
			byte[] byte_0 = null;
			// The signing key is a keyed digest of the session key over "signaturekey" plus one
			// trailing zero byte, 13 bytes in all.
			byte[] byte_1 = StringUtil.tY("signaturekey", "utf-8");
			byte[] byte_2 = new byte[byte_1.Length + 1];
			Clock.j(byte_1, 0, byte_2, 0, byte_1.Length);
			byte_0 = GssTokenCodec.ComputeKeyedDigest(d, byte_2);

			// Usage 23 maps to 13, so the MD5 input begins 13, 0, 0, 0 and is followed by the
			// data.
			byte[] byte_3 = GssTokenCodec.GetUsageBytes(23);
			byte[] byte_4 = GssTokenCodec.ComputeMd5(byte_3, b);
			byte[] byte_5 = GssTokenCodec.ComputeKeyedDigest(byte_0, byte_4);

			byte[] byte_6;

			// Results longer than 16 bytes are cut to 16, and shorter ones become an empty array.
			if (byte_5.Length == 16)
			{
				byte_6 = byte_5;
			}
			else if (byte_5.Length > 16)
			{
				byte[] byte_7 = new byte[16];
				Clock.j(byte_5, 0, byte_7, 0, byte_7.Length);

				byte_6 = byte_7;
			}
			else
			{
				byte_6 = new byte[0];
			}

			return byte_6;
		}

		/// <summary>	Decrypts the sequence number	</summary>
		private static byte[] DecryptSequenceNumber(byte[] b, byte[] d, byte[] e)
		{
			byte[] byte_0;

			// Only the first 8 bytes of b are used; the key is a keyed digest of e over four zero
			// bytes, digested again with those 8 bytes as data, and d is decrypted with it.
			if (b.Length == 8)
			{
				byte_0 = b;
			}
			else
			{
				byte_0 = new byte[8];
				Clock.j(b, 0, byte_0, 0, 8);
			}

			byte[] byte_1 = new byte[4];
			byte[] byte_2 = ComputeKeyedDigest(e, byte_1);
			byte_2 = GssTokenCodec.ComputeKeyedDigest(byte_2, byte_0);

			byte[] byte_3 = DecryptStream(d, byte_2);
			byte[] byte_Ans = byte_3;

			return byte_Ans;
		}

		/// <summary>	Encrypts the sequence number	</summary>
		private static byte[] EncryptSequenceNumber(byte[] b, byte[] d, byte[] e)
		{
			byte[] byte_0;

			if (b.Length == 8)
			{
				byte_0 = b;
			}
			else
			{
				byte_0 = new byte[8];
				Clock.j(b, 0, byte_0, 0, 8);
			}

			byte[] byte_1 = new byte[4];
			// Same key derivation as DecryptSequenceNumber, so a value encrypted here with the
			// same b and e decrypts there.
			byte[] byte_2 = ComputeKeyedDigest(e, byte_1);
			byte_2 = GssTokenCodec.ComputeKeyedDigest(byte_2, byte_0);

			byte[] byte_3 = EncryptStream(d, byte_2);
			byte[] byte_Ans = byte_3;

			return byte_Ans;
		}

		/// <summary>	Keyed digest	</summary>
		private static byte[] ComputeKeyedDigest(byte[] b, byte[] d)
		{
			CipherWrapper obj_0 = new CipherWrapper();

			// Mode 10 is used here with a key and mode 7 in ComputeDigest without one; both finish
			// without padding and return the whole output.
			obj_0.SetMode(10);
			obj_0.SetKey(b);
			obj_0.ProcessRange(d, 0, d.Length);
			obj_0.SetPadding(false);
			obj_0.Finish();

			byte[] byte_0 = obj_0.GetOutput();

			return byte_0;
		}

		/// <summary>	Digest of a byte range	</summary>
		private static byte[] ComputeDigest(byte[] b, int d, int e)
		{
			CipherWrapper obj_0 = new CipherWrapper();

			obj_0.SetMode(7);
			obj_0.ProcessRange(b, d, e);
			obj_0.SetPadding(false);
			obj_0.Finish();

			byte[] byte_0 = obj_0.GetOutput();

			return byte_0;
		}

		/// <summary>	MD5 digest	</summary>
		private static byte[] ComputeMd5(byte[] b, byte[] d)
		{
			byte[] byte_0 = new byte[0];
			// With d null the digest covers an empty array and b is ignored.
			if (d != null)
			{
				byte_0 = new byte[b.Length + d.Length];
				Clock.j(b, 0, byte_0, 0, b.Length);
				Clock.j(d, 0, byte_0, b.Length, d.Length);
			}

			byte[] byte_1;

			try
			{
				HashAlgorithm obj_0 = CryptoHelper2.p("MD5");
				obj_0.TransformFinalBlock(byte_0, 0, byte_0.Length);
				byte[] byte_2 = CryptoHelper2.x(obj_0);
				int int_0 = CryptoHelper2.v(obj_0);
				// The hash output is cut to the size reported by CryptoHelper2.v when it is
				// longer.
				byte_2 = GssTokenCodec.Slice(byte_2, 0, byte_2.Length <= int_0 ? byte_2.Length : int_0);
				byte_1 = byte_2;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new ExceptionFormatter(ex);
			}

			return byte_1;
		}

		/// <summary>	Encrypts with the stream cipher	</summary>
		private static byte[] EncryptStream(byte[] b, byte[] d)
		{
			byte[] byte_0;
			SymmetricAlgorithm obj_0 = new CipherProvider();

			try
			{
				// The stream cipher takes no IV, and any failure is wrapped in ExceptionFormatter.
				ICryptoTransform obj_1 = obj_0.CreateEncryptor(d, new byte[0]);
				byte_0 = obj_1.TransformFinalBlock(b, 0, b.Length);
			}
			catch (System.Exception ex)
			{
				throw new ExceptionFormatter(ex);
			}

			return byte_0;
		}

		/// <summary>	Decrypts with the stream cipher	</summary>
		private static byte[] DecryptStream(byte[] b, byte[] d)
		{
			byte[] byte_0;
			SymmetricAlgorithm obj_0 = new CipherProvider();

			try
			{
				ICryptoTransform obj_1 = obj_0.CreateDecryptor(d, new byte[0]);
				byte_0 = obj_1.TransformFinalBlock(b, 0, b.Length);
			}
			catch (System.Exception ex)
			{
				throw new ExceptionFormatter(ex);
			}

			return byte_0;
		}

		/// <summary>	Creates a byte [] containing usage in a message integrity check or negotiation authentication hash algorithm. .	</summary>
		private static byte[] GetUsageBytes(int b)
		{
			int int_0 = GssTokenCodec.MapKeyUsage(b);
			byte[] byte_0 = new byte[4];
			// Little-endian order: a mapped value of 300 yields 44, 1, 0, 0.
			byte_0[0] = (byte)(int_0 & 0xff);
			byte_0[1] = (byte)(int_0 >> 0x08 & 0xff);
			byte_0[2] = (byte)(int_0 >> 0x10 & 0xff);
			byte_0[3] = (byte)(int_0 >> 0x18 & 0xff);

			return byte_0;
		}

		/// <summary>	Parameter transform. (Converted to a value specified by Kerberos.)	</summary>
		private static int MapKeyUsage(int b)
		{
			int int_0;

			// Usages 3 and 9 become 8, 23 becomes 13, and any other value passes through
			// unchanged.
			switch (b)
			{
			case 3:
			case 9:
				int_0 = 8;
				break;
			case 23:
				int_0 = 13;
				break;
			default:
				int_0 = b;
				break;
			}

			return int_0;
		}

		/// <summary>	Ctor	</summary>
		public GssTokenCodec()
		{
		}

		static GssTokenCodec()
		{
			GssTokenCodec.ZeroIv = new byte[8];
			GssTokenCodec.KerberosOid = new byte[11] { 6, 9, 42, 134, 72, 134, 247, 18, 1, 2, 2 };
			byte[][] buf = new byte[9][];
			buf[1] = new byte[1] { 1 };
			buf[2] = new byte[2] { 2, 2 };
			buf[3] = new byte[3] { 3, 3, 3 };
			buf[4] = new byte[4] { 4, 4, 4, 4 };
			buf[5] = new byte[5] { 5, 5, 5, 5, 5 };
			buf[6] = new byte[6] { 6, 6, 6, 6, 6, 6 };
			buf[7] = new byte[7] { 7, 7, 7, 7, 7, 7, 7 };
			buf[8] = new byte[8] { 8, 8, 8, 8, 8, 8, 8, 8 };
			GssTokenCodec.PaddingBytes = buf;
			GssTokenCodec.WrapTokenId = new byte[2] { 2, 1 };
			// SignAlgDesMac and SealAlgDes are both two zero bytes, the pairs UnwrapToken and
			// WrapDesMacToken compare token bytes against.
			GssTokenCodec.SignAlgDesMac = new byte[2];
			GssTokenCodec.SignAlgHmac = new byte[2] { 17, 0 };
			GssTokenCodec.SealAlgNone = new byte[2] { 255, 255 };
			GssTokenCodec.SealAlgDes = new byte[2];
			GssTokenCodec.FillerBytes = new byte[2] { 255, 255 };
			GssTokenCodec.HmacTokenHeader = new byte[] {
			2,
			1,
			17,
			0,
			255,
			255,
			255,
			255
		};
			GssTokenCodec.SecurityLayer = new byte[4] { 1, 0, 0, 0 };
		}
	}
}

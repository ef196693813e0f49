/*
 * Writes ZIP archives and handles zlib streams. ZipWriter drives each entry in order:
 * WriteLocalHeader starts it, Write2 streams its data through the compressor or an encryption
 * layer, and CloseCurrentEntry completes it. Finish then writes the central directory and end
 * records for every collected entry. Output goes through an IStreamReader sink (ZipOutputSink or
 * BufferedZipSink). The sink keeps named positions so the writer can seek back, patch header
 * fields in place, and return to the end. Two adapters map IStreamWriter2 calls onto ZipWriter,
 * and further classes add zlib header and Adler-32 handling around inflate and deflate streams
 * plus a write-only Stream over an IStreamSource.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Keeps state across calls: currentEntry is non-null only between WriteLocalHeader and
	/// CloseCurrentEntry, archiveOffset tracks where the next record lands, and entries collects
	/// closed headers until Finish sets it to null, after which WriteLocalHeader throws.
	/// </summary>
	internal sealed class ZipWriter : FilteredCompressor, IByteSink
	{
		/// <summary>
		/// Twelve encrypted bytes written right after the local header of a traditionally encrypted
		/// entry; CloseCurrentEntry adds their length to the stored size.
		/// </summary>
		internal byte[] EncryptionHeader;
		/// <summary>
		/// The value goes into the comment field, which Finish encodes and writes after the end
		/// record.
		/// </summary>
		public void SetPassword(System.String value)
		{
			comment = value;
		}
		
		/// <summary>
		/// Controls whether trailing descriptors use 8-byte sizes, whether Finish writes the Zip64
		/// end record and locator, and whether CheckZip64 lets oversized values through.
		/// </summary>
		public void SetZip64(bool value)
		{
			zip64 = value;
		}
		
		/// <summary>
		/// Builds a fresh filter from the password and makes the header: random bytes with a check
		/// value in the last byte or two, then each byte is encrypted in turn. Encrypting means XOR
		/// with filter.q() and then feeding the plain byte to filter.o(). That order has to match
		/// Write2, because the header and the data share one filter whose state moves with every
		/// byte.
		/// </summary>
		private void  InitTraditionalEncryption(byte[] password, long crcValue, int time, bool useTime)
		{
			this.filter = new ZipCipherKeys(password);
			EncryptionHeader = new byte[12];
			using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				random.GetBytes(EncryptionHeader);
			}
			int index;
			byte value;
			// With useTime, only byte 11 is replaced, by bits 8 to 15 of time, so time 0x5A3C
			// gives 0x5A. Otherwise a crc of 0xAABBCCDD puts 0xBB in byte 10 and 0xAA in byte 11.
			bool useCrc = !useTime;
			if (!useCrc)
			{
				EncryptionHeader[11] = (byte) (time >> 8);
			}
			else
			{
				EncryptionHeader[10] = (byte) (crcValue >> 16);
				EncryptionHeader[11] = (byte) (crcValue >> 24);
			}
			// The XOR result is held in value because filter.o must receive the plain byte before
			// the array slot is overwritten.
			for (index = 0; index < 12; index++)
			{
				value = (byte) (EncryptionHeader[index] ^ this.filter.q());
				this.filter.o(EncryptionHeader[index]);
				EncryptionHeader[index] = value;
			}
		}
		private bool zip64 = false;
		private System.String comment = "";
        /// <summary>
        /// Created on the first AES entry and then shared by every later AES entry, so a salt set
        /// for one entry stays set for the next.
        /// </summary>
        private KeyDerivation keyDerivation = null;
        /// <summary>
        /// An empty string makes EncodeString use StringHelper.ta; anything else is passed to
        /// StringHelper.Cd as the encoding name.
        /// </summary>
        internal System.String encoding = "";
        private EntryHeader currentEntry = null;
        /// <summary>
        /// Headers of closed entries, in the order written; Finish walks them to build the central
        /// directory.
        /// </summary>
        private HeaderList entries = new HeaderList();
        private Crc32Calculator crc = new Crc32Calculator();
        /// <summary>
        /// Counts the bytes handed to Write2 for the current entry, before compression or
        /// encryption.
        /// </summary>
        internal long entryBytes = 0L;
        /// <summary>
        /// Running byte position in the archive; its start value comes from SetArchiveOffset, and
        /// entry data, local headers and trailing descriptors advance it.
        /// </summary>
        internal long archiveOffset = 0L;
		
        /// <summary>
        /// A compressor that implements IChainedTarget gets this writer through Chain; other
        /// compressors are used unchanged.
        /// </summary>
        public ZipWriter(IStreamReader stream, EncoderBase compressor, System.String encodingName):base(stream, compressor)
		{
			encoding = encodingName;
			bool notChained = !(compressor is IChainedTarget);
			if (!notChained)
			{
				((IChainedTarget) compressor).Chain(this);
			}
		}
		
		/// <summary>
		/// Call this before the first WriteLocalHeader, because each header records archiveOffset
		/// when it is written.
		/// </summary>
		public void SetArchiveOffset(long offset)
		{
			archiveOffset = offset;
		}
		
		/// <summary>
		/// Works out the general-purpose flag bits. A value set on the entry is used as is; -1
		/// means derive them: 1 for encryption, 8 when a data descriptor trails the data, 2048
		/// for a UTF-8 name, and speed bits for methods 8 and 9.
		/// </summary>
		private int GetFlags(EntryHeader entry)
		{
			int flags, result;
			bool check = entry.BC() == - 1;
			if (!check)
			{
				result = entry.BC();
			}
			else
			{
				flags = 0;
				check = !entry.W();
				if (!check)
				{
					flags |= 1;
				}
				// Bit 8 is set when M() is true or when output.CanSeek() returns true.
				check = !entry.M() && !output.CanSeek();
				if (!check)
				{
					flags |= 8;
				}
				check = StringHelper.nn(encoding);
				if (!check)
				{
					flags |= 2048;
				}
				// Only methods 8 and 9 get speed bits from C(): 1 gives 6, 2 gives 4, 6 gives 2,
				// and any other value adds nothing. So a method-8 entry with C() of 2 and no other
				// bits yields flags 4.
				check = entry.F() != 8 && !(entry.F() == 9);
				if (!check)
				{
					check = !(entry.C() == 1);
					if (!check)
					{
						flags |= 6;
					}
					else
					{
						check = !(entry.C() == 2);
						if (!check)
						{
							flags |= 4;
						}
						else
						{
							check = !(entry.C() == 6);
							if (!check)
							{
								flags |= 2;
							}
						}
					}
				}
				result = flags;
			}
			return result;
		}
		
		/// <summary>
		/// Only a ZipOutputSink records a position, named "restore"; any other sink leaves this
		/// call without effect.
		/// </summary>
		public void MarkRestorePoint()
		{
			bool notSink = !(output is ZipOutputSink);
			if (!notSink)
			{
				((ZipOutputSink) output).FlushToFile("restore");
			}
		}
		
		/// <summary>
		/// Writes one local header and prepares the writer for that entry's data. The three 4-byte
		/// fields after the time value are written as zeros and later patched or followed by a
		/// trailing descriptor. An entry still open is closed first, so callers can go straight
		/// from one entry to the next.
		/// </summary>
		public void WriteLocalHeader(EntryHeader entry)
		{
			int method;
			byte[] name;
			int extraLength, zip64Length;
			bool check = !(entries == null);
			if (!check)
			{
				throw new CryptoException(199, "Can't put another zip entry -- stream was finished!");
			}
			method = entry.F();
			// For an F() of 0, G() is copied into b() before anything is written.
			check = !(method == 0);
			if (!check)
			{
				entry.b(entry.G());
			}
			check = currentEntry == null;
			if (!check)
			{
				CloseCurrentEntry();
			}
			// The entry's local header offset is taken from archiveOffset here, before any of its
			// bytes advance it.
			entry.fy(archiveOffset);
			entry.y(method);
			WriteInt(67324752);
			base.WriteShort(entry.BI());
			base.WriteShort(GetFlags(entry));
			base.WriteShort(entry.U());
			WriteInt(entry.Ba());
			// Records this spot as "descriptor", just before the three zeroed fields.
			// WriteDataDescriptor seeks back here to fill in n(), the compressed size and the byte
			// count when the sink allows it.
			output.FlushToFile("descriptor");
			WriteInt(0);
			WriteInt(0);
			WriteInt(0);
			name = EncodeString(entry.p());
			// BW() runs before BU() is read, so the extra field length written next reflects
			// whatever BW() does.
			check = !entry.a();
			if (!check)
			{
				entry.BW();
			}
			extraLength = entry.BU().Length;
			// The 20 Zip64 bytes are one int and two longs (4 + 8 + 8), reserved as zeros and
			// counted in the extra length.
			zip64Length = entry.T()?20:0;
			base.WriteShort(name.Length);
			base.WriteShort(extraLength + zip64Length);
			output.Write(name, 0, name.Length);
			check = !entry.T();
			if (!check)
			{
				// Recorded as "zip64header" so WriteDataDescriptor can overwrite these 20 bytes
				// with a tag, a length and the two sizes.
				output.FlushToFile("zip64header");
				WriteInt(0);
				base.WriteLong(0L);
				base.WriteLong(0L);
			}
			output.Write(entry.BU(), 0, extraLength);
			// Per-entry counters restart here; Write2 and CloseCurrentEntry rely on them covering
			// only this entry.
			entryBytes = 0L;
			currentEntry = entry;
			crc.l();
			// Methods 8, 98 and 12 route data through the encoder, so its state from the previous
			// entry is cleared.
			check = !(method == 8 || method == 98 || method == 12);
			if (!check)
			{
				encoder.Reset();
			}
			check = !entry.W();
			if (!check)
			{
				check = !entry.a();
				if (!check)
				{
					check = !(keyDerivation == null);
					if (!check)
					{
						keyDerivation = new KeyDerivation();
						keyDerivation.SetUseRandomSalt(!entry.BT());
					}
					// A non-empty Bp() replaces the salt on the shared keyDerivation.
					check = entry.Bp() == null || !(entry.Bp().Length > 0);
					if (!check)
					{
						keyDerivation.Salt = entry.Bp();
						keyDerivation.SetUseRandomSalt(true);
					}
					// Output is now the AES wrapper, and CloseCurrentEntry casts it back and
					// unwraps it through FinishStream. Every AES entry must therefore be closed
					// before another header is written.
					output = new ZipAesEncryptStream(output, entry.z(), entry.BF(), keyDerivation);
					this.filter = null;
				}
				else
				{
					// M() is passed as useTime, so the check byte comes from the time value when
					// M() is true and from n() otherwise.
					InitTraditionalEncryption(entry.BF(), entry.n(), entry.Ba(), entry.M());
					output.Write(EncryptionHeader, 0, EncryptionHeader.Length);
				}
			}
			else
			{
				// Clearing the filter keeps an unencrypted entry from using keys left by an
				// earlier encrypted one.
				this.filter = null;
			}
		}
		
		/// <summary>
		/// Completes the open entry. The stored size is the encoder's total for methods 8, 98 and
		/// 12, or the raw byte count for the rest. Encryption overhead is then added, archiveOffset
		/// moves past the data and local header, and the descriptor is written before the entry
		/// joins the list.
		/// </summary>
		public void CloseCurrentEntry()
		{
			long size;
			ZipAesEncryptStream aesStream;
			bool check = !(currentEntry == null);
			if (!check)
			{
				throw new CryptoException(199, "current entry is null");
			}
			check = currentEntry.F() != 8 && currentEntry.F() != 98 && !(currentEntry.F() == 12);
			if (!check)
			{
				// base.Finish flushes the compressor so GetTotalBytes covers all of this entry's
				// output.
				base.Finish();
			}
			size = currentEntry.F() == 8 || currentEntry.F() == 98 || currentEntry.F() == 12?encoder.GetTotalBytes():entryBytes;
			// The encryption branch applies only when BF() is non-empty and W() is true; every
			// other entry takes its CRC from the running crc.
			check = currentEntry.BF().Length <= 0 || !currentEntry.W();
			if (!check)
			{
				check = currentEntry.a();
				if (!check)
				{
					// Traditional encryption stores the CRC here only when M() is true.
					check = !currentEntry.M();
					if (!check)
					{
						currentEntry.C(crc.js());
					}
					// Traditional encryption adds its 12-byte header to the stored size.
					size += EncryptionHeader.Length;
				}
				else
				{
					// AES adds whatever the wrapper wrote to the size, restores the inner output
					// for the next entry and stores 0 as the CRC.
					aesStream = (ZipAesEncryptStream) output;
					output = aesStream.FinishStream();
					size += aesStream.GetBytesWritten();
					currentEntry.C(0L);
				}
			}
			else
			{
				currentEntry.C(crc.js());
			}
			// WriteDataDescriptor, called just below, reads I() and G() back.
			currentEntry.I(entryBytes);
			currentEntry.b(size);
			archiveOffset += size;
			// The 30 is the fixed part of the local header: a 4-byte signature, three shorts, four
			// ints and two length shorts. For a 5-byte name with no extra field and no Zip64
			// block, this adds 35.
			archiveOffset += 30 + EncodeString(currentEntry.p()).Length + currentEntry.BU().Length + (currentEntry.T()?20:0);
			this.WriteDataDescriptor();
			entries.Add(currentEntry);
			currentEntry = null;
		}
		
		public void WriteDataDescriptor()
		{
			bool canRewrite = !currentEntry.M() && output.CanWriteTo("descriptor");
			long compressedSize = currentEntry.I();
			entryBytes = currentEntry.G();
			bool check = currentEntry.M()?false:canRewrite;
			if (!check)
			{
				// Trailing descriptor: signature, CRC, then both sizes as 8-byte values with zip64
				// or 4-byte values without. That is 4 + 4 + 4 + 4 = 16 bytes, or 24 with zip64,
				// matching the archiveOffset step and fC.
				WriteInt(134695760);
				WriteInt((int) currentEntry.n());
				check = !zip64;
				if (!check)
				{
					base.WriteLong(compressedSize);
					base.WriteLong(entryBytes);
				}
				else
				{
					WriteInt((int) compressedSize);
					WriteInt((int) entryBytes);
				}
				archiveOffset += 16L;
				check = !zip64;
				if (!check)
				{
					archiveOffset += 8L;
				}
				output.Finish();
				currentEntry.fC(zip64?24:16);
			}
			else
			{
				check = !canRewrite;
				if (!check)
				{
					// The sink now sits at the recorded "descriptor" position, so these ints
					// overwrite the zeros from WriteLocalHeader.
					WriteInt((int) currentEntry.n());
					check = currentEntry.T();
					if (!check)
					{
						WriteInt((int) compressedSize);
						WriteInt((int) entryBytes);
					}
					else
					{
						// Both sizes become -1 in the header, and the real values go into the
						// reserved Zip64 block.
						WriteInt(-1);
						WriteInt(-1);
						// Returning to the saved end first makes CanWriteTo save the end again
						// before it jumps. Without this, savedPosition would point just after the
						// patched fields and the final CloseStream would leave the sink
						// mid-header.
						output.CloseStream();
						output.CanWriteTo("zip64header");
						// Fills the 20 reserved bytes: tag 1, data length 16, then entryBytes and
						// compressedSize as longs (2 + 2 + 8 + 8).
						base.WriteShort(1);
						base.WriteShort(16);
						base.WriteLong(entryBytes);
						base.WriteLong(compressedSize);
					}
					output.CloseStream();
				}
			}
		}
		
		/// <summary>
		/// Accepts entry data. The CRC is updated before encryption, because encryption overwrites
		/// the caller's buffer in place. Stored entries (F() of 0) go straight to output, method 12
		/// goes through EncodeInChunks, and every other method goes through the base compressor.
		/// entryBytes always grows by count.
		/// </summary>
		public override void  Write2(byte[] buffer, int offset, int count)
		{
			int index;
			byte value;
			bool check = !(currentEntry == null);
			if (!check)
			{
				throw new CryptoException(199, "current entry is null");
			}
			// The running CRC is skipped only when BF() is non-empty and M() is false.
			check = currentEntry.BF().Length != 0 && !currentEntry.M();
			if (!check)
			{
				crc.wO(buffer, offset, count);
			}
			check = !(currentEntry.F() == 0);
			if (!check)
			{
				check = !currentEntry.q();
				if (!check)
				{
					// Same XOR-then-feed-plain-byte order as InitTraditionalEncryption, so the
					// filter keys continue from the encryption header.
					for (index = offset; index < offset + count; index++)
					{
						value = (byte) (buffer[index] ^ this.filter.q());
						this.filter.o(buffer[index]);
						buffer[index] = value;
					}
				}
				output.Write(buffer, offset, count);
			}
			else
			{
				check = !(currentEntry.F() == 12);
				if (!check)
				{
					EncodeInChunks(buffer, offset, count);
				}
				else
				{
					base.Write2(buffer, offset, count);
				}
			}
			entryBytes += count;
		}
		
		/// <summary>
		/// Feeds the encoder at most 1000 bytes at a time: a count of 2500 gives blocks of 1000,
		/// 1000 and 500, and a count of 0 encodes nothing.
		/// </summary>
		private void  EncodeInChunks(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int chunk = count < 1000?count:1000;
				encoder.SetInput(buffer, offset, chunk);
				encoder.EncodeBlock(null, 0, 0);
				offset += chunk;
				count -= chunk;
			}
		}
		
		public void  Write(byte[] buffer, int offset, int count)
		{
			ApplyFilter(buffer, count);
		}
		
		/// <summary>
		/// The byte length returned here is used both for header name lengths and for the
		/// archiveOffset arithmetic, so those places stay in step only while encoding is unchanged.
		/// A CryptoException from either helper becomes an IOException that names the encoding.
		/// </summary>
		private byte[] EncodeString(System.String value)
		{
			byte[] result;
			try
			{
				bool check = !encoding.Equals("");
				if (!check)
				{
					result = StringHelper.ta(value);
				}
				else
				{
					result = StringHelper.Cd(value, encoding);
				}
			}
			catch (CryptoException)
			{
                throw new System.IO.IOException("Invalid encoding " + encoding + ".");
			}
			return result;
		}

        /// <summary>
        /// A size or offset above 4294967294 can be written only when both the entry's T() and the
        /// writer's zip64 flag are true; otherwise writing stops with an IOException.
        /// </summary>
        private void CheckZip64(EntryHeader entry)
        {
            bool check = entry.T();
            if (!check)
            {
                throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
            }
            check = zip64;
            if (!check)
            {
                throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
            }
        }
		
		/// <summary>
		/// Writes the Zip64 end record and its locator. The 44 is the record's remaining length:
		/// two shorts and six longs, 4 + 48 - 8 = 44. Finish writes nothing to archiveOffset while
		/// building the directory, so archiveOffset is the directory start and archiveOffset +
		/// directorySize is where this record begins.
		/// </summary>
		public void  WriteZip64EndRecord(int entryCount, int directorySize)
		{
            WriteInt(101075792);
            base.WriteLong(44L);
            base.WriteShort(45);
            base.WriteShort(45);
            base.WriteLong(0L);
            base.WriteLong(entryCount);
            base.WriteLong(entryCount);
            base.WriteLong(directorySize);
            base.WriteLong(archiveOffset);
            WriteInt(117853008);
            WriteInt(0);
            base.WriteLong(archiveOffset + directorySize);
            WriteInt(1);
		}
		
		/// <summary>
		/// Writes the central directory, the optional Zip64 records and the end record, then sets
		/// entries to null. A second call therefore does nothing, and a later WriteLocalHeader
		/// throws.
		/// </summary>
		public override void  Finish()
		{
			byte[] commentBytes;
			int directorySize, index;
			EntryHeader entry;
			int extraLength, method;
			long compressedSize, uncompressedSize, localOffset;
			byte[] name, extra, entryComment;
			int count, offset;
			bool check = entries != null;
			if (check)
			{
				check = currentEntry == null;
				if (!check)
				{
					CloseCurrentEntry();
				}
				commentBytes = EncodeString(comment);
				directorySize = 0;
				for (index = 0; index < entries.F(); index++)
				{
					entry = (EntryHeader) entries.K(index);
					extraLength = 0;
					method = entry.U();
					WriteInt(33639248);
					base.WriteShort(entry.BI());
					base.WriteShort(entry.BI());
					base.WriteShort(GetFlags(entry));
					base.WriteShort((short) method);
					WriteInt(entry.Ba());
					WriteInt((int) entry.n());
					compressedSize = entry.I();
					// A value over 4294967294 is written as -1 and adds 8 bytes to the Zip64 extra
					// data. A 5,000,000,000-byte compressed size gives extraLength 8, then 12 once
					// the 4-byte tag and length are added.
					check = compressedSize <= 4294967294L;
					if (!check)
					{
						CheckZip64(entry);
						WriteInt(- 1);
						extraLength += 8;
					}
					else
					{
						WriteInt((int) compressedSize);
					}
					uncompressedSize = entry.G();
					check = uncompressedSize <= 4294967294L;
					if (!check)
					{
						CheckZip64(entry);
						WriteInt(- 1);
						extraLength += 8;
					}
					else
					{
						WriteInt((int) uncompressedSize);
					}
					// An oversized offset reserves its 8 bytes here, but its -1 marker is written
					// later, after the attribute field.
					localOffset = entry.BK();
					check = localOffset <= 4294967294L;
					if (!check)
					{
						CheckZip64(entry);
						extraLength += 8;
					}
					check = extraLength <= 0;
					if (!check)
					{
						extraLength += 4;
					}
					name = EncodeString(entry.p());
					base.WriteShort(name.Length);
					extra = entry.BU();
					base.WriteShort(extra.Length + extraLength);
					entryComment = EncodeString(entry.BG());
					base.WriteShort(entryComment.Length);
					base.WriteShort(0);
					base.WriteShort(entry.BM()?1:0);
					// A name ending in "/" needs bit 16 in Bn(); without it, writing stops partway
					// through the directory with an IOException.
					check = !entry.p().EndsWith("/") || (entry.Bn() & 16) != 0;
					if (!check)
					{
						throw new System.IO.IOException("Mismatch in directory attribute.");
					}
					WriteInt(entry.Bn());
					check = localOffset <= 4294967294L;
					if (!check)
					{
						WriteInt(- 1);
					}
					else
					{
						WriteInt((int) localOffset);
					}
					output.Write(name, 0, name.Length);
					check = extraLength <= 0;
					if (!check)
					{
						// The block data length excludes its own 4-byte tag and length. The longs
						// follow in the order uncompressed size, compressed size, offset, each
						// only if oversized.
						base.WriteShort(1);
						base.WriteShort(extraLength - 4);
						check = uncompressedSize <= 4294967294L;
						if (!check)
						{
							base.WriteLong(uncompressedSize);
						}
						check = compressedSize <= 4294967294L;
						if (!check)
						{
							base.WriteLong(compressedSize);
						}
						check = localOffset <= 4294967294L;
						if (!check)
						{
							base.WriteLong(localOffset);
						}
					}
					output.Write(extra, 0, extra.Length);
					output.Write(entryComment, 0, entryComment.Length);
					// 46 is the fixed record size: a 4-byte signature, four shorts, four ints,
					// five shorts, then two ints (4 + 8 + 16 + 10 + 8).
					directorySize += 46 + name.Length + extraLength + extra.Length + entryComment.Length;
				}
				check = !zip64;
				if (!check)
				{
					this.WriteZip64EndRecord(entries.F(), directorySize);
				}
				WriteInt(101010256);
				base.WriteShort(0);
				base.WriteShort(0);
				// Entry counts of 65534 or more are written as -1 in both count fields.
				count = entries.F() >= 65534?- 1:entries.F();
				base.WriteShort((short) count);
				base.WriteShort((short) count);
				WriteInt(directorySize);
				// An offset above 4,200,000,000 is written as -1; smaller values are cast to int.
				offset = archiveOffset > 4200000000L?- 1:(int) archiveOffset;
				WriteInt(offset);
				base.WriteShort(commentBytes.Length);
				output.Write(commentBytes, 0, commentBytes.Length);
				output.Finish();
				entries = null;
            }
		}
		
		/// <summary>
		/// Ends the archive through Finish and flushes output even when Finish throws. Because
		/// Finish runs only once, later Flush calls just flush output.
		/// </summary>
		public override void  Flush()
		{
			try
			{
				Finish();
			}
			finally
			{
				output.Flush();
			}
		}
    }
}

namespace SqlFunctions
{
	/// <summary>
	/// Maps IStreamWriter2 calls onto a ZipWriter that writes through a ZipOutputSink over the
	/// given ByteSink. Flush ends the archive, and Close does that and also flushes the sink.
	/// </summary>
	internal sealed class ZipWriterAdapter:IStreamWriter2
	{
		private ZipWriter writer;
		
		public void  SetLeading(bool value)
		{
			writer.SetZip64(value);
		}
		
		public void  SetLength(long value)
		{
			writer.SetArchiveOffset(value);
		}
		
		public void  SetOffset(int value)
		{
			writer.SetLevel(value);
		}
		
		public void  SetTrailing(bool value)
		{
			// Sets closeOnFlush on the sink, so a later Close calls the sink's G() after flushing.
			writer.GetOutput().SetBlocking(value);
		}
		
        public ZipWriterAdapter(ByteSink sink, EncoderBase compressor, System.String encoding)
		{
			writer = new ZipWriter(new ZipOutputSink(sink), compressor, encoding);
		}
		
		public void  FlushPending(EntryHeader entry)
		{
			writer.WriteLocalHeader(entry);
		}
		
		public void  Finish()
		{
			writer.CloseCurrentEntry();
		}
		
		public void  WriteBlock(byte[] buffer, int offset, int count)
		{
			writer.Write2(buffer, offset, count);
		}
		
		/// <summary>
		/// Writes the low 8 bits of value as one entry byte, so 300 arrives as 44.
		/// </summary>
		public void  SetLimit(int value)
		{
			byte[] single = new byte[1];
			single[0] = (byte) value;
			this.WriteBlock(single, 0, 1);
		}
		
		public void  Flush()
		{
			writer.Finish();
		}
		
		public void  Close()
		{
			writer.Flush();
		}
		
		public void  SetName(System.String name)
		{
			writer.SetPassword(name);
		}
		
		public void  MarkRestorePoint()
		{
			writer.MarkRestorePoint();
		}
	}
}

namespace SqlFunctions
{
    /// <summary>
    /// A sink over a ByteSink that records named positions for seeking back. It can always jump to
    /// a recorded position through sink.a, whatever CanSeek reports.
    /// </summary>
    sealed class ZipOutputSink : IStreamReader
    {
        ByteSink sink;
        private bool closeOnFlush = false;
        internal long savedPosition = 0L;
        /// <summary>
        /// Parallel lists: the name at index i goes with the position at index i. Both grow with
        /// every FlushToFile and are never cleared.
        /// </summary>
        internal HeaderList entryNames = new HeaderList();
        internal HeaderList entryPositions = new HeaderList();

        public ZipOutputSink(ByteSink target)
        {
            sink = target;
        }

        public void SetBlocking(bool value)
        {
            closeOnFlush = value;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            sink.y(buffer, offset, count);
        }

        public void WriteByte(int value)
        {
            sink.x(value);
        }

        /// <summary>
        /// Intentionally empty: WriteDataDescriptor and ZipWriter.Finish call output.Finish, which
        /// has nothing to do for this sink.
        /// </summary>
        public void Finish()
        {
        }

        /// <summary>
        /// Passes the current position sink.T() to sink.C. The finally block makes sure G() still
        /// runs when closeOnFlush is set, even if C throws.
        /// </summary>
        public void Flush()
        {
            try
            {
                sink.C(sink.T());
            }
            finally
            {
                bool check = !closeOnFlush;
                if (!check)
                {
                    sink.G();
                }
            }
        }

        public void FlushToFile(System.String name)
        {
            this.entryNames.Add(name);
            this.entryPositions.Add(sink.T());
        }

        /// <summary>
        /// Saves the current position, then seeks to the most recent position recorded under name,
        /// searching backwards. Several entries each record "descriptor", so this finds the one for
        /// the entry being closed. When no name matches, the sink does not move and false is
        /// returned.
        /// </summary>
        public bool CanWriteTo(System.String name)
        {
            savedPosition = sink.T();
            bool found = false;
            for (int index = this.entryNames.F() - 1; index >= 0; index--)
            {
                bool check = !((System.String)this.entryNames.K(index)).Equals(name);
                if (!check)
                {
                    sink.a((long)this.entryPositions.K(index));
                    found = true;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// Returns to the position saved by the last CanWriteTo.
        /// </summary>
        public void CloseStream()
        {
            sink.a(savedPosition);
        }
        /// <summary>
        /// Always false, so for this sink GetFlags sets bit 8 only for an entry that always writes a
        /// trailing descriptor.
        /// </summary>
        public bool CanSeek()
        {
            bool result = false;
            return result;
        }
    }
}

namespace SqlFunctions
{
	/// <summary>
	/// The same IStreamWriter2 mapping as ZipWriterAdapter, but over a BufferedZipSink built from
	/// an IStreamSource and an IByteSink. The parameterless constructor leaves zipWriter unset.
	/// </summary>
	internal sealed class ZipStreamWriter:IStreamSource, IStreamWriter2
	{
        protected internal ZipWriter zipWriter;

		public ZipStreamWriter()
		{
		}
		
		public void  SetLength(long value)
		{
			zipWriter.SetArchiveOffset(value);
		}
		public ZipStreamWriter(IStreamSource stream, EncoderBase compressor, System.String encoding, IByteSink byteSink)
		{
			zipWriter = new ZipWriter(new BufferedZipSink(stream, byteSink), compressor, encoding);
		}
		
		public void  SetLeading(bool value)
		{
			zipWriter.SetZip64(value);
		}
		
		public void  SetOffset(int value)
		{
			zipWriter.SetLevel(value);
		}
		
		public void  SetTrailing(bool value)
		{
			zipWriter.GetOutput().SetBlocking(value);
		}
		
		public void  FlushPending(EntryHeader entry)
		{
			zipWriter.WriteLocalHeader(entry);
		}
		
		public void  Finish()
		{
			zipWriter.CloseCurrentEntry();
		}
		
		public override void  WriteBlock(byte[] buffer, int offset, int count)
		{
			zipWriter.Write2(buffer, offset, count);
		}
		
		/// <summary>
		/// Writes the low 8 bits of value as one entry byte.
		/// </summary>
		public override void  SetLimit(int value)
		{
			byte[] single = new byte[1];
			single[0] = (byte) value;
			this.WriteBlock(single, 0, 1);
		}
		
		public void  Flush()
		{
			zipWriter.Finish();
		}
		
		public override void  Close()
		{
			zipWriter.Flush();
		}
		
		public void  SetName(System.String name)
		{
			zipWriter.SetPassword(name);
		}
	}
}

namespace SqlFunctions
{
    /// <summary>
    /// Writes to an IStreamSource, an IByteSink, or both. Single bytes are buffered up to 1000 and
    /// flushed ahead of any block, so the order of bytes is kept. Seeking back works only when
    /// there is no IByteSink and the stream's J reports CanSeek. Write(null, 0, 0) only empties the
    /// buffer.
    /// </summary>
    sealed class BufferedZipSink : IStreamReader
    {
        IStreamSource stream;
        IByteSink byteSink;
        internal HeaderList entryNames = new HeaderList();
        internal HeaderList entryPositions = new HeaderList();
        internal long savedPosition = 0L;
        internal byte[] buffer = new byte[1000];
        internal int bufferCount = 0;
        private bool closeOnFlush = false;

        public BufferedZipSink(IStreamSource source, IByteSink sink)
        {
            stream = source;
            this.byteSink = sink;
        }

        public void SetBlocking(bool value)
        {
            closeOnFlush = value;
        }

        /// <summary>
        /// The buffered bytes go out first, to each target that is present; a count of 0 sends
        /// nothing more.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            bool check = bufferCount == 0;
            if (!check)
            {
                check = stream == null;
                if (!check)
                {
                    stream.WriteBlock(buffer, 0, bufferCount);
                }
                check = this.byteSink == null;
                if (!check)
                {
                    this.byteSink.Write(buffer, 0, bufferCount);
                }
                bufferCount = 0;
            }
            check = count == 0;
            if (!check)
            {
                check = stream == null;
                if (!check)
                {
                    stream.WriteBlock(data, offset, count);
                }
                check = this.byteSink == null;
                if (!check)
                {
                    this.byteSink.Write(data, offset, count);
                }
            }
        }

        /// <summary>
        /// When the buffer is full, all 1000 bytes are sent before the new byte is stored, so the
        /// 1001st byte starts a fresh buffer.
        /// </summary>
        public void WriteByte(int value)
        {
            bool check = !(bufferCount == buffer.Length);
            if (!check)
            {
                check = stream == null;
                if (!check)
                {
                    stream.WriteBlock(buffer, 0, buffer.Length);
                }
                check = this.byteSink == null;
                if (!check)
                {
                    this.byteSink.Write(buffer, 0, buffer.Length);
                }
                bufferCount = 0;
            }
            buffer[bufferCount++] = (byte)value;
        }

        public void Finish()
        {
            this.Write(null, 0, 0);
            bool check = stream == null;
            if (!check)
            {
                stream.jO();
            }
        }

        /// <summary>
        /// Empties the buffer and, only when closeOnFlush is set, closes the stream.
        /// </summary>
        public void Flush()
        {
            this.Write(null, 0, 0);
            bool check = stream == null;
            if (!check)
            {
                check = !closeOnFlush;
                if (!check)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// The buffer is flushed before Position is read, because bytes still in the buffer would
        /// otherwise make the recorded position too small. Nothing is recorded on a sink that
        /// cannot seek back.
        /// </summary>
        public void FlushToFile(System.String name)
        {
            bool check = stream == null || this.byteSink != null || !stream.J.CanSeek;
            if (!check)
            {
                this.Write(null, 0, 0);
                entryNames.Add(name);
                this.entryPositions.Add(stream.J.Position);
            }
        }

        /// <summary>
        /// Same backward search as ZipOutputSink, after flushing so that both the saved end and the
        /// seek see every byte written so far. On a sink that cannot seek, this returns false
        /// without moving.
        /// </summary>
        public bool CanWriteTo(System.String name)
        {
            bool found;
            bool check = this.byteSink == null && stream != null && stream.J.CanSeek;
            if (!check)
            {
                found = false;
            }
            else
            {
                this.Write(null, 0, 0);
                savedPosition = stream.J.Position;
                found = false;
                for (int index = entryNames.F() - 1; index >= 0; index--)
                {
                    check = !((System.String)entryNames.K(index)).Equals(name);
                    if (!check)
                    {
                        stream.J.Seek((long)this.entryPositions.K(index), System.IO.SeekOrigin.Begin);
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Flushing first writes the patched header bytes still in the buffer at the patch
        /// position, before the stream jumps back to the saved end.
        /// </summary>
        public void CloseStream()
        {
            bool check = this.byteSink == null && stream != null && stream.J.CanSeek;
            if (check)
            {
                this.Write(null, 0, 0);
                stream.J.Seek(savedPosition, System.IO.SeekOrigin.Begin);
            }
        }

        public bool CanSeek()
        {
            bool result;
            // True when there is no way to seek back; GetFlags then sets the data descriptor
            // bit.
            bool check = this.byteSink != null || stream == null || !stream.J.CanSeek;
            if (!check)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
	/// <summary>
	/// Checks the zlib header, inflates through the base stream with a 4096-byte buffer, and keeps
	/// an Adler-32 over all inflated output. VerifyFooter compares that checksum with the 4-byte
	/// footer.
	/// </summary>
	internal sealed class ZlibInflateStream:InflaterStream
	{
		Adler32Checksum adler;
        private bool headerRead = false;
		public ZlibInflateStream(IStreamSource source):this(source, true)
		{
		}

		/// <summary>
		/// With readHeader false, the header is read on the first Read instead.
		/// </summary>
		public ZlibInflateStream(IStreamSource source, bool readHeader):base(source, new Inflater(), 4096)
		{
			adler = new Adler32Checksum();
			bool check = !readHeader;
			if (!check)
			{
				ReadZlibHeader();
			}
		}

        /// <summary>
        /// Reads two header bytes, where -1 means the stream ended. The low four bits of the first
        /// byte must be 8, the byte must be at most 127, bit 32 of the second must be clear, and
        /// the pair taken as a big-endian number must be a multiple of 31. For example, 120 and 156
        /// give 120*256+156 = 30876 = 31*996.
        /// </summary>
        public void ReadZlibHeader()
        {
            int cmf = baseStream.jL();
            int flg;
            bool check = !(cmf == - 1);
            if (!check)
            {
                throw new System.IO.IOException("The ZLIB header is invalid.");
            }
            flg = baseStream.jL();
            check = !(flg == - 1);
            if (!check)
            {
                throw new System.IO.IOException("The ZLIB header is invalid.");
            }
            check = (cmf & 15) == 8;
            if (!check)
            {
                throw new System.IO.IOException("Unsupported compression algorithm, or stream is not in zlib format.");
            }
            check = cmf <= 127;
            if (!check)
            {
                throw new System.IO.IOException("Unsupported LZ77 window size.");
            }
            check = !((flg & 32) == 32);
            if (!check)
            {
                throw new System.IO.IOException("Dictionaries are not supported.");
            }
            check = ((cmf << 8) + flg) % 31 == 0;
            if (!check)
            {
                throw new System.IO.IOException("FCHECK value is incorrect.");
            }
            // The two header bytes count toward totalBytes.
            totalBytes += 2L;
            headerRead = true;
        }

		public override int Read(byte[] buffer, int offset, int count)
		{
            int read, result;
            bool check = headerRead;
			if (!check)
			{
				ReadZlibHeader();
			}
			read = base.Read(buffer, offset, count);
			check = read <= 0;
			if (!check)
			{
				// Only bytes actually returned are fed to the checksum; a read of 0 or less adds
				// nothing.
				adler.Write(buffer, offset, read);
			}
			result = read;
            return result;
		}

		/// <summary>
		/// Compares the footer with the running checksum byte by byte, up to the footer's length;
		/// any difference throws CryptoException 127.
		/// </summary>
		protected internal override void  VerifyFooter()
		{
            byte[] expected = ReadFooter(footerSize);
            byte[] actual = adler.ToArray();
            for (int index = 0; index < expected.Length; index++)
            {
                bool check = expected[index] == actual[index];
                if (!check)
                {
                    throw new CryptoException(127, "The Adler-32 checksum is incorrect.");
                }
            }
		}
		
		private static int footerSize = 4;
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// Writes a two-byte zlib header and an Adler-32 trailer around the base deflate output. The
	/// checksum covers the uncompressed bytes given to WriteBlock.
	/// </summary>
	internal sealed class ZlibDeflateStream:ZlibDeflateBase
	{
		private Adler32Checksum adler = new Adler32Checksum();

		public ZlibDeflateStream(IStreamSource stream) : base(stream)
		{
		}

		public override void WriteBlock(byte[] buffer, int offset, int count)
		{
			base.WriteBlock(buffer, offset, count);
			this.adler.Write(buffer, offset, count);
		}
       
		/// <summary>
		/// Writes the two Header bytes through v.wc.
		/// </summary>
		protected internal override void  RE()
		{
			this.v.wc(Header, 0, 2);
		}

		/// <summary>
		/// Writes the checksum bytes through v.wc.
		/// </summary>
		protected internal override void  RR()
		{
			byte[] checksum = this.adler.ToArray();
			this.v.wc(checksum, 0, checksum.Length);
		}
		/// <summary>
		/// The bytes are 0x78 and 156 (the unchecked cast of -100), which pass every check in
		/// ZlibInflateStream.ReadZlibHeader.
		/// </summary>
		private static byte[] Header = new byte[]{(byte) (0x78), unchecked((byte)- 100)};
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// A write-only Stream over an IStreamSource: writes go to WriteBlock, single bytes to
	/// SetLimit, Flush to jO and Close to the target's Close. Reading, seeking, Length and Position
	/// all throw NotSupportedException.
	/// </summary>
	internal sealed class WriteOnlyStream:System.IO.Stream
	{
		internal IStreamSource target;

        internal WriteOnlyStream(IStreamSource source)
        {
            target = source;
        }

		public override bool CanRead
		{
			get
			{
                bool result = false;
				return result;
			}
			
		}
		public override bool CanSeek
		{
            get
            {
                bool result = false;
				return result;
			}
			
		}
		
		public override bool CanWrite
		{
			get
			{
                bool result = true;
				return result;
			}
			
		}
		
		public override long Length
		{
			get
			{
				throw new System.NotSupportedException("Length property not supported.");
			}
			
		}
		
		public override long Position
		{
            get
            {
                throw new System.NotSupportedException("Position property not supported.");
			}
			
			set
			{
                throw new System.NotSupportedException("Length property not supported.");
			}
			
		}
		
		public override void  Close()
		{
			target.Close();
		}
		
		public override void  Flush()
		{
			target.jO();
		}
		
		public override int  Read(byte[] buffer, int offset, int count)
		{
			throw new System.NotSupportedException("Reading not supported.");
		}
		
		public override int  ReadByte()
		{
			throw new System.NotSupportedException("Reading not supported.");
		}

		public override long  Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException("Seeking not supported.");
		}
		
		public override void  SetLength(long value)
		{
			throw new System.NotSupportedException("SetLength not supported.");
		}
		
		public override void  Write(byte[] buffer, int offset, int count)
		{
			target.WriteBlock(buffer, offset, count);
		}
		
		public override void  WriteByte(byte value)
		{
			target.SetLimit((int) value);
		}
	}
}

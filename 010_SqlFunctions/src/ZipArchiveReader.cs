/*
 * Reads a ZIP archive from a file, a byte array or a stream source. Each constructor finds the
 * end-of-central-directory record near the end of the data, switches to the Zip64 records when the
 * classic fields are saturated, and parses every central directory header into Entries.
 * OpenEntryStream then checks an entry's local header against its central record and returns a
 * stream that layers decryption and decompression over the entry's raw bytes. Local-header
 * mismatches go to the IRemoteSink, which decides whether reading goes on. Reload parses the
 * directory again only when the file's write time differs from the one Suspend recorded.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace SqlFunctions{
internal class ZipArchiveReader{
/// <summary>
/// Set by a file size above the 32-bit range or by any saturated field; once set, ApplyZip64Extra
/// runs for every later entry that has extra data.
/// </summary>
protected internal bool UseZip64=false;
/// <summary>
/// When true, skips the total-disk and version checks in the Zip64 end records.
/// </summary>
private bool lenient=false;
internal RandomAccessReader Reader;
internal KeyDerivation EncryptionData=null;
internal long CentralDirectoryOffset=0L;
/// <summary>
/// Scratch state shared by FindExtraField and its callers: removing a field replaces it with the
/// shortened array, which callers then read back.
/// </summary>
internal byte[] ExtraData=null;
private IRemoteSink sink;
internal string ArchiveEncoding="";
internal string Comment="";
internal string ArchivePath="";
internal EntryHeader[] Entries;
private bool keepStreamOpen=false;
protected internal byte[] Password=new byte[0];
/// <summary>
/// Stays -1 until a directory has been read.
/// </summary>
public int EntryCount=-1;
private long lastWriteTime=0L;
private bool suspended=false;
public ZipArchiveReader(IRemoteSink sink){this.sink=sink;}
public ZipArchiveReader(
                                                    string path,
                                                    string encoding,
                                                    IRemoteSink sink,
                                                    bool lenient)
:
   this(sink)
                {
                        this.lenient=lenient;
                        ArchiveEncoding=encoding;
                        ArchivePath=path;
                FileEntry2 file=new FileEntry2(path);
                // 4294967295 is the largest value a classic 32-bit ZIP field can hold, so larger
                // files are marked Zip64 before parsing.
                if(file.Size()>4294967295L)
                        UseZip64=true;
                Reader=new RandomAccessReader(file,"r");
        try
        {
            this.ReadCentralDirectory();
        }
        catch(Exception ex)
        {
            // Reader.x is called before rethrowing because the caller never receives an object it
            // could Close.
            Reader.x();throw ex;
        }
        }
public ZipArchiveReader(
                                                    byte[] data,
                                                    string encoding,
                                                    IRemoteSink sink,
                                                    bool lenient)
:
                this(
                            sink)
{
this.lenient=lenient;
ArchiveEncoding=encoding;
ArchivePath="";
Reader=new RandomAccessReader(data);
this.ReadCentralDirectory();
}
public ZipArchiveReader(
                                                    IStreamSource source,
                                                    string encoding,
                                                    IRemoteSink sink,
                                                    bool lenient)
:
                this(
                            sink)
{
this.lenient=lenient;
ArchiveEncoding=encoding;
ArchivePath="";
Reader=new RandomAccessReader(source);
this.ReadCentralDirectory();
}
public void SetKeepStreamOpen(bool keep)
    {keepStreamOpen=keep;}
private static long ReadLittleEndian(byte[] data,int offset,int count)
{
if(offset>data.Length-(count-1))
{
throw new IOException("Internal out of bounds error in ParseLeShort.");
}
long rv=0;
// Bytes are combined from the highest index down, so the bytes 0x34, 0x12 give 0x1234.
for(int i=count-1;i>=0;i--)
rv=(rv<<8)|((long)(data[offset+i]&0xFF));
return rv;
}
public static int ReadLeShort(byte[] data,int offset)
{
int rv=(int)ReadLittleEndian(data,offset,2);
return rv;
}
public static long ReadLeLong(byte[] data,int offset)
{
long rv=ReadLittleEndian(data,offset,8);
return rv;
}
internal int ReadByte()
{
    return Reader.K()&0xFF;
}
internal int ReadUInt16()
{
// Least significant byte first, the order ZIP uses for multi-byte fields.
return ReadByte()|((int)ReadByte()<<8);
}
internal int ReadUInt32()
{
    // The result is an int, so values of 2^31 and above come back negative; callers mask with
    // 0xFFFFFFFFL to recover the unsigned value.
    return ReadUInt16()|((int)ReadUInt16()<<16);
}
internal long ReadUInt64()
{
    // Each half is masked before combining, so a low half of 0x80000000 is not sign-extended into
    // the high 32 bits.
    return(long)ReadUInt32()&0xFFFFFFFFL|((long)ReadUInt32()&0xFFFFFFFFL)<<32; 
}
internal string ReadString(int length,bool utf8)
{
byte[] bytes=new byte[length];
Reader.J(bytes,0,bytes.Length);
// An entry's UTF-8 flag takes precedence; otherwise ArchiveEncoding selects the decoding.
return utf8?StringHelper.ty(bytes):(ArchiveEncoding.Equals("")?StringHelper.tS(bytes):StringHelper.Cw(bytes,ArchiveEncoding));
}
internal void ReadCentralDirectoryEnd(long endOffset)
{
// The 20-byte Zip64 locator sits directly before the classic end record. The loop decrements
// before each probe, so with endOffset 1000 the first probe is at 980, and the search moves
// backward from there.
long pos=endOffset-20+1;
do
{
pos--;
// The search gives up beyond 65557 bytes from the end, which is the 22-byte end record plus the
// largest 65535-byte comment.
if((pos<0)||(Reader.C()-pos>65557))
throw new CryptoException(101,"The central directory was not found.");
Reader.a(pos);
}while(ReadUInt32()!=0x07064b50);
if(ReadUInt32()!=0)
throw new CryptoException(101,"Archives spanning multiple disks are not supported.");
// The locator holds the absolute offset of the Zip64 end record; the total-disk count after it
// must be 1 unless lenient is set.
long directoryEnd=ReadUInt64();
if(!lenient&&ReadUInt32()!=1)
throw new CryptoException(101,"Archives spanning multiple disks are not supported.");
Reader.a(directoryEnd);
int signature=ReadUInt32();
if(signature!=0x06064B50)
throw new CryptoException(101,"The Zip64 central directory was not found.");
// The record size and version-made-by are skipped; version needed may not exceed 45, the Zip64
// level.
ReadUInt64();
this.ReadUInt16();
int version=this.ReadUInt16();
if(!lenient&&version>45)
throw new CryptoException(101,"The archive was created using an unsupported version of Zip.");
// The two 4-byte disk numbers are read as one 64-bit value, so both must be 0.
long disk=ReadUInt64();
if(disk!=0)
throw new CryptoException(101,"Archives spanning multiple disks are not supported.");
ReadUInt64();
long total=ReadUInt64();
// A central header takes at least 46 bytes, so a count above length/46 cannot fit; the check also
// bounds the int cast below.
if((total<0)||(total>Reader.C()/46))
throw new CryptoException(101,"Invalid number of entries in the central directory.");
EntryCount=(int)total;
// The directory size is skipped; the value after it is the directory's start offset.
ReadUInt64();
CentralDirectoryOffset=ReadUInt64();
}
private byte[] TakeZip64Extra()
{
// Zip64 extended information uses extra-field ID 1; the field is removed from ExtraData as it is
// taken.
return FindExtraField(ExtraData,1,true);
}
private byte[] FindExtraField(byte[] data,int id,bool remove)
{
// Records consist of a 2-byte tag, a 2-byte size and then size bytes; records whose tag does not
// match are skipped by 4 plus size.
if(data.Length==0)
return new byte[0];
if(data.Length<4)
{
throw new CryptoException(101,"Invalid format for extra data.");
}
for(int pos=0;pos!=data.Length;)
{
if(data.Length<pos+4)
{
throw new CryptoException(101,"Invalid format for extra data.");
}
int tag=ReadLeShort(data,pos);
int size=ReadLeShort(data,pos+2);
if(tag!=id)
{
    pos+=4+size;continue;
}
byte[] field=new byte[size];
if(pos+4+size>data.Length)
throw new CryptoException(101,"Unexpected end to extra data.");
HelperUtilities.CopyIfNonEmpty(data,pos+4,field,0,field.Length);
if(!remove)
return field;
// ExtraData becomes the data without this record, joining the bytes before pos with those after
// the record: removing a 12-byte record from 23 bytes leaves 11.
ExtraData=new byte[data.Length-(field.Length+4)];
HelperUtilities.CopyIfNonEmpty(data,0,ExtraData,0,pos);
HelperUtilities.CopyIfNonEmpty(data,pos+4+field.Length,ExtraData,pos,ExtraData.Length-pos);
return field;
}
// A missing field gives an empty array and leaves ExtraData unchanged, which is why callers load
// ExtraData before calling.
return new byte[0];
}
private void ApplyZip64Extra(EntryHeader entry)
{
byte[] extra=entry.BU();
// ExtraData is preloaded so that, when there is no Zip64 field, extra reads back unchanged; the
// entry keeps its extra data minus the Zip64 record.
ExtraData=extra;
byte[] field=this.TakeZip64Extra();
extra=ExtraData;
entry.fL(extra);
if(field.Length>0)
entry.v(true);
// 8-byte values are read only for fields holding the 0xFFFFFFFF placeholder, in this fixed order,
// and offset moves past present values only; if only the local offset is saturated, it is read
// from offset 0.
int offset=0;
if(entry.G()==0x00000000FFFFFFFFL)
{
entry.I(ReadLeLong(field,offset));
offset+=8;
}
if(entry.I()==0x00000000FFFFFFFFL)
{
entry.b(ReadLeLong(field,offset));
offset+=8;
}
if(entry.BK()==0x00000000FFFFFFFFL)
{
entry.fy(ReadLeLong(field,offset));
offset+=8;
}
}
private EntryHeader ParseLocalZip64Extra(byte[] extra)
{
    // This header only carries the two sizes back to ReadLocalHeader. A local Zip64 field must
    // hold exactly both 8-byte sizes, so any other length fails below.
    EntryHeader header=new EntryHeader("dummy");
ExtraData=extra;
byte[] field=this.TakeZip64Extra();
int offset=0;
header.I(ReadLeLong(field,offset));
offset+=8;
header.b(ReadLeLong(field,offset));
offset+=8;
if(offset!=field.Length)
throw new CryptoException(101,"Invalid Zip64 Local Extra Data Header. ["+offset+"]");
return header;
}
/// <summary>
/// Steps backward one byte at a time from pos, returning the offset of the first central header
/// signature found, or -1.
/// </summary>
internal long FindCentralHeaderSignature(long pos)
{
while(pos>=0)
{
Reader.a(pos);
if(ReadUInt32()==0x02014B50)
{
return pos;
}
pos--;
}
return -1;
}
/// <summary>
/// Counts local header signatures from the start of the data and returns the offset of the one
/// numbered index, counting from 0, or -1.
/// </summary>
internal long FindLocalHeaderOffset(int index)
{
    long end=Reader.a();
int found=-1;
for(long pos=0;pos<end-4;pos++)
{
Reader.a(pos);
if(ReadUInt32()==0x04034b50)
{
found++;
if(found==index)
{
return pos;
}
pos+=4;
}
}
return -1;
}
internal void ReadCentralDirectory()
{
// The scan starts at length minus 22, the minimum size of the end record. Because pos is
// post-decremented, after the loop it sits one byte before the record.
long pos=Reader.C()-22;
do
{
if((pos<0)||(Reader.C()-pos>65557))
throw new CryptoException(101,"The central directory was not found.");
Reader.a(pos--);
}while(ReadUInt32()!=0x06054B50);
// Fields are read at fixed offsets from endOffset: the total entry count at 10, the directory
// offset at 16 and the comment length at 20.
long endOffset=Reader.a()-4;
if(this.ReadUInt16()!=0)
throw new CryptoException(101,"Archives spanning multiple disks are not supported.");
Reader.a(endOffset+10);
EntryCount=this.ReadUInt16();
Reader.a(endOffset+16);
CentralDirectoryOffset=ReadUInt32()&0xFFFFFFFFL;
// Either field at its saturated value means the real values live in the Zip64 end record, which
// then overwrites EntryCount and CentralDirectoryOffset.
if((CentralDirectoryOffset==0xFFFFFFFFL)||EntryCount==65535)
{
    UseZip64=true;
    this.ReadCentralDirectoryEnd(endOffset);
}
Reader.a(endOffset+20);
int commentLength=this.ReadUInt16();
if(commentLength>0)
Comment=ReadString(commentLength,false);
Reader.a(CentralDirectoryOffset);
Entries=new EntryHeader[EntryCount];

        bool retried=false;
        for(int index=0;index<EntryCount;index++)
{
long start=Reader.a();
// On a bad signature one retry is allowed: it scans backward from just before the end record for a
// central header signature, restarts there and repeats the same index. A second failure throws.
if(ReadUInt32()!=0x02014B50)
{
if(retried)
    throw new CryptoException(101,"Wrong central directory signature.");
retried=true;
long found=FindCentralHeaderSignature(pos);
if(found>=0)
{
CentralDirectoryOffset=found;
Reader.a(CentralDirectoryOffset);
index--;
continue;
}
throw new CryptoException(101,"Wrong central directory signature.");
}
// Central-header fields sit at fixed offsets: version needed at 6 and flags at 8 (bit 0 encrypted,
// bit 11 UTF-8 names), followed by the method, DOS time and date, CRC and sizes. The local header
// offset is at 42, and the name begins right after it at 46.
Reader.a(start+6);
int version=this.ReadUInt16();
Reader.a(start+8);
int flags=this.ReadUInt16();
bool encrypted=(flags&1)==1;
bool utf8=(flags&2048)==2048;
int method=this.ReadUInt16();
int dosTime=ReadUInt32();
int crc=ReadUInt32();
long compressedSize=ReadUInt32()&0xFFFFFFFFL;
long size=ReadUInt32()&0xFFFFFFFFL;
int nameLength=this.ReadUInt16();
int extraLength=this.ReadUInt16();
int entryCommentLength=this.ReadUInt16();
// Skips the disk number start and the internal attributes.
this.ReadUInt16();
this.ReadUInt16();
int externalAttributes=ReadUInt32();
Reader.a(start+42);
long localOffset=ReadUInt32()&0xFFFFFFFFL;
if((localOffset==0xFFFFFFFFL)||(compressedSize==0xFFFFFFFFL)||(size==0xFFFFFFFFL))
{
    UseZip64=true;
}
// An offset of 0 is expected only for the first entry; for later entries, or after a retry, the
// local header is located by counting signatures and the read position is restored afterwards.
if(localOffset==0&&(retried||index>0))
{
long current=Reader.a();
long located=FindLocalHeaderOffset(index);
if(located>=0)
localOffset=located;
Reader.a(current);
}
string name=ReadString(nameLength,utf8);
EntryHeader entry=new EntryHeader(name);
// Method 99 is the Zip AES marker and is not stored through entry.y; entry.h(true) is called
// instead.
if(method!=99)
entry.y(method);else entry.h(true);
entry.C(crc&0xFFFFFFFFL);
entry.I(size);
entry.b(compressedSize);
entry.fI(dosTime);
entry.o(encrypted);
entry.fj(flags);
entry.fx(version);
entry.fQ(externalAttributes);
entry.fv(index);
entry.fy(localOffset);
// The name, extra data and comment follow one another, so they are read in that order.
if(extraLength>0)
{
byte[] extra=new byte[extraLength];
Reader.J(extra,0,extraLength);
entry.fL(extra);
if(this.UseZip64)
ApplyZip64Extra(entry);
// Flag bit 6 marks strong encryption, whose data is in extra field 23. When entry.a() holds, extra
// field 39169 is attached, and one KeyDerivation is created at the first such entry and shared by
// all.
bool strongEncryption=(flags&64)!=0;
if(strongEncryption)
{
byte[] strongData=this.FindExtraField(extra,23,false);
if(strongData!=null&&strongData.Length>0)
entry.fR(strongData);
}
if(entry.a())
{
byte[] aesData=this.FindExtraField(extra,39169,false);
entry.fE(aesData);
if(EncryptionData==null)EncryptionData=new KeyDerivation();
}
}
if(entryCommentLength>0)
entry.ft(ReadString(entryCommentLength,utf8));
Entries[index]=entry;
}
}
public EntryHeader GetEntry(int index)
{
return Entries[index];
}
protected internal void HandleError(bool canContinue,CryptoException error,int index)
{
// The sink receives a one-element array it may change; if the value is false after the call the
// error is thrown, otherwise reading continues.
bool[] result=new bool[1];
result[0]=canContinue;
sink.OnMessage(error.n(),
0,
index,
ArchivePath,
result);
if(!result[0])
throw error;
}
private long ReadLocalHeader(EntryHeader entry,int index)
{
long start=entry.BK();
Reader.a(start);
// Only a DOS time mismatch is reported as continuable; every other mismatch throws unless the sink
// flips its flag to true.
if(ReadUInt32()!=0x04034b50)
{
HandleError(false,new CryptoException(101,"Wrong local header signature"),index);
}
Reader.a(start+6);
int flags=this.ReadUInt16();
if(entry.W()!=((flags&1)==1))
HandleError(false,new CryptoException(101,"Encryption bit mismatch"),index);
if(entry.U()!=this.ReadUInt16())
HandleError(false,new CryptoException(101,"Compression method mismatch"),index);
long dosTime=ReadUInt32();
if((dosTime!=0)&&(entry.Ba()!=dosTime))
HandleError(true,new CryptoException(101,"Dos time mismatch"),index);
Reader.a(start+26);
int nameLength=this.ReadUInt16();
int extraLength=this.ReadUInt16();
// The local header has 30 fixed bytes, so the data starts after them plus the name and extra
// lengths read at 26 and 28.
long dataOffset=start+30+nameLength+extraLength;
long size=0,compressedSize=0;
// With flag bit 3 set, the CRC and sizes are stored in a data descriptor after the data, so they
// are compared only when the bit is clear.
if((flags&8)!=8)
{
Reader.a(start+14);
if(entry.n()!=(ReadUInt32()&0xFFFFFFFFL))
HandleError(false,new CryptoException(101,"CRC mismatch"),index);
long compressed=ReadUInt32()&0xFFFFFFFFL;
long uncompressed=ReadUInt32()&0xFFFFFFFFL;
if(compressed!=0xFFFFFFFFL)
compressedSize=compressed;
if(uncompressed!=0xFFFFFFFFL)
size=uncompressed;
// If either local size is saturated, both sizes are taken from the local Zip64 field.
if((compressed==0xFFFFFFFFL)||(uncompressed==0xFFFFFFFFL))
{
Reader.a(start+30+nameLength);
byte[] extra=new byte[extraLength];
for(int i=0;i<extraLength;i++)
extra[i]=Reader.K();
EntryHeader local=ParseLocalZip64Extra(extra);
compressedSize=local.I();
size=local.G();
}
if(size!=entry.G())
HandleError(false,new CryptoException(101,"Decompressed size mismatch in local header"),index);
if(compressedSize!=entry.I())
HandleError(false,new CryptoException(101,"Ccompressed size mismatch in local header"),index);
}
return dataOffset;
}
public IStreamSource OpenEntryStream(int index)
{
// Entries is null after Close.
if(Entries==null)throw new CryptoException(199,"Zip file has closed");
EntryHeader entry=this.GetEntry(index);
long dataOffset=ReadLocalHeader(entry,index);
int method=entry.F();
// The raw window is bounded by the stored compressed size. If the entry is encrypted, AES, strong
// or traditional PKWARE decryption is layered on top before decompression.
IStreamSource source=new ZipEntryDataStream(Reader,dataOffset,entry.I());
if(entry.W())
{
if(this.Password.Length==0)
throw new CryptoException(105,"A password is required, but was not supplied.");
if(entry.a())
    source=new AesDecryptStream(source,Password,entry.z(),entry.I(),EncryptionData);
else if(entry.S())
    source=new StrongEncryptStream(source,Password,entry.I());
else
    source=new ZipPkwareDecryptStream(source,Password,entry.n(),entry.Ba());
}
bool checkCrc=!entry.l();
// The method selects the decompressor: 0 stored, 8 deflate, 9 deflate64, 12 bzip2, and 98 through
// DecoderWithParam. The CRC is passed on as an int bit pattern.
switch(method)
{
case 0:
return new ZipStoredStream(source,(int)(entry.n()&0xFFFFFFFFL),checkCrc);
case 8:
return new InflaterStream(source,new Inflater(),4096,(int)(entry.n()&0xFFFFFFFFL),checkCrc);
case 9:
return new InflaterStream(source,new Deflate64Decoder(),4096,(int)(entry.n()&0xFFFFFFFFL),checkCrc);
case 98:
return new InflaterStream(source,new DecoderWithParam(entry.I()),4096,(int)(entry.n()&0xFFFFFFFFL),checkCrc);
case 12:
return new Bzip2Stream(source,new Bzip2Decoder(),4096,(int)(entry.n()&0xFFFFFFFFL),checkCrc);
default:
throw new CryptoException(199,"Unsupported compression method");
}
}
public virtual void SetPassword(byte[] password)
{
Password=password;
}
public virtual void Close()
{
// Suspend has already called Reader.x, so Close does not call it again while suspended.
if(!this.suspended)Reader.x();
Entries=null;
}
public void Suspend()
{
Reader.x();
suspended=true;
// The write time is recorded only when Reader.T() holds, and Reload compares against it.
if(!Reader.T())return;
lastWriteTime=new FileEntry2(ArchivePath).GetLastWriteUnixMillis();
}
public void Resume()
{
if(!suspended)
{
Reader.x();
}
else
suspended=false;
lastWriteTime=0L;
}
/// <summary>
/// Opens a new reader on ArchivePath and reads the central directory again only if the file's last
/// write time differs from the recorded one.
/// </summary>
public void Reload()
{
if(!Reader.T())return;
suspended=false;
FileEntry2 file=new FileEntry2(ArchivePath);
Reader=new RandomAccessReader(file,"r");
if(lastWriteTime!=new FileEntry2(ArchivePath).GetLastWriteUnixMillis())
{
Entries=null;
try
{
this.ReadCentralDirectory();
}
catch(IOException ex)
{
Reader.x();throw ex;
}
}
}
}
}

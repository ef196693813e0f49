/*
 * Reads ZIP entry data through IStreamSource. ZipEntryDataStream exposes a bounded byte range of
 * the archive, and ZipPkwareDecryptStream undoes traditional PKWARE encryption after checking the
 * password against a 12-byte header. ZipStoredStream passes stored data through while computing a
 * CRC-32, which Close compares with the expected value.
 */
using System.IO;
using System.Security.Cryptography;
namespace SqlFunctions{
internal sealed class ZipPkwareDecryptStream:IStreamSource{
internal IStreamSource InnerStream;
internal ZipCipherKeys Keys;
internal long CheckCrc,ModifiedTime;
public ZipPkwareDecryptStream(
                                                    IStreamSource source,
                                                    byte[] password,
                                                    long crc,
                                                    long modifiedTime){InnerStream=source;Keys=new ZipCipherKeys(password);this.CheckCrc=crc;
// VerifyHeader runs in the constructor, so the 12 header bytes are consumed and the key state
// advanced before any data is read.
this.ModifiedTime=modifiedTime;VerifyHeader();}
public override int ReadByte(){
int read=InnerStream.ReadByte();
if(read==-1)return-1;
// Each byte is XORed with Keys.q() and the result passed to Keys.o before the next byte, so bytes
// are handled once each, in stream order.
int value=(read&0x0FF)^Keys.q();
Keys.o((byte)value);
return(value&0x0FF);
}
public override int Read(byte[] buffer,int offset,int count){
int read=InnerStream.Read(buffer,offset,count);
for(int j=0;j<read;j++)
{
buffer[offset+j]=(byte)((buffer[offset+j]&0x0FF)^Keys.q());
Keys.o(buffer[offset+j]);
}
return read;
}
private void VerifyHeader(){
for(int i=0;i<12;i++)
{
int c=InnerStream.ReadByte();
// Only the last header byte is checked: it must equal the top byte of the CRC or the high byte of
// the modified time, so CRC 0xAB123456 gives 0xAB.
if(i==11)
{
byte check=(byte)(c^Keys.q());
byte crcByte=(byte)(CheckCrc>>24);
byte timeByte=(byte)(ModifiedTime>>8);
if(check!=crcByte&&check!=timeByte)
throw new CryptoException(105,"The password supplied is incorrect.");
}
// Every header byte, the last one included, goes through Keys.o, so the key state lines up with
// the data that follows.
Keys.o((byte)(c^Keys.q()));
}
}
}
internal sealed class ZipStoredStream:IStreamSource{
internal IStreamSource InnerStream;
internal Crc32Calculator Crc32=null;
internal int ExpectedCrc;
public ZipStoredStream(
                                                    IStreamSource source,
                                                    int crc,
                                                    bool checkCrc){InnerStream=source;if(checkCrc){Crc32=new Crc32Calculator();ExpectedCrc=crc;}}
public override int ReadByte(){
throw new	IOException("Method not supported");
}
public override int Available(){
throw new	IOException("Method not supported");
}
public override long Skip(long count){
return InnerStream.Skip(count);
}
public override int Read(byte[] buffer,int offset,int count){
int read=InnerStream.Read(buffer,offset,count);
// The CRC is computed only when a check was requested, over exactly the bytes returned.
if(Crc32!=null)
Crc32.wO(buffer,offset,read);
return read;
}
public override void Close(){
InnerStream.Close();
if(Crc32!=null)
{
// The CRC is compared only on Close, after all reading; masking the stored int restores its
// unsigned value.
if((ExpectedCrc&0xFFFFFFFFL)!=Crc32.js())
throw new CryptoException(127,"The CRC checksum is incorrect.");
}
}
}
internal sealed class ZipEntryDataStream:IStreamSource{
internal RandomAccessReader Archive;
internal long Position,EndPosition;
public ZipEntryDataStream(
                                                    RandomAccessReader archive,
                                                    long start,
                                                    long length
                                                    ){Archive=archive;this.Position=start;
                                                        EndPosition=start+length;}
public override int Available(){
// The bytes left in the window, cast to int.
return(int)(EndPosition-Position);}
public override int ReadByte(){
if(Position==EndPosition)return-1;
Archive.a(Position++);
return Archive.K()&0x0FF;}
public override int Read(byte[] buffer,
                                                    int offset,
                                                    int count){
// Reads are clamped to the window, so asking for 100 bytes with 30 left reads at most 30; -1 is
// returned only when the clamp leaves nothing.
if(count>EndPosition-Position)
{
count=(int)(EndPosition-Position);
if(count==0)
return-1;
}
// Archive is the reader ZipArchiveReader also uses for parsing, so Position is applied to it
// before every read.
Archive.a(Position);
int read=Archive.J(buffer,offset,count);
if(read>0)
{
Position+=read;
}
return read;
}
public override long Skip(long count){
    // Only Position moves, clamped to the window; a negative count skips nothing.
    if(count<0)return 0;
if(count>EndPosition-Position)
count=EndPosition-Position;
Position+=count;
return count;
}

}
}

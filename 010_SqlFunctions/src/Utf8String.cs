/*
 * UTF8String element, tag 12, passing its stored bytes and tag to the writer.
 */
namespace  SqlFunctions {


internal sealed class Utf8String : AsnElement
{
    public Utf8String()
    {
        this.F = 12;
    }

    public override void WriteUtf8(Asn1Node writer)
    {
        writer.C(this.b, this.F);
    }
}
}

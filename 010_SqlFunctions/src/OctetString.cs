/*
 * Octet string element, tag 4, passing its content bytes and tag to the writer; Ia5String reuses
 * it with another tag.
 */
namespace  SqlFunctions {


internal class OctetString : AsnElement
{
    public OctetString()
    {
        this.F = 4;
    }

    public OctetString(byte[] contents)
    {
        this.F = 4;
        this.b = contents;
    }

    public override void WriteBytes(Asn1Node writer)
    {
        writer.C(this.b, this.F);
    }
}
}

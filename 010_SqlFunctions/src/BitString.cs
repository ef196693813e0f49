/*
 * Bit string element, tag 3, whose byte contents go to the writer's Hm call together with that
 * tag.
 */
namespace  SqlFunctions {


internal sealed class BitString : AsnElement
{
    public BitString()
    {
        this.F = 3;
    }

    public BitString(byte[] contents)
    {
        this.F = 3;
        this.b = contents;
    }

    public override void WriteBitString(Asn1Node writer)
    {
        writer.Hm(this.b, this.F);
    }
}
}

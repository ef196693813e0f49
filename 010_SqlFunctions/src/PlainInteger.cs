/*
 * Integer element, tag 2, that writes its raw content bytes without parsing them.
 */
namespace  SqlFunctions {


internal class PlainInteger : AsnElement
{
    public PlainInteger()
    {
        this.F = 2;
    }

    public override void WritePlainInteger(Asn1Node writer)
    {
        writer.r(this.b, this.F);
    }
}
}

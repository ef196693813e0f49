/*
 * Octet string variant that changes only the tag, to 0x16 (IA5String).
 */
namespace  SqlFunctions {


internal sealed class Ia5String : OctetString
{
    public Ia5String()
    {
        this.F = 0x16;
    }
}
}

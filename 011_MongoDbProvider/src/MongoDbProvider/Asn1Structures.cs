/*
 * Defines ASN.1 structures derived from Asn1Object that encode into an Asn1Writer and decode from
 * a byte buffer at an offset: a context-tagged name choice, an identifier-plus-value pair, an RSA
 * private key with optional extra primes, small integer sequences, a key info wrapper and an
 * algorithm identifier. Most Encode overrides write their children in field order into a fresh
 * writer, call R with the tag G, then pass the writer's vj result to the caller through k.
 * Decoding reads children in that same field order and mostly stops at the first child whose x
 * flag is false, returning the offset reached; otherwise the final offset goes through q. Field
 * order is therefore the wire order in both directions, so reordering fields or calls breaks round
 * trips.
 */
using System;

namespace MongoDbProvider
{
    /// <summary>
    /// Holds one context-tagged name as text: the low four bits of G pick the kind, and ValueText
    /// carries the value, with addresses in dotted four-part form.
    /// </summary>
    internal sealed class GeneralName : Asn1Object
    {
        internal string ValueText = "";

        /// <summary>
        /// Both Encode and Decode overwrite this with G &amp; 15, so it reflects the last operation
        /// rather than acting as an input.
        /// </summary>
        internal int TagNumber = 0;

        public GeneralName()
        {
            // 160 has low four bits of 0, which Encode rejects, so G must be set to a supported
            // tag before encoding.
            base.G = 160;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // Unlike the sequence types below, the tag is passed to R before the content is
            // written.
            writer.R(base.G);
            this.TagNumber = base.G & 15;
            // The low nibble selects the encoding: for G = 130, 130 & 15 = 2 and the text goes
            // through vC; for G = 135 the case is 7 and the text is packed as four bytes.
            switch (base.G & 15)
            {
                case 1:
                case 2:
                case 6:
                    writer.S(Asn1Utilities.vC(this.ValueText));
                    break;
                case 7:
                    // The text is split on dots; anything other than exactly four parts, such as
                    // "10.0.1", throws.
                    string[] parts = Asn1Utilities.jx(this.ValueText, ".");
                    bool isIpv4 = parts.Length == 4;
                    if (!isIpv4)
                    {
                        throw new ExceptionFormatter(this.ValueText + " not supported");
                    }
                    byte[] address = new byte[]
                    {
                        (byte)(int.Parse(parts[0]) & 255),
                        (byte)(int.Parse(parts[1]) & 255),
                        (byte)(int.Parse(parts[2]) & 255),
                        (byte)(int.Parse(parts[3]) & 255)
                    };
                    writer.S(address);
                    break;
                // Tags 0 and 8, and any unlisted value, cannot be encoded here and throw with G in
                // the message.
                case 0:
                case 8:
                default:
                    throw new ExceptionFormatter("SubjectAltName:" + base.G + " not supported.");
            }
            output.k(writer.vj());
        }

        public override int Decode(byte[] buffer, int offset)
        {
            int next;

            // At or past the end of the buffer nothing is read and the offset comes back
            // unchanged.
            bool atEnd = offset >= buffer.Length;
            if (atEnd)
            {
                next = offset;
            }
            else
            {
                // start keeps the entry offset so a failed inner decode can return it, leaving the
                // caller's position where it was.
                int start = offset;
                Asn1Object inner = null;
                // The inner type is chosen from the low four bits of the value B gives for the
                // current offset; an unlisted kind throws error 446 before anything is assigned.
                int tag = this.B(buffer, offset) & 15;
                this.TagNumber = tag;
                switch (tag)
                {
                    case 0:
                        inner = new OtherName();
                        break;
                    case 1:
                        inner = new Asn1Ia5String();
                        break;
                    case 2:
                        inner = new Asn1Ia5String();
                        break;
                    case 6:
                        inner = new Asn1Ia5String();
                        break;
                    case 7:
                        inner = new Asn1OctetString();
                        break;
                    default:
                        throw new ExceptionFormatter(446, "Error decoding.");
                }
                // G is rebuilt as the kind with bit 128 set, e.g. kind 7 becomes 135, so a later
                // Encode sees the same low nibble.
                base.G = (tag | 128);
                // The inner object is given that same B value through S and then decodes from the
                // same offset.
                inner.S(this.B(buffer, offset));
                offset = inner.Decode(buffer, offset);
                // When the inner object's x flag is false, ValueText is left as it was and start
                // is returned.
                if (!inner.x)
                {
                    next = start;
                }
                else
                {
                    // Only a kind-0 name whose type identifier equals this exact OID string takes
                    // the zero-terminated path; other kind-0 names fall through to vA.
                    bool isPrincipalName = (tag == 0 && ((OtherName)inner).TypeId.H.Equals("1.3.6.1.4.1.311.20.2.3"));
                    if (isPrincipalName)
                    {
                        byte[] content = ((OtherName)inner).Value.G.cgo;
                        int length = 0;
                        // The value is cut at the first zero byte: for bytes 61 62 00 63 the loop
                        // stops at length 2 and only two bytes go to u; with no zero byte the
                        // whole array is used.
                        while (length < content.Length && content[length] != 0)
                        {
                            length++;
                        }
                        this.ValueText = Asn1Utilities.u(content, 0, length);
                    }
                    else
                    {
                        bool isAddress = (tag == 7);
                        if (isAddress)
                        {
                            // An address must be exactly four bytes; any other length, such as 16,
                            // throws error 446.
                            bool badLength = (inner.cgo.Length != 4);
                            if (badLength)
                            {
                                throw new ExceptionFormatter(446, "Error decoding.");
                            }
                            this.ValueText = (int)(inner.cgo[0] & 255) + "." + (int)(inner.cgo[1] & 255) + "." + (int)(inner.cgo[2] & 255) + "." + (int)(inner.cgo[3] & 255);
                        }
                        else
                        {
                            // Kinds 1, 2 and 6, and kind-0 names with another identifier, become
                            // text through vA over the inner cgo bytes.
                            this.ValueText = Asn1Utilities.vA(inner.cgo);
                        }
                    }
                    // The inner object's l and s values are copied onto this one before q is
                    // applied to the final offset.
                    base.l = inner.l;
                    this.s = inner.s;
                    offset = base.q(buffer, offset);
                    next = offset;
                }
            }

            return next;
        }
    }

    /// <summary>
    /// A sequence of a type identifier followed by a tagged value whose inner type depends on that
    /// identifier.
    /// </summary>
    internal sealed class OtherName : Asn1Object
    {
        internal Asn1ObjectIdentifier TypeId = new Asn1ObjectIdentifier();

        /// <summary>
        /// Created with tag 160; what it holds is only chosen during decoding.
        /// </summary>
        internal Asn1ExplicitValue Value = new Asn1ExplicitValue(160);

        public OtherName()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // TypeId is written before Value, matching the order DecodeBody reads them.
            this.TypeId.Encode(writer);
            this.Value.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            offset = this.TypeId.Decode(buffer, offset);
            if (!this.TypeId.x)
            {
                return offset;
            }
            // The value's inner type is picked by exact string match: one identifier decodes into
            // an Asn1AnyValue, another into an Asn1OctetString.
            if (this.TypeId.H.Equals("1.3.6.1.4.1.311.20.2.3"))
            {
                offset = this.Value.E(buffer, offset, new Asn1AnyValue());
                if (!this.Value.x)
                {
                    return offset;
                }
            }
            else if (this.TypeId.H.Equals("1.3.6.1.4.1.311.25.1"))
            {
                offset = this.Value.E(buffer, offset, new Asn1OctetString());
                if (!this.Value.x)
                {
                    return offset;
                }
            }
            // For any other identifier Value is not decoded at all, and the offset after TypeId
            // goes straight to q.
            return base.q(buffer, offset);
        }
    }

    /// <summary>
    /// Sealed subclass with no members of its own; it behaves as its Asn1OctetString base.
    /// </summary>
    internal sealed class OctetStringContent : Asn1OctetString
    {
        public OctetStringContent()
        {
        }
    }

    /// <summary>
    /// Sealed subclass with no members of its own; it behaves as its Asn1Enumerated base.
    /// </summary>
    internal sealed class EnumeratedContent : Asn1Enumerated
    {
        public EnumeratedContent()
        {
        }
    }

    /// <summary>
    /// Nine integers in fixed order followed by an optional sequence of extra primes, whose
    /// presence is detected from the next byte during decoding.
    /// </summary>
    internal sealed class RsaPrivateKey : Asn1Object
    {
        internal Asn1SmallInteger Version = new Asn1SmallInteger();

        internal Asn1Integer Modulus = new Asn1Integer();

        internal Asn1Integer PublicExponent = new Asn1Integer();

        internal Asn1Integer PrivateExponent = new Asn1Integer();

        internal Asn1Integer Prime1 = new Asn1Integer();

        internal Asn1Integer Prime2 = new Asn1Integer();

        internal Asn1Integer Exponent1 = new Asn1Integer();

        internal Asn1Integer Exponent2 = new Asn1Integer();

        internal Asn1Integer Coefficient = new Asn1Integer();

        internal OtherPrimeInfos OtherPrimes = new OtherPrimeInfos();

        /// <summary>
        /// Set once DetectOtherPrimes has run and never cleared, so a reused instance keeps its
        /// first detection result.
        /// </summary>
        private bool otherPrimesChecked = false;

        public RsaPrivateKey()
        {
            base.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // This write order must match DecodeBody exactly, since decoding reads the nine fields
            // positionally.
            this.Version.Encode(writer);
            this.Modulus.Encode(writer);
            this.PublicExponent.Encode(writer);
            this.PrivateExponent.Encode(writer);
            this.Prime1.Encode(writer);
            this.Prime2.Encode(writer);
            this.Exponent1.Encode(writer);
            this.Exponent2.Encode(writer);
            this.Coefficient.Encode(writer);
            // Extra primes are written only when a() reports them, and they take tag 48 (SEQUENCE)
            // just before encoding.
            if (this.OtherPrimes.a())
            {
                this.OtherPrimes.S(48);
                this.OtherPrimes.Encode(writer);
            }
            writer.R(base.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            // At the first field whose x flag is false the offset reached is returned without q,
            // leaving later fields at their defaults.
            offset = this.Version.Decode(buffer, offset);
            if (!this.Version.x)
            {
                return offset;
            }
            offset = this.Modulus.Decode(buffer, offset);
            if (!this.Modulus.x)
            {
                return offset;
            }
            offset = this.PublicExponent.Decode(buffer, offset);
            if (!this.PublicExponent.x)
            {
                return offset;
            }
            offset = this.PrivateExponent.Decode(buffer, offset);
            if (!this.PrivateExponent.x)
            {
                return offset;
            }
            offset = this.Prime1.Decode(buffer, offset);
            if (!this.Prime1.x)
            {
                return offset;
            }
            offset = this.Prime2.Decode(buffer, offset);
            if (!this.Prime2.x)
            {
                return offset;
            }
            offset = this.Exponent1.Decode(buffer, offset);
            if (!this.Exponent1.x)
            {
                return offset;
            }
            offset = this.Exponent2.Decode(buffer, offset);
            if (!this.Exponent2.x)
            {
                return offset;
            }
            offset = this.Coefficient.Decode(buffer, offset);
            if (!this.Coefficient.x)
            {
                return offset;
            }
            // Detection runs only on the first decode of this instance.
            if (!this.otherPrimesChecked)
            {
                // When the nine integers end exactly at the buffer end there is nothing to
                // inspect, so q runs without setting otherPrimesChecked or touching OtherPrimes.
                if (offset >= buffer.Length)
                {
                    return base.q(buffer, offset);
                }
                this.DetectOtherPrimes(buffer, offset);
            }
            // OtherPrimes is decoded only when a() reports it; its x flag is not checked, so its
            // offset goes to q either way.
            if (this.OtherPrimes.a())
            {
                offset = this.OtherPrimes.Decode(buffer, offset);
            }
            return base.q(buffer, offset);
        }

        /// <summary>
        /// If the value B gives at offset equals 48, OtherPrimes.D(true) is called;
        /// otherPrimesChecked is set whatever that value was.
        /// </summary>
        private void DetectOtherPrimes(byte[] buffer, int offset)
        {
            bool isSequence = this.B(buffer, offset) == 48;
            if (isSequence)
            {
                this.OtherPrimes.D(true);
            }
            this.otherPrimesChecked = true;
        }
    }

    /// <summary>
    /// Sequence-of container whose Encode accepts only OtherPrimeInfo elements.
    /// </summary>
    internal sealed class OtherPrimeInfos : Asn1SequenceOf
    {
        public OtherPrimeInfos()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            // Elements are read from u by index up to u.v(); an element of any other type aborts
            // with error 222 before R or k is called, so nothing reaches output.
            for (int i = 0; i < this.u.v(); i++)
            {
                bool invalid = !(this.u.S(i) is OtherPrimeInfo);
                if (invalid)
                {
                    throw new ExceptionFormatter(222, "Type validation error in OtherPrimeInfos.");
                }
                ((OtherPrimeInfo)this.u.S(i)).Encode(writer);
            }
            writer.R(this.G);
            output.k(writer.vj());
        }

        /// <summary>
        /// Returns a new OtherPrimeInfo on every call, so elements never share an instance.
        /// </summary>
        protected internal override Asn1Object CreateElement()
        {
            Asn1Object element = new OtherPrimeInfo();
            return element;
        }
    }

    /// <summary>
    /// Three large integers written and read in the order Prime, Exponent, Coefficient.
    /// </summary>
    internal sealed class OtherPrimeInfo : Asn1Object
    {
        internal Asn1LargeInteger Prime = new Asn1LargeInteger();

        internal Asn1LargeInteger Exponent = new Asn1LargeInteger();

        internal Asn1LargeInteger Coefficient = new Asn1LargeInteger();

        public OtherPrimeInfo()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.Prime.Encode(writer);
            this.Exponent.Encode(writer);
            this.Coefficient.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            // Stops at the first field whose x flag is false and returns the offset reached; q is
            // applied only when all three succeed.
            offset = this.Prime.Decode(buffer, offset);
            bool ok = this.Prime.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Exponent.Decode(buffer, offset);
                ok = this.Exponent.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = this.Coefficient.Decode(buffer, offset);
                    ok = this.Coefficient.x;
                    if (!ok)
                    {
                        result = offset;
                    }
                    else
                    {
                        offset = base.q(buffer, offset);
                        result = offset;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Sealed subclass with no members of its own; it behaves as its Asn1Integer base.
    /// </summary>
    internal sealed class IntegerContent : Asn1Integer
    {
        public IntegerContent()
        {
        }
    }

    /// <summary>
    /// Two-integer sequence under tag 48; First is always encoded and decoded before Second.
    /// </summary>
    internal sealed class IntegerPair : Asn1Object
    {
        internal Asn1Integer First = new Asn1Integer();

        internal Asn1Integer Second = new Asn1Integer();

        public IntegerPair()
        {
            base.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.First.Encode(writer);
            this.Second.Encode(writer);
            writer.R(base.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            // If First fails its x check, Second is not attempted and keeps its default value.
            offset = this.First.Decode(buffer, offset);
            bool ok = this.First.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Second.Decode(buffer, offset);
                ok = this.Second.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = base.q(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Three-integer sequence under tag 48, handled in the order First, Second, Third.
    /// </summary>
    internal sealed class IntegerTriple : Asn1Object
    {
        internal Asn1Integer First = new Asn1Integer();

        internal Asn1Integer Second = new Asn1Integer();

        internal Asn1Integer Third = new Asn1Integer();

        public IntegerTriple()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.First.Encode(writer);
            this.Second.Encode(writer);
            this.Third.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            // Each integer must pass its x check before the next is read; the offset at the first
            // failure is returned without q.
            offset = this.First.Decode(buffer, offset);
            bool ok = this.First.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Second.Decode(buffer, offset);
                ok = this.Second.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = this.Third.Decode(buffer, offset);
                    ok = this.Third.x;
                    if (!ok)
                    {
                        result = offset;
                    }
                    else
                    {
                        offset = base.q(buffer, offset);
                        result = offset;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The data constructor passes the bytes straight to the Asn1RawValue base.
    /// </summary>
    internal sealed class RawContent : Asn1RawValue
    {
        public RawContent()
        {
        }

        public RawContent(byte[] data) : base(data)
        {
        }
    }

    /// <summary>
    /// Same layout as IntegerPair: two integers under tag 48 with First always before Second.
    /// </summary>
    internal sealed class ValuePair : Asn1Object
    {
        internal Asn1Integer First = new Asn1Integer();

        internal Asn1Integer Second = new Asn1Integer();

        public ValuePair()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.First.Encode(writer);
            this.Second.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            // A false x flag on First skips Second and q; the offset reached is returned as is.
            offset = this.First.Decode(buffer, offset);
            bool ok = this.First.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Second.Decode(buffer, offset);
                ok = this.Second.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = base.q(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Sequence of Algorithm, Version and PrivateKey in that order, with PrivateKey held as an
    /// Asn1RawValue.
    /// </summary>
    internal sealed class PrivateKeyInfo : Asn1Object
    {
        internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();

        internal Asn1Enumerated Version = new Asn1Enumerated();

        internal Asn1RawValue PrivateKey = new Asn1RawValue();

        public PrivateKeyInfo()
        {
            this.G = 48;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.Algorithm.Encode(writer);
            this.Version.Encode(writer);
            this.PrivateKey.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        /// <summary>
        /// Each child is decoded in field order; the first with a false x flag ends decoding and
        /// its offset is returned without q.
        /// </summary>
        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            offset = this.Algorithm.Decode(buffer, offset);
            bool ok = this.Algorithm.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.Version.Decode(buffer, offset);
                ok = this.Version.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = this.PrivateKey.Decode(buffer, offset);
                    ok = this.PrivateKey.x;
                    if (!ok)
                    {
                        result = offset;
                    }
                    else
                    {
                        offset = base.q(buffer, offset);
                        result = offset;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Four children in fixed order: a small integer, an OID value, a null and a tagged value.
    /// </summary>
    internal sealed class AlgorithmIdentifier : Asn1Object
    {
        internal Asn1SmallInteger Version = new Asn1SmallInteger();

        internal Asn1OidValue ObjectId = new Asn1OidValue();

        internal Asn1Null Parameters = new Asn1Null();

        internal Asn1TaggedValue TaggedValue = new Asn1TaggedValue();

        public AlgorithmIdentifier()
        {
            this.G = 48;
            // The tagged child gets tag 160 here, before any encode or decode uses it.
            this.TaggedValue.G = 160;
        }

        public override void Encode(Asn1Writer output)
        {
            Asn1Writer writer = new Asn1Writer();
            this.Version.Encode(writer);
            this.ObjectId.Encode(writer);
            this.Parameters.Encode(writer);
            this.TaggedValue.Encode(writer);
            writer.R(this.G);
            output.k(writer.vj());
        }

        /// <summary>
        /// Version, ObjectId, Parameters and TaggedValue must all pass their x checks before q
        /// runs; the first failure returns its offset.
        /// </summary>
        protected internal override int DecodeBody(byte[] buffer, int offset)
        {
            offset = this.Version.Decode(buffer, offset);
            bool ok = this.Version.x;
            int result;
            if (!ok)
            {
                result = offset;
            }
            else
            {
                offset = this.ObjectId.Decode(buffer, offset);
                ok = this.ObjectId.x;
                if (!ok)
                {
                    result = offset;
                }
                else
                {
                    offset = this.Parameters.Decode(buffer, offset);
                    ok = this.Parameters.x;
                    if (!ok)
                    {
                        result = offset;
                    }
                    else
                    {
                        offset = this.TaggedValue.Decode(buffer, offset);
                        ok = this.TaggedValue.x;
                        if (!ok)
                        {
                            result = offset;
                        }
                        else
                        {
                            offset = base.q(buffer, offset);
                            result = offset;
                        }
                    }
                }
            }
            return result;
        }
    }
}

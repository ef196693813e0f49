/*
 * Encodes and decodes a family of nested ASN.1-style records (versioned and signed records,
 * extensions, general names, key structures) and adds file and time helpers. Each record's Encode
 * writes its child elements in a fixed order into a fresh Asn1Node, calls body.h(F) once they are
 * all in, and appends the result to the caller's node. Decode walks the same fields in the same
 * order, passing the offset returned by one Ok call to the next, and stops at the first child
 * whose c is false. Optional parts are decided once per instance by comparing the value h returns
 * at the current offset. The list classes encode only children of one expected type, and
 * CreateChild supplies new instances. FileEntry2 wraps a FileInfo, holds back construction errors
 * until a path is needed, and uses UnixTimeConverter for timestamps.
 */
namespace SqlFunctions {
    /// <summary>
    /// Fields are handled in declaration order, except that at most one of ModeOneBranch or
    /// ModeThreeBranch is used, chosen by Version.b. The two optional parts sit at different
    /// places: OptionA comes after CoreSequence and OptionB after Footer.
    /// </summary>
    internal sealed class VersionedRecord : AsnElement {
        internal VersionElement Version = new VersionElement();
        internal ConstructedOctetString ModeOneBranch = new ConstructedOctetString();
        internal TaggedBranchElement ModeThreeBranch = new TaggedBranchElement();
        internal DigestAlgorithmInfo CoreSequence = new DigestAlgorithmInfo();
        internal AttributeEntrySet OptionA = new AttributeEntrySet();
        internal ElementBase Trailer = new DigestAlgorithmInfo();
        internal TrailingElement Footer = new TrailingElement();
        internal ImplicitOptionalElement OptionB = new ImplicitOptionalElement();
        /// <summary>
        /// Set by CheckOptionA and CheckOptionB and never reset, so a second Decode on the same
        /// instance keeps the first presence decision instead of checking the bytes again.
        /// </summary>
        private bool optionAChecked = false;
        private bool optionBChecked = false;
        /// <summary>
        /// Both options start with M(false), so a fresh record leaves them out on Encode. Their F
        /// values, 160 and 161, match the values the Check methods compare against.
        /// </summary>
        public VersionedRecord() {
            base.F = 48;
            OptionA.M(false);
            OptionB.M(false);
            OptionA.F = 160;
            OptionB.F = 161;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            Version.tw(body);
            // A Version.b other than 1 or 3 writes neither branch here and does not throw, whereas
            // Decode throws for such a version.
            if (Version.b == 1) {
                ModeOneBranch.EncodeTo(body);
            } else if (Version.b == 3) {
                // F is set to 128 before every write, replacing whatever value ModeThreeBranch
                // held, including one left by Decode.
                ModeThreeBranch.F = 128;
                ModeThreeBranch.tw(body);
            }
            CoreSequence.tw(body);
            if (OptionA.x()) {
                // S(160) is applied on each encode just before the write, so the value written
                // does not depend on earlier state.
                OptionA.S(160);
                OptionA.WriteChildren(body);
            }
            Trailer.tw(body);
            Footer.tw(body);
            if (OptionB.x()) {
                OptionB.S(161);
                OptionB.tw(body);
            }
            // The children are gathered in body first, so body.h(base.F) runs only once the whole
            // content is present; the bytes are then appended to output.
            body.h(base.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            // Each step feeds the offset from the previous Ok call into the next. A false c on any
            // required field returns the offset reached so far and leaves later fields unread.
            offset = Version.Ok(data, offset);
            if (!Version.c) {
                return offset;
            }
            if (Version.b == 1) {
                offset = ModeOneBranch.Ok(data, offset);
                if (!ModeOneBranch.c) {
                    return offset;
                }
            } else if (Version.b == 3) {
                offset = ModeThreeBranch.Ok(data, offset);
                if (!ModeThreeBranch.c) {
                    return offset;
                }
            } else {
                // Versions other than 1 and 3 are rejected with code 446 before CoreSequence is
                // read.
                throw new CryptoException(446, "not supported version number");
            }
            offset = CoreSequence.Ok(data, offset);
            if (!CoreSequence.c) {
                return offset;
            }
            // If the data ends right after CoreSequence, decoding returns here without reading
            // Trailer or Footer, and optionAChecked stays false.
            if (!optionAChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckOptionA(data, offset);
            }
            if (OptionA.x()) {
                offset = OptionA.Ok(data, offset);
            }
            offset = Trailer.Ok(data, offset);
            if (!Trailer.c) {
                return offset;
            }
            offset = Footer.Ok(data, offset);
            if (!Footer.c) {
                return offset;
            }
            // OptionB is only considered while bytes remain. At the end of the data it keeps its
            // previous setting, which for a new instance is the M(false) from the constructor.
            if (offset < data.Length) {
                if (!optionBChecked) {
                    CheckOptionB(data, offset);
                }
                if (OptionB.x()) {
                    offset = OptionB.Ok(data, offset);
                }
            }
            return x(data, offset);
        }
        protected internal void CheckOptionA(byte[] data, int offset) {
            // Exact match: a value of 160 from h marks OptionA present, while 161 does not.
            OptionA.M(h(data, offset) == 160);
            optionAChecked = true;
        }
        protected internal void CheckOptionB(byte[] data, int offset) {
            // Unlike CheckOptionA, this masks with 160. So 160, 161 and 163 all mark OptionB
            // present, while 128 (128 & 160 = 128) and 32 do not.
            OptionB.M((h(data, offset) & 160) == 160);
            optionBChecked = true;
        }
    }
    /// <summary>
    /// Holds VersionedRecord children. F is 49 here, rather than the 48 used by the record classes.
    /// </summary>
    internal sealed class VersionedRecordList : ConstructedNode {
        public VersionedRecordList() {
            this.F = 49;
        }
        /// <summary>
        /// Every child must be a VersionedRecord, otherwise CryptoException 222 is thrown partway
        /// through. Because body is local, nothing reaches output in that case. An empty list still
        /// gets body.h(F) over an empty body.
        /// </summary>
        public override void WriteChildren(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            for (int index = 0; index < this.Children.F(); index++) {
                if (!(this.Children.K(index) is VersionedRecord)) {
                    throw new CryptoException(222, "Type validation error in SignerInfos.");
                }
                ((VersionedRecord)this.Children.K(index)).Encode(body);
            }
            body.h(this.F);
            output.J(body.aj());
        }
        /// <summary>
        /// Returns a new VersionedRecord for each element, so each decoded child has its own option
        /// flags.
        /// </summary>
        protected internal override AsnElement CreateChild() {
            return new VersionedRecord();
        }
    }
    /// <summary>
    /// Reads Version, HeaderItem, BodyItem, two optional parts and the ElementList of
    /// VersionedRecord entries, strictly in that order.
    /// </summary>
    internal sealed class SignedRecord : AsnElement {
        internal VersionElement Version = new VersionElement();
        internal HeaderElement HeaderItem = new HeaderElement();
        internal CmsDecoder BodyItem = new CmsDecoder();
        internal PresenceElement OptionA = new PresenceElement();
        internal ImplicitOptionalElement OptionB = new ImplicitOptionalElement();
        internal VersionedRecordList ElementList = new VersionedRecordList();
        private bool optionAChecked = false;
        private bool optionBChecked = false;
        public SignedRecord() {
            base.F = 48;
            OptionA.F = 160;
            OptionB.M(false);
        }
        /// <summary>
        /// Replaces the BodyItem made by the field initializer with one bound to writer. Everything
        /// else matches the parameterless constructor.
        /// </summary>
        public SignedRecord(IByteWriter writer) {
            BodyItem = new CmsDecoder(writer);
            base.F = 48;
            OptionA.F = 160;
            OptionB.M(false);
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            // Version.b is forced to 1 on every encode, overwriting any value set by the caller or
            // by Decode.
            Version.b = 1;
            Version.tw(body);
            HeaderItem.tw(body);
            BodyItem.tw(body);
            if (OptionA.x()) {
                OptionA.S(160);
                OptionA.tw(body);
            }
            if (OptionB.x()) {
                OptionB.S(161);
                OptionB.tw(body);
            }
            ElementList.WriteChildren(body);
            body.h(base.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = Version.Ok(data, offset);
            if (!Version.c) {
                return offset;
            }
            offset = HeaderItem.Ok(data, offset);
            if (!HeaderItem.c) {
                return offset;
            }
            offset = BodyItem.Ok(data, offset);
            if (!BodyItem.c) {
                return offset;
            }
            // If the data ends after BodyItem, decoding returns before the option checks and
            // leaves ElementList unread.
            if (!optionAChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckOptionA(data, offset);
            }
            // Unlike the options in VersionedRecord, a false c from either optional part here
            // stops decoding at once.
            if (OptionA.x()) {
                offset = OptionA.Ok(data, offset);
                if (!OptionA.c) {
                    return offset;
                }
            }
            if (!optionBChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckOptionB(data, offset);
            }
            if (OptionB.x()) {
                offset = OptionB.Ok(data, offset);
                if (!OptionB.c) {
                    return offset;
                }
            }
            // ElementList is required: a false c returns the offset before x is reached.
            offset = ElementList.Ok(data, offset);
            if (!ElementList.c) {
                return offset;
            }
            return x(data, offset);
        }
        private void CheckOptionA(byte[] data, int offset) {
            // OptionA counts as present only for exactly 160. Any other value leaves it absent,
            // and those bytes are passed on to OptionB and ElementList.
            OptionA.M(h(data, offset) == 160);
            optionAChecked = true;
        }
        private void CheckOptionB(byte[] data, int offset) {
            // OptionB counts as present only for exactly 161, with no masking, unlike the matching
            // check in VersionedRecord.
            OptionB.M(h(data, offset) == 161);
            optionBChecked = true;
        }
    }
    internal sealed class NullRawElement : OctetString {
        public NullRawElement() {
        }
    }
    /// <summary>
    /// A two-field sequence: FirstItem first, then NullItem written with WriteBytes.
    /// </summary>
    internal sealed class NullPairSequence : AsnElement {
        internal DigestAlgorithmInfo FirstItem = new DigestAlgorithmInfo();
        internal NullRawElement NullItem = new NullRawElement();
        public NullPairSequence() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            FirstItem.tw(body);
            NullItem.WriteBytes(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            // Both fields are required, and a false c on either returns before x runs.
            offset = FirstItem.Ok(data, offset);
            if (!FirstItem.c) {
                return offset;
            }
            offset = NullItem.Ok(data, offset);
            if (!NullItem.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    internal sealed class NullTagValue : ElementBase {
        public NullTagValue() {
        }
    }
    /// <summary>
    /// Version, EmptyItem and ValueItem in fixed order. The writer constructor swaps in a
    /// CmsDecoder bound to that writer.
    /// </summary>
    internal sealed class PairedSequence : AsnElement {
        internal VersionElement Version = new VersionElement();
        internal NullTagValue EmptyItem = new NullTagValue();
        internal CmsDecoder ValueItem = new CmsDecoder();
        public PairedSequence() {
            this.F = 48;
        }
        public PairedSequence(IByteWriter writer) {
            this.F = 48;
            this.ValueItem = new CmsDecoder(writer);
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            Version.tw(body);
            EmptyItem.tw(body);
            ValueItem.tw(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = Version.Ok(data, offset);
            if (!Version.c) {
                return offset;
            }
            offset = EmptyItem.Ok(data, offset);
            if (!EmptyItem.c) {
                return offset;
            }
            offset = ValueItem.Ok(data, offset);
            if (!ValueItem.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// Its Decode reads nothing from data. It sets c to true and adds t to the offset, so with t of
    /// 10 and offset 20 it returns 30.
    /// </summary>
    internal sealed class OptionalSkipper : AsnElement {
        public OptionalSkipper() {
            this.F = 4;
        }
        protected internal override int Decode(byte[] data, int offset) {
            c = true;
            return offset + t;
        }
    }
    /// <summary>
    /// Version followed by PayloadItem, both required on decode.
    /// </summary>
    internal sealed class SingleValueSequence : AsnElement {
        internal VersionElement Version = new VersionElement();
        internal PayloadElement PayloadItem = new PayloadElement();
        public SingleValueSequence() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            Version.tw(body);
            PayloadItem.tw(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = Version.Ok(data, offset);
            if (!Version.c) {
                return offset;
            }
            offset = PayloadItem.Ok(data, offset);
            if (!PayloadItem.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    internal sealed class NullTagMarker : ElementBase {
        public NullTagMarker() {
        }
    }
    /// <summary>
    /// IdentifierItem, an optional CriticalityItem and ValueItem. CriticalityItem gets S(1) in the
    /// constructor and is treated as present only when h gives exactly 1 at its position.
    /// </summary>
    internal sealed class ExtensionEntry : AsnElement {
        internal ObjectIdentifier IdentifierItem = new ObjectIdentifier();
        internal AsnElement CriticalityItem = new AsnElement();
        internal OctetString ValueItem = new OctetString();
        private bool criticalityChecked = false;
        public ExtensionEntry() {
            this.F = 48;
            CriticalityItem.S(1);
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            IdentifierItem.WriteOid(body);
            if (CriticalityItem.x()) {
                CriticalityItem.tw(body);
            }
            ValueItem.WriteBytes(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = IdentifierItem.Ok(data, offset);
            if (!IdentifierItem.c) {
                return offset;
            }
            // The criticality decision is made once per instance. If the data ends after the
            // identifier, decoding stops before ValueItem.
            if (!criticalityChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckCriticality(data, offset);
            }
            if (CriticalityItem.x()) {
                offset = CriticalityItem.Ok(data, offset);
            }
            offset = ValueItem.Ok(data, offset);
            if (!ValueItem.c) {
                return offset;
            }
            return x(data, offset);
        }
        private void CheckCriticality(byte[] data, int offset) {
            CriticalityItem.M(h(data, offset) == 1);
            criticalityChecked = true;
        }
    }
    /// <summary>
    /// Sequence of ExtensionEntry children. Any other child type throws 222 during WriteChildren.
    /// </summary>
    internal sealed class ExtensionEntryList : ConstructedNode {
        public ExtensionEntryList() {
            this.F = 48;
        }
        public override void WriteChildren(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            for (int index = 0; index < this.Children.F(); index++) {
                if (!(this.Children.K(index) is ExtensionEntry)) {
                    throw new CryptoException(222, "Type validation error in Extensions.");
                }
                ((ExtensionEntry)this.Children.K(index)).Encode(body);
            }
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override AsnElement CreateChild() {
            return new ExtensionEntry();
        }
    }
    /// <summary>
    /// Same pattern as ExtensionEntryList, but the children must be GeneralName instances.
    /// </summary>
    internal sealed class GeneralNameList : ConstructedNode {
        public GeneralNameList() {
            this.F = 48;
        }
        public override void WriteChildren(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            for (int index = 0; index < this.Children.F(); index++) {
                if (!(this.Children.K(index) is GeneralName)) {
                    throw new CryptoException(222, "Type validation error in Extensions.");
                }
                ((GeneralName)this.Children.K(index)).Encode(body);
            }
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override AsnElement CreateChild() {
            return new GeneralName();
        }
    }
    /// <summary>
    /// Value holds the text form of one name whose kind is carried in the low four bits of F.
    /// Encode accepts kinds 1, 2, 6 and 7, while DecodeElement also accepts 0.
    /// </summary>
    internal sealed class GeneralName : AsnElement {
        internal string Value = "";
        internal int TagNumber = 0;
        public GeneralName() {
            this.F = 160;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            // Here body.h(F) runs before the content is added, whereas the record classes call it
            // after their children.
            body.h(this.F);
            // Only the low four bits of F choose the form. For F of 130 this gives 2, a text
            // value.
            TagNumber = this.F & 15;
            switch (this.F & 15) {
            case 1:
            case 2:
            case 6:
                body.l(StringHelper.ta(Value));
                break;
            case 7: {
                // Kind 7 needs a dotted string with exactly four parts. Each part goes through
                // int.Parse, which throws on non-numeric text, and is masked to one byte, so "300"
                // becomes 44 and "-1" becomes 255.
                string[] parts = StringHelper.y(Value, ".");
                if (parts.Length != 4) {
                    throw new CryptoException(Value + " not supported");
                }
                byte[] address = new byte[4];
                address[0] = (byte)(int.Parse(parts[0]) & 255);
                address[1] = (byte)(int.Parse(parts[1]) & 255);
                address[2] = (byte)(int.Parse(parts[2]) & 255);
                address[3] = (byte)(int.Parse(parts[3]) & 255);
                body.l(address);
                break;
            }
            default:
                throw new CryptoException("SubjectAltName:" + this.F + " not supported.");
            }
            output.J(body.aj());
        }
        public override int DecodeElement(byte[] data, int offset) {
            // At the end of the data nothing is read and the offset comes back unchanged.
            if (offset >= data.Length) {
                return offset;
            }
            int start = offset;
            AsnElement element = null;
            // Example: a value of 166 from h gives tagNumber 6, which is read as an Ia5String, and
            // F becomes 134.
            int tagNumber = h(data, offset) & 15;
            TagNumber = tagNumber;
            switch (tagNumber) {
            case 0:
                element = new OidTaggedValue();
                break;
            case 1:
            case 2:
            case 6:
                element = new Ia5String();
                break;
            case 7:
                element = new OctetString();
                break;
            default:
                throw new CryptoException(446, "Error decoding.");
            }
            // F is rebuilt from the low four bits with 128 set, so any other high bits from the
            // source value are not kept.
            this.F = tagNumber | 128;
            // element.S receives the same h value found at offset before element.Ok reads from
            // that position.
            element.S(h(data, offset));
            offset = element.Ok(data, offset);
            // If the child fails, start is returned so the caller sees no progress, even though
            // TagNumber and F have already been updated.
            if (!element.c) {
                return start;
            }
            // For kind 0 with this one OID, Value comes from the nested content bytes up to the
            // first zero byte or the end. For example, the bytes 97, 98, 0, 99 yield a string made
            // from the first two bytes. Kind 0 with any other OID falls to the last branch.
            if (tagNumber == 0 && ((OidTaggedValue)element).OidItem.DottedValue.Equals("1.3.6.1.4.1.311.20.2.3")) {
                byte[] raw = ((OidTaggedValue)element).ContentItem.f.b;
                int length = 0;
                while (length < raw.Length && raw[length] != 0) {
                    length++;
                }
                Value = StringHelper.rg(raw, 0, length);
            } else if (tagNumber == 7) {
                if (element.b.Length != 4) {
                    throw new CryptoException(446, "Error decoding.");
                }
                Value = string.Concat(new object[] {
                    element.b[0] & 255, ".",
                    element.b[1] & 255, ".",
                    element.b[2] & 255, ".",
                    element.b[3] & 255
                });
            } else {
                Value = StringHelper.tS(element.b);
            }
            // The child's u and t are copied onto this element before x runs with the offset the
            // child reached.
            this.u = element.u;
            t = element.t;
            return x(data, offset);
        }
    }
    /// <summary>
    /// An OID followed by ContentItem. Only two OIDs cause content to be read, one as a Utf8String
    /// and the other as an OctetString. For any other OID, x is called at the offset right after
    /// the OID.
    /// </summary>
    internal sealed class OidTaggedValue : AsnElement {
        internal ObjectIdentifier OidItem = new ObjectIdentifier();
        internal ContentHolder ContentItem = new ContentHolder(160);
        public OidTaggedValue() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            OidItem.WriteOid(body);
            ContentItem.tw(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = OidItem.Ok(data, offset);
            if (!OidItem.c) {
                return offset;
            }
            if (OidItem.DottedValue.Equals("1.3.6.1.4.1.311.20.2.3")) {
                offset = ContentItem.J(data, offset, new Utf8String());
                if (!ContentItem.c) {
                    return offset;
                }
            } else if (OidItem.DottedValue.Equals("1.3.6.1.4.1.311.25.1")) {
                offset = ContentItem.J(data, offset, new OctetString());
                if (!ContentItem.c) {
                    return offset;
                }
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// Sequence of ObjectIdentifier children, each written with WriteOid. Other child types throw
    /// 222.
    /// </summary>
    internal sealed class ObjectIdentifierList : ConstructedNode {
        public ObjectIdentifierList() {
            this.F = 48;
        }
        public override void WriteChildren(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            for (int index = 0; index < this.Children.F(); index++) {
                if (!(this.Children.K(index) is ObjectIdentifier)) {
                    throw new CryptoException(222, "Type validation error in ExtKeyUsage.");
                }
                ((ObjectIdentifier)this.Children.K(index)).WriteOid(body);
            }
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override AsnElement CreateChild() {
            return new ObjectIdentifier();
        }
    }
    /// <summary>
    /// SharedBuffer is static, so every instance and every thread sees the same array reference.
    /// </summary>
    internal sealed class SharedBufferHolder : OctetString {
        internal static byte[] SharedBuffer;
        public SharedBufferHolder() {
        }
    }
    internal sealed class NullTagBlock : ElementBase {
        public NullTagBlock() {
        }
    }
    /// <summary>
    /// VersionItem, then nine integers in fixed order, then an optional OtherPrimesItem list of
    /// PrimeInfo entries.
    /// </summary>
    internal sealed class PrivateKeyRecord : AsnElement {
        internal VersionElement VersionItem = new VersionElement();
        internal PlainInteger ModulusItem = new PlainInteger();
        internal PlainInteger PublicExponentItem = new PlainInteger();
        internal PlainInteger PrivateExponentItem = new PlainInteger();
        internal PlainInteger Prime1Item = new PlainInteger();
        internal PlainInteger Prime2Item = new PlainInteger();
        internal PlainInteger Exponent1Item = new PlainInteger();
        internal PlainInteger Exponent2Item = new PlainInteger();
        internal PlainInteger CoefficientItem = new PlainInteger();
        internal PrimeInfoList OtherPrimesItem = new PrimeInfoList();
        private bool otherPrimesChecked = false;
        public PrivateKeyRecord() {
            base.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            VersionItem.tw(body);
            ModulusItem.WritePlainInteger(body);
            PublicExponentItem.WritePlainInteger(body);
            PrivateExponentItem.WritePlainInteger(body);
            Prime1Item.WritePlainInteger(body);
            Prime2Item.WritePlainInteger(body);
            Exponent1Item.WritePlainInteger(body);
            Exponent2Item.WritePlainInteger(body);
            CoefficientItem.WritePlainInteger(body);
            // OtherPrimesItem is written only when x() is true, and it gets S(48) first.
            if (OtherPrimesItem.x()) {
                OtherPrimesItem.S(48);
                OtherPrimesItem.WriteChildren(body);
            }
            body.h(base.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = VersionItem.Ok(data, offset);
            if (!VersionItem.c) {
                return offset;
            }
            offset = ModulusItem.Ok(data, offset);
            if (!ModulusItem.c) {
                return offset;
            }
            offset = PublicExponentItem.Ok(data, offset);
            if (!PublicExponentItem.c) {
                return offset;
            }
            offset = PrivateExponentItem.Ok(data, offset);
            if (!PrivateExponentItem.c) {
                return offset;
            }
            offset = Prime1Item.Ok(data, offset);
            if (!Prime1Item.c) {
                return offset;
            }
            offset = Prime2Item.Ok(data, offset);
            if (!Prime2Item.c) {
                return offset;
            }
            offset = Exponent1Item.Ok(data, offset);
            if (!Exponent1Item.c) {
                return offset;
            }
            offset = Exponent2Item.Ok(data, offset);
            if (!Exponent2Item.c) {
                return offset;
            }
            offset = CoefficientItem.Ok(data, offset);
            if (!CoefficientItem.c) {
                return offset;
            }
            // At the end of the data after CoefficientItem, this returns x(data, offset) instead
            // of the bare offset that the other early exits return, so a record without other
            // primes still finishes through x.
            if (!otherPrimesChecked) {
                if (offset >= data.Length) {
                    return x(data, offset);
                }
                CheckOtherPrimes(data, offset);
            }
            if (OtherPrimesItem.x()) {
                offset = OtherPrimesItem.Ok(data, offset);
            }
            return x(data, offset);
        }
        /// <summary>
        /// Only a value of 48 from h turns OtherPrimesItem on. Any other value leaves its setting
        /// untouched, and the flag still records that the check was made.
        /// </summary>
        private void CheckOtherPrimes(byte[] data, int offset) {
            if (h(data, offset) == 48) {
                OtherPrimesItem.M(true);
            }
            otherPrimesChecked = true;
        }
    }
    /// <summary>
    /// Sequence of PrimeInfo children. Other child types throw 222.
    /// </summary>
    internal sealed class PrimeInfoList : ConstructedNode {
        public PrimeInfoList() {
            this.F = 48;
        }
        public override void WriteChildren(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            for (int index = 0; index < this.Children.F(); index++) {
                if (!(this.Children.K(index) is PrimeInfo)) {
                    throw new CryptoException(222, "Type validation error in OtherPrimeInfos.");
                }
                ((PrimeInfo)this.Children.K(index)).Encode(body);
            }
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override AsnElement CreateChild() {
            return new PrimeInfo();
        }
    }
    /// <summary>
    /// Three IntegerNode values written with WriteInteger, unlike the PlainInteger fields in the
    /// other records.
    /// </summary>
    internal sealed class PrimeInfo : AsnElement {
        internal IntegerNode PrimeValue = new IntegerNode();
        internal IntegerNode ExponentValue = new IntegerNode();
        internal IntegerNode CoefficientValue = new IntegerNode();
        public PrimeInfo() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            PrimeValue.WriteInteger(body);
            ExponentValue.WriteInteger(body);
            CoefficientValue.WriteInteger(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = PrimeValue.Ok(data, offset);
            if (!PrimeValue.c) {
                return offset;
            }
            offset = ExponentValue.Ok(data, offset);
            if (!ExponentValue.c) {
                return offset;
            }
            offset = CoefficientValue.Ok(data, offset);
            if (!CoefficientValue.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    internal sealed class EmptyIntegerValue : PlainInteger {
        public EmptyIntegerValue() {
        }
    }
    /// <summary>
    /// Two PlainInteger values in order, both required on decode.
    /// </summary>
    internal sealed class IntegerPair : AsnElement {
        internal PlainInteger FirstValue = new PlainInteger();
        internal PlainInteger SecondValue = new PlainInteger();
        public IntegerPair() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            FirstValue.WritePlainInteger(body);
            SecondValue.WritePlainInteger(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = FirstValue.Ok(data, offset);
            if (!FirstValue.c) {
                return offset;
            }
            offset = SecondValue.Ok(data, offset);
            if (!SecondValue.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// Three PlainInteger values in order, and decoding stops at the first with a false c.
    /// </summary>
    internal sealed class IntegerTriple : AsnElement {
        internal PlainInteger FirstValue = new PlainInteger();
        internal PlainInteger SecondValue = new PlainInteger();
        internal PlainInteger ThirdValue = new PlainInteger();
        public IntegerTriple() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            FirstValue.WritePlainInteger(body);
            SecondValue.WritePlainInteger(body);
            ThirdValue.WritePlainInteger(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = FirstValue.Ok(data, offset);
            if (!FirstValue.c) {
                return offset;
            }
            offset = SecondValue.Ok(data, offset);
            if (!SecondValue.c) {
                return offset;
            }
            offset = ThirdValue.Ok(data, offset);
            if (!ThirdValue.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// Encode-only: it builds the whole structure from KeyParameters, which must be set first or
    /// the first access throws NullReferenceException. There is no Decode override here.
    /// </summary>
    internal sealed class KeyAgreementInfo : AsnElement {
        internal EcKeyPair KeyParameters;
        public KeyAgreementInfo() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node algorithm = new Asn1Node();
            // The algorithm node carries the fixed EC public-key OID followed by the curve OID
            // that KeyParameters reports.
            algorithm.ax();
            algorithm.ty(CngEcAlgorithm.EcPublicKeyOid);
            algorithm.ty(KeyParameters.GetAlgorithmOid());
            Asn1Node key = new Asn1Node();
            key.ax();
            // The inner key starts with the integer 1, followed by the private scalar written with
            // 4.
            key.ta(1);
            key.U(KeyParameters.privateScalar, 4);
            // The public point is added under 161 only when both coordinates are non-null and
            // non-empty. A key holding just the scalar leaves it out.
            if (KeyParameters.publicX != null && KeyParameters.publicY != null && KeyParameters.publicX.Length > 0 && KeyParameters.publicY.Length > 0) {
                byte[] point = KeyParameters.EncodePoint(false);
                Asn1Node publicKey = new Asn1Node();
                publicKey.to(161);
                publicKey.z(point, 3);
                publicKey.aO();
                key.tW(publicKey);
            }
            // The outer node holds the integer 0, then the algorithm node, then the complete inner
            // key bytes from aP written with 4.
            Asn1Node outer = new Asn1Node();
            outer.ax();
            outer.ta(0);
            outer.J(algorithm.aj());
            outer.U(key.aP(), 4);
            output.J(outer.aj());
        }
    }
    /// <summary>
    /// Modulus and exponent in that order, both required on decode.
    /// </summary>
    internal sealed class ModulusExponentPair : AsnElement {
        internal PlainInteger ModulusValue = new PlainInteger();
        internal PlainInteger ExponentValue = new PlainInteger();
        public ModulusExponentPair() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            ModulusValue.WritePlainInteger(body);
            ExponentValue.WritePlainInteger(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = ModulusValue.Ok(data, offset);
            if (!ModulusValue.c) {
                return offset;
            }
            offset = ExponentValue.Ok(data, offset);
            if (!ExponentValue.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// Encode-only: writes a version, ContainerName, PublicKeyBlob and, when it has content,
    /// PrivateKeyBlob.
    /// </summary>
    internal sealed class ProtectedKeyData : AsnElement {
        internal string ContainerName;
        internal byte[] PublicKeyBlob;
        internal byte[] PrivateKeyBlob;
        public ProtectedKeyData() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            bool hasPrivateKey = PrivateKeyBlob != null && PrivateKeyBlob.Length > 0;
            // The version is 1 when PrivateKeyBlob has at least one byte and 0 when it is null or
            // empty. Both the version and the 129 write depend on hasPrivateKey, so they always
            // agree.
            int version = hasPrivateKey ? 1 : 0;
            Asn1Node body = new Asn1Node();
            body.aL();
            body.ta(version);
            body.aL();
            body.ty(ContainerName);
            body.aw();
            body.to(4);
            body.U(PublicKeyBlob, 4);
            body.aO();
            if (hasPrivateKey) {
                body.U(PrivateKeyBlob, 129);
            }
            body.aw();
            output.J(body.aj());
        }
    }
    /// <summary>
    /// HeaderRecord, MiddleItem and TrailerRecord in order. Encode calls HeaderRecord.Encode
    /// directly, while Decode goes through Ok.
    /// </summary>
    internal sealed class ThreePartRecord : AsnElement {
        internal static char[] NameSeparators;
        internal FourPartRecord HeaderRecord = new FourPartRecord();
        internal ElementBase MiddleItem = new ElementBase();
        internal BitString TrailerRecord = new BitString();
        public ThreePartRecord() {
            this.F = 48;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            HeaderRecord.Encode(body);
            MiddleItem.tw(body);
            TrailerRecord.WriteBitString(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = HeaderRecord.Ok(data, offset);
            if (!HeaderRecord.c) {
                return offset;
            }
            offset = MiddleItem.Ok(data, offset);
            if (!MiddleItem.c) {
                return offset;
            }
            offset = TrailerRecord.Ok(data, offset);
            if (!TrailerRecord.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    /// <summary>
    /// NameItem is decoded with AccumulateChunk instead of Ok and encoded with EncodeTo. TaggedItem
    /// has F 160 and is always written, with no presence check.
    /// </summary>
    internal sealed class FourPartRecord : AsnElement {
        internal VersionElement VersionItem = new VersionElement();
        internal ChunkedOctetString NameItem = new ChunkedOctetString();
        internal NameValueElement ValueItem = new NameValueElement();
        internal AttributeEntrySet TaggedItem = new AttributeEntrySet();
        public FourPartRecord() {
            this.F = 48;
            TaggedItem.F = 160;
        }
        public override void Encode(Asn1Node output) {
            Asn1Node body = new Asn1Node();
            VersionItem.tw(body);
            NameItem.EncodeTo(body);
            ValueItem.tw(body);
            TaggedItem.WriteChildren(body);
            body.h(this.F);
            output.J(body.aj());
        }
        protected internal override int Decode(byte[] data, int offset) {
            offset = VersionItem.Ok(data, offset);
            if (!VersionItem.c) {
                return offset;
            }
            offset = NameItem.AccumulateChunk(data, offset);
            if (!NameItem.c) {
                return offset;
            }
            offset = ValueItem.Ok(data, offset);
            if (!ValueItem.c) {
                return offset;
            }
            offset = TaggedItem.Ok(data, offset);
            if (!TaggedItem.c) {
                return offset;
            }
            return x(data, offset);
        }
    }
    internal sealed class HelperUtilities {
        /// <summary>
        /// Subtracts the tick count of the Unix epoch from UtcNow and divides by 10,000 ticks per
        /// millisecond. This gives the same scale as UnixTimeConverter.ToUnixMilliseconds.
        /// </summary>
        internal static long UnixTimeMillisNow() {
            return (System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
        }
        /// <summary>
        /// Skips the copy for zero or negative lengths, where Array.Copy would do nothing or throw.
        /// Positive lengths still throw on bad indexes or null arrays.
        /// </summary>
        internal static void CopyIfNonEmpty(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length) {
            if (length > 0) {
                System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
            }
        }
        public HelperUtilities() {
        }
    }
    internal sealed class UnixTimeConverter {
        /// <summary>
        /// Milliseconds from DateTime's minimum value to the Unix epoch, computed once in the
        /// static constructor.
        /// </summary>
        private static long epochMilliseconds;
        static UnixTimeConverter() {
            System.DateTime epoch = new System.DateTime(1970, 1, 1);
            System.DateTime origin = new System.DateTime(1, 1, 1);
            epochMilliseconds = (epoch - origin).Ticks / 10000L;
        }
        /// <summary>
        /// ticks becomes a DateTime of unspecified kind, which ToUniversalTime treats as local
        /// time. For example, ticks at the epoch in a zone one hour ahead of UTC give -3,600,000.
        /// </summary>
        public static long ToUnixMilliseconds(long ticks) {
            System.DateTime time = new System.DateTime(ticks);
            time = time.ToUniversalTime();
            return time.Ticks / 10000L - epochMilliseconds;
        }
        /// <summary>
        /// The inverse: the sum is read as UTC, because ToLocalTime treats an unspecified kind as
        /// UTC, and local ticks are returned. So 0 maps back to the epoch in local time.
        /// </summary>
        public static long FromUnixMilliseconds(long milliseconds) {
            System.DateTime time = new System.DateTime((milliseconds + epochMilliseconds) * 10000L);
            time = time.ToLocalTime();
            return time.Ticks;
        }
        public UnixTimeConverter() {
        }
    }
    /// <summary>
    /// Wraps one path. Construction failures are stored in pendingError rather than thrown, and
    /// only TryCreateNewFile and ResolvedFullPath throw them later.
    /// </summary>
    internal sealed class FileEntry2 {
        private System.IO.FileInfo fileInfo;
        private string originalPath;
        private System.IO.FileNotFoundException pendingError = null;
        /// <summary>
        /// An empty path, or any exception from the FileInfo constructor, leaves fileInfo null. A
        /// null path instead throws NullReferenceException from Equals.
        /// </summary>
        internal FileEntry2(string path) {
            originalPath = path;
            if (path.Equals("")) {
                fileInfo = null;
                this.pendingError = new System.IO.FileNotFoundException("File path is empty.");
            } else {
                try {
                    fileInfo = new System.IO.FileInfo(path);
                } catch (System.Exception ex) {
                    fileInfo = null;
                    this.pendingError = new System.IO.FileNotFoundException("File " + path + " not found. Error: " + ex.Message);
                }
            }
        }
        internal string GetName() {
            if (fileInfo == null) {
                return "";
            }
            return fileInfo.Name;
        }
        internal bool Exists() {
            if (fileInfo == null) {
                return false;
            }
            // True for an existing file or an existing directory, since FileInfo.Exists is false
            // for a directory.
            return fileInfo.Exists || this.IsDirectory();
        }
        /// <summary>
        /// Directory.Delete is not recursive here, so a non-empty directory fails. Any exception,
        /// including one from a null fileInfo, gives false.
        /// </summary>
        internal bool TryDelete() {
            try {
                if (this.IsDirectory()) {
                    System.IO.Directory.Delete(fileInfo.FullName);
                } else {
                    fileInfo.Delete();
                }
                return true;
            } catch (System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// Returns 0 for any failure, such as a missing file, a directory path or a null fileInfo.
        /// </summary>
        internal long Size() {
            try {
                return fileInfo.Length;
            } catch (System.Exception) {
                return 0L;
            }
        }
        /// <summary>
        /// Not guarded, so a null fileInfo throws here. The local write time is converted to UTC
        /// milliseconds.
        /// </summary>
        internal long GetLastWriteUnixMillis() {
            return UnixTimeConverter.ToUnixMilliseconds(fileInfo.LastWriteTime.Ticks);
        }
        /// <summary>
        /// Only IOException is caught. Other failures, such as denied access or a null fileInfo,
        /// propagate to the caller.
        /// </summary>
        internal bool TrySetLastWriteUnixMillis(long milliseconds) {
            try {
                if (this.IsDirectory()) {
                    new System.IO.DirectoryInfo(fileInfo.FullName).LastWriteTime = new System.DateTime(UnixTimeConverter.FromUnixMilliseconds(milliseconds));
                } else {
                    fileInfo.LastWriteTime = new System.DateTime(UnixTimeConverter.FromUnixMilliseconds(milliseconds));
                }
                return true;
            } catch (System.IO.IOException) {
                return false;
            }
        }
        /// <summary>
        /// With no directory, GetTempFileName already creates an empty file, so TryCreateNewFile on
        /// the result returns false. With a directory, the random name is only a path and nothing
        /// is created.
        /// </summary>
        internal static FileEntry2 CreateTemporary(string directory) {
            string path;
            if (string.IsNullOrEmpty(directory)) {
                path = System.IO.Path.GetTempFileName();
            } else {
                path = System.IO.Path.Combine(directory, System.IO.Path.GetRandomFileName());
            }
            return new FileEntry2(path);
        }
        internal bool TryCreateNewFile() {
            // Construction errors surface here as the stored FileNotFoundException.
            if (fileInfo == null && this.pendingError != null) {
                throw this.pendingError;
            }
            // FileInfo.Exists can be cached, so the CreateNew mode still decides. If creation
            // fails because the file appeared in between, Refresh shows it and false is returned;
            // otherwise the IOException is rethrown.
            if (fileInfo.Exists) {
                return false;
            }
            try {
                // The stream is closed at once, leaving only an empty file behind.
                System.IO.FileStream stream = new System.IO.FileStream(fileInfo.FullName, System.IO.FileMode.CreateNew);
                stream.Close();
                return true;
            } catch (System.IO.IOException) {
                fileInfo.Refresh();
                if (fileInfo.Exists) {
                    return false;
                }
                throw;
            }
        }
        /// <summary>
        /// Throws the stored error when construction failed; for an empty path that is the "File
        /// path is empty." exception.
        /// </summary>
        internal string ResolvedFullPath() {
            if (fileInfo == null) {
                throw this.pendingError;
            }
            return fileInfo.FullName;
        }
        /// <summary>
        /// Falls back to the raw constructor argument, so callers get a string even for paths that
        /// FileInfo rejected.
        /// </summary>
        internal string GetPathOrOriginal() {
            if (fileInfo == null) {
                return originalPath;
            }
            return fileInfo.FullName;
        }
        internal bool IsDirectory() {
            if (fileInfo == null) {
                return false;
            }
            return System.IO.Directory.Exists(fileInfo.FullName);
        }
        internal bool TryCreateDirectory() {
            return TryCreateDirectoryPath(false);
        }
        /// <summary>
        /// Without forceDirectory, a path with an extension is treated as a file and only its
        /// parent is created: a/b/c.txt creates a/b, while a/b/c creates a/b/c. Any exception gives
        /// false.
        /// </summary>
        internal bool TryCreateDirectoryPath(bool forceDirectory) {
            try {
                if (!forceDirectory && System.IO.Path.HasExtension(fileInfo.FullName)) {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileInfo.FullName));
                } else {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(fileInfo.FullName));
                }
            } catch (System.Exception) {
                return false;
            }
            return true;
        }
        internal static char DirectorySeparator() {
            return System.IO.Path.DirectorySeparatorChar;
        }
        /// <summary>
        /// Opens a FileStream with exactly the given mode, access and share settings. The caller
        /// owns the stream and must dispose it.
        /// </summary>
        internal static System.IO.Stream OpenStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) {
            return new System.IO.FileStream(path, mode, access, share);
        }
    }
    /// <summary>
    /// Carries the fixed message "No more elements." and no other data.
    /// </summary>
    internal sealed class NoMoreElementsException : System.Exception {
        internal NoMoreElementsException() : base("No more elements.") {
        }
    }
}

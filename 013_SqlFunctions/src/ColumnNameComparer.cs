/*
 * Groups several small internal types that do not share state with one another. A comparer orders
 * result rows by their "ColumnName" value. Two session classes get three numbered codes in static
 * constructors. A CRC-32 stream checks its checksum against a trailer or an expected value. A
 * writer passes its write calls through to an Output object, and a record factory builds header,
 * body and trailer objects around three attribute lists.
 */
namespace SqlFunctions {
    internal class ColumnNameComparer : ItemCollection<ResultRow> {
        public override int Compare(ResultRow a, ResultRow b) {
            string[] f;
            int g; // Comparison variable

            int l;

            string n;

            string o;
            int s; // Return value
            // When either row is null, the result is 0, so a null row sorts as equal to anything.
            bool u = a == null || b == null;
            if (!u) {
                // The key list holds one field, so the loop below runs once; extra fields would
                // only be compared while all earlier fields tie.
                string[] v = new string[1];
                v[0] = "ColumnName";
                f = v;
                g = 0;
                try {
                    l = 0;
                    while (l < f.Length) {
                        n = a.GetValue(f[l]);
                        o = b.GetValue(f[l]);
                        g = n.CompareTo(o);
                        if (g != 0) {
                            break;
                        }
                        l++;
                    }
                }
                catch (DetailedException) {
                }
                // If GetValue throws DetailedException, g keeps its value from before the failing
                // field. That value is 0 when the first lookup fails, so such rows compare as
                // equal.
                s = g;
            }
            else {
                s = 0;
            }
            return s;
        }

        /// <summary>
        /// Returns the column name of the given row.
        /// </summary>
        /// <param name="a">The row.</param>
        /// <returns>The column name of the given row.</returns>
        protected internal override string GetKey(ResultRow a) {
            string f;
            try {
                f = a.GetValue("ColumnName");
            }
            catch (DetailedException) {
                // A row without the column gets a fallback key instead of passing the exception
                // on.
                f = "";
            }

            return f;
        }
    }

    internal sealed partial class ModeCodes : ScriptedSession {
        /// <summary>
        /// Runs once, before the type is first used, and sets the three codes to 0, 1 and 2.
        /// </summary>
        static ModeCodes() {
            First = 0;
            Second = 1;
            Third = 2;
        }


    }


    internal sealed partial class Crc32Checker : CheckedStreamBase {
        protected internal override void VerifyChecksum() {
            // Reads the TrailerSize (8) trailer bytes; only the first 4-byte value is checked
            // against the running checksum.
            byte[] a = this.ReadBytes(TrailerSize);
            // The mask keeps the low 32 bits as a non-negative long, so an int of -1 becomes
            // 4294967295 and can match the unsigned checksum value.
            long c = (this.ToInt(a, 0, 4)) & 0xffffffff;
            long d = (this.ToInt(a, 4, 4)) & 0xffffffff;
            bool f = c == Checksum.GetValue();
            if (!f) {
                // Reports error code 127 when the stored and computed values differ.
                throw new ExceptionFormatter(127, "The CRC-32 checksum is incorrect.");
            }
        }

        public override void Finish() {
            // An already closed stream makes Finish do nothing, so repeated calls neither re-check
            // nor close Inner twice.
            bool a = !Closed;
            if (!a) {
            }
            else {
                // Verification is skipped when no expected CRC (0) or no checksum object is
                // present.
                a = ExpectedCrc == 0;
                if (!a) {
                    a = Checksum == null;
                    if (!a) {
                        a = (ExpectedCrc & 0xffffffffL) == Checksum.GetValue();
                        if (!a) {
                            throw new ExceptionFormatter(127, "The CRC checksum is incorrect.");
                        }
                    }
                }
                // If the check throws, Closed stays false; otherwise Inner is closed only when
                // CloseInner is set.
                a = !CloseInner;
                if (!a) {
                    Inner.Close();
                }
                Closed = true;
            }
        }

        static Crc32Checker() {
            TrailerSize = 8;
        }


    }

    internal sealed partial class ForwardingWriter : ZipArchive, IWriter {
        public void SetFlushOnWrite(bool b) {
            this.Output.SetFlushOnWrite(b);
        }

        public void SetLeaveOpen(bool b) {
            this.Output.SetLeaveOpen(b);
        }

        public override void CloseArchive() {
            // The base archive closes before Output does.
            base.CloseArchive();
            this.Output.CloseArchive();
        }

        public void SwitchTransaction(IZipEntry b) {
            // A nonzero pending central-directory offset is written once and then reset to 0,
            // before Output switches to the new entry.
            bool d = CentralDirOffset == 0L;
            if (!d) {
                this.Reader.Seek(CentralDirOffset);
                Offsets.Record(CentralDirOffset);
                this.Output.WriteLong(CentralDirOffset);
                this.Output.EndEntry();
                CentralDirOffset = 0L;
            }
            this.Output.SwitchTransaction(b);
        }

        public void WriteBytes(byte[] b, int d, int l) {
            // Like the other write and flush members here, this passes arguments straight to
            // Output.
            this.Output.WriteBytes(b, d, l);
        }

        public void WriteByte(int b) {
            this.Output.WriteByte(b);
        }

        public void WriteInt(int b) {
            this.Output.WriteInt(b);
        }

        public void Reset2() {
            this.Output.Reset2();
        }

        public void Flush() {
            this.Output.Flush();
        }

        public void WriteString(string b) {
            this.Output.WriteString(b);
        }

        public void WriteLong(long b) {
            this.Output.WriteLong(b);
        }


    }

    internal partial class RecordFactory2 : RecordFactoryBase<BufferSet, RequestBuffers, SigningContext> {
        public RecordFactory2(object aa, object ab) : base(aa, ab) {
            // Each instance owns three lists, and the getters below return these same instances on
            // every call.
            PrimaryBuffer = new AttributeList();
            SecondaryBuffer = new AttributeList();
            TertiaryBuffer = new AttributeList();
        }

        protected internal override BufferSet CreateHeader() {
            // Each Create call returns a new object, never a cached one.
            BufferSet aa = new BufferSet();
            return aa;
        }

        protected internal override RequestBuffers CreateBody() {
            RequestBuffers aa = new RequestBuffers();
            return aa;
        }

        protected internal override SigningContext CreateTrailer() {
            SigningContext aa = new SigningContext();
            return aa;
        }

        protected internal override AttributeList GetPrimaryBuffer() {
            AttributeList aa = PrimaryBuffer;
            return aa;
        }

        protected internal override AttributeList GetSecondaryBuffer() {
            AttributeList aa = SecondaryBuffer;
            return aa;
        }

        protected internal override AttributeList GetTertiaryBuffer() {
            AttributeList aa = TertiaryBuffer;
            return aa;
        }


    }

    internal sealed class NameStack : RecordFactory2 {
        public NameStack(object aa, object ab) : base(aa, ab) {
        }

        public void Push(string aa) {
            // Push only delegates to AddName.
            AddName(aa);
        }


    }

    internal sealed partial class StatusCodes : InteractiveSession {
        static StatusCodes() {
            // Sets the same three values, 0 to 2, as the other session class.
            First = 0;
            Second = 1;
            Third = 2;
        }


    }
}

using System;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] MongoDB에서 제공하는 BSON(Binary JSON) Wire Data를 문서별 JSON 문자열로 복원합니다.
    /// [EN] Restores BSON (Binary JSON) Wire Data provided by MongoDB into one JSON string per document.
    /// </summary>
    internal sealed class JsonResultWriter : ResponseParser, IParameterBinder
    {
        /// <summary>
        /// Writes each top-level document as one JSON string in a one-column row.
        /// </summary>
        private readonly BsonReader reader;
        private readonly JsonResultWriter.ContextStack stack;
        private object[] row;
        private TextBuffer current;
        public JsonResultWriter(MongoConnectionSettings settings, IRowBatch rows) : base(settings, rows)
        {
            this.reader = new BsonReader(this);
            this.stack = new JsonResultWriter.ContextStack();
        }

        /// <summary>
        /// [KO] Wire data 복원을 수행합니다.
        /// [EN] Perform Wire data recovery.
        /// </summary>
        /// <param name="wireData">[KO] 복원할 Wire data 배열 객체 [EN] Wire data array object to restore</param>
        /// <param name="offset">[KO] Wire data 복원 시작 위치 [EN] Wire data restoration start position</param>
        /// <param name="count">[KO] 복원할 바이트 수 [EN] Number of bytes to restore</param>
        public override void Write(byte[] wireData, int offset, int count)
        {
            this.reader.Feed(wireData, offset, count);
        }

        /// <summary>
        /// [KO] 문자열 값을 방출한다.
        /// [EN] Emits string value.
        /// </summary>
        private void WriteString(object value, TextBuffer buffer)
        {
            if (value == null)
            {
                // A null string becomes JSON null, distinct from an empty string "".
                buffer.lz("null");
                return;
            }

            string str = (string)value;
            if (str.Length == 0)
            {
                buffer.lz("\"\"");
                return;
            }

            buffer.lz(StringUtil.eB(str, true));
        }

        /// <summary>
        /// [KO] ObjectId 값을 방출한다.
        /// [EN] Emits ObjectId value.
        /// </summary>
        private void WriteObjectIdValue(object value, TextBuffer buffer)
        {
            // Strict mode writes extended JSON forms; otherwise a shell-style constructor call is
            // written.
            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteObjectId(buffer, (string)value);
            }
            else
            {
                ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.ObjectIdType, value, true);
            }
        }

        /// <summary>
        /// [KO] MongoDB 64bit 정수 값을 방출한다.
        /// [EN] Emits MongoDB 64bit integer value.
        /// </summary>
        private void WriteInt64Value(object value, TextBuffer buffer)
        {
            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteNumberLong(buffer, (long)value);
                return;
            }

            ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.NumberLongType, value, true);
        }

        /// <summary>
        /// [KO] MongoDB Decimal128 값을 방출한다.
        /// [EN] Emits MongoDB Decimal128 value.
        /// </summary>
        private void WriteDecimal128Value(object value, TextBuffer buffer)
        {
            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteNumberDecimal(buffer, value);
                return;
            }

            ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.NumberDecimalType, value, true);
        }

        /// <summary>
        /// [KO] MongoDB Date 값을 방출한다.
        /// [EN] Emits MongoDB Date value.
        /// </summary>
        private void WriteDateValue(object value, TextBuffer buffer)
        {
            string hex;
            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteDate(buffer, value);
            }
            else
            {
                hex = BsonTimeConverter.FormatIso((long)value);
                ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.IsoDateType, hex, true);
            }
            
        }

        /// <summary>
        /// [KO] MongoDB Timestamp 값을 방출한다.
        /// [EN] Emits MongoDB Timestamp value.
        /// </summary>
        private void WriteTimestampValue(object value, TextBuffer buffer)
        {
            // Splits the 64-bit timestamp into the two 32-bit parts it is written as.
            int[] di = ExtendedJsonWriter.SplitLong((long)value);
            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteTimestamp(buffer, di[0], di[1]);
            }
            else
            {
                ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.TimestampType, String.Concat(di[0], ", ", di[1]), false);
            }
        }

        /// <summary>
        /// [KO] MongoDB 이진 데이터 값을 방출한다.
        /// [EN] Emits MongoDB binary data value.
        /// </summary>
        private void WriteBinaryValue(object kVal, TextBuffer buffer)
        {
            // Subtype is read from the reader's current element, so this must run while the
            // element is still current.
            int subtype = this.reader.CurrentSubtype();
            string strVal = (string)kVal;

            if (connection.StrictMode)
            {
                ExtendedJsonWriter.WriteBinData(buffer, strVal, subtype);
            }
            else
            {
                ExtendedJsonWriter.WriteConstructor(buffer, ExtendedJsonWriter.BinDataType, String.Concat(subtype, ", \"", strVal, "\""), false);
            }
        }

        /// <summary>
        /// [KO] MongoDB double 값을 방출한다. 값이 없으면 null을 방출한다.
        /// [EN] Emits a MongoDB double value, or null when there is no value.
        /// </summary>
        private void WriteDoubleValue(object value, TextBuffer buffer)
        {
            if (value == null)
            {
                buffer.lz("null");
                return;
            }

            buffer.lz(value);
        }

        /// <summary>
        /// [KO] BSON 데이터 유형에 따라 값을 방출한다.
        /// [EN] Emits a value according to its BSON data type.
        /// </summary>
        private void WriteValue(object value, int type, TextBuffer target)
        {
            // Cases follow BSON element type codes; types without a case write nothing for the
            // value.
            switch (type)
            {
                case 1:
                    {
                        WriteDoubleValue(value, target);
                        break;
                    }
                case 2:
                    {
                        this.WriteString(value, target);
                        break;
                    }
                case 5:
                    {
                        WriteBinaryValue(value, target);
                        break;
                    }
                case 6:
                    {
                        target.lz(value);
                        break;
                    }
                case 7:
                    {
                        this.WriteObjectIdValue(value, target);
                        break;
                    }
                case 8:
                    {
                        target.lz(value);
                        break;
                    }
                case 9:
                    {
                        WriteDateValue(value, target);
                        break;
                    }
                case 10:
                    {
                        // Null elements always write JSON null, whatever value was passed.
                        target.lz("null");
                        break;
                    }
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    {
                        target.lz(value);
                        break;
                    }
                case 17:
                    {
                        this.WriteTimestampValue(value, target);
                        break;
                    }
                case 18:
                    {
                        WriteInt64Value(value, target);
                        break;
                    }
                case 19:
                    {
                        WriteDecimal128Value(value, target);
                        break;
                    }
                case 0x7F:
                case 0xff:
                    {
                        target.lz(value);
                        break;
                    }
                // 0xffff is handled as a string.
                case 0xffff:
                    {
                        WriteString(value, target);
                        break;
                    }
            }
        }


        /// <summary>
        /// [KO] 문자열 값을 넘겨 받는다.
        /// [EN] Receives a string value.
        /// </summary>
        /// <param name="value">[KO] 문자열 값 [EN] String value</param>
        public void SetStringValue(string value)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;

            this.WriteValue(value, elemType, target);
        }

        /// <summary>
        /// [KO] Document나 Array 끝을 선언함을 알린다.
        /// [EN] Indicates that declares the end of Document or Array.
        /// </summary>
        public void CloseContainer(string key)
        {
            // A null key ends a top-level document: its text becomes a row. A named key ends a
            // nested document or array, appended to the parent.
            JsonResultWriter.ContextFrame docElement;
            if (key == null)
            {
                docElement = stack.Pop();
                // The one-column row built by BeginElement receives the braced text of the whole
                // document.
                this.row[0] = "{" + docElement.writer.ToString() + "}";
                results.AddRow(row);
                docElement.writer = null;
            }
            else
            {
                int elemType = this.reader.CurrentType();
                if (elemType == 3)
                {
                    // The finished child frame is folded into its parent and writing continues in
                    // the parent buffer.
                    JsonResultWriter.ContextFrame peek1 = this.stack.Pop();
                    JsonResultWriter.ContextFrame peek2 = this.stack.Peek();

                    peek2.writer.lz("{").lz(peek1.writer.ToString()).lz("}");
                    peek1.writer = null;

                    current = peek2.writer;
                }
                else if (elemType == 4)
                {
                    JsonResultWriter.ContextFrame peek1 = stack.Pop();
                    JsonResultWriter.ContextFrame peek2 = stack.Peek();

                    peek2.writer.lz("[").lz(peek1.writer.ToString()).lz("]");
                    peek1.writer = null;

                    current = peek2.writer;
                }
            }
        }

        public void WriteTypedValue(int type, string errMsg)
        {
            
        }

        /// <summary>
        /// [KO] 문서 요소의 이름 문자열을 발표한다.
        /// [EN] Announce the name string of the document element.
        /// </summary>
        /// <param name="key">[KO] 키 이름 문자열(NULL일 경우 배열.) [EN] Key name string (if NULL, array.)</param>
        /// <param name="elementType">[KO] BSON 데이터 유형 [EN] BSON Data Type</param>
        public void BeginElement(string key, int elementType)
        {
            JsonResultWriter.ContextFrame leHzKB;
            JsonResultWriter.ContextFrame leHz, leFZAUPt;
            if (key == null)
            {
                // A new row array per top-level document, so rows already added are not
                // overwritten.
                this.row = new object[1];

                leHzKB = new JsonResultWriter.ContextFrame();
                leHzKB.kind = elementType;
                this.stack.Push(leHzKB);

                current = leHzKB.writer;
            }
            else
            {
                // Separates elements with a comma once the current container has content.
                if (current.n() > 0)
                {
                    current.lz(", ");
                }

                leHz = this.stack.Peek();
                // Array elements are written without keys, matching JSON array syntax.
                if (leHz.kind != 4)
                {
                    current.lz("\"").lz(key).lz("\"").lz(": ");
                }

                // Documents and arrays get their own frame; values are then written into that
                // frame's buffer until it closes.
                if (elementType == 3)
                {
                    leFZAUPt = new JsonResultWriter.ContextFrame();
                    leFZAUPt.kind = elementType;
                    this.stack.Push(leFZAUPt);

                    current = leFZAUPt.writer;
                }
                else if (elementType == 4)
                {
                    leFZAUPt = new JsonResultWriter.ContextFrame();
                    leFZAUPt.kind = elementType;
                    this.stack.Push(leFZAUPt);

                    current = leFZAUPt.writer;
                }
            }
        }

        /// <summary>
        /// [KO] MongoDB 64bit 정수 값을 방출한다.
        /// [EN] Emits MongoDB 64bit integer value.
        /// </summary>
        /// <param name="value">[KO] 64bit 정수 값 [EN] 64bit integer value</param>
        public void SetInt64Value(long value)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;
            this.WriteValue(value, elemType, target);
        }

        /// <summary>
        /// [KO] MongoDB 32bit 정수 값을 방출한다.
        /// [EN] Emits MongoDB 32bit integer value.
        /// </summary>
        public void SetInt32Value(int vIntValue)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;
            this.WriteValue(vIntValue, elemType, target);
        }

        /// <summary>
        /// [KO] MongoDB Decimal128 값을 방출한다.
        /// [EN] Emits MongoDB Decimal128 value.
        /// </summary>
        public void SetDecimalValue(decimal? vDec128)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;
            this.WriteValue(vDec128, elemType, target);
        }

        /// <summary>
        /// [KO] MongoDB double 값을 방출한다.
        /// [EN] Emits MongoDB double value.
        /// </summary>
        public void SetDoubleValue(double? doubleValue)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;
            this.WriteValue(doubleValue, elemType, target);
        }

        /// <summary>
        /// [KO] MongoDB Boolean 값을 방출한다.
        /// [EN] Emits MongoDB Boolean value.
        /// </summary>
        public void SetBooleanValue(bool boolValue)
        {
            int elemType = this.reader.CurrentType();
            TextBuffer target = current;
            this.WriteValue(boolValue, elemType, target);
        }

        private sealed class ContextStack
        {
            /// <summary>
            /// Used as a stack; Peek and Pop on an empty stack throw because Last is null.
            /// </summary>
            private System.Collections.Generic.LinkedList<JsonResultWriter.ContextFrame> items;
            public ContextStack()
            {
                this.items = new System.Collections.Generic.LinkedList<JsonResultWriter.ContextFrame>();
            }

            /// <summary>
            /// [KO] 마지막 요소를 제거하지 않고 반환한다.
            /// </summary>
            public JsonResultWriter.ContextFrame Peek()
            {
                JsonResultWriter.ContextFrame aBookmark = items.Last.Value;
                return aBookmark;
            }

            /// <summary>
            /// [KO] 마지막 요소를 선택해, 연결 목록에서 제거하고 이것을 전달합니다.
            /// </summary>
            public JsonResultWriter.ContextFrame Pop()
            {
                JsonResultWriter.ContextFrame retToken = items.Last.Value;
                items.RemoveLast();
                return retToken;
            }


            /// <summary>
            /// [KO] 끝에 요소를 추가한다.
            /// </summary>
            public void Push(JsonResultWriter.ContextFrame frame)
            {
                items.AddLast(frame);
            }
        }

        private sealed class ContextFrame
        {
            public int kind;
            public TextBuffer writer = new TextBuffer();
        }
    }
}

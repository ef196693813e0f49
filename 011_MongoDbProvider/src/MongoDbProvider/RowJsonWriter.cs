using System;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] MongoDB에서 제공하는 BSON(Binary JSON) Wire Data를 행의 컬럼 값으로 복원합니다.
    /// [EN] Restores BSON (Binary JSON) Wire Data provided by MongoDB into row column values.
    /// </summary>
    internal sealed class RowJsonWriter : ResponseParser, IParameterBinder
    {
        /// <summary>
        /// Maps each document to a row with one column per leaf of the path tree; leaf containers
        /// are stored as JSON text.
        /// </summary>
        private object[] row;
        /// <summary>
        /// [KO] 문서의 필드별, 이진 값을 파싱하여 저장할 임시 변수입니다.
        /// [EN] Temporary variable that stores binary values ​​for each field in the document.
        /// </summary>
        private object currentValue;
        private PathNode currentNode;
        
        private readonly ParameterMap columns;
        private readonly HeaderStack headers;
        private readonly BsonReader reader;
        private readonly PathNode root;
        private readonly TextBuffer jsonBuffer = new TextBuffer();
        /// <summary>
        /// True while a container that maps to a leaf column is being written out as JSON.
        /// </summary>
        private bool inSerialized = false;
        private readonly ExtendedJsonWriter jsonWriter;

        public RowJsonWriter(MongoConnectionSettings settings, IRowBatch rows, PathNode rootNode, ByteKeyCache keyCache) : base(settings, rows)
        {
            headers = new HeaderStack();
            columns = rootNode.ToTree();
            reader = new BsonReader(this, keyCache);
            root = rootNode;

            jsonWriter = new ExtendedJsonWriter(connection.StrictMode, connection.SerializeDateTimeAsUnixTs);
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
            reader.Feed(wireData, offset, count);
        }

        public void WriteTypedValue(int type, string errMsg)
        {
        }

        /// <summary>
        /// [KO] 문자열 값을 넘겨 받는다.
        /// [EN] Receives a string value.
        /// </summary>
        /// <param name="value">[KO] 문자열 값 [EN] String value</param>
        public void SetStringValue(string value)
        {
            currentValue = value;

            // Relational Document는 _id 필드를 문자열로 넘겨받아야 되므로 재작성한다.
            if (reader.CurrentType() == 7 && connection.ObjectIdFormat == ObjectIdFormat.JSON_EMIT_CHILD)
            {
                currentValue = ExtendedJsonWriter.FormatConstructor(ExtendedJsonWriter.ObjectIdType, value, true);
            }

            if (inSerialized)
            {
                // Inside a serialized container the raw value is written, not the rewritten
                // ObjectId form.
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), value, true);
            }
        }

        /// <summary>
        /// [KO] Document나 Array 끝을 선언함을 알린다.
        /// [EN] Indicates that declares the end of Document or Array.
        /// </summary>
        public void CloseContainer(string key)
        {
            if (inSerialized)
            {
                if (reader.CurrentType() == 3)
                {
                    jsonBuffer.lz("}");
                }
                else if (reader.CurrentType() == 4)
                {
                    jsonBuffer.lz("]");
                }
            }

            // Values are put into the row only when the current path node is a leaf column.
            if (currentNode != null && currentNode.IsLeaf == true)
            {
                if (inSerialized)
                {
                    // Document나 Array 끝을 선언함
                    this.row[currentNode.Index] = jsonBuffer.ToString();
                    inSerialized = false;
                    jsonBuffer.F(0); // 버퍼 정리
                }
                else
                {
                    this.row[currentNode.Index] = currentValue;
                }
            }

            if (key != null)
            {
                // document or array
                int jsonType = reader.CurrentType();
                // Closing a document or array returns to the parent of the node saved when it
                // opened.
                if (jsonType == 3 || jsonType == 4)
                {
                    currentNode = headers.Peek();
                    if (currentNode != null)
                    {
                        currentNode = currentNode.Parent;
                    }
                }
                else if (currentNode != null)
                {
                    currentNode = currentNode.Parent;
                }

                // When no path node matches, the saved header node is taken so tracking can
                // continue.
                if (currentNode == null)
                {
                    currentNode = headers.Pop();
                }
            }
            else if (results != null)
            {
                results.AddRow(this.row);
            }
        }

        /// <summary>
        /// [KO] 단일 문서의 필드별 상세 정보를 넘겨 받는다.
        /// [EN] Receives detailed information for each field in a single document.
        /// </summary>
        /// <param name="key">[KO] 키 이름 문자열(NULL일 경우 배열.) [EN] Key name string (if NULL, array.)</param>
        /// <param name="elementType">[KO] BSON 데이터 유형 [EN] BSON Data Type</param>
        public void BeginElement(string key, int elementType)
        {
            if (key == null)
            {
                // Row width comes from the column tree, so unmatched fields leave null columns.
                this.row = new object[columns.B()];

                // 루트 노드 설정
                currentNode = root;
                headers.Push(currentNode);
           }
            else
            {

                if (currentNode != null)
                {
                    // Fields absent from the path tree give a null node, and their values are not
                    // stored.
                    currentNode = currentNode.FindChild(key);
                }

                if (elementType == 3 || elementType == 4)
                {
                    // 컨텍스트 처리가 필요한 문서 객체입니다. 문서가 끝나면 문서를 전달합니다.
                    this.headers.Push(currentNode);

                    // 직렬화 정보 필드
                    if (currentNode != null && currentNode.IsLeaf == true)
                    {
                        inSerialized = true;
                        if (elementType == 3)
                        {
                            jsonBuffer.lz("{");
                        }
                        else
                        {
                            jsonBuffer.lz("[");
                        }
                        return;
                    }
                }

                // 직렬화 정보로 사용할 문서인가? 그러면, 다음에 이어서 수신한다.
                if (inSerialized)
                {
                    // 필드 처리와 엘리먼트 처리를 분리합니다.
                    if (!reader.IsCurrentLast())
                    {
                        jsonBuffer.lz(", ");
                    }
                    if (reader.IsAtArrayEnd())
                    {
                        jsonBuffer.lz("\"").lz(key).lz("\"").lz(": ");
                    }

                    if (elementType == 3)
                    {
                        jsonBuffer.lz("{");
                    }
                    else if (elementType == 4)
                    {
                        jsonBuffer.lz("[");
                    }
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
            currentValue = value;
            if (inSerialized)
            {
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), currentValue, true);
            }
        }

        /// <summary>
        /// [KO] MongoDB 32bit 정수 값을 방출한다.
        /// [EN] Emits MongoDB 32bit integer value.
        /// </summary>
        public void SetInt32Value(int vIntValue)
        {
            currentValue = vIntValue;
            if (inSerialized)
            {
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), currentValue, true);
            }
        }

        /// <summary>
        /// [KO] MongoDB Decimal128 값을 방출한다.
        /// [EN] Emits MongoDB Decimal128 value.
        /// </summary>
        public void SetDecimalValue(decimal? vDec128)
        {
            currentValue = vDec128;
            if (inSerialized)
            {
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), currentValue, true);
            }
        }

        /// <summary>
        /// [KO] MongoDB double 값을 방출한다.
        /// [EN] Emits MongoDB double value.
        /// </summary>
        public void SetDoubleValue(double? doubleValue)
        {
            currentValue = doubleValue;
            if (inSerialized)
            {
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), currentValue, true);
            }
        }

        /// <summary>
        /// [KO] MongoDB Boolean 값을 방출한다.
        /// [EN] Emits MongoDB Boolean value.
        /// </summary>
        public void SetBooleanValue(bool boolValue)
        {
            currentValue = boolValue;
            if (inSerialized)
            {
                jsonWriter.WriteScalar(jsonBuffer, reader.CurrentType(), reader.CurrentSubtype(), currentValue, true);
            }
        }

        private sealed class HeaderStack
        {
            private ItemStack<PathNode> items;
            public HeaderStack()
            {
                items = new ItemStack<PathNode>();
            }

            /// <summary>
            /// [KO] 마지막 요소를 꺼냅니다.
            /// [EN] Takes out the last element.
            /// </summary>
            public PathNode Pop()
            {
                // Pop and Peek call ItemStack members by their short names; these wrappers depend
                // on which of those removes the item.
                PathNode nbm = items.n();
                return nbm;
            }

            /// <summary>
            /// [KO] 마지막 요소를 반환합니다.
            /// </summary>
            public PathNode Peek()
            {
                PathNode aBookmark = items.T();
                return aBookmark;
            }


            /// <summary>
            /// [KO] 끝에 요소를 추가한다.
            /// </summary>
            public void Push(PathNode node)
            {
                items.S(node);
            }
        }
    }
}

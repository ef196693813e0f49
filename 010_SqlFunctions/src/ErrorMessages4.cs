/*
 * Supplies Japanese translations for this component's English error messages and acts as the
 * resource object handed to LocalizedMessages. The constructor fills a lookup from English text to
 * Japanese text, and Translate consults it. The static FormatMessage and CreateError pass the
 * shared Instance to LocalizedMessages together with the message text and its arguments. A
 * translation is found only when the key matches the English text exactly, placeholders included.
 */
using System;

namespace SqlFunctions
{
    internal class ErrorMessages4 : LocalizedResourcesBase
    {
        /// <summary>
        /// Keyed by the exact English message; it is filled only in the constructor.
        /// </summary>
        private TypedHashtable<string, string> translations = new TypedHashtable<string, string>();

        protected internal ErrorMessages4()
        {
            translations.Put("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
            translations.Put("No items found.", "項目が見つかりませんでした。");
            translations.Put("You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
            translations.Put("An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.", "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
            translations.Put("At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
            translations.Put("An equal number of primary attribute names and key types must be specified.", "プライマリ属性名とキー型の同数を指定する必要があります。");
            translations.Put("An equal number of inputs for each of the LocalSecondaryIndexes must be specified.", "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
            // The translation keeps the {0} placeholder so that the same argument can still fill
            // it.
            translations.Put("The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
            translations.Put("At least one attribute must be specified. A value and value type must be specified for each input attribute.", "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
            translations.Put("A value and value type must be specified for each input ExclusiveStartKey.", "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
            translations.Put("Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.", "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
            translations.Put("This operation is not supported for the GAE platform.", "この動作はGAEプラットフォームでサポートされていません。");
            translations.Put("Invalid sort option", "無効なソートオプション。");
            translations.Put("Sort option cannot be inverted", "ソートオプションを反転できません。");
            translations.Put("The number of input parameter names (param_name) must match the number of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
            translations.Put("Unable to determine the name of the temporary table used to perform the batch operation.", "バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
            // The Japanese texts for the access key and secret key messages add mention of
            // connecting to DynamoDB, which the English keys do not contain.
            translations.Put("An Access Key must be specified.", "DynamoDBに接続するには、アクセスキーを指定する必要があります。");
            translations.Put("A Secret Key must be specified.", "DynamoDBに接続するには、シークレットキーを指定する必要があります。");
            translations.Put("Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.", "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
            translations.Put("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
            translations.Put("OR is not available: DynamoDB supports combining conditions with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
            translations.Put("An array column must be filtered by the CONTAINS or BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
            translations.Put("No tables found. Please check your connection settings.", "テーブルがありません。接続設定を確認してください。");
            translations.Put("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
            // This key maps to its own English text, so a Japanese user receives this message
            // untranslated.
            translations.Put("Unknown region [{0}], please select one of the following: [{1}].", "Unknown region [{0}], please select one of the following: [{1}].");
        }

        /// <summary>
        /// Returns the translation only when language equals the Japanese language value and a
        /// non-empty entry exists. Any other language, an unknown message or an empty entry returns
        /// message unchanged, and a null language throws on the Equals call.
        /// </summary>
        public string Translate(string language, string message)
        {
            string result = message;
            if (language.Equals(LocalizedMessages.JapaneseLanguage))
            {
                string translated = translations.GetItem(message);
                if (!StringUtil.IsNullOrEmpty(translated))
                {
                    result = translated;
                }
            }

            return result;
        }

        /// <summary>
        /// Static entry point; every call goes through the single shared Instance rather than
        /// building a new table.
        /// </summary>
        public static string FormatMessage(string message, params object[] args)
        {
            string result = LocalizedMessages.GetMessage(Instance, message, args);
            return result;
        }

        /// <summary>
        /// The exception is returned, not thrown, so callers write throw CreateError(...)
        /// themselves, as the credential providers do.
        /// </summary>
        public static LogException CreateError(string code, string message, params object[] args)
        {
            return LocalizedMessages.CreateException(Instance, code, message, args);
        }

        /// <summary>
        /// Built once when the class is first used. Because the constructor is protected internal,
        /// this field is the normal way to reach the table.
        /// </summary>
        public static ErrorMessages4 Instance = new ErrorMessages4();
    }
}

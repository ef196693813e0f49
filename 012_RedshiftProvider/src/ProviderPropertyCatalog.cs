/*
 * Holds the state of a partial IEnumerator class: five readonly string arrays, a source array with
 * index, count, current-item and finished fields, and a static byte array.
 */
using System.Collections;
using System.IO.Compression;


namespace RedshiftProvider
{
    internal partial class ProviderPropertyCatalog : IEnumerator
    {
        internal readonly string[] Words;
        internal readonly string[] Phrases;
        internal readonly string[] Headers;
        internal readonly string[] Footers;
        internal readonly string[] Codes;
        private string currentItem;
        private int index;
        private int count;
        private readonly string[] sourceItems;
        private bool isFinished;
        /// <summary>
        /// Static, so every instance shares this one array.
        /// </summary>
        internal static byte[] KeyBytes;
    }
}

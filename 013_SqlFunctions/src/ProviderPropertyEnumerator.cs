/*
 * Declares the state kept by an IEnumerator implementation: five readonly token arrays, a readonly
 * field array, the current text, a position, a match index and a finished flag.
 */
using System.Collections;
using System.Windows.Forms;
using System.Transactions;
using System.Security;
using Microsoft.VisualBasic;
using System.Management;

namespace SqlFunctions
{
    internal partial class ProviderPropertyEnumerator : IEnumerator
    {
        /// <summary>
        /// Readonly fixes each array reference after construction, but the array elements
        /// themselves can still be changed.
        /// </summary>
        internal readonly string[] LeadingTokens;
        internal readonly string[] MiddleTokens;
        internal readonly string[] TrailingTokens;
        internal readonly string[] SpecialTokens;
        internal readonly string[] ReservedTokens;
        private string currentText;
        private int position;
        private int matchIndex;
        private readonly string[] fields;
        private bool finished;
    }
}

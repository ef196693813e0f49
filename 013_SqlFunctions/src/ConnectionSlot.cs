/*
 * Holds at most one active command handle; Flush calls uw on it and clears the slot, so a second
 * Flush does nothing.
 */
using System.Data.Odbc;
using System.Resources;
using System.Security.Cryptography;
using System.Transactions;

using EvdeFen.Core;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class ConnectionSlot : IFlushable {
    /*----- Method: void Flush() -----*/
        public void Flush() {
            bool isEmpty = this.ActiveConnection == null;
            if (!isEmpty) {
                this.ActiveConnection.uw();
                this.ActiveConnection = null;
            }
        }
        public ICommandHandle ActiveConnection = null;
    }
}

/*
 * Event data carrying an integer code and a message, both fixed at construction; the constructor
 * takes them as batchCount and sqlStr.
 */
using System;
namespace SqlFunctions {
    
    public class StatusEventArgs : System.EventArgs {
        private int code;
        private string message;
        public StatusEventArgs(int batchCount, string sqlStr) {
            this.code = batchCount;
            this.message = sqlStr;
        }
        public int Code {
            get {
                return this.code;
            }
        }
        public string Message {
            get {
                return this.message;
            }
        }
    }
}

/*
 * Parses comma-separated null-handling option names into a packed bit mask with three independent
 * groups: read options in bits 16-23, update options in bits 8-15 and insert options in bits 0-7.
 * The static tables map each name to its bit and back. The two static instances hold the all-null
 * and all-empty combinations used when no names are given. ParseNull and ParseEmpty both go
 * through FromModes. It ORs in every named bit, then for each group either adds the caller's
 * default bit when the group is empty or rejects more than one bit.
 */
using System;
using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions
{
    internal sealed class NullHandlingMode
    {
        /// <summary>
        /// Names are stored in upper case, which AddMode relies on for its lookup.
        /// </summary>
        private static TypedHashtable<string, int> bitsByName;
        private static TypedHashtable<int, string> namesByBit;
        public static NullHandlingMode ReadAsNull;
        public static NullHandlingMode ReadAsEmpty;
        internal int modeBits;
        static NullHandlingMode()
        {
            NullHandlingMode.bitsByName = new TypedHashtable<string, int>();
            NullHandlingMode.namesByBit = new TypedHashtable<int, string>();
            // 65793 combines READASNULL, UPDATETONULL and INSERTASNULL (65536 + 256 + 1). 131586
            // combines the three EMPTY bits (131072 + 512 + 2). Both instances are static and
            // shared by every caller.
            NullHandlingMode.ReadAsNull = new NullHandlingMode(65793);
            NullHandlingMode.ReadAsEmpty = new NullHandlingMode(131586);
            NullHandlingMode.bitsByName.SetItem("READASNULL", 65536);
            NullHandlingMode.bitsByName.SetItem("READASEMPTY", 131072);
            NullHandlingMode.bitsByName.SetItem("UPDATETONULL", 256);
            NullHandlingMode.bitsByName.SetItem("UPDATETOEMPTY", 512);
            NullHandlingMode.bitsByName.SetItem("IGNOREINUPDATE", 1024);
            NullHandlingMode.bitsByName.SetItem("INSERTASNULL", 1);
            NullHandlingMode.bitsByName.SetItem("INSERTASEMPTY", 2);
            NullHandlingMode.bitsByName.SetItem("IGNOREININSERT", 4);
            NullHandlingMode.namesByBit.SetItem(65536, "READASNULL");
            NullHandlingMode.namesByBit.SetItem(131072, "READASEMPTY");
            NullHandlingMode.namesByBit.SetItem(256, "UPDATETONULL");
            NullHandlingMode.namesByBit.SetItem(512, "UPDATETOEMPTY");
            NullHandlingMode.namesByBit.SetItem(1024, "IGNOREINUPDATE");
            NullHandlingMode.namesByBit.SetItem(1, "INSERTASNULL");
            NullHandlingMode.namesByBit.SetItem(2, "INSERTASEMPTY");
            NullHandlingMode.namesByBit.SetItem(4, "IGNOREININSERT");
        }
        private NullHandlingMode(int modeBits)
        {
            this.modeBits = modeBits;
        }
        /// <summary>
        /// A null or empty string returns the shared all-empty instance. Otherwise each group the
        /// names leave unset gets its EMPTY bit. Example: "UpdateToNull" yields READASEMPTY,
        /// UPDATETONULL and INSERTASEMPTY.
        /// </summary>
        public static NullHandlingMode ParseEmpty(string modes)
        {
            bool flag = modes == null || modes.Length <= 0;
            NullHandlingMode result;
            if (flag)
            {
                result = NullHandlingMode.ReadAsEmpty;
            }
            else
            {
                result = NullHandlingMode.FromModes(modes, new int[]
                {
                    NullHandlingMode.bitsByName.GetItem("READASEMPTY"),
                    NullHandlingMode.bitsByName.GetItem("UPDATETOEMPTY"),
                    NullHandlingMode.bitsByName.GetItem("INSERTASEMPTY")
                });
            }
            return result;
        }
        /// <summary>
        /// Mirrors ParseEmpty, with the NULL bits as defaults and ReadAsNull for empty input.
        /// </summary>
        public static NullHandlingMode ParseNull(string modes)
        {
            bool flag = modes == null || modes.Length <= 0;
            NullHandlingMode result;
            if (flag)
            {
                result = NullHandlingMode.ReadAsNull;
            }
            else
            {
                result = NullHandlingMode.FromModes(modes, new int[]
                {
                    NullHandlingMode.bitsByName.GetItem("READASNULL"),
                    NullHandlingMode.bitsByName.GetItem("UPDATETONULL"),
                    NullHandlingMode.bitsByName.GetItem("INSERTASNULL")
                });
            }
            return result;
        }
        /// <summary>
        /// defaults must list the read, update and insert default bits in that order. Each group is
        /// checked on its own: zero bits gets the default, one bit is kept, and two or more throws.
        /// Example: "ReadAsNull,ReadAsEmpty" sets read bits 1 and 2, CountBits gives 2, and parsing
        /// fails.
        /// </summary>
        private static NullHandlingMode FromModes(string modes, int[] defaults)
        {
            NullHandlingMode mode = new NullHandlingMode(0);
            mode.AddModes(modes);
            int num = mode.ReadBits();
            if (num == 0)
            {
                mode.modeBits |= defaults[0];
            }
            else
            {
                if (NullHandlingMode.CountBits(num) > 1)
                {
                    throw ErrorFactory.O("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
                }
            }
            int num2 = mode.UpdateBits();
            if (num2 == 0)
            {
                mode.modeBits |= defaults[1];
            }
            else
            {
                if (NullHandlingMode.CountBits(num2) > 1)
                {
                    throw ErrorFactory.O("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
                }
            }
            int num3 = mode.InsertBits();
            if (num3 == 0)
            {
                mode.modeBits |= defaults[2];
            }
            else
            {
                if (NullHandlingMode.CountBits(num3) > 1)
                {
                    throw ErrorFactory.O("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
                }
            }
            return mode;
        }
        /// <summary>
        /// Counts set bits by clearing the lowest one on each pass: 6 (binary 110) becomes 4, then
        /// 0, giving 2.
        /// </summary>
        private static int CountBits(int value)
        {
            int num = 0;
            while (value != 0)
            {
                num++;
                value &= value - 1;
            }
            return num;
        }
        public void AddModes(string modes)
        {
            string[] array = Utilities.SplitByCharOptions(modes, true, ',');
            string[] array2 = array;
            int i = 0;
            while (i < array2.Length)
            {
                string name = array2[i];
                this.AddMode(name);
                i++;
            }
        }
        private void AddMode(string name)
        {
            // The lookup ignores case because the name is upper-cased, but the error message shows
            // the name as given. Repeating a name ORs the same bit again, so
            // "ReadAsNull,readasnull" counts as one read option.
            string text = name.ToUpper();
            if (!NullHandlingMode.bitsByName.ContainsKey(text))
            {
                throw ErrorFactory.O("ConnectionException", "Unknown mode encountered: [{0}]", new object[]
                {
                    name
                });
            }
            this.modeBits |= NullHandlingMode.bitsByName.GetItem(text);
        }
        private int ReadBits()
        {
            // Each group occupies one byte of modeBits. Read names use 65536 and 131072, which
            // become 1 and 2 here. Update names use 256, 512 and 1024 (1, 2 and 4 after the shift
            // by 8). Insert names use 1, 2 and 4 directly.
            int result = this.modeBits >> 16 & 255;
            return result;
        }
        private int UpdateBits()
        {
            int result = this.modeBits >> 8 & 255;
            return result;
        }
        private int InsertBits()
        {
            int result = this.modeBits & 255;
            return result;
        }
 
    }
}

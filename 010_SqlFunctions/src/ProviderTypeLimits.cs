/*
 * Subclasses DataTypeMapper to supply fixed sizes, default precisions and default scales, each
 * chosen by a switch on an integer type code. The static constructor installs an instance with a
 * null connection as DataTypeMapper.Default when this class is first used. Only the size method
 * consults the inherited settings DateColumnSize, TimeColumnSize, DateTimeColumnSize and
 * MaxKeyColumnSize.
 */
namespace SqlFunctions {
	using System.Windows.Forms;
	
	internal class ProviderTypeLimits: DataTypeMapper {
		
		static ProviderTypeLimits() {
			DataTypeMapper.Default = new ProviderTypeLimits(null);
		}
		
		public ProviderTypeLimits(DataConnection connection):
				base(connection) {
		}
		
		/// <summary>
		/// Codes 5, 17 and 6 use the configured column size when it is zero or more, and otherwise
		/// fall back to 10, 16 or 33; any code not listed returns columnSize unchanged.
		/// </summary>
		public override int ComputeTypeFlags(int dataType, int columnSize, bool isKey) {
			int size;
			int result;
			int type = dataType;
			bool useDefault;
			switch (type) {
				case 2:
					result = 4;
					break;
				case 10:
					result = 6;
					break;
				case 11:
					result = 11;
					break;
				case 12:
					result = 20;
					break;
				case 15:
					result = 13;
					break;
				case 8:
					result = 22;
					break;
				case 7:
					result = 30;
					break;
				case 3:
					result = 5;
					break;
				case 5:
					useDefault = DateColumnSize <= -1;
					if (!useDefault) {
						result = DateColumnSize;
					} else {
						result = 10;
					}
					break;
				case 17:
					useDefault = TimeColumnSize <= -1;
					if (!useDefault) {
						result = TimeColumnSize;
					} else {
						result = 16;
					}
					break;
				case 6:
					useDefault = DateTimeColumnSize <= -1;
					if (!useDefault) {
						result = DateTimeColumnSize;
					} else {
						result = 33;
					}
					break;
				case 16:
					// For code 16 a size of -1 becomes 2000, and a key column is then capped, so
					// columnSize -1 with isKey true and MaxKeyColumnSize 900 gives 2000 and then
					// 900.
					size = columnSize;
					useDefault = !(size == -1);
					if (!useDefault) {
						size = 2000;
					}
					useDefault = !isKey || !(size > MaxKeyColumnSize);
					if (!useDefault) {
						size = MaxKeyColumnSize;
					}
					result = size;
					break;
				default:
					result = columnSize;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Unlisted codes get precision 255, and code 16 gets 2000, which matches the size fallback
		/// above.
		/// </summary>
		protected internal override int GetDefaultPrecision(int dataType) {
			int result;
			int type = dataType;
			switch (type) {
				case 2:
					result = 3;
					break;
				case 10:
					result = 5;
					break;
				case 11:
					result = 10;
					break;
				case 12:
					result = 19;
					break;
				case 15:
					result = 7;
					break;
				case 8:
					result = 15;
					break;
				case 7:
					result = 28;
					break;
				case 3:
					result = 1;
					break;
				case 5:
				case 6:
				case 17:
					result = 0;
					break;
				case 16:
					result = 2000;
					break;
				default:
					result = 255;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Only code 7, with scale 6, and codes 6 and 17, with scale 7, have a nonzero default
		/// scale.
		/// </summary>
		protected internal override int GetDefaultScale(int dataType) {
			int result;
			int type = dataType;
			switch (type) {
				case 2:
				case 3:
				case 5:
				case 10:
				case 11:
				case 12:
					result = 0;
					break;
				case 7:
					result = 6;
					break;
				case 6:
				case 17:
					result = 7;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
	}
}

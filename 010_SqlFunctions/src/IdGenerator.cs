/*
 * Returns the 32-bit hash code of a new GUID as lowercase hex, at most eight digits.
 */
using System;
using System.Linq.Expressions;

namespace SqlFunctions {
	internal class IdGenerator {

		public static string GenerateId() {
			return System.Guid.NewGuid().GetHashCode().ToString("x");
		}
	}
}

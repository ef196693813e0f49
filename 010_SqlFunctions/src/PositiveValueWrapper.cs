using System;

namespace SqlFunctions
{
	/// <summary>
	/// 序数真值
	/// </summary>
	sealed class PositiveValueWrapper : IPathNodeCount
	{
		private BigNumber value = null;
		/// <summary>
		/// 构造方法
		/// </summary>
		/// <param name="value"></param>
		public PositiveValueWrapper(BigNumber value)
		{
			// A null value fails here, before q() is called on it, so every later member can
			// dereference value without checking.
			if (value == null) throw new NullReferenceException("P is null");
			// Only values whose q() returns 1 are kept; the message marks every other result as
			// non-positive.
			if (value.q() != 1) throw new ArgumentException("P is not positive");
			this.value = value;
		}
		/// <summary>
		/// 获得当前值
		/// </summary>
		/// <returns></returns>
		public int ReadValue() {
			return this.value.n();
		}
		/// <summary>
		/// 获得整数真值
		/// </summary>
		public BigNumber GetSource() {
			return this.value;
		}
		/// <summary>
		/// 重写Equals
		/// </summary>
		/// <param name="other">另一个对象</param>
		/// <returns>如果传入对象和当前对象的值相同则返回True</returns>
		public override bool Equals(object other)
		{
			// Instances are equal only when both have the same runtime type and their wrapped
			// values compare equal.
			if (object.ReferenceEquals(null, other)) return false;
			else if (object.ReferenceEquals(this, other)) return true;
			else if (other.GetType() != this.GetType()) return false;
			else return this.value.Equals(((PositiveValueWrapper)other).value);
		}
		/// <summary>
		/// 重写GetHashCode
		/// </summary>
		/// <returns>数的具体值</returns>
		public override int GetHashCode()
		{
			// Hashing the wrapped value keeps equal wrappers in the same hash bucket, consistent
			// with Equals.
			return this.value.GetHashCode();
		}
	}
}

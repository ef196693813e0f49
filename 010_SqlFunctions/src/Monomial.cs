/*
 * A Term with an integer Coefficient starting at 1, whose merge methods compare coefficients to
 * choose between the inherited S and scaling Coefficient by h's result, and whose ToString formats
 * through BigNumber.
 */
using System;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Management;
namespace SqlFunctions
{
	internal sealed class Monomial : Term {

		
		internal int Coefficient = 1;

		//	--------------
		//	Constructors
		//	--------------
		internal Monomial() {
		}

		/// <summary>
		/// Coefficient stays 1 here; c goes only to the base constructor.
		/// </summary>
		internal Monomial(int c) : base(c) {
		}
		


		//	---------------
		//	Object methods
		//	---------------
		
		public override string ToString() {
			BigNumber o = new BigNumber(this, Coefficient);
			string s = o.ToString();
			return s;
		} // End ToString.
		
		
		internal void Combine(Monomial o) {
			if (this.Coefficient==o.Coefficient) {
				this.S(o);
			} else {
				this.Coefficient*=this.h(o);
			}

		}
		
		/// <summary>
		/// Checks against 1 rather than another coefficient, so any Term is accepted.
		/// </summary>
		internal void MultiplyInto(Term o) {
			if (this.Coefficient==1) {
				this.S(o);
			} else {
				this.Coefficient*=this.h(o);
			}

		}
		
		/// <summary>
		/// Branches opposite to Combine: equal coefficients scale by h(o), unequal ones call S(o).
		/// </summary>
		internal void Absorb(Monomial o) {
			if (this.Coefficient==o.Coefficient) {
				this.Coefficient*=this.h(o);
			} else {
				this.S(o);
			}

		}
	}
}

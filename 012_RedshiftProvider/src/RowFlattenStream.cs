/*
 * Flattens nested values into path-keyed entries, with array positions as "[n]" suffixes, stopping
 * at elements past Limit. Output aggregates subtrees that open while Output.j() holds. Segments
 * and startPosition form a path stack that ProcessToken pushes and back() pops. Keys gathers names
 * from OnValue until the next delimiter clears it. excludedIndex marks the stack level where the
 * limit was first passed, and it hides everything below that level. Initialize always throws, so
 * no element map applies.
 */
using System;

namespace RedshiftProvider
{
	internal class RowFlattenStream : nt
	{
		/// <summary>
		/// A negative Limit keeps every index. A positive Limit keeps indices below it, so Limit 2
		/// keeps 0 and 1. Zero turns HasLimit off and makes IsWithinLimit false for non-negative
		/// indices.
		/// </summary>
		protected internal int Limit;
		protected internal bool SkipFirst;

		protected internal nr Output;
		protected internal SqlTextBuilder Keys;
		protected internal SqlTextBuilder Segments;

		private int[] startPosition;
		private int startpos_index;
		/// <summary>
		/// -1 means nothing is excluded; back() resets it when the stack drops below the marked
		/// level.
		/// </summary>
		private int excludedIndex = -1;

		public override IProcedureSink<string, string> GetMap()
		{
			IProcedureSink<string, string> hashMapLC = base.v.L();

			return hashMapLC;
		}

		public override void  Initialize(ObjectDictionary aXMLMapHT)
		{
			throw new DataConnectionException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}

		public override void  OnValue(string mapName)
		{
			base.OnValue(mapName);
			try
			{
				// Names collect only while Output.j() is false; ProcessDelimiter empties Keys in
				// its finally block.
				if (!this.Output.j())
					Keys.IT(mapName);
			}
			catch (System.Exception e)
			{
				base.r = e;
			}
		}

		public override void  ProcessToken(string startMarkup)
		{
			if (base.r != null)
				return ;

			base.ProcessToken(startMarkup);

			if (!base.v.u())
				return ;

			// Skips the token when aic and h hold and aib.Q() equals the length of base.v.e().
			if (aic && h && base.v.u() && aib.Q() == base.v.e().Length)
				return ;

			try
			{
				// A path beyond v.e() starts aggregation with aib: for aik only when SkipFirst is
				// off, and for h also seeding Segments when a limit is set.
				if (Output.j())
				{
					if (aik && !SkipFirst)
					{
						if (aib.Q() > base.v.e().Length)
						{
							Output.R(aib.ToString());
						}
					}
					else if (h)
					{
						if (aib.Q() > base.v.e().Length)
						{
							Output.R(aib.ToString());

							if (HasLimit())
							{
								if (Segments.Q() > 0)
								{
									current_row("/" + aih.G(aih.d() - 2));
								}
								else
								{
									current_row(aib.ToString());
								}
							}
						}
					}
				}
				else if (Segments.Q() > 0)
				{
					if (h || aik)
					{
						int pos = aih.d() - 2;
						// Steps down past entries for which nw.t holds to find the index that
						// counts against Limit.
						while (nw.t(aih, pos))
						{
							pos--;
						}

						// Both branches push one Segments entry, so back() stays balanced. An
						// element over the limit pushes an empty entry and records the stack level
						// instead.
						if (IsWithinLimit(aih.T(pos)))
						{
							if (aih.G(pos).Equals("["))
							{
								current_row(string.Concat("[", aih.T(pos), "]"));
							}
							else
							{
								current_row("");
							}

							// Output is fed the segment only while Output.C() is below 2 and
							// nothing is excluded.
							if (Output.C() < 2 && excludedIndex < 0)
							{
								if (aik && !SkipFirst)
								{
									Output.R(Segments.ToString());
								}
								else if (h && HasLimit())
								{
									Output.R(Segments.ToString());
								}
							}
						}
						else
						{
							// An element past the limit is marked as excluded, so its
							// children produce no columns.
							current_row("");
							if (excludedIndex < 0)
								excludedIndex = startpos_index;
						}
					}
					else
					{
						current_row("/" + startMarkup);
					}
				}

				if (!Output.j())
				{
					if (h)
					{
						Output.C(aih.G(aih.d() - 2)); //get row element name
					}
					else if (aik)
					{
						Output.P(aih.G(aih.d() - 2));
					}
				}
			}
			catch (System.Exception e)
			{
				base.r = e;
			}
		}

		public override void  ProcessDelimiter(string endMarkup)
		{
			try
			{
				bool charsNotBlank = StringHelper.Ro(endMarkup);
				int temp;
				if (!this.Output.j())
				{
					if (endMarkup.Equals("]"))
					{
						Output.u();
						if (Output.L())
						{
							WriteEntry(Output.S(), Output.e());
							Output.m();
							aif = false;
						}
					}
					else if (endMarkup.Equals("}"))
					{
						Output.d();
						if (Output.L())
						{
							WriteEntry(Output.S(), Output.e());
							Output.m();
						}
					}
					else if (charsNotBlank || aih.y() != 0 && aih.y() != 1)
					{
						// Scalars are written with their index, for example Segments "/a" and
						// index 1 give "/a[1]", provided the index is within Limit.
						if (Output.C() < 2 && Segments.Q() > 0 && excludedIndex < 0)
						{
							if (charsNotBlank)
							{
								temp = aih.T(aih.d() - 1);
								if (IsWithinLimit(temp))
								{
									WriteEntry(Segments.ToString() + "[" + temp + "]", aia);
								}
							}
							else
							{
								WriteEntry(Segments.ToString(), aia);
							}
						}

						if (!Output.L())
						{
							Output.i(endMarkup, Keys.ToString());
						}
					}
				}
				else if (charsNotBlank && aib.Q() == base.v.e().Length)
				{
					temp = aih.T(aih.d() - 1);
					if (IsWithinLimit(temp))
					{
						WriteEntry(aib.ToString() + "[" + temp + "]", aia);
					}
				}

				// Only non-scalar delimiters pop, which matches the pushes made in ProcessToken.
				if (!charsNotBlank)
				{
					back();
				}
				base.ProcessDelimiter(endMarkup);
			}
			catch (System.Exception e)
			{
				base.r = e;
			}
			finally
			{
				Keys.y(0);
			}
		}

		protected internal override void  WriteProperty(string key)
		{
			// Plain properties are written only outside aggregation, under aib's full path.
			if (base.v.u() && Output.j())
			{
				base.v.m(aib.ToString(), aia);
			}
		}

		protected internal virtual void  WriteEntry(string columnName, string columnValue)
		{
			base.v.m(columnName, columnValue);
		}

		private bool HasLimit()
		{
			bool ret = Limit != 0;
			return ret;
		}

		private bool IsWithinLimit(int index)
		{
			bool ret = Limit < 0 || index < Limit;
			return ret;
		}

		private void  current_row(string param)
		{
			startpos_index++;
			startPosition[startpos_index] = Segments.Q();
			Segments.IT(param);
		}

		private void  back()
		{
			if (startpos_index < 0)
				return ;
			Segments.y(startPosition[startpos_index]);
			startpos_index--;
			// Leaving the excluded element clears the mark, so its later siblings are checked
			// again.
			if (startpos_index < excludedIndex)
				excludedIndex = -1;
		}
	}
}

/*
 * Adds aggregation and one-time row detection to FlattenStreamBase. When Initialize finds a map
 * (E), every key of base.j starts out in rowDetectionIDs; WriteProperty removes paths as they
 * appear, and detection stops when the set empties or when ProcessToken starts the aggregator on a
 * mapped path. ProcessDelimiter routes closing brackets to valueAggregator and writes finished
 * results to base.v under the column name from base.j, then calls the base handler. ValueWritten
 * is true only from an aggregator capture until the end of that same ProcessDelimiter call.
 */
using System;

namespace RedshiftProvider
{
	internal class DictionaryFlattenStream : FlattenStreamBase
	{
		private bool currentRowEndDetected;
		private bool rowDetectionOn;
		/// <summary>
		/// Only the keys are consulted; the stored values are placeholders.
		/// </summary>
		private ObjectDictionary rowDetectionIDs;

		private nr valueAggregator;
		private string complStackSelection;

		internal bool ValueWritten;

		public override void  Initialize(ObjectDictionary aXMLMapHT)
		{
			base.Initialize(aXMLMapHT);

			//start rowDetection
			if (E)
			{
				// The capacity is taken from the map size, since the set starts with every mapped
				// key.
				rowDetectionIDs = new ObjectDictionary(base.j.GetCount());

				IBoxedValue en = base.j.GetKeys();
				while (en.HasNext())
				{
					rowDetectionIDs.SetValue((string) en.Next(), "");
				}
				rowDetectionOn = true;
			}
			else
			{
				rowDetectionOn = false;
			}
		}

		public override void  OnValue(string mapName)
		{
			if (r != null)
				return ;

			base.OnValue(mapName);

			try
			{
				if (!valueAggregator.j())
					complStackSelection = mapName;
			}
			catch (System.Exception e)
			{
				r = e;
			}
		}

		public override void  ProcessToken(string startMarkup)
		{
			if (r != null)
				return ;

			base.ProcessToken(startMarkup);

			if (!base.v.u() && !currentRowEndDetected)
				return ;

			// Skips the token when h holds, aib.Q() equals the length of base.v.e(), and nw.t is
			// false for the top ParseContext entry.
			if (h && aib.Q() == base.v.e().Length && !nw.t(aih, aih.d() - 1))
				return ;

			try
			{
				if (rowDetectionOn)
				{
					if (h || aik)
					{
						// A mapped path starts the aggregator unless it is already running on a
						// path that id begins with. Starting it nulls rowDetectionIDs, which ends
						// detection in WriteProperty.
						string id = aij.L(aib);

						if (base.j.ContainsKey(id))
						{
							if (valueAggregator.j() || !id.StartsWith(valueAggregator.S()))
							{
								valueAggregator.R(id);
								rowDetectionIDs = null;
							}
						}
						else if (valueAggregator.j() && (aik || nw.t(aih, aih.d() - 1)) && base.j.ContainsKey(id + "/" + nw.ahv))
						{
							id = id + "/" + nw.ahv;
							valueAggregator.R(id);
							rowDetectionIDs = null;
						}

						// With indexed keys, the PathBuilder form, which carries "[n]" parts, is
						// checked as well.
						if (HasIndexedKey)
						{
							string pathString = aij.L(PathBuilder);

							if (base.j.ContainsKey(pathString) && (valueAggregator.j() || !valueAggregator.S().Equals(pathString)))
							{
								valueAggregator.R(pathString);
								rowDetectionIDs = null;
							}
						}
					}

					if (!valueAggregator.j())
					{
						if (h)
						{
							valueAggregator.C(aih.G(aih.d() - 2)); //get row element name
						}
						else if (aik)
						{
							valueAggregator.P(aih.G(aih.d() - 2));
						}
					}
				}
			}
			catch (System.Exception e)
			{
				r = e;
			}
		}

		public override void  ProcessDelimiter(string key)
		{
			if (r != null)
				return ;

			try
			{
				if (!valueAggregator.j())
				{
					if (key.Equals("]"))
					{
						valueAggregator.u();
						if (valueAggregator.L())
						{
							base.v.u(valueAggregator.S(), (string) base.j.GetValue(valueAggregator.S()), valueAggregator.e());
							valueAggregator.m();
							aif = false;
						}
					}
					else if (key.Equals("}"))
					{
						valueAggregator.d();
						if (valueAggregator.L())
						{
							base.v.u(valueAggregator.S(), (string) base.j.GetValue(valueAggregator.S()), valueAggregator.e());
							valueAggregator.m();
						}
					}
					else if (StringHelper.Ro(key) || aih.y() != 0 && aih.y() != 1)
					{
						if (!valueAggregator.L())
						{
							valueAggregator.i(key, complStackSelection);
							// Marks that this delimiter fed a scalar to the aggregator; finally
							// resets it.
							ValueWritten = true;
						}
					}
				}

				base.ProcessDelimiter(key);
			}
			catch (System.Exception e)
			{
				r = e;
			}
			finally
			{
				complStackSelection = null; //reset
				ValueWritten = false;
			}
		}

		protected internal override void  WriteProperty(string name)
		{
			// A blank name right after an aggregated value writes only the trailing-index column.
			// For example, a PathBuilder form "/a/b" and position 3 give "/a/b[3]".
			if (ValueWritten && StringHelper.Ro(name))
			{
				if (HasTrailingIndex)
				{
					int index = aih.d() - 1;
					string elementName = string.Concat(new object[] {aij.L(PathBuilder), "[", aih.T(index), "]"});

					if (base.j.ContainsKey(elementName))
					{
						base.v.u(elementName, (string) base.j.GetValue(elementName), aia);
					}
				}
			}
			else
			{
				if (rowDetectionOn && rowDetectionIDs != null && rowDetectionIDs.GetCount() > 0)
				{
					string rowPath = aij.L(aib);
					if (rowDetectionIDs.ContainsKey(rowPath))
					{
						rowDetectionIDs.Remove(rowPath);
					}

					if (HasIndexedKey)
					{
						string elementName = aij.L(PathBuilder);
						if (rowDetectionIDs.ContainsKey(elementName))
						{
							rowDetectionIDs.Remove(elementName);
						}
					}

					// Once every mapped path has been seen, detection is switched off for the rest
					// of the stream.
					if (rowDetectionIDs.GetCount() == 0)
					{
						rowDetectionIDs = null;
						rowDetectionOn = false;
					}
				}

				base.WriteProperty(name);
			}
		}
	}
}

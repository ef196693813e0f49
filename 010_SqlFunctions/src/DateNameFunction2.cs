/*
 * Turns a SQL DATENAME date-part code into a painless script. It picks one of the single-part
 * script functions and returns that function's EvaluateScript output for the field. The part code
 * is lowercased and compared against a fixed set of abbreviations, so each accepted code maps to
 * exactly one delegate. Codes outside the set fall through to the year script. Only the painless
 * language produces a script; any other language yields an empty string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DateNameFunction2 : ScriptFunction
	{
		public override string EvaluateWithArg(string language, string field, string datePart)
		{
			bool d0 = language.Equals("painless");
			string result;
			if (d0)
			{
				string text;
				// Lowercasing makes the match case-insensitive, so "MM" becomes "mm" and selects
				// MonthFunction. A null datePart throws here. Note that "m" means month, "n"
				// minute and "y" day of year, not minute or year.
				text = datePart.ToLower();
				if (text.Equals("yy") || text.Equals("yyyy"))
				{
					result = new YearFunction2().EvaluateScript(language, field);
				}
				else
				{
					if (text.Equals("qq") || text.Equals("q"))
					{
						result = new QuarterFunction().EvaluateScript(language, field);
					}
					else
					{
						if (text.Equals("mm") || text.Equals("m"))
						{
							result = new MonthFunction().EvaluateScript(language, field);
						}
						else
						{
							if (text.Equals("dy") || text.Equals("y"))
							{
								result = new DayOfYearFunction2().EvaluateScript(language, field);
							}
							else
							{
								if (text.Equals("dd") || text.Equals("d"))
								{
									result = new DayFunction2().EvaluateScript(language, field);
								}
								else
								{
									if (text.Equals("wk") || text.Equals("ww"))
									{
										result = new WeekFunction2().EvaluateScript(language, field);
									}
									else
									{
										if (text.Equals("dw"))
										{
											result = new DayOfWeekFunction2().EvaluateScript(language, field);
										}
										else
										{
											if (text.Equals("hh"))
											{
												result = new HourFunction2().EvaluateScript(language, field);
											}
											else
											{
												if (text.Equals("mi") || text.Equals("n"))
												{
													result = new MinuteFunction().EvaluateScript(language, field);
												}
												else
												{
													if (text.Equals("ss") || text.Equals("s"))
													{
														result = new SecondFunction2().EvaluateScript(language, field);
													}
													else
													{
														if (text.Equals("ms"))
														{
															result = new MillisecondFunction().EvaluateScript(language, field);
														}
														else
														{
															if (text.Equals("mcs"))
															{
																result = new MicrosecondFunction().EvaluateScript(language, field);
															}
															else
															{
																if (text.Equals("ns"))
																{
																	result = new NanoSecondFunction().EvaluateScript(language, field);
																}
																else
																{
																	if (text.Equals("tz"))
																	{
																		result = new TimezoneFunction().EvaluateScript(language, field);
																	}
																	else
																	{
																		// Any unrecognised code, for example "week" spelled
																		// out, falls back to the year script instead of
																		// failing.
																		result = new YearFunction2().EvaluateScript(language, field);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Non-painless languages get an empty script rather than an exception, as the
				// single-part functions do.
				result = "";
			}

			return result;
		}

		public override int GetLength()
		{
			return 16;
		}

		public override ServerSideFunction GetDefinition()
		{
			// Declares the DATENAME server-side function with this class's length.
			// ScriptingEngine.ValidateArgCount checks calls against this definition's minimum and
			// maximum argument counts.
			ServerSideFunction result = new ServerSideFunction("DATENAME", this.GetLength(), 2, 2);
			return result;
		}
	}
}

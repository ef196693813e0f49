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
				text = datePart.ToLower();
				bool flag = text.Equals("yy") || text.Equals("yyyy");
				if (flag)
				{
					result = new YearFunction2().EvaluateScript(language, field);
				}
				else
				{
					bool flag2 = text.Equals("qq") || text.Equals("q");
					if (flag2)
					{
						result = new QuarterFunction().EvaluateScript(language, field);
					}
					else
					{
						bool flag3 = text.Equals("mm") || text.Equals("m");
						if (flag3)
						{
							result = new MonthFunction().EvaluateScript(language, field);
						}
						else
						{
							bool flag4 = text.Equals("dy") || text.Equals("y");
							if (flag4)
							{
								result = new DayOfYearFunction2().EvaluateScript(language, field);
							}
							else
							{
								bool flag5 = text.Equals("dd") || text.Equals("d");
								if (flag5)
								{
									result = new DayFunction2().EvaluateScript(language, field);
								}
								else
								{
									bool flag6 = text.Equals("wk") || text.Equals("ww");
									if (flag6)
									{
										result = new WeekFunction2().EvaluateScript(language, field);
									}
									else
									{
										bool flag7 = text.Equals("dw");
										if (flag7)
										{
											result = new DayOfWeekFunction2().EvaluateScript(language, field);
										}
										else
										{
											bool flag8 = text.Equals("hh");
											if (flag8)
											{
												result = new HourFunction2().EvaluateScript(language, field);
											}
											else
											{
												bool flag9 = text.Equals("mi") || text.Equals("n");
												if (flag9)
												{
													result = new MinuteFunction().EvaluateScript(language, field);
												}
												else
												{
													bool flag10 = text.Equals("ss") || text.Equals("s");
													if (flag10)
													{
														result = new SecondFunction2().EvaluateScript(language, field);
													}
													else
													{
														bool flag11 = text.Equals("ms");
														if (flag11)
														{
															result = new MillisecondFunction().EvaluateScript(language, field);
														}
														else
														{
															bool flag12 = text.Equals("mcs");
															if (flag12)
															{
																result = new MicrosecondFunction().EvaluateScript(language, field);
															}
															else
															{
																bool flag13 = text.Equals("ns");
																if (flag13)
																{
																	result = new NanoSecondFunction().EvaluateScript(language, field);
																}
																else
																{
																	bool flag14 = text.Equals("tz");
																	if (flag14)
																	{
																		result = new TimezoneFunction().EvaluateScript(language, field);
																	}
																	else
																	{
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
			ServerSideFunction result = new ServerSideFunction("DATENAME", this.GetLength(), 2, 2);
			return result;
		}
	}
}

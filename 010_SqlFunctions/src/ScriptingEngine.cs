/*
 * Keeps one process-wide table of script functions keyed by upper-case SQL name. Each instance
 * holds its own scripting version and language, which decide whether those functions may be used.
 * Callers check IsFunctionSupported or ValidateArgCount, then call Evaluate, EvaluateWithArgs or
 * GetFunctionLength. Each of these uppercases the name and dispatches to the registered
 * ScriptFunction with the instance's language. The table is built lazily on first construction or
 * first GetFunctions call and is never rebuilt.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ScriptingEngine
	{
		private double scriptVersion = ElasticsearchConnection2.DefaultVersion;

		/// <summary>
		/// Shared by all instances and null until EnsureFunctions first runs. The instance methods
		/// read it directly, which works because the constructor has already filled it.
		/// </summary>
		public static ColumnCollection Functions = null;

		private string scriptLanguage = "painless";

		public ScriptingEngine()
		{
			ScriptingEngine.EnsureFunctions();
		}

		private static void EnsureFunctions()
		{
			// Check-then-create without locking. Once the table exists, later calls leave it as
			// is.
			bool flag = ScriptingEngine.Functions != null;
			if (!flag)
			{
				ScriptingEngine.Functions = new ColumnCollection();
				ScriptingEngine.Functions.o("DATENAME", new DateNameFunction2());
				ScriptingEngine.Functions.o("DAY", new DayFunction2());
				ScriptingEngine.Functions.o("DAYOFMONTH", new DayOfMonthFunction2());
				ScriptingEngine.Functions.o("DAYOFWEEK", new DayOfWeekFunction2());
				ScriptingEngine.Functions.o("DAYOFYEAR", new DayOfYearFunction2());
				ScriptingEngine.Functions.o("HOUR", new HourFunction2());
				ScriptingEngine.Functions.o("MICROSECOND", new MicrosecondFunction());
				ScriptingEngine.Functions.o("MILLISECOND", new MillisecondFunction());
				ScriptingEngine.Functions.o("MINUTE", new MinuteFunction());
				ScriptingEngine.Functions.o("MONTH", new MonthFunction());
				ScriptingEngine.Functions.o("MONTHOFYEAR", new MonthOfYearFunction());
				ScriptingEngine.Functions.o("NANOSECOND", new NanoSecondFunction());
				ScriptingEngine.Functions.o("QUARTER", new QuarterFunction());
				ScriptingEngine.Functions.o("SECOND", new SecondFunction2());
				ScriptingEngine.Functions.o("TIMEZONE", new TimezoneFunction());
				ScriptingEngine.Functions.o("WEEK", new WeekFunction2());
				ScriptingEngine.Functions.o("YEAR", new YearFunction2());
			}
		}

		public static ColumnCollection GetFunctions()
		{
			ScriptingEngine.EnsureFunctions();
			ColumnCollection result = ScriptingEngine.Functions;
			return result;
		}

		public void SetVersion(double c)
		{
			this.scriptVersion = c;
		}

		public void SetLanguage(string c)
		{
			// Only painless and off are accepted, as compared by StringUtil.sx. off stores null,
			// and any other value throws with a message naming it.
			if (StringUtil.sx(c, "painless"))
			{
				this.scriptLanguage = "painless";
			}
			else
			{
				if (StringUtil.sx(c, "off"))
				{
					this.scriptLanguage = null;
				}
				else
				{
					throw new LogException("", "[" + c + "] is not a supported scripting language.  Must be set to: painless.");
				}
			}
		}

		public bool IsScriptingEnabled()
		{
			// Requires the version to be at least Version5 and StringUtil.Xh to be false for the
			// language. SetLanguage("off") stores null in that language.
			bool result = this.scriptVersion >= ElasticsearchConnection2.Version5 && !StringUtil.Xh(this.scriptLanguage);
			return result;
		}

		public bool IsFunctionSupported(string c)
		{
			bool result;
			if (!this.IsScriptingEnabled())
			{
				result = false;
			}
			else
			{
				// Lookup is by uppercased name, so "hour" finds HOUR.
				result = ScriptingEngine.Functions.ContainsKey(c.ToUpper());
			}

			return result;
		}

		public string Evaluate(string c, string d)
		{
			string result;
			// IsFunctionSupported is false whenever scripting is disabled, so this throws exactly
			// when scripting is disabled. With scripting enabled, the name goes straight to the
			// table lookup.
			if (!this.IsScriptingEnabled() && !this.IsFunctionSupported(c))
			{
				throw new LogException("", "Function [" + c + "] is not available using scripting");
			}

			result = ((ScriptFunction)ScriptingEngine.Functions.W(c.ToUpper())).EvaluateScript(this.scriptLanguage, d);
			return result;
		}

		public string EvaluateWithArgs(string c, string d, RecordList<string> u)
		{
			if (!this.IsScriptingEnabled() && !this.IsFunctionSupported(c))
			{
				throw new LogException("", "Function [" + c + "] is not available using scripting");
			}

			string result;
			// Exactly one argument goes to EvaluateWithArg, so DATENAME with ["mm"] yields the
			// month script. Zero, two or more arguments fall to EvaluateScript, and the arguments
			// are ignored.
			switch (u.CountItems())
			{
				case 1:
					result = ((ScriptFunction)ScriptingEngine.Functions.W(c.ToUpper())).EvaluateWithArg(this.scriptLanguage, d, u.GetAt(0));
					break;
				case 0:
				default:
					result = ((ScriptFunction)ScriptingEngine.Functions.W(c.ToUpper())).EvaluateScript(this.scriptLanguage, d);
					break;
			}

			return result;
		}

		public int GetFunctionLength(string c)
		{
			if (!this.IsScriptingEnabled() && !this.IsFunctionSupported(c))
			{
				throw new LogException("", "Function [" + c + "] is not available using scripting");
			}

			int result = ((ScriptFunction)ScriptingEngine.Functions.W(c.ToUpper())).GetLength();
			return result;
		}

		public void ValidateArgCount(string c, int argCount)
		{
			// Unlike the other dispatch methods, this check uses IsFunctionSupported alone. It
			// therefore throws both when scripting is disabled and when the name is not in the
			// table.
			bool flag = !this.IsFunctionSupported(c);
			if (flag)
			{
				throw new LogException("ElasticsearchScriptFunctions", c + " is not a supported script function.");
			}

			ServerSideFunction definition = ((ScriptFunction)ScriptingEngine.Functions.W(c.ToUpper()))
				.GetDefinition();
			// The bounds come from the function's definition, and a count outside min..max throws.
			// For example, 3 arguments to a definition whose max is 2 are rejected.
			flag = (argCount < definition.GetMinArgs() || argCount > definition.GetMaxArgs());
			if (flag)
			{
				throw new LogException("ElasticsearchScriptFunctions", string.Concat(new object[]
				{
					"Incorrect number of parameters for '",
					c,
					"' function. The function must have ",
					definition.GetMinArgs(),
					" parameters and no more than ",
					definition.GetMaxArgs(),
					" parameters."
				}));
			}
		}
	}
}

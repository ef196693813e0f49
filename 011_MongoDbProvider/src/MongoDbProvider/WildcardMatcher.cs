/*
 * Matches a string against a glob-style pattern with *, ?, [...] sets and ranges, and backslash
 * escapes, optionally ignoring case. MatchChars walks input and pattern together and calls itself
 * for each input position where a * might end.
 */
using System;
namespace MongoDbProvider
{
	internal sealed class WildcardMatcher
	{
		public static bool IsMatch(string input, string pattern, bool ignoreCase)
		{
			bool result = WildcardMatcher.MatchChars(input.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
			return result;
		}
		private static bool InRange(char start, char end, char c)
		{
			// Accepts a range in either order: [a-z] and [z-a] both take 'm', since 'z' >= 'm' and
			// 'a' <= 'm' satisfies the second test.
			return (start <= c && c <= end) || (start >= c && end <= c);
		}
		public static bool MatchChars(char[] input, int inputIndex, char[] pattern, int patternIndex, bool ignoreCase)
		{
			bool result;
			while (true)
			{
				if (pattern.Length == patternIndex)
				{
					// Pattern used up: it is a match only if the input is used up too.
					result = (input.Length == inputIndex);
					break;
				}
				// Input is used up while a non-* pattern char is left, so ? and sets below never
				// read past the input.
				if (input.Length == inputIndex && pattern[patternIndex] != '*')
				{
					result = false;
					break;
				}
				if (pattern[patternIndex] == '*')
				{
					patternIndex++;
					// A trailing * matches any remainder, including an empty one.
					if (pattern.Length == patternIndex)
					{
						result = true;
						break;
					}
					// Tries the rest of the pattern at each input position in turn. For "abc" and
					// "a*c" it fails on "bc" and succeeds on "c".
					while (!WildcardMatcher.MatchChars(input, inputIndex, pattern, patternIndex, ignoreCase))
					{
						if (input.Length == inputIndex)
						{
							return false;
						}
						inputIndex++;
					}
					result = true;
					break;
				}
				else
				{
					if (pattern[patternIndex] == '?')
					{
						patternIndex++;
						inputIndex++;
					}
					else
					{
						if (pattern[patternIndex] == '[')
						{
							// Walks the set's members until one matches the input char; reaching
							// ']' means none did, and the whole match fails.
							patternIndex++;
							while (true)
							{
								if (pattern[patternIndex] == ']' || pattern.Length == patternIndex)
								{
									return false;
								}
								if (pattern[patternIndex] == input[inputIndex]
									|| (ignoreCase && char.ToUpper(pattern[patternIndex]) == char.ToUpper(input[inputIndex])))
								{
									break;
								}
								// A member followed by '-' is a range ending at the char two
								// places on. When the range misses, the loop steps over the '-'
								// and the end char.
								if (pattern[patternIndex + 1] == '-')
								{
									if (pattern.Length <= patternIndex + 2)
									{
										return false;
									}
									char rangeEnd = pattern[patternIndex + 2];
									if (WildcardMatcher.InRange(pattern[patternIndex], rangeEnd, input[inputIndex]))
									{
										break;
									}
									// With ignoreCase, the upper- and lower-case forms of the char are tried too.
									if (ignoreCase && (WildcardMatcher.InRange(pattern[patternIndex], rangeEnd, char.ToUpper(input[inputIndex]))
										|| WildcardMatcher.InRange(pattern[patternIndex], rangeEnd, char.ToLower(input[inputIndex]))))
									{
										break;
									}
									patternIndex += 2;
								}
								patternIndex++;
							}
							// After a hit, skips the rest of the set up to its ']', then steps
							// past it and past the matched input char.
							while (pattern[patternIndex] != ']')
							{
								if (pattern.Length == patternIndex)
								{
									patternIndex--;
									break;
								}
								patternIndex++;
							}
							patternIndex++;
							inputIndex++;
						}
						else
						{
							if (pattern[patternIndex] == '\\')
							{
								// A backslash makes the next pattern char literal, so "\*" matches
								// only '*'. A trailing backslash fails the match.
								patternIndex++;
								if (pattern.Length == patternIndex)
								{
									result = false;
									break;
								}
							}
							char patternChar = pattern[patternIndex];
							char inputChar = input[inputIndex];
							// Case folding uses char.ToUpper, so it follows the current culture.
							if (ignoreCase)
							{
								patternChar = char.ToUpper(patternChar);
								inputChar = char.ToUpper(inputChar);
							}
							if (patternChar != inputChar)
							{
								result = false;
								break;
							}
							patternIndex++;
							inputIndex++;
						}
					}
				}
			}
			return result;
		}
	}
}

/*
 * Static helpers for a Unity project: inclusive random integers seeded from the clock on first
 * use, an assert that throws, 0–255 color conversion, string checks, lenient parsing and a
 * seconds-to-clock formatter.
 */
using System;
using UnityEngine;

namespace Norvitia
{
	public static class kTools
	{
		static bool randomSeedSet = false;


		public static int Random(int minInclusive, int maxInclusive)
		{
			if (randomSeedSet == false)
			{
				// Seeding happens once; later calls continue the same sequence.
				UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
				randomSeedSet = true;
			}

			// Unity's integer Range excludes its max, so Random(1, 6) calls Range(1, 7).
			return UnityEngine.Random.Range(minInclusive, maxInclusive + 1);
		}

		public static void Assert(string message)
		{
			// allowAssert starts true and is never changed here, so every call throws.
			if (allowAssert)
            {
                throw new Exception(message);
            }
		}

		public static Color RGBA(float r, float g, float b, float a=255.0f)
        {
			return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }
		
		public static bool IsValidString(this string theString, int minimumLength = 0)
		{
			// Whitespace-only strings are rejected, and the length check counts the untrimmed
			// string.
			if(string.IsNullOrEmpty(theString) || theString.Trim().Length == 0)
			{
				return false;
			}
			if(theString.Length < minimumLength)
			{
				return false;
			}
			return true;
		}
		
		public static bool IsAlphaNumeric(string theString, bool allowSpace = false)
		{
			//allowSpace uses whitespace to determine if the character is spaceish.
			char[] chars = theString.ToCharArray();
			if(allowSpace)
			{
				chars = Array.FindAll(chars, (c) => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c));
			}
			else
			{
				chars = Array.FindAll(chars, (c) => char.IsLetterOrDigit(c));
			}
			// Equality means filtering removed nothing; an empty string passes.
			return new string(chars) == theString;
		}
		
		public static bool IsDouble(string number)
		{
			double parsed;
			return double.TryParse(number, out parsed);
		}
		
		public static int TryParseInt(string str, int defaultValue = 0)
		{
			try
			{
				return int.Parse(str);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static float TryParseFloat(this string str, float defaultValue)
		{
			try
			{
				return float.Parse(str);
			}
			catch
			{
				return defaultValue;
			}
		}

		static bool allowAssert = true;
		
		public static string ConvertSecondsToClock(this int theSeconds)
        {
			string result = string.Empty;

			// Zero or negative input gives an empty string, not "00:00".
			if(theSeconds <= 0)
            {
				result = string.Empty;
				return result;
			}

			// For example, 3725 gives "1:02:05", and 125 gives "02:05".
			int hrs = theSeconds / 3600;
			theSeconds %= 3600;
			int min = theSeconds / 60;
			theSeconds %= 60;
			int sec = theSeconds % 60;

			string hourInfo = string.Empty;
			if(hrs > 0)
            {
				hourInfo = hrs + ":";
			}

			result = hourInfo + min.ToString("00") + ":" + sec.ToString("00");
			return result;

        }

		/// <summary>
		/// Returns the quotient and puts the remainder in result; b of zero throws.
		/// </summary>
		public static int kDivRem(int a, int b, out int result)
		{
			result = (a) % (b);
			return (a) / (b);
		}
		

	}

}

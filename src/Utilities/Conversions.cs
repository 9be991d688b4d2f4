/*
 * Lenient conversions of any object to bool, long, int and double that read the trimmed ToString
 * text, give false or 0 for null or blank input, and stop at the first unaccepted character
 * instead of throwing. ToInt adds a range check to ToLong. Further helpers round to significant
 * figures, write SQL literals, and turn a string into digits that StringDecode reads back.
 */
using System;
using System.Globalization;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
	public static class Conversions
	{
		/// <summary>
		/// The general word constants are tested first; other text is true only as an integer above
		/// zero, so "2" gives true and "0", "-1" or "abc" give false.
		/// </summary>
		public static bool ToBool(this object value)
		{
			if (value == null)
			{ return false; }

			string vl = value.ToString().Trim();
			if (vl.Length == 0)
			{ return false; }

			if (vl.Equals(general.CStr_UnChecked, StringComparison.InvariantCultureIgnoreCase))
			{ return false; }

			if (vl.Equals(general.CStr_N, StringComparison.InvariantCultureIgnoreCase))
			{ return false; }

			if (vl.Equals(general.CStr_UnTicked, StringComparison.InvariantCultureIgnoreCase))
			{ return false; }

			if (vl.Equals(general.CStrL_False, StringComparison.InvariantCultureIgnoreCase))
			{ return false; }

			if (vl.Equals(general.CStr_unTick, StringComparison.InvariantCultureIgnoreCase))
			{ return false; }

			if (vl.Equals(general.CStr_Ticked, StringComparison.InvariantCultureIgnoreCase))
			{ return true; }

			if (vl.Equals(general.CStr_Checked, StringComparison.InvariantCultureIgnoreCase))
			{ return true; }

			if (vl.Equals(general.CStrL_True, StringComparison.InvariantCultureIgnoreCase))
			{ return true; }

			if (vl.Equals(general.CStr_Tick, StringComparison.InvariantCultureIgnoreCase))
			{ return true; }

			int result = 0;
			return int.TryParse(vl, out result) && result > 0;
		}

		public static int ToInt(this object value)
		{
			// Going through ToLong makes a value outside the int range raise OverflowException
			// instead of being cut by the cast.
			long lv =  ToLong(value);

			if (lv > int.MaxValue || lv < int.MinValue)
			{ throw new OverflowException(); }

			return (int) lv;
		}

		/// <summary>
		/// An optional leading minus is read, then digits up to the first non-digit: "-12ab" gives
		/// -12, "abc" gives 0, and a lone "-" is not taken as a sign, so it gives 0 too.
		/// </summary>
		public static long ToLong(this object value)
		{
			if (value == null)
			{ return 0; }

			string strValue = value.ToString().Trim();
			if (string.IsNullOrEmpty(strValue))
			{ return 0; }

			long retVal = 0;
			int i = 0;
			bool isNegative = false;

			if (strValue.StartsWith("-") && strValue.Length > 1)
			{
				isNegative = true;
				i = 1;
			}

			for (; i < strValue.Length; i++)
			{
				if (!Char.IsDigit(strValue, i))
				{ break; }

				retVal = retVal * 10 + Convert.ToInt32(strValue.Substring(i, 1));
			}

			if (isNegative)
			{ retVal = -1 * retVal; }

			return retVal;
		}

		public static double ToDouble(this object value)
		{
			if (value == null)
			{ return 0; }

			string strValue = value.ToString().Trim();
			if (String.IsNullOrEmpty(strValue))
			{ return 0; }

			// The number is rebuilt after a "0" using the current culture's decimal separator, so
			// "," and "." both act as the point: "12,5kg" builds "012" plus separator plus "5",
			// which converts to 12.5; a minus counts only as the first character.
			bool DotFound = false;
			string retVal = "0";

			for (int i = 0; i < strValue.Length; i++)
			{
				bool Done = false;
				switch (strValue.Substring(i, 1))
				{
					case "0":
					case "1":
					case "2":
					case "3":
					case "4":
					case "5":
					case "6":
					case "7":
					case "8":
					case "9":
						retVal += strValue.Substring(i, 1);                            
						break;
					case ",":
					case ".":
						if (DotFound) { Done = true; }
						else
						{
							DotFound = true;
							retVal += NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
						}
						break;
					case "-":
						if (i == 0) { retVal = "-" + retVal; }
						else { Done = true; }
						break;
					default:
						Done = true;
						break;
				}

				if (Done)
				{ break; }
			}

			return Convert.ToDouble(retVal);
		}

		/// <summary>
		/// The magnitude is scaled by tens until it lies between 1 and 10, rounded to figureCount-1
		/// decimals and scaled back: 0.004567 with 3 figures gives 4.567 at power -3, then 4.57,
		/// then 0.00457.
		/// </summary>
		public static double RoundToSignificantFigures(double number, int figureCount)
		{
			if (number == 0)
			{ return 0; }

			double d1 = Math.Abs(number);
			int power = 0;
			while (d1 < 1)
			{
				power -= 1;
				d1 = d1 * 10;
			}

			while (d1 > 10)
			{
				power += 1;
				d1 = d1 / 10;
			}

			d1 = Math.Round(d1, figureCount - 1);

			if (number < 0)
			{ d1 = -1 * d1; }

			return d1 * Math.Pow(10, power);
		}

		public static string ToSqlSyntax(object dataValue, bool useUnicode=true)
		{
			string retVal = string.Empty;
			string firstChar = useUnicode ? general.CStr_N : general.CStr_Empty;

			if (dataValue == null)
			{ return general.CStr_NULL; }

			switch (dataValue.GetType().Name.ToLower())
			{
				case general.CStrL_System_DBNull:
				case general.CStrL_System_Void:
					retVal = general.CStr_NULL;
					break;
				case general.CStrL_System_Char:
				case general.CStrL_System_String:
					// Quotes are doubled, and each line feed closes the literal and opens a new
					// one after a line feed.
					retVal = firstChar + general.CStr_Apostrophe +
							 dataValue.ToString().Replace(general.CStr_Apostrophe, general.CStr_DoubleApostrophes).Replace(general.CStr_LF, (general.CStr_CR + firstChar + general.CStr_Apostrophe)) +
							 general.CStr_Apostrophe;
					break;
				case general.CStrL_System_Boolean:
					retVal = (bool) dataValue ? general.CStr_1 : general.CStr_0;
					break;
				case general.CStrL_System_DateTime:
					DateTime dt = (DateTime) dataValue;
					// Dates are clamped to 1753-01-01 through 9999-12-31, the SQL Server datetime
					// range, and written as an ODBC timestamp escape.
					DateTime mindt = new DateTime(1753, 1, 1);
					DateTime maxdt = new DateTime(9999, 12, 31);

					if (dt < mindt)
					{ dt = mindt; }
					else if (dt > maxdt)
					{ dt = maxdt; }

					retVal = string.Format(CultureInfo.InvariantCulture, "{{ts '{0:yyyy-MM-dd HH:mm:ss.fff}'}}", dt);
					break;
				default:
					// Other values use ToString with commas turned into dots, so a number shown as
					// "1,5" under a comma culture becomes 1.5.
					retVal = dataValue.ToString().Replace(general.CStr_Comma, general.CStr_Dot);
					break;
			}

			return retVal;
		}

		public static string StringEncode(this string sIn)
		{
			string r = general.CStr_Empty;

			try
			{
				if (sIn == null || sIn.Length == 0)
				{ return r; }

				foreach (int c in sIn.ToCharArray())
				{
					// Each character code plus one is written as three digits, reversed and
					// prepended: 'A' (65) gives "066", stored as "660", and the character order
					// ends up reversed.
					string sOut = string.Format("{0:000}", (c + 1));
					r = sOut.Substring(2, 1) + sOut.Substring(1, 1) + sOut.Substring(0, 1) + r;
				}
			}
			catch { }

			return r;
		}

		public static string StringDecode(this string sIn)
		{
			string r = general.CStr_Empty;

			try
			{
				if (sIn == null || sIn.Length == 0)
				{ return r; }

				// Three-digit groups are read from the end, which undoes the reversed character
				// order, and each group's digits are flipped back before subtracting one.
				for (int i = sIn.Length - 3; i > -1; i = i - 3)
				{
					string sOut = sIn.Substring(i + 2, 1) + sIn.Substring(i + 1, 1) + sIn.Substring(i, 1);
					r = r + (char) (Convert.ToInt32(sOut) - 1);
				}

			}
			catch { }

			return r;
		}
	}
}

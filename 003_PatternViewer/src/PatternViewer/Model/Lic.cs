/*
 * Builds and reads license keys laid out by template, where each letter marks a position. T is the
 * license type, M and N the first digit of the major and minor version, S an eight-hex-digit date
 * (year, month, day), V the schema character, and X a random filler. Enc fills the template. Dec
 * reads the fields back at the template's letter positions and returns a Lic, throwing numbered
 * errors on bad input. S lies after T, M and N, so expanding it does not shift their indexes.
 */
using System;

namespace PatternViewer.Model
{
	public class Lic
	{
        /// <summary>
        /// None of the marker letters are hex digits, so the expanded date never contains a
        /// character the fill loop would replace.
        /// </summary>
        public static string template = "XXTXX-XXMX-XXNXX-S-XXXXV";
        /// <summary>
        /// Must be the last character of every key Dec accepts.
        /// </summary>
        private static char schema = '1';
		
		private Version v;
		private DateTime exp;
		private Int32 type;
        private string text;

        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// A type outside 0..2 throws here, and Dec turns that into "Error 105".
        /// </summary>
        private Lic(string _text, Int32 _type, DateTime _exp, int major, int minor)
        {
            text = _text;
			type = _type;
			exp = _exp;
			if (type < 0 || type > 2)
			{
				throw new Exception("Invalid License Type");
			}
			v = new Version(major, minor);
		}

		public Version Version
		{
			get
			{
				return v;
			}
		}

		public DateTime Exp
		{
			get
			{
				return exp;
			}
		}

		public Int32 Type
		{
			get
			{
				return type;
			}
		}

        /// <param name="type">0/1/2</param>
        public static String Enc(Int32 type)
		{
			// Type 2 gets a date 395 days ahead. Other types get a random year in 10..1989, month
			// in 1..11 and day in 1..26, since Next excludes its upper bound.
			Random rnd = new Random();
			String template1 = template;

            DateTime now = DateTime.Now.AddDays(395);
            int year = now.Year;
            int month = now.Month;
            int day = now.Day;
			if(type != 2)
			{
				year = rnd.Next(10,1990);
				month = rnd.Next(1,12);
				day = rnd.Next(1,27);
			}
			// Four hex digits of year, then two each of month and day; year 10 becomes "000A" and
			// month 12 becomes "0C".
			String key = String.Format("{0:X4}{1:X2}{2:X2}",year,month,day);

			template1 = template1.Replace("S",key);

			char[] buffer = template1.ToCharArray();
			for (int i = 0; i < buffer.Length; i++)
			{
				if(buffer[i] == 'X')
				{
					// Uses the first hex digit of a random 0..254, so 200 ("C8") gives 'C'.
					buffer[i] = rnd.Next(255).ToString("X")[0];
					continue;
				}
				if(buffer[i] == 'T')
				{
					buffer[i] = type.ToString()[0];
					continue;
				}
				if(buffer[i] == 'M')
				{
					// Only the first digit is kept, so a major version of 10 would be written as
					// '1'.
					buffer[i] = Config.Version.Major.ToString()[0];
					continue;
				}
				if(buffer[i] == 'N')
				{
					buffer[i] = Config.Version.Minor.ToString()[0];
					continue;
				}
				if(buffer[i] == 'V')
				{
					buffer[i] = schema;
					continue;
				}
				
			}
			
			String ret = new String(buffer);
			
			return ret;
		}

        /// <summary>
        /// Parses length hex digits of buffer from start; non-hex text throws a FormatException.
        /// </summary>
        private static int GetNumber(string buffer, int start, int length)
        {
            string ss = new string(buffer.ToCharArray(), start, length);
            int value = 0;
            value = Int32.Parse(ss,
                System.Globalization.NumberStyles.HexNumber);
            return value;
        }

		/// <summary>
		/// Checks run in a fixed order: empty input, type, schema character, version digits, then
		/// the date and type range.
		/// </summary>
		public static Lic Dec(String input)
		{
			if(String.IsNullOrEmpty(input))
			{
				throw new Exception("License Key is empty.");
			}

            // Read before the schema check and outside any try, so a non-hex type character throws
            // a FormatException rather than a numbered error.
            Int32 type = GetNumber(input, template.IndexOf('T'), 1);//0/1/2
            
            int major = 0;
            int minor = 0;

			char end = input[input.Length - 1];
			if(end != schema)
			{
				throw new Exception("Error 103");
			}

			try
			{
                major = GetNumber(input, template.IndexOf('M'), 1);
                minor = GetNumber(input, template.IndexOf('N'), 1);
			}
			catch(Exception)
			{
				throw new Exception("Error 104");
			}

            try
            {
                // The date starts at S's index in the unexpanded template, which is also where Enc
                // placed it. A key too short for eight characters, or a month or day that DateTime
                // rejects, ends in "Error 105".
                string dateStr = input.Substring(template.IndexOf('S'), 8);
                int year = GetNumber(dateStr, 0, 4);
                int month = GetNumber(dateStr, 4, 2);
                int day = GetNumber(dateStr, 6, 2);
                DateTime exp = new DateTime(year, month, day);
                return new Lic(input, type, exp, major, minor);
            }
            catch (Exception)
            {
                throw new Exception("Error 105");
            }
		}
	}
}

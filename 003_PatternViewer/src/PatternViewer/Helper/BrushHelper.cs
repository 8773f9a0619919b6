/*
 * Turns "#AARRGGBB" color strings into WPF brushes through GetBrush, so each distinct string maps
 * to one reused brush. The static constructor converts the fixed customColors palette into
 * PrimaryBrushes and indexes it in PrimaryBrushDict by each brush's string form. GetBrush looks in
 * that palette dictionary first, then in a second cache of brushes built on demand. Only when both
 * miss does it parse the string with Convert and cache the result. The other private builders
 * return different palettes as lists: gray ramps, stepped RGB grids and the predefined named
 * brushes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace PatternViewer.Helper
{
	public class BrushHelper
	{
		/// <summary>
		/// Palette of 42 opaque colors: six grays from black to white, then groups of six shades
		/// from dark to light. Each entry must be exactly nine characters of "#AARRGGBB". A
		/// malformed entry makes Convert throw inside the static constructor, and then the whole
		/// type fails to initialize.
		/// </summary>
		private static readonly string[] customColors = {
						"#FF000000", 
						"#FF505050", 
						"#FF808080", 
						"#FFA0A0A0", 
						"#FFC0C0C0", 
						"#FFFFFFFF", 
						"#FF000080", 
						"#FF0000C0", 
						"#FF5050FF", 
						"#FF8080FF", 
						"#FFA0A0FF", 
						"#FFE0E0FF", 
						"#FF008080", 
						"#FF00C0C0", 
						"#FF00F0F0", 
						"#FF80FFFF", 
						"#FFA0FFFF", 
						"#FFE0FFFF", 
						"#FF008000", 
						"#FF00C000", 
						"#FF50FF50", 
						"#FF80FF80", 
						"#FFA0FFA0", 
						"#FFE0FFE0", 
						"#FF808000", 
						"#FFC0C000", 
						"#FFFFFF00", 
						"#FFFFFF80", 
						"#FFFFFFA0", 
						"#FFFFFFE0", 
						"#FF800000", 
						"#FFC00000", 
						"#FFFF5050", 
						"#FFFF8080", 
						"#FFFFA0A0", 
						"#FFFFE0E0", 
						"#FF800080", 
						"#FFC000C0", 
						"#FFFF00FF", 
						"#FFFF80FF", 
						"#FFFFA0FF", 
						"#FFF0FFFF"};
		/// <summary>
		/// Cache for strings outside the palette, filled by GetBrush. The code shown only adds to
		/// it, so it grows by one brush for each new distinct string.
		/// </summary>
		private static IDictionary<string, Brush> brushes = new Dictionary<string, Brush>();

		/// <summary>
		/// Keyed by SolidColorBrush.ToString(), which yields the uppercase "#AARRGGBB" text of the
		/// color. The lookup is case-sensitive, so "#ff000000" misses here and is converted and
		/// cached separately in brushes.
		/// </summary>
		private static readonly IDictionary<string, Brush> PrimaryBrushDict = new Dictionary<string,Brush>();
		private static List<Brush> lb = new List<Brush>();
		private static List<Brush> lb1 = new List<Brush>();
		/// <summary>
		/// Built from customColors in the same order, so PrimaryBrushes[i] has the color
		/// customColors[i].
		/// </summary>
		public static List<Brush> PrimaryBrushes = new List<Brush>();

		/// <summary>
		/// Runs once, before BrushHelper is first used. The ContainsKey check keeps a repeated
		/// palette color from making Add throw; in that case the first brush is kept.
		/// </summary>
		static BrushHelper()
		{
			PrimaryBrushes = GetCustomBrushes();
			foreach(var brush in PrimaryBrushes)
			{
				if(!PrimaryBrushDict.ContainsKey(brush.ToString()))
				{
					PrimaryBrushDict.Add(brush.ToString(), brush);
				}
			}
		}

		/// <summary>
		/// Returns the shared palette brush when the string matches one exactly, otherwise a cached
		/// brush. Failing that, it parses the string and caches the new brush. Convert throws
		/// before the Add, so an invalid string is never cached and throws again on every call.
		/// </summary>
		public static Brush GetBrush(string color)
		{
			if(PrimaryBrushDict.ContainsKey(color))
				return PrimaryBrushDict[color];
			if(brushes.ContainsKey(color))
				return brushes[color];
			
			Brush brush = Convert(color);
			brushes.Add(color, brush);
			return brush;
		}

		/// <summary>
		/// Takes two hex digits, so the parsed value is 0..255 and fits the byte cast; for example
		/// "A0" gives 160. A non-hex character makes Int32.Parse throw a FormatException.
		/// </summary>
		private static byte GetColorValue(char[] charValue)
		{
			string s = new string(charValue);
			int val = Int32.Parse(s,
				System.Globalization.NumberStyles.HexNumber);
			return (byte)val;
		}

		/// <summary>
		/// Checks only the length, and chars[0] is never read. The rest is split into alpha, red,
		/// green and blue pairs. For example "#FF5050FF" gives A=255, R=80, G=80, B=255.
		/// </summary>
		private static Brush Convert(string color)
		{
			if(color.Length != 9)
				throw new Exception("Invalid color:" + color);
			char[] chars = color.ToCharArray();
			char[] a = new char[] { chars[1], chars[2] };
			char[] r = new char[] { chars[3], chars[4] };
			char[] g = new char[] { chars[5], chars[6] };
			char[] b = new char[] { chars[7], chars[8] };
			return new SolidColorBrush(
				Color.FromArgb(GetColorValue(a),
				GetColorValue(r),
				GetColorValue(g),
				GetColorValue(b)));
		}

		/// <summary>
		/// Converts every palette string in order. The first bad entry stops the loop with an
		/// exception.
		/// </summary>
		private static List<Brush> GetCustomBrushes()
		{
			List<Brush> ret = new List<Brush>();
			foreach(string color in customColors)
			{
				ret.Add(Convert(color));
			}
			return ret;
		}

		/// <summary>
		/// Maps each palette position to its color string.
		/// </summary>
		private static IDictionary<int, string> GetCustomColors()
		{
			Dictionary<int, string> ret = new Dictionary<int, string>();
			for(int i = 0; i < customColors.Length; i++)
			{
				string color = customColors[i];
				ret.Add(i, color);
			}
			return ret;
		}

		/// <summary>
		/// Reverse of GetCustomColors. A repeated string in customColors would make Add throw here.
		/// </summary>
		private static IDictionary<string, int> GetCustomColorIndexes()
		{
			Dictionary<string, int> ret = new Dictionary<string, int>();
			for(int i = 0; i < customColors.Length; i++)
			{
				string color = customColors[i];
				ret.Add(color, i);
			}
			return ret;
		}

		/// <summary>
		/// Builds a 5x5x5 RGB grid whose channels step down by 62 (255, 193, 131, 69, 7). It skips
		/// points where all three channels are equal, then appends 16 grays from 0 to 240 in steps
		/// of 16.
		/// </summary>
		private static List<Brush> GetCustomBrushes3()
		{
			int i = 255; int j = 0; int k = 0;
			int delta = 32;
			List<Brush> ret = new List<Brush>();
			i = 0; j = 0; k = 0;
			delta = 0x3E;
			i = 255;
			while(i >= 0)
			{
				j = 255;
				while(j >= 0)
				{
					k = 255;
					while(k >= 0)
					{
						if(i == j && i == k)
						{
							k = k - delta;
							continue;
						}
						if(i == 0 && k == 0 && k == 0)
						{
							k = k - delta;
							continue;
						}
							
						Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
						ret.Add(b);
						k = k - delta;
					}
					j = j - delta;
				}
				i = i - delta;
			}
			for(int f = 0; f <= 255; f += 16)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)f, (byte)f, (byte)f));
				ret.Add(b);
			}
			return ret;
		}

		/// <summary>
		/// Starts with 8 grays (0, 32, ..., 224; 256 ends the loop). Next come red-led tints with R
		/// = 255, 223, 191, 159, 127 (the loop stops below 96) and G = B at 32, then 64. Green-led
		/// and blue-led tints follow the same pattern. Last is a 5x5x5 grid stepping by 63 (255,
		/// 192, 129, 66, 3).
		/// </summary>
		private static List<Brush> GetCustomBrushes1()
		{
			int i = 0; int j = 0; int k = 0;
			int delta = 32;
			List<Brush> ret = new List<Brush>();
			while(i <= 255)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)i, (byte)i));
				ret.Add(b);
				i += delta;
			}
			i = 0; j = 0; k = 0;
			i = 255;
			while(i >= delta * 3)
			{
				j = delta;
				while(j <= delta * 2)
				{
					// Ties blue to green so each tint is a pure red-dominant shade.
					k = j;
					Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
					ret.Add(b);
					j += delta;
				}
				i -= delta;
			}
			i = 0; j = 0; k = 0;
			j = 255;
			while(j >= delta * 3)
			{
				k = delta;
				while(k <= delta * 2)
				{
					i = k;
					Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
					ret.Add(b);
					k += delta;
				}
				j -= delta;
			}

			i = 0; j = 0; k = 0;
			k = 255;
			while(k >= delta * 3)
			{
				i = delta;
				while(i <= delta * 2)
				{
					j = k;
					Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
					ret.Add(b);
					i += delta;
				}
				k -= delta;
			}
			delta = 0x3F;
			i = 255;
			while(i >= 0)
			{
				j = 255;
				while(j >= 0)
				{
					k = 255;
					while(k >= 0)
					{
						Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
						ret.Add(b);
						k -= delta;
					}
					j -= delta;
				}
				i -= delta;
			}
			return ret;
		}


		/// <summary>
		/// Four ramps in steps of 32: 8 grays from 0, 8 reds from black, then 7 greens and 7 blues
		/// that begin at 32 rather than 0.
		/// </summary>
		private static List<Brush> GetCustomBrushes2()
		{
			int i = 0; int j = 0; int k = 0;
			int delta = 32;
			List<Brush> ret = new List<Brush>();
			while(i <= 255)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)i, (byte)i));
				ret.Add(b);
				i += delta;
			}
			i = 0; j = 0; k = 0;
			while(i <= 255)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
				ret.Add(b);
				i += delta;
			}
			i = 0; j = 0; k = 0;
			j = delta;
			while(j <= 255)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
				ret.Add(b);
				j += delta;
			}
			i = 0; j = 0; k = 0;
			k = delta;
			while(k <= 255)
			{
				Brush b = new SolidColorBrush(Color.FromRgb((byte)i, (byte)j, (byte)k));
				ret.Add(b);
				k += delta;
			}
			return ret;
		}

		

		/// <summary>
		/// Collects the predefined named brushes, including Transparent, rather than creating new
		/// ones.
		/// </summary>
		private static List<Brush> GetBrushes()
		{
			List<Brush> ret = new List<Brush>();
			ret.Add(Brushes.Black);
			ret.Add(Brushes.DarkGray);
			ret.Add(Brushes.LightGray);
			ret.Add(Brushes.AntiqueWhite);
			ret.Add(Brushes.DarkBlue);
			ret.Add(Brushes.MidnightBlue);
			ret.Add(Brushes.DarkSlateBlue);
			ret.Add(Brushes.Blue);
			ret.Add(Brushes.SkyBlue);
			ret.Add(Brushes.SlateBlue);
			ret.Add(Brushes.DodgerBlue);
			ret.Add(Brushes.AliceBlue);
			ret.Add(Brushes.CornflowerBlue);
			ret.Add(Brushes.DeepSkyBlue);
			ret.Add(Brushes.MediumSlateBlue);
			ret.Add(Brushes.MediumBlue);
			ret.Add(Brushes.PowderBlue);
			ret.Add(Brushes.CadetBlue);
			ret.Add(Brushes.RoyalBlue);
			ret.Add(Brushes.SteelBlue);
			ret.Add(Brushes.LightBlue);
			ret.Add(Brushes.LightSkyBlue);
			ret.Add(Brushes.LightSteelBlue);
			ret.Add(Brushes.BlueViolet);
			ret.Add(Brushes.Aqua);
			ret.Add(Brushes.Aquamarine);
			ret.Add(Brushes.Azure);
			ret.Add(Brushes.Beige);
			ret.Add(Brushes.Bisque);
			ret.Add(Brushes.BlanchedAlmond);
			ret.Add(Brushes.Brown);
			ret.Add(Brushes.BurlyWood);
			ret.Add(Brushes.Chartreuse);
			ret.Add(Brushes.Chocolate);
			ret.Add(Brushes.Coral);
			ret.Add(Brushes.Cornsilk);
			ret.Add(Brushes.Crimson);
			ret.Add(Brushes.Cyan);
			ret.Add(Brushes.DarkCyan);
			ret.Add(Brushes.DarkGoldenrod);
			ret.Add(Brushes.DarkGreen);
			ret.Add(Brushes.DarkKhaki);
			ret.Add(Brushes.DarkMagenta);
			ret.Add(Brushes.DarkOliveGreen);
			ret.Add(Brushes.DarkOrange);
			ret.Add(Brushes.DarkOrchid);
			ret.Add(Brushes.DarkRed);
			ret.Add(Brushes.DarkSalmon);
			ret.Add(Brushes.DarkSeaGreen);
			ret.Add(Brushes.DarkSlateGray);
			ret.Add(Brushes.DarkTurquoise);
			ret.Add(Brushes.DarkViolet);
			ret.Add(Brushes.DeepPink);
			ret.Add(Brushes.DimGray);
			ret.Add(Brushes.Firebrick);
			ret.Add(Brushes.FloralWhite);
			ret.Add(Brushes.ForestGreen);
			ret.Add(Brushes.Fuchsia);
			ret.Add(Brushes.Gainsboro);
			ret.Add(Brushes.GhostWhite);
			ret.Add(Brushes.Gold);
			ret.Add(Brushes.Goldenrod);
			ret.Add(Brushes.Gray);
			ret.Add(Brushes.Green);
			ret.Add(Brushes.GreenYellow);
			ret.Add(Brushes.Honeydew);
			ret.Add(Brushes.HotPink);
			ret.Add(Brushes.IndianRed);
			ret.Add(Brushes.Indigo);
			ret.Add(Brushes.Ivory);
			ret.Add(Brushes.Khaki);
			ret.Add(Brushes.Lavender);
			ret.Add(Brushes.LavenderBlush);
			ret.Add(Brushes.LawnGreen);
			ret.Add(Brushes.LemonChiffon);
			ret.Add(Brushes.LightCoral);
			ret.Add(Brushes.LightCyan);
			ret.Add(Brushes.LightGoldenrodYellow);
			ret.Add(Brushes.LightGreen);
			ret.Add(Brushes.LightPink);
			ret.Add(Brushes.LightSalmon);
			ret.Add(Brushes.LightSeaGreen);
			ret.Add(Brushes.LightSlateGray);
			ret.Add(Brushes.LightYellow);
			ret.Add(Brushes.Lime);
			ret.Add(Brushes.LimeGreen);
			ret.Add(Brushes.Linen);
			ret.Add(Brushes.Magenta);
			ret.Add(Brushes.Maroon);
			ret.Add(Brushes.MediumAquamarine);
			ret.Add(Brushes.MediumOrchid);
			ret.Add(Brushes.MediumPurple);
			ret.Add(Brushes.MediumSeaGreen);
			ret.Add(Brushes.MediumSpringGreen);
			ret.Add(Brushes.MediumTurquoise);
			ret.Add(Brushes.MediumVioletRed);
			ret.Add(Brushes.MintCream);
			ret.Add(Brushes.MistyRose);
			ret.Add(Brushes.Moccasin);
			ret.Add(Brushes.NavajoWhite);
			ret.Add(Brushes.Navy);
			ret.Add(Brushes.OldLace);
			ret.Add(Brushes.Olive);
			ret.Add(Brushes.OliveDrab);
			ret.Add(Brushes.Orange);
			ret.Add(Brushes.OrangeRed);
			ret.Add(Brushes.Orchid);
			ret.Add(Brushes.PaleGoldenrod);
			ret.Add(Brushes.PaleGreen);
			ret.Add(Brushes.PaleTurquoise);
			ret.Add(Brushes.PaleVioletRed);
			ret.Add(Brushes.PapayaWhip);
			ret.Add(Brushes.PeachPuff);
			ret.Add(Brushes.Peru);
			ret.Add(Brushes.Pink);
			ret.Add(Brushes.Plum);
			ret.Add(Brushes.Purple);
			ret.Add(Brushes.Red);
			ret.Add(Brushes.RosyBrown);
			ret.Add(Brushes.SaddleBrown);
			ret.Add(Brushes.Salmon);
			ret.Add(Brushes.SandyBrown);
			ret.Add(Brushes.SeaGreen);
			ret.Add(Brushes.SeaShell);
			ret.Add(Brushes.Sienna);
			ret.Add(Brushes.Silver);
			ret.Add(Brushes.SlateGray);
			ret.Add(Brushes.Snow);
			ret.Add(Brushes.SpringGreen);
			ret.Add(Brushes.Tan);
			ret.Add(Brushes.Teal);
			ret.Add(Brushes.Thistle);
			ret.Add(Brushes.Tomato);
			ret.Add(Brushes.Transparent);
			ret.Add(Brushes.Turquoise);
			ret.Add(Brushes.Violet);
			ret.Add(Brushes.Wheat);
			ret.Add(Brushes.White);
			ret.Add(Brushes.WhiteSmoke);
			ret.Add(Brushes.Yellow);
			ret.Add(Brushes.YellowGreen);
			return ret;
		}
	}
}

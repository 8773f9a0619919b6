/*
 * Holds the application version that license keys encode.
 */
using System;

namespace PatternViewer.Model
{
	public class Config
	{
		public static readonly Version Version = new Version("1.0.0.1");
		
        public Config()
		{
		}
	}
}

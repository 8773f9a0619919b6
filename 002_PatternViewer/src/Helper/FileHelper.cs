using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PatternViewer.Model;
using log4net;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Turns a file, or pasted text, into the list of lines that become rows.
    /// </summary>
    public class FileHelper
    {
        ILog Log = LogManager.GetLogger(typeof(FileHelper));

        /// <summary>
        /// Reads from status.Pos to the end of the file and moves Pos to where reading stopped, so
        /// a tail reads only what was appended. A file that cannot be read gives no lines and sets
        /// status.Error. The file stays open to its writer while it is read. Text is read as UTF-8
        /// (unless it has a byte-order mark), the encoding MainWindow.SaveFile writes.
        /// </summary>
        public IList<string> Load(string path, FileStatus status)
        {
            List<string> lines = new List<string>();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(status.Pos, SeekOrigin.Begin);
                    StreamReader reader = new StreamReader(fs, Encoding.UTF8, true);
                    ReadLines(reader, lines);
                    status.Pos = fs.Position;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Unable to read " + path, ex);
                status.Error = true;
            }
            return lines;
        }

        /// <summary>
        /// Empty text still gives one empty line, so Insert adds one row.
        /// </summary>
        public IList<string> Load(string text)
        {
            List<string> lines = new List<string>();
            ReadLines(new StringReader(text), lines);
            if (lines.Count == 0)
            {
                lines.Add("");
            }
            return lines;
        }

        void ReadLines(TextReader reader, List<string> lines)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lines.Add(line);
            }
        }
    }
}

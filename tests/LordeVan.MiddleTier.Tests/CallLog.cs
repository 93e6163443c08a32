using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Reads what the code sent to the SQL Server stand-in (Data/calls.log) since a mark.</summary>
    internal static class CallLog
    {
        private static string LogPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "calls.log");

        /// <summary>
        /// A byte offset into the log, or 0 while the log doesn't exist yet; Since then reads only
        /// what was written after it.
        /// </summary>
        public static long Mark() => File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;

        public static List<string> Since(long mark, string procedure)
        {
            byte[] bytes = File.ReadAllBytes(LogPath);
            string text = Encoding.UTF8.GetString(bytes, (int)mark, bytes.Length - (int)mark);
            // A line matches when its second tab-separated field starts with the procedure name
            // and a space, or when the line ends with a tab and that name.
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.Split('\t').Skip(1).FirstOrDefault()?.StartsWith(procedure + " ") == true || l.EndsWith("\t" + procedure))
                .ToList();
        }
    }
}

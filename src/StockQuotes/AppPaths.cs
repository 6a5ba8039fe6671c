using System;
using System.IO;

namespace StockQuotes
{
    /// <summary>
    /// The program's folder, ending with a directory separator; the application base, so it is
    /// the tests' output folder when the test runner loads the program.
    /// </summary>
    internal static class AppPaths
    {
        public static readonly string StartupPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }
}

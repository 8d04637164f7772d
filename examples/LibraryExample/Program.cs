using System;
using System.IO;

namespace LibraryExample
{
    /// <summary>
    /// Calls the jobs of the BrileRa library as a caller would and prints what came back.
    /// Everything is written under the program's own folder, which stands for the caller's
    /// StartupPath (the shipped HtmFile folder is beside it).
    /// </summary>
    class Program
    {
        public const string MST = "0100231226";

        static int Main(string[] args)
        {
            string startupPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            int failed = 0;

            // One call per library job; each job has its own file beside this one.
            failed += Run("L3 make the PDF of a declaration record", () => MakePdf.Run(startupPath));
            failed += Run("L6 make the TVAN registration forms 01 and 05 and read 05 back", () => HosoTVAN.Run(startupPath));
            failed += Run("L7 check an XML declaration against its schema", () => CheckXsd.Run(startupPath));
            failed += Run("L4 make the Excel appendix of a declaration record", () => ExcelAppendix.Run(startupPath));
            failed += Run("L5 fill, format, sign and save a workbook through Excel", () => ExcelInterop.Run(startupPath));
            failed += Run("L1 import a declaration PDF made by HTKK", () => ImportHtkk.RunPdf(startupPath));
            failed += Run("L2 import a declaration XML made by HTKK", () => ImportHtkk.RunXml(startupPath));

            return failed;
        }

        static int Run(string job, Func<bool> call)
        {
            Console.WriteLine("== " + job);
            try
            {
                bool ok = call();
                Console.WriteLine(ok ? "   ok" : "   FAILED");
                return ok ? 0 : 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("   FAILED: " + ex);
                return 1;
            }
        }
    }
}

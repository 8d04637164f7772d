// Stand-in for the outside programs that ObleRo starts by file name and that are not on this
// machine: the maker's auto-updater (Update\ETAXSIGNUpdater.exe), the downloaded update
// (Update\ETAXSIGNUpdateAuto.exe, Update\ETAXSIGNUpdate.exe), TeamViewer QuickSupport
// (Update\TeamViewerQS.exe) and the tax authority's viewer iTaxViewer (./start copies it to
// Update\iTaxViewer.exe and registers it). It does none of their work: it only records that it was
// started.
using System;
using System.IO;
using System.Reflection;

static class Launcher
{
    /// <summary>
    /// Appends "&lt;exe name&gt; &lt;arguments&gt;" to "&lt;exe name&gt;.log" beside itself, then ends.
    /// </summary>
    static void Main(string[] args)
    {
        string exe = Assembly.GetEntryAssembly().Location;
        string name = Path.GetFileNameWithoutExtension(exe);
        File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), name + ".log"),
            DateTime.Now.ToString("s") + " " + name + " " + string.Join(" ", args) + Environment.NewLine);
    }
}

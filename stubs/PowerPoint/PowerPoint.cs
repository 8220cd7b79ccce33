// Stand-in for PowerPoint, a host program that cannot run here: only what src/Program.cs calls.
// SaveAs writes a small file that names the format and the presentation instead of a real video,
// finishing it in the background after SaveAs returns, as PowerPoint's video export does.
using System.IO;
using System.Threading;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public enum PpSaveAsFileType
    {
        ppSaveAsWMV = 37,
        ppSaveAsMP4 = 39
    }

    public enum PpMediaTaskStatus
    {
        ppMediaTaskStatusInProgress = 1,
        ppMediaTaskStatusQueued = 2,
        ppMediaTaskStatusDone = 3,
        ppMediaTaskStatusFailed = 4
    }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            if (!File.Exists(FileName))
                throw new FileNotFoundException("PowerPoint couldn't open the file " + FileName + ".");
            return new Presentation(FileName);
        }
    }

    public class Presentation
    {
        private readonly string fullName;

        internal Presentation(string fullName)
        {
            this.fullName = fullName;
        }

        public PpMediaTaskStatus CreateVideoStatus { get; private set; }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat)
        {
            long length = new FileInfo(fullName).Length;
            CreateVideoStatus = PpMediaTaskStatus.ppMediaTaskStatusInProgress;
            File.WriteAllText(FileName, FileFormat + " video of " + fullName);
            new Thread(() =>
            {
                Thread.Sleep(1500);
                File.AppendAllText(FileName, " (" + length + " bytes)\n");
                CreateVideoStatus = PpMediaTaskStatus.ppMediaTaskStatusDone;
            }).Start();
        }
    }
}

// Stand-in for PowerPoint, a host program that cannot run here: only what src/Program.cs calls.
// SaveAs writes a small file that names the format and the presentation instead of a real video.
using System.IO;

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

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat)
        {
            File.WriteAllText(FileName, FileFormat + " video of " + fullName + " (" + new FileInfo(fullName).Length + " bytes)\n");
        }
    }
}

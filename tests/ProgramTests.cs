/*
 * Tests drive the PPTVideo program through its assembly entry point with captured console output,
 * and check its exit codes, printed messages, the video file written beside a temporary deck and
 * the trial count file in the temp folder. Each conversion test writes the trial count before it
 * runs, so the outcome does not depend on earlier tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace PPTVideo.Tests
{
    // One class, so the tests share the console and the trial count file one at a time.
    public class ProgramTests
    {
        private static readonly Assembly exe = Assembly.Load("PPTVideo");
        /// <summary>
        /// Path the tests expect the program to keep its trial count in; they seed it and read it
        /// back.
        /// </summary>
        private static readonly string trialCountFile = Path.Combine(Path.GetTempPath(), "trialcount.txt");

        static ProgramTests()
        {
            // Mono runs this inside the message box's modal loop: it clicks OK.
            System.Windows.Forms.Application.Idle += (sender, e) =>
            {
                if (System.Windows.Forms.Application.OpenForms.Count > 0)
                    System.Windows.Forms.Application.OpenForms[0].Close();
            };
        }

        /// <summary>
        /// Invokes the entry point by reflection and returns its exit code. The finally block fills
        /// output even when the entry point throws, and that exception then reaches the caller as a
        /// TargetInvocationException.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return (int)exe.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                output = writer.ToString();
            }
        }

        private static string TempFolder()
        {
            // A fresh GUID-named folder keeps each test's deck and video apart from the others.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            Assert.Equal(1, Run(out string output));
            Assert.Contains("No command-line arguments provided.", output);
            Assert.Contains("Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.pps> -o <outfile.mp4> [-d]", output);
        }

        [Theory]
        [InlineData("Error: Missing input file argument.", "-o", "deck.mp4", "-i")]
        [InlineData("Error: Missing output file argument.", "-i", "deck.pptx")]
        [InlineData("Error: Unknown argument '-x'.", "-i", "deck.pptx", "-x")]
        [InlineData("Error: Missing registration code argument.", "-i", "deck.pptx", "-o", "deck.mp4", "-$")]
        public void BadCommandLinePrintsItsError(string error, params string[] args)
        {
            // The error must come first in the output, ahead of any usage text; in the first case
            // "-i" is the last argument, so it has no value.
            Assert.Equal(1, Run(out string output, args));
            Assert.StartsWith(error, output);
        }

        [Fact]
        public void TrialRunConvertsToTheFormatOfTheExtension()
        {
            string folder = TempFolder();
            string deck = Path.Combine(folder, "deck.pptx");
            File.WriteAllText(deck, "slides");
            // Starting from 0 the first run leaves 1 used and prints 4 remaining, so the limit is
            // 5; the second run gives 2 and 3.
            File.WriteAllText(trialCountFile, "0");

            Assert.Equal(0, Run(out string output, "-$", "WRONG", "-i", deck, "-o", Path.Combine(folder, "deck.wmv")));
            Assert.Contains("Remaining trial attempts: 4", output);
            // The length suffix, 6 bytes for "slides", is appended only after SaveAs returns, so
            // this exact match needs the program to wait for the export to finish.
            Assert.Equal("ppSaveAsWMV video of " + deck + " (6 bytes)\n", File.ReadAllText(Path.Combine(folder, "deck.wmv")));
            Assert.Equal("1", File.ReadAllText(trialCountFile));

            Assert.Equal(0, Run(out output, "-$", "WRONG", "-i", deck, "-o", Path.Combine(folder, "deck.mp4"), "-d"));
            Assert.Contains("Remaining trial attempts: 3", output);
            Assert.Contains("ppSaveAsMP4", File.ReadAllText(Path.Combine(folder, "deck.mp4")));
            Assert.Equal("2", File.ReadAllText(trialCountFile));
            // The -d flag in the second run deletes the input deck after conversion.
            Assert.False(File.Exists(deck));
        }

        [Fact]
        public void TrialLimitStopsTheConversion()
        {
            string folder = TempFolder();
            File.WriteAllText(Path.Combine(folder, "deck.pptx"), "slides");
            File.WriteAllText(trialCountFile, "5");

            // Mono's Process.Start throws on the purchase URL; what matters is what did not happen.
            try
            {
                Run(out string output, "-$", "WRONG", "-i", Path.Combine(folder, "deck.pptx"), "-o", Path.Combine(folder, "deck.mp4"));
            }
            catch (TargetInvocationException)
            {
            }

            Assert.False(File.Exists(Path.Combine(folder, "deck.mp4")));
            // At the limit the count stays at 5 and no video is written.
            Assert.Equal("5", File.ReadAllText(trialCountFile));
        }

        [Fact]
        public void DetermineSaveFormatFollowsTheExtension()
        {
            MethodInfo determine = exe.GetType("PPTVideo.Program").GetMethod("DetermineSaveFormat");
            // "TALK.WMV" maps to WMV despite its case, and "talk.avi" falls back to MP4.
            Assert.Equal(PpSaveAsFileType.ppSaveAsWMV, determine.Invoke(null, new object[] { "TALK.WMV" }));
            Assert.Equal(PpSaveAsFileType.ppSaveAsMP4, determine.Invoke(null, new object[] { "talk.mp4" }));
            Assert.Equal(PpSaveAsFileType.ppSaveAsMP4, determine.Invoke(null, new object[] { "talk.avi" }));
            var error = Assert.Throws<TargetInvocationException>(() => determine.Invoke(null, new object[] { "" }));
            // Reflection wraps the exception, so the inner ArgumentNullException is checked.
            Assert.IsType<ArgumentNullException>(error.InnerException);
        }

        [Fact]
        public void MissingInputFilePrintsError()
        {
            string folder = TempFolder();
            // Resetting the count keeps the trial limit from being what stops this run.
            File.WriteAllText(trialCountFile, "0");

            Assert.Equal(1, Run(out string output, "-$", "WRONG", "-i", Path.Combine(folder, "none.pptx"), "-o", Path.Combine(folder, "none.mp4")));
            Assert.Contains("Error: ", output);
            Assert.False(File.Exists(Path.Combine(folder, "none.mp4")));
        }
    }
}

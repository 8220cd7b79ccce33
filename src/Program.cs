/*
 * Converts a PowerPoint file to a WMV or MP4 video through PowerPoint automation, behind a
 * registration-code check. Main parses the arguments and validates the code. Without a valid code
 * it runs a trial counter, which ReadTrialCountFromFile and WriteTrialCountToFile keep in the
 * static trialCount through a file in the temp folder. It then opens the presentation, starts the
 * export with SaveAs and polls the export status until PowerPoint finishes. The process returns 0
 * on success and 1 on any argument, trial or conversion failure.
 */
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace PPTVideo
{
    internal class Program
    {
        /// <summary>
        /// Number of runs without a valid code that are allowed before conversion is refused.
        /// </summary>
        private const int MaxTrialAttempts = 5;
        /// <summary>
        /// Loaded from the count file and then incremented, so it always holds the number of runs
        /// used once Main has read it.
        /// </summary>
        private static int trialCount = 0;
        private static Microsoft.Office.Interop.PowerPoint.Application objApp;

       
        /// <summary>
        /// Validates the code's shape only. After spaces are removed it must be exactly 20
        /// characters, with digits at the fixed positions and fixed uppercase letters at others. An
        /// empty code from a missing -$ fails the length test and leads to the trial path.
        /// </summary>
        private static bool IsRegcodeCorrect(string strRegcode)
        {
            // Remove spaces from the input string
            strRegcode = strRegcode.Replace(" ", "");

            // Check if the input string has a length of 20
            if (strRegcode.Length != 20)
                return false;

            // Checks each position used in the sums below is a digit before int.Parse runs, so a
            // letter there returns false instead of throwing.
            foreach (int index in new[] { 0, 1, 5, 13, 18, 19 })
                if (strRegcode[index] < '0' || strRegcode[index] > '9')
                    return false;

            // Each pair of digits must add to a set total, for example positions 0 and 1 must sum
            // to 11. The letter comparisons are case-sensitive, and Main passes the code without
            // lowercasing it.
            if ((int.Parse(strRegcode[0].ToString()) + int.Parse(strRegcode[1].ToString())) != 11||
                 (int.Parse(strRegcode[18].ToString()) + int.Parse(strRegcode[19].ToString())) != 13||
                 (int.Parse(strRegcode[5].ToString()) + int.Parse(strRegcode[13].ToString())) != 8||
                 strRegcode[12] != 'P' || strRegcode[14] != 'S' || strRegcode[15] != 'E')
                
            return false;
            

            // If all the checks pass, return true
            return true;
        }


        /// <summary>
        /// A missing file leaves trialCount unchanged at 0. Unreadable or non-numeric content is
        /// swallowed and also leaves the count at its old value.
        /// </summary>
        private static void ReadTrialCountFromFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    trialCount = int.Parse(File.ReadAllText(filePath));
                }
            }
            catch (Exception ex)
            {
                // Handle any exception that occurs while reading the file
            }
        }

        /// <summary>
        /// Write failures are swallowed, so the count may not persist and the next run would read
        /// the old value.
        /// </summary>
        private static void WriteTrialCountToFile(string filePath)
        {
            try
            {
                File.WriteAllText(filePath, trialCount.ToString());
            }
            catch (Exception ex)
            {
                // Handle any exception that occurs while writing to the file
            }
        }


        /// <summary>
        /// Picks the export format from the output extension, case-insensitively. Only ".wmv" gives
        /// WMV. Every other extension, including none, falls back to MP4.
        /// </summary>
        public static PpSaveAsFileType DetermineSaveFormat(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            string lowerFileName = fileName.ToLower();

            if (lowerFileName.EndsWith(".wmv"))
            {
                return PpSaveAsFileType.ppSaveAsWMV;
            }
            else if (lowerFileName.EndsWith(".mp4"))
            {
                return PpSaveAsFileType.ppSaveAsMP4;
            }
            else
            {
                return PpSaveAsFileType.ppSaveAsMP4;
            }
        }

        static int Main(string[] args)
        {
            string usage = "";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.ppt> -o <outfile.wmv> [-d]\n";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.pptx> -o <outfile.wmv> [-d]\n";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.pps> -o <outfile.wmv> [-d]\n";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.ppt> -o <outfile.mp4> [-d]\n";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.pptx> -o <outfile.mp4> [-d]\n";
            usage += "Usage: PPTVideo.exe -$ XXXXXXXXXXXXX -i <infile.pps> -o <outfile.mp4> [-d]\n";

            if (args.Length == 0)
            {
                Console.WriteLine("No command-line arguments provided.");
                Console.WriteLine(usage);
                return 1;
            }

            string inputFile = "";
            string outputFile = "";
            string regcode = "";
            bool deleteFlag = false;

            for (int i = 0; i < args.Length; i++)
            {
                // Only the option name is lowercased. The values taken with i++ keep their
                // original case, which matters for the case-sensitive registration code.
                string arg = args[i].ToLower();

                switch (arg)
                {
                    case "-i":
                    case "--file":
                        // Options that take a value consume the next argument. If an option
                        // repeats, the later value replaces the earlier one.
                        if (i + 1 < args.Length)
                        {
                            inputFile = args[i + 1];
                            i++;
                        }
                        else
                        {
                            Console.WriteLine("Error: Missing input file argument.");
                            return 1;
                        }
                        break;
                    case "-o":
                    case "--output":
                        if (i + 1 < args.Length)
                        {
                            outputFile = args[i + 1];
                            i++;
                        }
                        else
                        {
                            Console.WriteLine("Error: Missing output file argument.");
                            return 1;
                        }
                        break;
                    case "-$":
                        if (i + 1 < args.Length)
                        {
                            regcode = args[i + 1];
                            i++;
                        }
                        else
                        {
                            Console.WriteLine("Error: Missing registration code argument.");
                            return 1;
                        }
                        break;
                    
                    case "-d":
                        deleteFlag = true;
                        break;
                    default:
                        Console.WriteLine("Error: Unknown argument '" + args[i] + "'.");
                        return 1;
                }
            }

            // Check if input and output file arguments are provided
            if (inputFile == "")
            {
                Console.WriteLine("Error: Missing input file argument.");
                Console.WriteLine(usage);
                return 1; // Exit the Program
            }

            if (outputFile == "")
            {
                Console.WriteLine("Error: Missing output file argument.");
                Console.WriteLine(usage);
                return 1; // Exit the Program
            }


            // A valid code skips the trial counter entirely. This check runs only after both file
            // arguments are confirmed present, so a bad command line never uses a trial.
            if (IsRegcodeCorrect(regcode))
            {
                Console.WriteLine("Thanks for your purchase!");
            }
            else
            {
                string trialCountFile = Path.Combine(Path.GetTempPath(), "trialcount.txt");
                ReadTrialCountFromFile(trialCountFile);

                // Blocks once the stored count reaches 5, before incrementing, so the sixth run
                // without a valid code is refused.
                if (trialCount >= MaxTrialAttempts)
                {
                    MessageBox.Show("The trial period has reached its limit. Please purchase the full version on https://vendor.example site.", "Trial Limit Exceeded", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Process.Start("https://vendor.example/powerpoint-to-video-converter-command-line");
                    return 1;
                }

                // The attempt is counted before conversion, so a run whose export later fails
                // still uses one trial. On the first trial the count goes from 0 to 1, and the
                // message shows 4 remaining.
                trialCount++;
                WriteTrialCountToFile(trialCountFile);
                MessageBox.Show("The registration code is incorrect.\nRemaining trial attempts: " + (MaxTrialAttempts - trialCount).ToString(), "Registration Code Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Console.WriteLine("Remaining trial attempts: " + (MaxTrialAttempts - trialCount).ToString());
            }

            Console.WriteLine("Input File: " + inputFile);
            Console.WriteLine("Output File: " + (outputFile ?? "Not specified"));

            // Convert to video
            try
            {
                objApp = new Microsoft.Office.Interop.PowerPoint.Application();
                // Called inside the try, so its ArgumentNullException would be reported like any
                // conversion error.
                PpSaveAsFileType saveAsFormat = DetermineSaveFormat(outputFile);


                // Full paths are built against this process's current directory before being
                // handed to PowerPoint. The three flags open the file read-only, untitled and with
                // a window.
                var objPres = objApp.Presentations.Open(Path.GetFullPath(inputFile), MsoTriState.msoTrue, MsoTriState.msoTrue,MsoTriState.msoTrue);


                // For video formats SaveAs starts the export and returns, and the file is still
                // being written afterwards.
                objPres.SaveAs(Path.GetFullPath(outputFile), saveAsFormat);


                long lastSize = 0;
                // Polls every 500 ms while the export is queued or in progress. As a do-while it
                // waits at least once before the first status check.
                do
                {
                    Thread.Sleep(500);
                    try
                    {
                        FileInfo fileInfo = new FileInfo(outputFile);
                        lastSize = fileInfo.Length;
                    }
                    catch { }
                } while (objPres.CreateVideoStatus == PpMediaTaskStatus.ppMediaTaskStatusInProgress || objPres.CreateVideoStatus == PpMediaTaskStatus.ppMediaTaskStatusQueued);

                // Only an explicit failure status is turned into an error. Any other finished
                // status is treated as success.
                if (objPres.CreateVideoStatus == PpMediaTaskStatus.ppMediaTaskStatusFailed)
                    throw new Exception("PowerPoint couldn't export the video.");

                // Quit PowerPoint
                objApp.Quit();
                // Clearing the reference stops the catch block from calling Quit a second time if
                // deleting the input throws.
                objApp = null;

                // The input is deleted only after a successful export and PowerPoint has quit.
                if (deleteFlag)
                    File.Delete(inputFile);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                if (objApp != null)
                    objApp.Quit();
                return 1;
            }


            return 0;
        }
    }
}

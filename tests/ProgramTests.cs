/*
 * Runs the built program's entry point inside a fresh temporary directory that holds copies of the
 * shipped template and data files, and captures its console output. The first run must print the
 * merged table and overwrite a stale report. After the data file is deleted, a second run must
 * report an error on the console instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

// The program test swaps the process-wide console and working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    static string RunProgram(string workDir)
    {
        string oldDir = Directory.GetCurrentDirectory();
        TextWriter oldOut = Console.Out;
        StringWriter output = new StringWriter();
        try
        {
            Directory.SetCurrentDirectory(workDir);
            Console.SetOut(output);
            // Passes empty args, so relative file names in the program resolve inside workDir.
            Assembly.Load("testMIRORIASimpleMerge").EntryPoint.Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            // Restored in finally so that a throwing run cannot leak the redirected console or
            // directory into later tests.
            Console.SetOut(oldOut);
            Directory.SetCurrentDirectory(oldDir);
        }
        return output.ToString();
    }

    [Fact]
    public void ProgramMergesShippedFilesIntoReportAndReportsMissingInput()
    {
        string workDir = Directory.CreateTempSubdirectory().FullName;
        foreach (string name in new[] { "ProjectStatusTemplate.html", "ProjectStatusData.xml" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, name), Path.Combine(workDir, name));
        string reportPath = Path.Combine(workDir, "ProjectStatusReprt.html");
        File.WriteAllText(reportPath, "old report");

        string output = RunProgram(workDir);

        Assert.Contains("<td>Build</td><td>Carla</td><td>60%</td>", output);
        string report = File.ReadAllText(reportPath);
        Assert.Contains("<h1>Website Relaunch</h1>", report);
        Assert.Contains("<td>Launch</td>", report);
        Assert.DoesNotContain("[[", report);

        File.Delete(Path.Combine(workDir, "ProjectStatusData.xml"));
        Assert.Contains("Unexpected Excption!", RunProgram(workDir));
        Directory.Delete(workDir, true);
    }
}

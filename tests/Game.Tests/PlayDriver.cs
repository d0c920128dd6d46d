using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the game as a player does: the built Play program runs with a data folder and typed
/// commands, and its whole output comes back. RunHere plays in this process instead, for the few
/// jobs that need a test's own call on a stand-in between the commands (an Action step).
/// </summary>
public static class PlayDriver
{
    /// <summary>A first start up to the main menu: logo, download, the four cartoon panels, loading.</summary>
    public static readonly string[] FirstStart =
    {
        "wait 4", "click btnDL", "wait 5",
        "click Cartoon", "wait 1", "click Cartoon", "wait 1", "click Cartoon", "wait 1", "click Cartoon", "wait 4",
    };

    /// <summary>What each `labels` command printed, in order.</summary>
    public static List<string> Labels(string output)
    {
        List<string> shown = new List<string>();
        foreach (string part in ("\n" + output.Replace("\r\n", "\n")).Split("\n> "))
        {
            if (part.StartsWith("labels\n"))
            {
                shown.Add(part.Substring("labels\n".Length));
            }
        }
        return shown;
    }

    /// <summary>A fresh data folder: the game's first start.</summary>
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Runs Play (beside this assembly) on dataDir with the commands as its input.</summary>
    public static string Run(string dataDir, params string[] commands)
    {
        ProcessStartInfo psi = new ProcessStartInfo("dotnet");
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Play.dll"));
        psi.Environment["GAME_DATA_DIR"] = dataDir;
        psi.RedirectStandardInput = true;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.UseShellExecute = false;
        using (Process p = Process.Start(psi))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            var errors = p.StandardError.ReadToEndAsync();
            foreach (string c in commands)
            {
                p.StandardInput.WriteLine(c);
            }
            p.StandardInput.Close();
            if (!p.WaitForExit(120000))
            {
                p.Kill(true);
                throw new TimeoutException("Play did not end:\n" + output.Result);
            }
            return output.Result;
        }
    }

    /// <summary>
    /// Plays here: a step is a command line, or an Action run between commands. Returns what was
    /// printed.
    /// </summary>
    public static string RunHere(string dataDir, params object[] steps)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            EngineHost.Reset();
            OnePF.OpenIAB.ResetForTest();
            Program.Start();
            foreach (object step in steps)
            {
                Action call = step as Action;
                if (call != null)
                {
                    call();
                }
                else if (EngineHost.quit || !Program.Execute((string)step))
                {
                    break;
                }
            }
            Program.Finish();
        }
        finally
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        }
        return output.ToString();
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>
    /// Starts the example (the game's start) in its own process with typed commands and reads what it printed.
    /// </summary>
    public sealed class ExampleRun
    {
        public string Output { get; }

        // one entry a command (the first is the start): the snapshot line and the board after it
        public List<string> Snapshots { get; } = new List<string>();

        public ExampleRun(string dataFolder, string commands, params string[] options)
        {
            string example = Path.Combine(AppContext.BaseDirectory, "example.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(example);
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(dataFolder);
            foreach (string option in options)
                start.ArgumentList.Add(option);
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
                process.StandardInput.Close();
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            foreach (string block in Regex.Split(Output, @"^(?=t=)", RegexOptions.Multiline).Where(b => b.StartsWith("t=")))
                Snapshots.Add(block.TrimEnd());
        }

        public string Last { get { return Snapshots[Snapshots.Count - 1]; } }

        // what each `ui` command listed, in order
        public string[] Listings { get { return Output.Split("> ui").Skip(1).ToArray(); } }

        // a field of a snapshot's first line, such as "done" or "screen"
        public static string Field(string snapshot, string name)
        {
            return Regex.Match(snapshot, @"\b" + name + @"=(\[[^\]]*\]|\S+)").Groups[1].Value;
        }

        // the board lines of a snapshot
        public static string Board(string snapshot)
        {
            return string.Join("\n", snapshot.Split('\n').Skip(1).TakeWhile(line => !line.StartsWith(">")).Select(line => line.TrimEnd()));
        }

        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cardinal-chains-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UAEOffersApp.Tests
{
    /// <summary>
    /// The phone stand-in started as a user starts it, with the tests' data file and a home folder
    /// of its own; commands go to its standard input and the screens come back from its output.
    /// </summary>
    sealed class PhoneSession : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();

        public PhoneSession(params string[] args)
        {
            Home = Directory.CreateTempSubdirectory("phone-test").FullName;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", Path.Combine(AppContext.BaseDirectory, "site.json"), "--home", Home }.Concat(args))
                start.ArgumentList.Add(arg);
            start.Environment["HOME"] = Home;
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                lock (lines)
                {
                    if (e.Data != null)
                        lines.Add(e.Data);
                    Monitor.PulseAll(lines);
                }
            };
            process.BeginOutputReadLine();
        }

        public string Home { get; }

        public string Output
        {
            get { lock (lines) return string.Join("\n", lines); }
        }

        /// <summary>Waits until the check holds, asking for the screen again while it waits.</summary>
        public void Until(Func<PhoneSession, bool> done, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!done(this) && DateTime.UtcNow < deadline)
                Send("screen");
        }

        /// <summary>Sends a command and returns what was printed from it up to the end of its screen.</summary>
        public string Send(string command)
        {
            lock (lines)
            {
                var from = lines.Count;
                process.StandardInput.WriteLine(command);
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (!lines.Skip(from).SkipWhile(l => l != "> " + command).Contains("===") && !process.HasExited && DateTime.UtcNow < deadline)
                    Monitor.Wait(lines, 200);
                return string.Join("\n", lines.Skip(from).SkipWhile(l => l != "> " + command));
            }
        }

        /// <summary>The last screen printed whole.</summary>
        public string Screen
        {
            get
            {
                lock (lines)
                {
                    var end = lines.LastIndexOf("===");
                    var start = end < 0 ? 0 : lines.FindLastIndex(end, l => l.StartsWith("=== "));
                    return string.Join("\n", lines.Skip(start).Take(end - start));
                }
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}

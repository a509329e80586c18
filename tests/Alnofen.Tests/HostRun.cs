using System;
using System.Diagnostics;
using System.IO;
using Plugin.InAppBilling;

namespace Alnofen.Tests
{
    /// <summary>Starts Alnofen as the README does (the host program launching MainActivity) on a device folder and a
    /// server file of the test's own, pipes a script of screen commands in, and gives back what the screen printed.</summary>
    public sealed class HostRun
    {
        /// <summary>
        /// Each instance gets its own temporary folder, so runs of different instances share no
        /// device state.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("alnofen-test-").FullName;
        public string DeviceFolder => Path.Combine(Folder, "device");
        public string ServerFile => Path.Combine(Folder, "server.json");

        /// <param name="server">the server file's content; null copies the sample server.</param>
        public HostRun(string server = null)
        {
            Directory.CreateDirectory(DeviceFolder);
            if (server == null)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "server-sample.json"), ServerFile);
            else
                File.WriteAllText(ServerFile, server);
        }

        /// <summary>The screen printed after a command: its n-th time (0 first, -1 last), up to the next command.</summary>
        public static string After(string screen, string command, int n = 0)
        {
            // Any negative n means the last occurrence. A positive n steps forward that many
            // times, starting each search past the previous match.
            var start = n < 0 ? screen.LastIndexOf("> " + command) : screen.IndexOf("> " + command);
            for (var i = 0; i < n; i++)
                start = screen.IndexOf("> " + command, start + 2);
            // The slice ends at the next echoed command, or runs to the end of the output after
            // the last command.
            var end = screen.IndexOf("\n> ", start + 2);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }

        /// <summary>Runs the host in this process, as Run does, so that the test's own calls to the stand-ins (a
        /// purchase the store holds) reach the app.</summary>
        public string RunHere(params string[] commands)
        {
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", DeviceFolder);
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", ServerFile);
            // Console is process-wide. The streams are put back in finally, so a throwing Main
            // does not leave the redirection in place for later tests.
            var (input, output, error) = (Console.In, Console.Out, Console.Error);
            var screen = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", commands) + "\nquit\n"));
            Console.SetOut(screen);
            // Errors are dropped here, whereas Run adds them to the returned text.
            Console.SetError(TextWriter.Null);
            try
            {
                Alnofen.Host.Program.Main();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
                Console.SetError(error);
            }
            return screen.ToString();
        }

        /// <summary>RunHere while the store holds a purchase of the product, a call of the test's own.</summary>
        public string RunHereOwning(string productId, params string[] commands)
        {
            var purchase = new InAppBillingPurchase { Id = "1", ProductId = productId, PurchaseToken = "t", State = PurchaseState.Purchased };
            // TestPurchases is shared by every run in the process, so it is locked. The purchase
            // is removed in finally, so no later run sees it.
            lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Add(purchase);
            try
            {
                return RunHere(commands);
            }
            finally
            {
                lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Remove(purchase);
            }
        }

        /// <summary>Runs the app once with these commands (one a line); `quit` is added at the end.</summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Alnofen.Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["ALNOFEN_DEVICE_DIR"] = DeviceFolder;
            start.Environment["ALNOFEN_SERVER_FILE"] = ServerFile;
            using var process = Process.Start(start);
            // The error stream is drained from the start, so a full error pipe cannot stall the
            // child while input is being written.
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
            // Closing the input ends the stream after quit.
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            // After two minutes the whole process tree is killed, so the reads below can finish.
            if (!process.WaitForExit(120000))
                process.Kill(true);
            return output.Result + error.Result;
        }
    }
}

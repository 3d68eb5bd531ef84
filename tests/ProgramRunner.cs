using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Program.Tests
{
    // Starts a built program the way the selection application does and exchanges command lines with it.
    public sealed class ProgramRunner : IDisposable
    {
        private readonly Process _process;
        private readonly bool _base64;

        public string WorkingDirectory => _process.StartInfo.WorkingDirectory;

        /// <summary>
        /// Error logs land in the output folder, because that is the working directory.
        /// </summary>
        public ProgramRunner(string partFolder, string assemblyName, bool base64 = true)
        {
            string testDir = AppContext.BaseDirectory;
            string root = testDir;
            // Walks up from the test output folder until the solution file is found.
            while (!File.Exists(Path.Combine(root, "Program.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Same bin/<Configuration>/<framework> layout as this test assembly.
            string outputPart = Path.GetRelativePath(Path.Combine(root, "tests"), testDir);
            // Every program folder is expected to use the same output layout as this test
            // assembly.
            string outputDir = Path.Combine(root, partFolder, outputPart);
            var info = new ProcessStartInfo("dotnet", Path.Combine(outputDir, assemblyName + ".dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = outputDir,
                StandardOutputEncoding = new UTF8Encoding(false),
            };
            _base64 = base64;
            _process = Process.Start(info);
        }

        public string Send(string command)
        {
            // In base64 mode the whole command line is encoded, and the answer is decoded the same
            // way.
            _process.StandardInput.WriteLine(_base64 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(command)) : command);
            // Without the flush the command can sit in the buffer while ReadLine blocks for an
            // answer.
            _process.StandardInput.Flush();
            // A byte order mark is stripped in case the program writes one despite the BOM-less
            // encoding set here.
            string line = _process.StandardOutput.ReadLine().TrimStart('\uFEFF');
            return _base64 ? Encoding.UTF8.GetString(Convert.FromBase64String(line)) : line;
        }

        public void CloseInput() => _process.StandardInput.Close();

        public bool WaitForExit(int milliseconds) => _process.WaitForExit(milliseconds);

        public void Dispose()
        {
            // A program still running is killed so it does not outlive the test.
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}

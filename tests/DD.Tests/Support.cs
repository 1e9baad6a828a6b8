// Shared set-up of the tests: a temporary workspace for DDCore (DD_WORKSPACE), temporary folders,
// and a folder scan run to its end. Tests run one at a time since they share the workspace.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using DD.classes;
using DD.classes.Cleanup;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DD.Tests
{
    static class Support
    {
        [ModuleInitializer]
        internal static void UseTempWorkspace()
        {
            var workspace = Path.Combine(Path.GetTempPath(), "dd-tests-ws-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("DD_WORKSPACE", workspace);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(workspace, true); } catch (IOException) { } };
        }

        /// <summary>Creates a file of the given length; long ones are sparse, so they cost no space.</summary>
        public static string MakeFile(string dir, string name, long length)
        {
            var path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var fs = File.Create(path))
                fs.SetLength(length);
            return path;
        }

        /// <summary>Scans the folder with the clean-up scanner and waits for the end; error is what complete got.</summary>
        public static CleanupScanner Scan(string path, out string error)
        {
            var scanner = new CleanupScanner();
            string result = "not completed";
            using (var done = new ManualResetEventSlim())
            {
                scanner.Start(new CustomFolder { FullPath = path }, null, e => { result = e; done.Set(); });
                Assert.True(done.Wait(60000), "scan did not complete");
            }
            error = result;
            return scanner;
        }
    }

    /// <summary>A temporary folder removed with its contents at the end of a test.</summary>
    sealed class TempDir : IDisposable
    {
        public string Path { get; } = Directory.CreateTempSubdirectory("dd-tests-").FullName;
        public string this[string relative] => System.IO.Path.Combine(Path, relative);
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}

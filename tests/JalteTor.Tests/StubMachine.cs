using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// The stand-ins read their environment variables through the process-wide native environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalteTor.Tests
{
    /// <summary>
    /// Writes a simulated machine for the stand-ins into a temp folder and points them at it and at
    /// a fresh log.
    /// </summary>
    public class StubMachine
    {
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        private readonly string mLogPath;

        public StubMachine(params string[] devices)
        {
            var folder = Directory.CreateTempSubdirectory("JalteTor").FullName;
            var devicesPath = Path.Combine(folder, "devices.txt");
            mLogPath = Path.Combine(folder, "stub.log");
            File.WriteAllLines(devicesPath, devices);
            setenv("JALTETOR_STUB_DEVICES", devicesPath, 1);
            setenv("JALTETOR_STUB_LOG", mLogPath, 1);
        }

        public string[] Log()
        {
            return File.Exists(mLogPath) ? File.ReadAllLines(mLogPath) : Array.Empty<string>();
        }
    }
}

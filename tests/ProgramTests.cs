using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace spuninst.Tests
{
    public class ProgramTests : IDisposable
    {
        private static readonly string[] ProductAssemblies =
        {
            "BDSPConnector2007.dll", "BDSPSettings.dll", "LibUtilsSharePoint.dll",
            "LibStatsSharePoint.dll", "bdlmarsh_proxy.dll"
        };

        /// <summary>
        /// A random name under the temp folder keeps each test's files apart from the others.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        private int exitCode;

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "_app_bin", "sub"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string AppBin(string name)
        {
            return Path.Combine(root, "_app_bin", name);
        }

        // Runs the built program under Mono, inside the farm that the stand-in builds from
        // SP_ADMIN_IIS_PATH, or in no farm.
        private string Run(bool inFarm, string argument)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "spuninst.exe");
            // Quoting keeps an exe path or argument that contains spaces as one argument.
            string arguments = "\"" + exe + "\"" + (argument == null ? "" : " \"" + argument + "\"");
            ProcessStartInfo start = new ProcessStartInfo("mono", arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // Removing the inherited value first means a no-farm run cannot pick up a farm from
            // the test runner's own environment.
            start.EnvironmentVariables.Remove("SP_ADMIN_IIS_PATH");
            if (inFarm)
            {
                start.EnvironmentVariables["SP_ADMIN_IIS_PATH"] = root;
            }

            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the child.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }

        [Fact]
        public void NoArgumentDeletesTheProductAssemblies()
        {
            // Only four of the five names are written, yet all five are expected in a Deleting
            // line, so an absent file is still reported and gives no Error Code.
            for (int i = 0; i < 4; i++)
            {
                File.WriteAllText(AppBin(ProductAssemblies[i]), "");
            }
            File.WriteAllText(AppBin("other.dll"), "");

            string output = Run(true, null);

            foreach (string name in ProductAssemblies)
            {
                // Expected paths use backslashes after root, whatever separator the host uses.
                Assert.Contains("Deleting: " + root + "\\_app_bin\\" + name, output);
                Assert.False(File.Exists(AppBin(name)));
            }
            Assert.DoesNotContain("Error Code", output);
            Assert.True(File.Exists(AppBin("other.dll")));
        }

        [Fact]
        public void OneArgumentDeletesJustThatSubpath()
        {
            File.WriteAllText(AppBin("sub/x.dll"), "");
            File.WriteAllText(AppBin("sub/y.dll"), "");
            File.WriteAllText(AppBin(ProductAssemblies[0]), "");

            string output = Run(true, "sub\\x.dll");

            // Equality on the whole output means exactly one line, so nothing else is touched or
            // reported.
            Assert.Equal("Deleting: " + root + "\\_app_bin\\sub\\x.dll" + Environment.NewLine, output);
            Assert.False(File.Exists(AppBin("sub/x.dll")));
            Assert.True(File.Exists(AppBin("sub/y.dll")));
            Assert.True(File.Exists(AppBin(ProductAssemblies[0])));
        }

        [Fact]
        public void FolderThatCannotBeDeletedReportsErrorCode()
        {
            // A directory named like an assembly cannot be deleted as a file, so an error is
            // expected and it stays.
            Directory.CreateDirectory(AppBin("dir.dll"));

            string output = Run(true, "dir.dll");

            Assert.Contains("Error Code: ", output);
            Assert.True(Directory.Exists(AppBin("dir.dll")));
        }

        [Fact]
        public void NoFarmFailsAndDeletesNothing()
        {
            File.WriteAllText(AppBin(ProductAssemblies[0]), "");

            // With no farm, the run prints nothing and exits with 1.
            Assert.Equal("", Run(false, null));
            Assert.Equal(1, exitCode);
            Assert.True(File.Exists(AppBin(ProductAssemblies[0])));
        }
    }
}

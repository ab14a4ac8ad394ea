/*
 * Runs the tool's non-public static Main in-process with copy-switch arguments and checks its exit
 * code and the files it leaves in a fresh temporary directory.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DataStation6.Tests
{
    public class LegacyAssistTests
    {
        /// <summary>
        /// Main is not public, so it is found by reflection. The string array is wrapped in an
        /// object array because Invoke spreads an object array over the method's parameters. The
        /// boxed return value is unboxed as the exit code.
        /// </summary>
        static int RunMain(params string[] args)
        {
            MethodInfo main = typeof(MELTAZA.ELNOREN.Tools.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void CopyBacksUpTargetThenReplacesIt()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string newFile = Path.Combine(dir, "new.dll"), target = Path.Combine(dir, "target.dll"), backup = Path.Combine(dir, "backup.dll");
            File.WriteAllText(newFile, "new");
            File.WriteAllText(target, "old");

            // The argument order is switch, new file, target, backup: the test expects the old
            // target copied to the backup path first, then the new file copied over the target.
            Assert.Equal(0, RunMain("-c", newFile, target, backup));
            Assert.Equal("old", File.ReadAllText(backup));
            Assert.Equal("new", File.ReadAllText(target));

            // a missing source is skipped: the backup of a missing target is not made, the copy still runs
            File.Delete(target);
            File.Delete(backup);
            // The slash form of the switch is expected to work the same as the dash form.
            Assert.Equal(0, RunMain("/c", newFile, target, backup));
            Assert.False(File.Exists(backup));
            Assert.Equal("new", File.ReadAllText(target));
        }

        [Fact]
        public void TooFewArgumentsExitOne()
        {
            // A switch followed by only one path is expected to give exit code 1.
            Assert.Equal(1, RunMain("-c", "only-one"));
        }
    }
}

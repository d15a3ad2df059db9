/*
 * Drives the stubs/start script in a child process with LIVEANIMATION_DIR pointed at a fresh
 * folder, while xdotool keeps pressing one key so that any dialog the updater shows gets that
 * answer. A copy of sleep named LiveAnimation can be started first to stand in for a running app.
 * Each test then checks the folder's contents and the script's output, and Dispose kills the sleep
 * copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AutoUpdate.Tests
{
    /// <summary>
    /// 利用者と同じく stubs/start で AutoUpdate.exe を別プロセスで動かし、ダイアログには xdotool で答える
    /// </summary>
    public class AutoUpdateTests : IDisposable
    {
        /// <summary>
        /// Goes five levels up from the test binary's folder to reach the folder holding stubs.
        /// </summary>
        static readonly string top = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));
        /// <summary>
        /// Static, so every test shares this folder and the single sleep copy in it.
        /// </summary>
        static readonly string tmp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Per instance, and xUnit builds one instance per test, so each test gets its own folder;
        /// nothing here creates it.
        /// </summary>
        readonly string la = Path.Combine(tmp, Path.GetRandomFileName(), "LiveAnimation");
        Process liveAnimation;

        /// <summary>
        /// LiveAnimation という名前のプロセス (/bin/sleep の写し) を立ち上げておく
        /// </summary>
        void RunLiveAnimation()
        {
            var exe = Path.Combine(tmp, "LiveAnimation");
            // The copy is made once and reused by later tests.
            if (!File.Exists(exe))
            {
                Directory.CreateDirectory(tmp);
                File.Copy("/bin/sleep", exe);
            }
            // Six hundred seconds keeps it alive past any test; Dispose ends it.
            liveAnimation = Process.Start(exe, "600");
        }

        /// <summary>
        /// stubs/start を動かし、その間 key を押し続ける。出力を返す
        /// </summary>
        string Start(string key, string version = "")
        {
            // Sends the key 600 times, 500 ms apart, so a dialog that appears late is still
            // answered.
            var keys = Process.Start("xdotool", "key --repeat 600 --repeat-delay 500 " + key);
            try
            {
                // An empty version gives the script no argument; output is redirected so the
                // stub's start line can be checked.
                var psi = new ProcessStartInfo(Path.Combine(top, "stubs/start"), version) { UseShellExecute = false, RedirectStandardOutput = true };
                psi.EnvironmentVariables["LIVEANIMATION_DIR"] = la;
                using (var p = Process.Start(psi))
                {
                    // ReadToEnd waits until the pipe closes, so the update is over by the time
                    // this returns.
                    return p.StandardOutput.ReadToEnd();
                }
            }
            finally
            {
                // Without this, key presses would keep going after the test.
                keys.Kill();
            }
        }

        string Installed(string path)
        {
            // Trim drops the file's trailing newline.
            return File.ReadAllText(Path.Combine(la, path)).Trim();
        }

        public void Dispose()
        {
            // Only set by tests that call RunLiveAnimation.
            if (liveAnimation != null && !liveAnimation.HasExited)
            {
                liveAnimation.Kill();
            }
        }

        [Fact]
        public void CancelOnThePromptEndsTheUpdaterWithNothingUpdated()
        {
            RunLiveAnimation();
            Start("Escape");
            Assert.False(liveAnimation.HasExited);
            // Only AutoUpdate remains, holding exactly two files: nothing was downloaded or
            // unpacked.
            Assert.Equal(new[] { Path.Combine(la, "AutoUpdate") }, Directory.GetFileSystemEntries(la));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(la, "AutoUpdate")).Length);
        }

        [Fact]
        public void OkOnThePromptEndsLiveAnimationThenTheLatestVersionIsInstalledAndStarted()
        {
            RunLiveAnimation();
            var output = Start("Return");
            Assert.True(liveAnimation.HasExited);
            Assert.Equal("2", Installed("Data/version.txt"));
            Assert.True(File.Exists(Path.Combine(la, "LiveAnimation.exe")));
            Assert.False(File.Exists(Path.Combine(la, "AutoUpdate/dlfile.zip")));
            // The trailing newline stops a longer path from matching.
            Assert.Contains("LiveAnimation started in " + la + "\n", output);
        }

        [Fact]
        public void TheFirstArgumentTakesThePlaceOfTheLatestVersion()
        {
            Start("Return", "1");
            Assert.Equal("1", Installed("Data/version.txt"));
        }

        [Fact]
        public void AFailedDownloadEndsTheUpdaterWithNothingUnpacked()
        {
            var output = Start("Return", "9");
            Assert.Equal(new[] { Path.Combine(la, "AutoUpdate") }, Directory.GetFileSystemEntries(la));
            Assert.DoesNotContain("LiveAnimation started", output);
        }

        [Fact]
        public void UnpackingGoesOnPastAnEntryThatCannotBeWritten()
        {
            // A folder in place of version.txt makes that entry fail to write.
            Directory.CreateDirectory(Path.Combine(la, "Data/version.txt"));
            var output = Start("Return");
            Assert.True(Directory.Exists(Path.Combine(la, "Data/version.txt")));
            Assert.Contains("LiveAnimation started in " + la + "\n", output);
        }

        [Fact]
        public void AFileThatStandsWithTheEntrysDateIsPassedOver()
        {
            Directory.CreateDirectory(Path.Combine(la, "Data"));
            File.WriteAllText(Path.Combine(la, "Data/version.txt"), "0");
            File.SetLastWriteTime(Path.Combine(la, "Data/version.txt"), new DateTime(2026, 8, 1));   // stubs/start の更新日付
            // This file keeps its current date, so it should be replaced, which the start line
            // shows.
            File.WriteAllText(Path.Combine(la, "LiveAnimation.exe"), "0");
            var output = Start("Return");
            Assert.Equal("0", Installed("Data/version.txt"));
            Assert.Contains("LiveAnimation started in " + la + "\n", output);
        }
    }
}

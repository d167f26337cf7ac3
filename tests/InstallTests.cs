/*
 * Integration tests that install into fresh temporary folders through Main, InstallEngine and the
 * setup window. They write real HKCU keys, and one test starts the installed server and polls it
 * over HTTP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace QrOrderInstaller.Tests
{
    /// <summary>Registry and port 3000 tests: one class, so they never run in parallel.</summary>
    public class InstallTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each call names a folder that does
        /// not exist yet.
        /// </summary>
        static string NewDir() { return Path.Combine(Path.GetTempPath(), "qr-" + Guid.NewGuid().ToString("N")); }

        [Fact]
        public void SilentInstallThroughMain()
        {
            string dir = NewDir();
            var args = new[] { "--silent", "--dir", dir, "--no-desktop", "--no-autostart" };
            // Main is invoked by reflection so its integer exit code can be checked.
            var main = typeof(Cli).Assembly.EntryPoint;
            Assert.Equal(0, main.Invoke(null, new object[] { args }));
            Assert.True(File.Exists(Path.Combine(dir, Consts.ExeName)));
            using (var k = Registry.CurrentUser.OpenSubKey(Consts.RegKey))
                Assert.Equal(dir, k.GetValue("InstallLocation"));
            // The target is an existing temp file, so extraction must fail. The task plus the
            // 9-second wait turns a hang into a failed assertion instead of a stuck test.
            var failed = Task.Run(() => main.Invoke(null, new object[] { new[] { "--silent", "--dir", Path.GetTempFileName() } }));
            Assert.True(failed.Wait(9000));
            Assert.Equal(1, failed.Result);
        }

        [Fact]
        public void LaunchedServerAnswers()
        {
            string dir = NewDir();
            // A null progress argument exercises Run's no-op reporter.
            InstallEngine.Run(new InstallOptions { Dir = dir, Desktop = false, Autostart = false }, null);
            var p = InstallEngine.LaunchServer(dir);
            try
            {
                string body = null;
                // Polls up to 50 times, 200 ms apart, while the server starts. A WebException
                // means it is not listening yet. If it never answers, body stays null and the
                // assertion fails.
                for (int i = 0; body == null && i < 50; i++)
                    try { body = new WebClient().DownloadString("http://localhost:" + Consts.Port + "/"); }
                    catch (WebException) { Thread.Sleep(200); }
                Assert.Contains(dir, body);
            }
            finally { p.Kill(); }
        }

        [Fact]
        public void RunIntoFileThrows()
        {
            // GetTempFileName creates the file, so treating its path as the install folder fails
            // in Directory.CreateDirectory.
            Assert.Throws<IOException>(() => InstallEngine.Run(new InstallOptions { Dir = Path.GetTempFileName() }, null));
        }

        [Fact]
        public void SetupWindowInstalls()
        {
            string dir = NewDir();
            using (var f = new MainForm(Cli.Parse(new[] { "--dir", dir, "--no-desktop", "--no-autostart" })))
            {
                f.Show();
                // Unchecks launch so no server starts and holds port 3000.
                f.Controls.OfType<CheckBox>().Single(c => c.Text == "安装完成后立即启动").Checked = false;
                var install = f.Controls.OfType<Button>().Single(b => b.Text == "安装");
                // PerformClick runs OnInstall synchronously, so the assertions see the finished
                // install.
                install.PerformClick();
                Assert.True(File.Exists(Path.Combine(dir, Consts.ExeName)));
                Assert.Equal("完成", install.Text);
            }
        }
    }
}

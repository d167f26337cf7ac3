/*
 * Unit tests for argument parsing, for mapping parsed arguments to InstallOptions, and for
 * crash-log appending.
 */
using System;
using System.IO;
using Xunit;

namespace QrOrderInstaller.Tests
{
    public class RuleTests
    {
        [Fact]
        public void CliParse()
        {
            // Expected: "stray" is dropped, keys are lowercased, "--a=b=c" splits at the first
            // '=', the later K=2 overrides k=1, and a bare flag gets "1". That leaves five keys.
            var d = Cli.Parse(new[] { "stray", "--Dir", @"D:\x", "--silent", "--a=b=c", "--k=1", "--K=2", "--flag" });
            Assert.Equal(@"D:\x", d["dir"]);
            Assert.Equal("1", d["silent"]);
            Assert.Equal("b=c", d["a"]);
            Assert.Equal("2", d["k"]);
            Assert.Equal("1", d["flag"]);
            Assert.Equal(5, d.Count);
        }

        [Fact]
        public void OptionsFromCli()
        {
            // An empty "--dir=" falls back to DefaultDir. The mere presence of --no-desktop turns
            // Desktop off despite its "0". Absent flags leave Autostart true and Launch false.
            var o = InstallOptions.FromCli(Cli.Parse(new[] { "--dir=", "--no-desktop=0" }));
            Assert.Equal(Consts.DefaultDir, o.Dir);
            Assert.False(o.Desktop);
            Assert.True(o.Autostart);
            Assert.False(o.Launch);
            o = InstallOptions.FromCli(Cli.Parse(new[] { "--dir", "x", "--no-autostart", "--launch" }));
            Assert.Equal("x", o.Dir);
            Assert.True(o.Desktop);
            Assert.False(o.Autostart);
            Assert.True(o.Launch);
        }

        [Fact]
        public void CrashLogAppends()
        {
            // Two unique GUIDs can be found in a log that may hold earlier runs; finding both
            // shows the second write did not replace the first.
            string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString();
            CrashLog.Write(a);
            CrashLog.Write(b);
            string log = File.ReadAllText(CrashLog.Path);
            Assert.Contains(a, log);
            Assert.Contains(b, log);
        }
    }
}

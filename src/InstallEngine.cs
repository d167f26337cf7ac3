/*
 * Unpacks the zip payload embedded in the assembly into the chosen folder. It can then add a
 * desktop shortcut and a per-user Run entry, and it always writes uninstall details under HKCU.
 * Progress moves from 0 to 70 during extraction, then 80, 90, 95 and 100, and skipped steps skip
 * their numbers. LaunchServer is called separately after Run: it starts the unpacked executable
 * with PORT set in its environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;

namespace QrOrderInstaller
{
    /// <summary>安装步骤:解压、快捷方式、开机启动、卸载信息,以及启动服务</summary>
    internal static class InstallEngine
    {
        /// <summary>progress gets a percent and a status text, and is null in silent mode.</summary>
        public static void Run(InstallOptions opt, Action<int, string> progress)
        {
            Action<int, string> report = progress ?? ((p, s) => { });
            report(0, "正在解压文件…");
            using (var zip = new ZipArchive(typeof(InstallEngine).Assembly.GetManifestResourceStream(Consts.PayloadResource)))
            {
                int n = 0;
                foreach (var e in zip.Entries)
                {
                    string path = Path.Combine(opt.Dir, e.FullName);
                    // For top-level entries this creates opt.Dir itself, so the target folder need
                    // not exist. If opt.Dir is an existing file, this throws IOException.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // An entry with an empty Name is a directory entry, so only its folder is
                    // created. Overwrite is on, so a reinstall replaces existing files.
                    if (e.Name.Length > 0) e.ExtractToFile(path, true);
                    // Integer math maps extraction onto 0–70: with 7 entries, the third gives
                    // 3*70/7 = 30 and the last gives exactly 70.
                    report(++n * 70 / zip.Entries.Count, "正在解压:" + e.FullName);
                }
            }
            string exe = Path.Combine(opt.Dir, Consts.ExeName);
            if (opt.Desktop)
            {
                report(80, "正在创建桌面快捷方式…");
                string desk = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify);
                Directory.CreateDirectory(desk);
                File.WriteAllText(Path.Combine(desk, Consts.AppTitle + ".url"),
                    "[InternetShortcut]\r\nURL=" + new Uri(exe).AbsoluteUri + "\r\nIconFile=" + exe + "\r\n");
            }
            if (opt.Autostart)
            {
                report(90, "正在设置开机自动启动…");
                // The path is quoted so a folder containing spaces still reads as one command.
                using (var k = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                    k.SetValue(Consts.AppTitle, "\"" + exe + "\"");
            }
            report(95, "正在写入卸载信息…");
            // CreateSubKey also opens an existing key, so a reinstall overwrites these values.
            using (var k = Registry.CurrentUser.CreateSubKey(Consts.RegKey))
            {
                k.SetValue("DisplayName", Consts.AppTitle);
                k.SetValue("DisplayVersion", Consts.Version);
                k.SetValue("Publisher", Consts.Company);
                k.SetValue("InstallLocation", opt.Dir);
                k.SetValue("URLInfoAbout", Consts.Site);
            }
            report(100, "安装完成");
        }

        /// <summary>Starts the installed server in its folder, listening on Consts.Port.</summary>
        public static Process LaunchServer(string dir)
        {
            var psi = new ProcessStartInfo(Path.Combine(dir, Consts.ExeName)) { WorkingDirectory = dir, UseShellExecute = false };
            // EnvironmentVariables only takes effect with UseShellExecute false; the server reads
            // its port from PORT.
            psi.EnvironmentVariables["PORT"] = Consts.Port;
            // The caller owns the returned process and decides whether to keep or kill it.
            return Process.Start(psi);
        }
    }
}

/*
 * Shared installer support: a crash log appended in the temp folder, brand and path constants, a
 * command-line parser, and the install options built from its result. Cli.Parse turns the
 * arguments into a case-insensitive map, and InstallOptions.FromCli reads that map into settings,
 * using Consts.DefaultDir when no directory is given. CrashLog.Write never lets an exception
 * escape, so exception handlers can call it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace QrOrderInstaller
{
    /// <summary>安装程序自身的崩溃日志(写到 TEMP 目录,独立于业务日志)</summary>
    internal static class CrashLog
    {
        public static readonly string Path = System.IO.Path.Combine(
            System.IO.Path.GetTempPath(), "alraria-安装错误.log");
        static readonly object Gate = new object();
        public static void Write(string s)
        {
            try
            {
                // The lock keeps appends from different threads from interleaving. The empty catch
                // drops any I/O failure so that logging cannot throw a second exception.
                lock (Gate)
                    File.AppendAllText(Path, DateTime.Now + "  " + s + "\r\n", Encoding.UTF8);
            }
            catch { }
        }
    }

    /// <summary>全局常量</summary>
    internal static class Consts
    {
        // ★ 品牌在此修改 ★
        public const string Company  = "galdelix";
        public const string Site     = "http://www.qrorder.example";
        public const string SiteText = "www.qrorder.example";
        public const string AppTitle = "alraria";
        public const string Version  = "1.0.0";
        public const string ExeName  = "alraria.exe";
        public const string PayloadResource = "QR_PAYLOAD"; // 安装程序内嵌资源名(zip)
        public const string RegKey  = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\QROrderSystem";
        public const string Port    = "3000";

        public static string LocalAppData
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                // If LOCALAPPDATA is unset or empty, the path is rebuilt as
                // UserProfile\AppData\Local.
                if (String.IsNullOrEmpty(v))
                    v = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local");
                return v;
            }
        }
        /// <summary>
        /// This is a per-user default, for example %LOCALAPPDATA%\Programs\alraria.
        /// </summary>
        public static string DefaultDir { get { return Path.Combine(LocalAppData, "Programs", AppTitle); } }

        // 色板
        public static Color Brand    = Color.FromArgb(217, 108, 44);
        public static Color Header   = Color.FromArgb(36, 29, 23);
        public static Color Ink      = Color.FromArgb(43, 36, 30);
        public static Color InkSoft  = Color.FromArgb(134, 119, 106);
        public static Color Line     = Color.FromArgb(230, 221, 211);
        public static Color Page     = Color.White;
    }

    /// <summary>命令行参数解析(--key=value / --key)</summary>
    internal static class Cli
    {
        /// <summary>
        /// Only arguments starting with "--" are read; others are skipped unless consumed as a
        /// value. Keys ignore case, and a repeated key keeps its last value. For example, ["--dir",
        /// "D:\x", "--silent"] gives dir=D:\x and silent=1.
        /// </summary>
        public static Dictionary<string, string> Parse(string[] args)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (!arg.StartsWith("--")) continue;
                arg = arg.Substring(2);
                int eq = arg.IndexOf('=');
                if (eq < 0)
                {
                    string v = "1";
                    // A bare key takes the next argument as its value if that argument does not
                    // start with "--", so "--launch foo" stores launch=foo.
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("--")) { v = args[i + 1]; i++; }
                    d[arg] = v;
                }
                else d[arg.Substring(0, eq)] = arg.Substring(eq + 1);
            }
            return d;
        }
    }

    internal class InstallOptions
    {
        public string Dir;
        public bool Desktop = true, Autostart = true, Launch = true;
        /// <summary>
        /// The no-desktop and no-autostart keys turn their option off by being present at all, so
        /// "--no-desktop=0" still disables it. Launch is true only when the key is present, even
        /// though the field defaults to true. An empty dir, as in "--dir=", falls back to the
        /// default.
        /// </summary>
        public static InstallOptions FromCli(Dictionary<string, string> o)
        {
            return new InstallOptions
            {
                Dir         = (o.ContainsKey("dir") && o["dir"].Length > 0) ? o["dir"] : Consts.DefaultDir,
                Desktop     = !o.ContainsKey("no-desktop"),
                Autostart   = !o.ContainsKey("no-autostart"),
                Launch      = o.ContainsKey("launch")
            };
        }
    }
}

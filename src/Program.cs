/*
 * Entry point. It sets up WinForms and sends unhandled exceptions to CrashLog. With a "silent"
 * argument it installs without showing any UI and returns 0 on success or 1 on failure. Otherwise
 * it opens MainForm with the parsed argument map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QrOrderInstaller
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => CrashLog.Write("未处理异常: " + e.ExceptionObject);
            // This handler covers exceptions on the UI thread only. It logs the exception, then
            // tells the user where the log file is.
            Application.ThreadException += (s, e) =>
            {
                CrashLog.Write("界面线程异常: " + e.Exception);
                MessageBox.Show("安装程序遇到意外错误,详情已写入:\n" + CrashLog.Path +
                    "\n\n请重试,或联系悠宇佳科技(www.qrorder.example)。",
                    Consts.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            Dictionary<string, string> argMap = Cli.Parse(args);

            if (argMap.ContainsKey("silent")) // 静默安装(供测试 / 自动化)
            {
                try
                {
                    var opt = InstallOptions.FromCli(argMap);
                    InstallEngine.Run(opt, null);
                    if (opt.Launch) InstallEngine.LaunchServer(opt.Dir);
                    return 0;
                }
                catch (Exception ex)
                {
                    CrashLog.Write("静默安装失败: " + ex);
                    // The message goes to standard error and the full exception goes to the crash
                    // log, so callers can use the exit code to detect failure.
                    Console.Error.WriteLine("安装失败:" + ex.Message);
                    return 1;
                }
            }
            Application.Run(new MainForm(argMap));
            return 0;
        }
    }
}

/*
 * Builds the installer dialog entirely in code, using absolute pixel positions in a 520x330 client
 * area. The text box and two checkboxes start from the command-line options. The install button
 * works in two phases. The first click copies the current control values into a new
 * InstallOptions, runs the install on the UI thread, optionally starts the server, and relabels
 * the button. After that, the done flag makes the next click close the form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace QrOrderInstaller
{
    /// <summary>安装窗口(代码构建,无设计器文件)</summary>
    internal class MainForm : Form
    {
        readonly TextBox dirBox = new TextBox();
        readonly CheckBox desktop = new CheckBox { Text = "创建桌面快捷方式" };
        readonly CheckBox autostart = new CheckBox { Text = "开机自动启动" };
        readonly CheckBox launch = new CheckBox { Text = "安装完成后立即启动", Checked = true };
        readonly ProgressBar bar = new ProgressBar();
        readonly Label status = new Label { ForeColor = Consts.InkSoft };
        readonly Button install = new Button { Text = "安装", BackColor = Consts.Brand, ForeColor = Color.White };
        /// <summary>
        /// Set only after Run returns normally; if Run throws, the button keeps its install role so
        /// the user can retry.
        /// </summary>
        bool done;

        public MainForm(Dictionary<string, string> argMap)
        {
            // Only Dir, Desktop and Autostart come from opt; the launch box ignores opt.Launch and
            // stays checked.
            var opt = InstallOptions.FromCli(argMap);
            Text = Consts.AppTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(520, 330);
            BackColor = Consts.Page;
            ForeColor = Consts.Ink;

            Add(new Label { Text = Consts.AppTitle + "  " + Consts.Version, BackColor = Consts.Header, ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(20, 0, 0, 0) }, 0, 0, 520, 64);
            dirBox.Text = opt.Dir;
            Add(dirBox, 24, 88, 388, 24);
            // Add returns the control, so its Click handler can be attached inline.
            Add(new Button { Text = "浏览…" }, 420, 86, 76, 26).Click += (s, e) =>
            {
                // The dialog opens at the current text, and cancelling leaves the text unchanged.
                using (var d = new FolderBrowserDialog { SelectedPath = dirBox.Text })
                    if (d.ShowDialog(this) == DialogResult.OK) dirBox.Text = d.SelectedPath;
            };
            desktop.Checked = opt.Desktop;
            autostart.Checked = opt.Autostart;
            Add(desktop, 24, 124, 240, 24);
            Add(autostart, 24, 152, 240, 24);
            Add(launch, 24, 180, 240, 24);
            Add(bar, 24, 216, 472, 18);
            Add(status, 24, 240, 472, 20);
            Add(new Label { BackColor = Consts.Line }, 0, 272, 520, 1);
            Add(new LinkLabel { Text = Consts.SiteText }, 24, 294, 240, 20).LinkClicked += (s, e) => Process.Start(Consts.Site);
            Add(install, 396, 286, 100, 32);
            install.Click += OnInstall;
        }

        /// <summary>
        /// Sets Bounds, adds the control to the form and returns it with its own type, so callers
        /// can chain event hookups.
        /// </summary>
        T Add<T>(T c, int x, int y, int w, int h) where T : Control
        {
            c.Bounds = new Rectangle(x, y, w, h);
            Controls.Add(c);
            return c;
        }

        /// <summary>Installs on the UI thread; errors reach Program's ThreadException handler.</summary>
        void OnInstall(object sender, EventArgs e)
        {
            if (done) { Close(); return; }
            // Only an empty path is rejected; whitespace or invalid paths surface as exceptions
            // from Run.
            if (dirBox.Text.Length == 0) { status.Text = "请选择安装目录"; return; }
            var opt = new InstallOptions { Dir = dirBox.Text, Desktop = desktop.Checked, Autostart = autostart.Checked, Launch = launch.Checked };
            // Run blocks the UI thread, so Refresh forces the label to repaint between steps. The
            // values 0–100 fit the progress bar's default range.
            InstallEngine.Run(opt, (p, t) => { bar.Value = p; status.Text = t; status.Refresh(); });
            // The returned Process is not kept; the server outlives the installer.
            if (opt.Launch) InstallEngine.LaunchServer(opt.Dir);
            status.Text = "安装完成,服务地址:http://localhost:" + Consts.Port;
            install.Text = "完成";
            done = true;
        }
    }
}

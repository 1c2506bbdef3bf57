using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The splash window shown while the program starts; the main window closes it when it has loaded.
/// </summary>
internal class ApplicationController : Form
{
    public ApplicationController()
    {
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.CenterScreen;
        ShowInTaskbar = false;
        BackColor = SystemColors.Window;
        Size = new Size(360, 140);
        Name = "ApplicationController";
        Text = "Exception Hunter";

        Label title = new Label();
        title.Text = "Exception Hunter 1.0";
        title.Font = new Font("Tahoma", 14f, FontStyle.Bold);
        title.AutoSize = true;
        title.Location = new Point(24, 32);
        Label status = new Label();
        status.Text = "Loading...";
        status.AutoSize = true;
        status.Location = new Point(26, 80);
        Controls.Add(title);
        Controls.Add(status);
    }

    /// <summary>
    /// Shows the splash window and paints it before the main window is built.
    /// </summary>
    public new void Load()
    {
        Show();
        Refresh();
        Application.DoEvents();
    }
}

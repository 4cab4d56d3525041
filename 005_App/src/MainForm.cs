using System;
using System.IO;
using System.Windows.Forms;
using Setup;
using Util;

namespace App
{
    /// <summary>
    /// The program's main window.
    /// </summary>
    public class MainForm : Form
    {
        public const string ShowWizardGuideKey = "ShowWizardGuide";

        private readonly Settings settings = new Settings(Path.Combine(Helper.DocumentsFolder, LabelSetup.LabelNameNoSpace + ".settings"));
        private GuideHost guideHost;

        public MainForm()
        {
            Text = LabelSetup.LabelName;
            Width = 640;
            Height = 480;
            var menu = new MenuStrip();
            menu.Items.Add("Guide", null, (s, e) => ShowGuide());
            Controls.Add(menu);
            MainMenuStrip = menu;

            settings.Load();
            if (settings.Get(ShowWizardGuideKey, true))
            {
                Shown += (s, e) => ShowGuide();
            }
        }

        private void ShowGuide()
        {
            try
            {
                OpenGuide();
            }
            catch (Exception ex)
            {
                Logger.Write("ShowGuide ", ex.Message, ex.StackTrace);
            }
        }

        private void OpenGuide()
        {
            guideHost = guideHost ?? new GuideHost(settings);
            guideHost.Show();
        }
    }
}

using System;
using System.Globalization;
using System.Windows.Controls;
using OpacityWindowWpf;
using Setup;
using Util;

namespace App
{
    /// <summary>
    /// Joins the WPF guide overlay to the main window and steps through its Status topic. WPF
    /// types stay in this class, so the main window loads where WPF is absent; the first use of
    /// this class fails there instead, and the window catches that.
    /// </summary>
    internal class GuideHost
    {
        private readonly GuideMainMenu guide;
        private readonly UserControl[] statusTopic;
        private int step;

        public GuideHost(Settings settings)
        {
            GuideMainMenu.LabelName = LabelSetup.LabelName;
            guide = new GuideMainMenu(CultureInfo.CurrentUICulture.Name);
            statusTopic = new UserControl[]
            {
                GuideMainMenu.GuideStatus, GuideMainMenu.GuideStatus2Nd, GuideMainMenu.GuideStatus3Rd, GuideMainMenu.GuideStatusSupport4Th
            };
            guide.StepClicked += value =>
            {
                step = Math.Max(0, Math.Min(statusTopic.Length - 1, step + value));
                guide.ShowPage(statusTopic[step]);
            };
            guide.HideClicked += () => guide.Hide();
            guide.CheckChanged += isChecked => settings.Set(MainForm.ShowWizardGuideKey, !isChecked);
            guide.SetCheckBoxValue(settings.Get(MainForm.ShowWizardGuideKey, true));
        }

        public void Show()
        {
            step = 0;
            guide.ShowPage(statusTopic[step]);
        }
    }
}

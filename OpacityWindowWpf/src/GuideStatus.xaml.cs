/*
 * Shows the guide's opening status screen. It fills in localized text, including the product label
 * from GuideMainMenu.LabelName in the stress color, and covers the control with a fully dimmed
 * overlay that has no hole. User actions are relayed as events: NextClicked from the right arrow,
 * BackClicked from the step dots, HideClicked from the close image, and CheckChanged from the "do
 * not show again" checkbox. The screen keeps no state of its own apart from the overlay path
 * created in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideStatus : ISwitchable
    {
        public delegate void Back(int step);

        /// <summary>
        /// Receives true only when the checkbox is definitely checked.
        /// </summary>
        public delegate void CheckBoxCheckChanged(bool isChecked);

        public delegate void HidePanel();

        public delegate void Next(int step);


        private readonly System.Windows.Shapes.Path PanelGridPath;


        public GuideStatus()
        {
            InitializeComponent();


            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            
            TextBlockTextLabelName.Inlines.Clear();
            // The label is followed by two spaces before the sentence that comes after it. Each
            // Run gets its own brush, so the label stands out from the rest of the line.
            TextBlockTextLabelName.Inlines.Add(new Run(GuideMainMenu.LabelName + " " + " ")
            {Foreground = new SolidColorBrush(Skin.TextColorStress)});
            TextBlockTextLabelName.Inlines.Add(new Run(Strings.IsReadyToProvideYouWithMaximumPrivacyProtection){Foreground = new SolidColorBrush(Skin.TextColor)});

            TextBlockTextFirstTime.Text =
                Strings.SinceThisIsYourFirstTimeHereLetSLearnHowTo;
            TextBlockText1.Text =
                Strings.ReviewAndRemoveOldLoginInformation;
            TextBlockText2.Text =
                Strings.ReviewAndRemoveWebBrowsingTracks;
            TextBlockText3.Text =
                Strings.ReviewYourExposedDocumentInformation;
            TextBlockText4.Text =
                Strings.SecureYourDocumentsInTheEncryptedVault;
            TextBlockText5.Text =
                Strings.ScanEmailOrPassword;
            TextBlockText6.Text =
                Strings.ProtectYourComputerFromVirusesAndMalware;

            chkDoNotShowAgain.Content = Strings.DoNotShowAgain;


            // One brush is shared by every dot, text line and the Next label.
            TextBlockDot1.Foreground = TextBlockDot2.Foreground = TextBlockDot3.Foreground = TextBlockDot4.Foreground =
                TextBlockDot5.Foreground =
                    TextBlockDot6.Foreground = TextBlockTextFirstTime.Foreground =
                        TextBlockText1.Foreground =
                            TextBlockText2.Foreground = TextBlockText3.Foreground = TextBlockText4.Foreground =
                                TextBlockText5.Foreground =
                                    TextBlockText6.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridMainStatus";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // The overlay is sized to the control's Width and Height, as set once
            // InitializeComponent has run.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;


            // Unlike the other guide steps, no hole is cut, so the entire control area is dimmed.
            var fullRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            PanelGridPath.Data = fullRectangle;

            PanelStatus.Children.Add(PanelGridPath);


            // The overlay was added last. Reversing moves it to the front of the children, so it
            // draws underneath the screen's text and images instead of over them.
            var listitems = new System.Collections.Generic.List<UIElement>();

            foreach (UIElement uie in PanelStatus.Children)
            {
                listitems.Add(uie);
            }

            listitems.Reverse();

            PanelStatus.Children.Clear();

            foreach (UIElement uie in listitems)
            {
                PanelStatus.Children.Add(uie);
            }
        }


        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The right arrow always asks for a step of +1.
            if (NextClicked != null)
                NextClicked(1);
        }


        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (HideClicked != null)
                HideClicked.Invoke();
        }

        public event Next NextClicked;
        /// <summary>
        /// Raised only by the step dots on this screen.
        /// </summary>
        public event Back BackClicked;
        public event HidePanel HideClicked;
        public event CheckBoxCheckChanged CheckChanged;


        public void ForwardedObjectState(object state)
        {
        }


        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var btn = (Image) sender;

            if (btn != null && btn.Tag != null)
            {
                var tag = btn.Tag;
                var iStep = 0;

                try
                {
                    // If conversion fails, the step stays 0 and is still reported.
                    iStep = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }


                if (BackClicked != null)
                    BackClicked(iStep);
            }
        }

        private void chkDoNotShowAgain_Click(object sender, RoutedEventArgs e)
        {
            var chk = (CheckBox) sender;

            // IsChecked is nullable. An indeterminate (null) state counts as unchecked.
            var bChecked = chk.IsChecked.HasValue && chk.IsChecked.Value;

            // With no subscriber the choice is not passed on, so nothing records it.
            if (CheckChanged != null)
                CheckChanged(bChecked);
        }
    }
}

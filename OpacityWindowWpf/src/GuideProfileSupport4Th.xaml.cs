/*
 * Shows a guide step, with localized texts and skin colors on the XAML text blocks, over a
 * semi-opaque black layer that covers the whole panel with no hole or outline. Arrow, close, dot
 * and support clicks are raised as events, so the host can change steps, hide the guide or open
 * support with this control as the argument.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideProfileSupport4Th.xaml
    /// </summary>
    public partial class GuideProfileSupport4Th : ISwitchable
    {
        #region Public Events

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public delegate void Support(UserControl userControl);

        /// <summary>
        /// NextClicked gets +1, and BackClicked gets -1 or a dot's step. SupportClicked carries
        /// this control itself.
        /// </summary>
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;
        public event Support SupportClicked;

        #endregion // Public Events






        #region Private Properties

        private readonly Path PanelGridPath;

        #endregion // Private Properties






        #region Constructor

        public GuideProfileSupport4Th()
        {
            InitializeComponent();

            // Set the texts
            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;

            // Set Text color by Skin
            TextBlockText.Foreground = 
            TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);
            // Here the Next text gets the stress color, while the main text and the Back text
            // share one brush.
            TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColorStress);

            Name = "SupportProfile2";
            
        
    
            #region Path for the punch hole

            PanelGridPath = new Path
            {
                Name = "GridLoginsSupport4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };


            // The layer is a plain rectangle sized to the control's Width and Height as they stand
            // after InitializeComponent. Nothing is excluded, so the whole area stays dimmed.
            RectangleGeometry rectangleGeometry1 = new RectangleGeometry(new Rect(0, 0, Width, Height));
            
            PanelGridPath.Data = rectangleGeometry1;

            PanelProfileSupport4.Children.Add(PanelGridPath);

            #endregion // Path for the punch hole




            // Change the zOrder
            var listCanvasCols = new List<UIElement>();

            // Only the XAML children and the dark layer are present. Reversing them puts the layer
            // at the bottom so the XAML content draws over it, in reversed order among itself.
            foreach (UIElement item in PanelProfileSupport4.Children)
                listCanvasCols.Add(item);

            listCanvasCols.Reverse();


            // Clear the Canvas
            PanelProfileSupport4.Children.Clear();
            // Add the new z-order
            foreach (UIElement item in listCanvasCols)
                PanelProfileSupport4.Children.Add(item);
        }


        #endregion // Constructor

        #region Events

        #region On Clicks

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to next screen
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to the previous step
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Close the wizard
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // Passes this control itself as the event argument.
            SupportClicked?.Invoke(this);
        }

        #endregion // On Clicks

        #endregion // Events












        #region Public methods

        /// <summary>
        /// Switch between screens
        /// </summary>
        /// <param name="state"></param>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// The dot's Tag becomes the target step sent through BackClicked. No Image or no Tag means
        /// no event, and a Tag that cannot convert sends 0. A Tag of 2 sends 2.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get the TAG of switch screen
            if (!(sender is Image tempButton))
                return;

            if (tempButton.Tag == null)
                return;

            object tempObject = ((Image)sender).Tag;

            int step = 0;

            try
            {
                step = Convert.ToInt32(tempObject);
            }
            catch (Exception)
            {

            }
            // Switch
            BackClicked?.Invoke(step);
        }

        #endregion // Public methods

    }
}

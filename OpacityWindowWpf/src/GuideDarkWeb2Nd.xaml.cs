/*
 * Shows a later dark web guide step: a semi-transparent black sheet over the control with one
 * rectangular hole at the position held in the static 3Rd fields, a dashed white frame around that
 * hole, and localized text with Next and Back labels. The constructor reads the static fields only
 * once, so they must be set before the control is created. Arrow, close and dot clicks become
 * NextClicked, BackClicked and HideClicked events for the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideDarkWeb2Nd.xaml
    /// </summary>
    public partial class GuideDarkWeb2Nd : UserControl, ISwitchable
    {
        /// <summary>
        /// Hole rectangle in the control's own coordinates, shared by the dimming Path and the
        /// dashed frame.
        /// </summary>
        public static int PunchHoleLocationX3Rd;
        public static int PunchHoleLocationY3Rd;
        public static int PunchHoleWidth3Rd;
        public static int PunchHoleHeight3Rd;

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        private readonly Path PanelGridPath;

        public GuideDarkWeb2Nd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_It_is_recommended_to_run_a_Dark_Web_Scan_periodically_to_make_sure_your_credentials_were_not_part_of_a_new_breach_;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);
            // The frame visual goes in before the Path so the reversal below leaves it above the
            // sheet.
            var visu = CreateDrawingVisualRectangle();
            PanelDarkWeb2.Children.Add(new VisualHost { Visual = visu });

            PanelGridPath = new Path
            {
                Name = "GridWeb2",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0d),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // Starting at 0,0 and matching the Path's Width and Height, this rectangle keeps
            // Stretch.Fill from rescaling the geometry while the hole lies inside it, so hole and
            // frame line up.
            var gSource = new RectangleGeometry(new Rect(0, 0, Width, Height));

            var gRect = new RectangleGeometry(new Rect(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd, PunchHoleWidth3Rd, PunchHoleHeight3Rd));


            // Create the combine geometry.
            var combined = Geometry.Combine(gSource, gRect, GeometryCombineMode.Exclude, null);

            // The Exclude result is the full rectangle minus the hole, so whatever lies under the
            // hole is not dimmed.
            PanelGridPath.Data = combined;

            PanelDarkWeb2.Children.Add(PanelGridPath);

            // Reversing the children puts the Path first, then the frame, then markup children;
            // later children paint on top unless ZIndex says otherwise, so the sheet sits beneath
            // everything else.
            var items = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement child in PanelDarkWeb2.Children)
            {
                items.Add(child);
            }
            items.Reverse();
            PanelDarkWeb2.Children.Clear();
            foreach (UIElement child in items)
            {
                PanelDarkWeb2.Children.Add(child);
            }
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Sends -1, whereas dot clicks send the number stored in their Tag through the same
            // event.
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// Strokes the hole with a dashed white pen, 1.5 wide, and a transparent fill, so only the
        /// border shows.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5d);
            pen.DashStyle = DashStyles.Dash;

            var rect = new Rect(new System.Windows.Point(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd), new System.Windows.Size(PunchHoleWidth3Rd, PunchHoleHeight3Rd));

            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// ISwitchable member; the state argument is ignored.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// Tag "1" gives step 1; a Tag Convert cannot handle leaves step at 0 and still raises the
        /// event, and a null Tag raises nothing.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (Image)sender;
            if (img?.Tag != null)
            {
                var tagText = img.Tag;
                var step = 0;
                try
                {
                    step = Convert.ToInt32(tagText);
                }
                catch (Exception)
                {
                    // ignored
                }

                BackClicked?.Invoke(step);
            }
        }

    }
}

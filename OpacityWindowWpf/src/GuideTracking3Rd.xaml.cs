/*
 * Builds one step of an on-screen guide: a dark, semi-transparent overlay that covers the control
 * except for a rectangular hole, with a dashed white outline around the hole and localized text
 * and navigation arrows. The constructor reads the hole's position and size from four static
 * fields only once, so callers must set them before creating an instance. Mouse handlers on the
 * arrows, the close image and the dots raise NextClicked, BackClicked and HideClicked, and whoever
 * subscribes does the actual navigation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FontFamily = System.Windows.Media.FontFamily;
using MediaPoint = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using OpacityWindowWpf.Translation;
// ReSharper disable UnusedParameter.Local

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideTracking3Rd.xaml
    /// </summary>
    public partial class GuideTracking3Rd : ISwitchable
    {
        private readonly Path PanelGridPath;

        /// <summary>
        /// Shared by every instance and read only in the constructor: the hole's top-left corner
        /// and size in the control's own coordinates. Changing them later does not move the hole of
        /// an existing instance.
        /// </summary>
        public static int PunchHoleLocationX3Rd;
        public static int PunchHoleLocationY3Rd;
        public static int PunchHoleWidth3Rd;
        public static int PunchHoleHeight3Rd;
        

        public GuideTracking3Rd()
        {
            InitializeComponent();
            TextBlockText.Text = Strings.UserGuide_SetScreenContent_When_you_turn_the_browser_extensions_on__you_will_be_prompted_to_add_them_to_the_browser_with_a_couple_of_clicks__This_helps_stop_ads_from_following_you_around_the_web_;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            // One brush instance is assigned to all three text blocks.
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground=new SolidColorBrush(Skin.TextColor);
            
            DrawingVisual dv = CreateDrawingVisualRectangle();
            var dvh = new VisualHost()
            {
                Visual = dv
            };
            PanelTracking3.Children.Add(dvh);

            PanelGridPath = new Path
            {
                Name = "GridTracking3",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = System.Windows.Media.Stretch.Fill,
                Width = Width,
                Height = Height
            };
            // Exclude subtracts the hole from the full-size rectangle. For example, an 800x600
            // control with a hole at (100, 50) sized 200x80 is darkened everywhere except x
            // 100–300, y 50–130. If the hole lies inside the control, the combined bounds still
            // start at 0,0 and match Width and Height, so Stretch.Fill does not rescale the hole.
            var rectFull = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
            var rectPart = new RectangleGeometry(new Rect(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd, PunchHoleWidth3Rd, PunchHoleHeight3Rd));
            var combined = Geometry.Combine(rectFull, rectPart, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combined;
            PanelTracking3.Children.Add(PanelGridPath);
            //Important to put the control in the top
            var list = new List<UIElement>();
            // A Panel with no ZIndex draws later children above earlier ones. Reversing [XAML
            // children..., outline host, overlay path] puts the overlay first, the outline over
            // it, and the XAML controls last so they stay on top and clickable. The XAML children
            // also end up in reverse order among themselves.
            foreach (UIElement ctrl in PanelTracking3.Children)
            {
                list.Add(ctrl);
            }
            list.Reverse();
            PanelTracking3.Children.Clear();
            foreach (UIElement ctrl in list)
            {
                PanelTracking3.Children.Add(ctrl);
            }
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Step values are relative: +1 here and -1 for the left arrow.
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);
            pen.DashStyle = DashStyles.Dash;

            // Uses the same static values as the excluded hole, so the dashed outline exactly
            // frames the uncovered area.
            Rect rect = new Rect(new MediaPoint(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd), new System.Windows.Size(PunchHoleWidth3Rd, PunchHoleHeight3Rd));
            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);

            // The drawing content only takes effect once the context is closed, so this must come
            // before the visual is returned.
            drawingContext.Close();
            return drawingVisual;
        }

        public void ForwardedObjectState(object state)
        {
        }

        public delegate void Next(int step);

        public delegate void Back(int step);

        public delegate void HidePanel();


        public event Next NextClicked;

        public event Back BackClicked;

        public event HidePanel HideClicked;

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var sel = (Image)sender;
            if (sel?.Tag != null)
            {
                Object theItem = sel.Tag;
                int step = 0;
                try
                {
                    // A dot's Tag is turned into a step number; for example, Tag "2" gives 2. A
                    // value that cannot be converted throws, is caught, and leaves step at 0.
                    // Either way the value is sent through BackClicked.
                    step  = Convert.ToInt32(theItem);
                }
                catch (Exception)
                {
                }
                BackClicked?.Invoke(step);
            }
        }
    }
}

/*
 * Builds the final step of an on-screen guide: a dark, semi-transparent overlay with an elliptical
 * hole outlined by a dashed white ellipse, plus localized text, a highlighted "click here" link
 * and navigation arrows. The constructor reads the hole's static placement fields once, so callers
 * must set them before creating an instance. Mouse handlers raise NextClicked, BackClicked,
 * HideClicked or SupportClicked, and subscribers act on them; SupportClicked passes this control
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;
using FontFamily = System.Windows.Media.FontFamily;
using MediaPoint = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideUserPassSupport4Th.xaml
    /// </summary>
    public partial class GuideUserPassSupport4Th : ISwitchable
    {
        private readonly System.Windows.Shapes.Path PanelGridPath;
        
        /// <summary>
        /// Shared by every instance and read once in the constructor. X and Y are the ellipse's
        /// centre, while Width and Height are radii, so the hole spans twice those values.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        public event Next NextClicked;

        public event Back BackClicked;

        public event HidePanel HideClicked;

        public event Support SupportClicked;

        public GuideUserPassSupport4Th()
        {
            InitializeComponent();
            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;
            TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = TextBlockText1.Foreground =new SolidColorBrush(Skin.TextColor);
            // The link text uses the stress colour so it stands out from the other text, which
            // uses the normal text colour.
            TextBlockClickHere.Foreground=new SolidColorBrush(Skin.TextColorStress);
            var dv = CreateDrawingVisualRectangle();
            var dvh = new VisualHost
            {
                Visual = dv
            };
            PanelStatus4Th.Children.Add(dvh);
            // Set after InitializeComponent, so this name replaces any name given in the markup.
            Name = "SupportLogins";
            PanelGridPath = new Path
            {
                Name = "GridMainStatus4",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = System.Windows.Media.Stretch.Fill,
                Width = Width,
                Height = Height
            };
            // EllipseGeometry takes a centre and two radii. For example, centre (100, 50) with
            // Width 20 and Height 10 leaves an uncovered ellipse spanning x 80–120, y 40–60. The
            // rest of the full-size rectangle is filled by the overlay.
            var rectFull = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var rectPart = new EllipseGeometry(new MediaPoint(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            var combined = System.Windows.Media.Geometry.Combine(rectFull, rectPart, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combined;
            PanelStatus4Th.Children.Add(PanelGridPath);
            //Important to put the control in the top
            var list = new List<UIElement>();
            // A Panel with no ZIndex draws later children on top. Reversing [XAML children...,
            // outline host, overlay path] puts the overlay at the bottom and the markup controls
            // on top so they stay clickable. The markup children also become reversed among
            // themselves.
            foreach (UIElement ctrl in PanelStatus4Th.Children)
            {
                list.Add(ctrl);
            }
            list.Reverse();
            PanelStatus4Th.Children.Clear();
            foreach (UIElement ctrl in list)
            {
                PanelStatus4Th.Children.Add(ctrl);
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
        
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            var pen = new System.Windows.Media.Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);
            pen.DashStyle = DashStyles.Dash;
            var path = new GeometryGroup();
            // Built from the same centre and radii as the excluded hole, so the dashed ellipse
            // lies on the hole's edge. The transparent fill draws only the dashed stroke.
            var ellipse = (new EllipseGeometry(new MediaPoint(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight));
            path.FillRule = FillRule.Nonzero;
            path.Children.Add(ellipse);
            drawingContext.DrawGeometry(Brushes.Transparent, pen, path);

            // The drawing content only takes effect once the context is closed, so this must come
            // before the visual is returned.
            drawingContext.Close();
            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // Passes this control to subscribers so they know which guide screen raised the
            // request.
            SupportClicked?.Invoke(this);
        }

        public void ForwardedObjectState(object state)
        {
        }

        public delegate void Next(int step);

        public delegate void Back(int step);

        public delegate void HidePanel();

        public delegate void Support(UserControl userControl);

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image sel = (Image)sender;
            if (sel?.Tag != null)
            {
                Object theItem = sel.Tag;
                int step = 0;
                try
                {
                    // Tag "3" gives step 3. A Tag that cannot be converted throws, is caught, and
                    // leaves step at 0. The result is always raised through BackClicked.
                    step = Convert.ToInt32(theItem);
                }
                catch (Exception)
                {
                }
                BackClicked?.Invoke(step);
            }
        }
    }
}

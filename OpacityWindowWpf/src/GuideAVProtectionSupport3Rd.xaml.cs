/*
 * Builds a guide step that covers the control with a black overlay at Skin.Opacity and cuts an
 * elliptical hole in it, outlined by a white dashed ellipse, with localized help text, a
 * highlighted click-here link and back and finish labels. The ellipse's centre and radii come from
 * static fields read only in the constructor, so they must be set before the control is created.
 * As in the rectangular steps, the overlay and outline are added to the panel and the child order
 * is then reversed so the text draws above the dark layer. Clicks raise NextClicked, BackClicked,
 * HideClicked or SupportClicked, and SupportClicked hands this control to its subscribers.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideAVProtectionSupport3Rd : UserControl, ISwitchable
    {
        #region PanelGrid Path variables
        readonly Path PanelGridPath;
        private int _radius = 0;

        #endregion

        #region PanelGrid X,Y,Width,Height variables
        /// <summary>
        /// Unlike the rectangular steps, X and Y are the hole's centre and Width and Height are its
        /// horizontal and vertical radii. The fields are static and read only at construction.
        /// </summary>
        public static int PunchHoleLocationX3Rd = 0;
        public static int PunchHoleLocationY3Rd = 0;
        public static int PunchHoleWidth3Rd = 0;
        public static int PunchHoleHeight3Rd = 0;

        #endregion

        #region .ctor
        public GuideAVProtectionSupport3Rd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;//Finish
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;//Each screen will have this help icon with additional information 

            TextBlockText1.Foreground = TextBlockText.Foreground = TextBlockBack.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            // The click-here text gets the skin's stress color so it stands apart from the other
            // text, which shares one plain text brush.
            TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // Create the DrawingVisual with some graphics
            var visual = CreateDrawingVisualDonutHole();

            // Add the DrawingVisual to the VisualHost instance 
            // and add the host to the main Canvas
            PanelAVProtection3.Children.Add(new VisualHost { Visual = visual });
            
            this.Name = "SupportAv";

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridWeb";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // The path takes the control's XAML size; with Stretch.Fill and an outer rectangle of
            // that size at 0,0, the geometry keeps a 1:1 scale while the rectangle remains its
            // bounds.
            PanelGridPath.Width = this.Width;
            PanelGridPath.Height = this.Height;

            var gD = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
            // EllipseGeometry takes a centre and two radii: X 100, Y 50, width 30 and height 20
            // give a hole spanning x 70 to 130 and y 30 to 70.
            var gD1 = new EllipseGeometry(new Point(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd), PunchHoleWidth3Rd, PunchHoleHeight3Rd);

            // Exclude removes the ellipse from the full rectangle, leaving the elliptical area
            // undarkened.
            var result = Geometry.Combine(gD, gD1, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = result;

            PanelAVProtection3.Children.Add(PanelGridPath);
            // Reversal makes the overlay path the first child and the outline host the second,
            // with the XAML children after them in reverse order. With equal ZIndex, later
            // children draw on top, so the text, link and arrows stay visible above the dark
            // layer.
            var reverseChildren = new System.Collections.Generic.List<UIElement>();

            // Fill the list
            foreach (UIElement element in PanelAVProtection3.Children)
            {
                reverseChildren.Add(element);
            }

            // Revert the collection items order
            reverseChildren.Reverse();

            // Clear and fill-in the original collection
            PanelAVProtection3.Children.Clear();

            // The clear above is needed because an element still in the collection cannot be added
            // a second time.
            foreach (var element in reverseChildren)
            {
                PanelAVProtection3.Children.Add(element);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// The forward arrow raises NextClicked with 1, and the back arrow raises BackClicked with
        /// -1.
        /// </summary>
        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackClicked?.Invoke(-1);
        }

        public delegate void Next(int step);
        public delegate void Back(int step);
        public event Next NextClicked;
        public event Back BackClicked;

        /// <summary>
        /// Draws the dashed ellipse from the same centre and radii as the hole, so the outline sits
        /// on the cut-out edge.
        /// </summary>
        DrawingVisual CreateDrawingVisualDonutHole()
        {
            var drawingVisual = new DrawingVisual();

            DrawingContext drawingContext = drawingVisual.RenderOpen();

            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF)), 1.5);
            borderPen.DashStyle = DashStyles.Dash;

            var mGeometryGroup = new GeometryGroup();
            
            var mEllipseGeometry = new EllipseGeometry(new Point(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd), PunchHoleWidth3Rd, PunchHoleHeight3Rd);
            // With only one child geometry, the fill rule has no visible effect.
            mGeometryGroup.FillRule = FillRule.Nonzero;
            mGeometryGroup.Children.Add(mEllipseGeometry);

            // The transparent fill keeps the hole's content visible; only the white 1.5-wide
            // dashed border shows.
            drawingContext.DrawGeometry(Brushes.Transparent, borderPen, mGeometryGroup);
            // Nothing is committed to the visual until the context is closed, so Close precedes
            // the return.
            drawingContext.Close();

            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        public delegate void HidePanel();

        public event HidePanel HideClicked;

        /// <summary>
        /// Passes this control as the argument, so the handler receives the step that raised the
        /// support request.
        /// </summary>
        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            SupportClicked?.Invoke(this);
        }

        public delegate void Support(UserControl userControl);

        public event Support SupportClicked;
        #endregion

        /// <summary>
        /// ISwitchable member; this step ignores the forwarded state.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// The clicked dot's Tag is converted to an int and raised through BackClicked, so a tag of
        /// 1 gives BackClicked(1).
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            if (image?.Tag != null)
            {
                var tagObj = image.Tag;
                int i = 0;

                try
                {
                    // A tag that cannot be converted throws; the exception is swallowed and i
                    // stays 0, so BackClicked(0) is still raised.
                    i = Convert.ToInt32(tagObj);
                }
                catch (Exception)
                {
                }
                BackClicked?.Invoke(i);
            }
        }
    }
}

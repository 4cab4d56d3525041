/*
 * Shows a guide step that darkens its panel except for an elliptical hole, rings that hole with a
 * dashed white outline and shows localized support text beside it. The constructor reads the four
 * static punch-hole values once and draws the ring into a hosted visual. It then builds the
 * cut-out overlay path and reverses the panel's children so the overlay lies beneath the ring. The
 * mouse handlers only raise events, so navigation and hiding are left to subscribers.
 */
using OpacityWindowWpf.Translation;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;

namespace OpacityWindowWpf
{
    public partial class GuideSettings4ThSupport : UserControl, ISwitchable
    {
        public delegate void Next(int step);

        public delegate void Back(int step);

        public delegate void HidePanel();

        public delegate void Support(UserControl userControl);

        public event Next NextClicked;

        public event Back BackClicked;

        public event HidePanel HideClicked;

        public event Support SupportClicked;

        /// <summary>
        /// The overlay's geometry is fixed here at construction, so later changes to the static
        /// punch-hole values do not reshape it.
        /// </summary>
        private readonly Path PanelGridPath;
        /// <summary>
        /// These values are shared by every instance of this class and read only in the
        /// constructor, so they must be set before creating it. X and Y are the hole's center and
        /// Width and Height are its radii: X=100, Y=50, Width=40, Height=20 spans x 60 to 140 and y
        /// 30 to 70. When all are zero the overlay covers everything.
        /// </summary>
        public static int PunchHoleLocationX = 0;
        public static int PunchHoleLocationY = 0;
        public static int PunchHoleWidth = 0;
        public static int PunchHoleHeight = 0;

        public GuideSettings4ThSupport()
        {
            InitializeComponent();

            this.TextBlockText.Text = Strings.UserGuide_SetScreenContent_For_more_information_and_instructions_in_our_Support_Center__;
            this.TextBlockNext.Text = Strings.ScreenTracking_MoveNext_Finish;
            this.TextBlockBack.Text = Strings.TxtGoBack;
            this.TextBlockClickHere.Text = Strings.UserGuide_SetScreenContent_click_here_;
            this.TextBlockText1.Text = Strings.EachScreenWillHaveThisHelpIconWithAdditionalInformation;

            // The chained assignment gives all four text blocks one shared brush instance.
            this.TextBlockText1.Foreground = this.TextBlockText.Foreground = this.TextBlockBack.Foreground = this.TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // make text visible
            this.TextBlockClickHere.Foreground = new SolidColorBrush(Skin.TextColorStress);

            // The ring is added before the overlay; the reversal below then draws it above the
            // overlay.
            var visual = CreateDrawingVisualRectangle();
            var visualHost = new VisualHost();
            visualHost.Visual = visual;

            PanelDocumentsVaultSupport.Children.Add(visualHost);

            Name = "SupportSettings4Th";

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridVaultDocSupport";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            PanelGridPath.Stretch = Stretch.Fill;
            // These are the sizes the control has right after InitializeComponent. The cover
            // rectangle uses the same sizes, so while the hole lies inside it, Stretch.Fill leaves
            // the cut-out under the ring.
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;
            var rectCover = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var excludeGeometry = new EllipseGeometry(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            // Exclude subtracts the ellipse from the rectangle, so the black fill darkens
            // everything except the hole.
            var combineGeometry = Geometry.Combine(rectCover, excludeGeometry, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = combineGeometry;

            PanelDocumentsVaultSupport.Children.Add(PanelGridPath);
            // The children are copied out so they can be re-added after Clear.
            var childrenList = new List<UIElement>();
            foreach (UIElement element in PanelDocumentsVaultSupport.Children)
            {
                childrenList.Add(element);
            }
            // The reversal also covers any children from markup: [markup children, ring, overlay]
            // becomes [overlay, ring, markup children reversed]. With equal ZIndex, later children
            // draw on top, so the ring and markup content sit over the overlay.
            childrenList.Reverse();
            PanelDocumentsVaultSupport.Children.Clear();
            foreach (var user in childrenList)
                PanelDocumentsVaultSupport.Children.Add(user);
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Next clicked - next step hint
            NextClicked?.Invoke(1);
        }

        /// <summary>
        /// BackClicked carries -1 here but carries a Tag-derived step from ImageDot_MouseDown.
        /// </summary>
        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // back clicked - previous step hint
            BackClicked?.Invoke((-1));
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            // Close commits what was drawn into the DrawingVisual before it is hosted.
            var drawingContext = drawingVisual.RenderOpen();
            // The pen is white, so the dashed ring shows against the dark
            // overlay.
            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);
            borderPen.DashStyle = DashStyles.Dash;
            // This is the same ellipse as the overlay's hole, so the dashed outline traces its
            // edge, and the transparent fill keeps the hole see-through.
            var outline = new GeometryGroup();
            var circle = new EllipseGeometry(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), PunchHoleWidth, PunchHoleHeight);
            outline.FillRule = FillRule.Nonzero;
            outline.Children.Add(circle);
            drawingContext.DrawGeometry(Brushes.Transparent, borderPen, outline);
            drawingContext.Close();
            return drawingVisual;
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        private void OnSupportClicked(object sender, MouseButtonEventArgs e)
        {
            // Subscribers receive this control itself.
            SupportClicked?.Invoke(this);
        }

        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (Image)sender;
            // Dots without a Tag raise nothing.
            if (image?.Tag != null)
            {
                var tag = image.Tag;
                int thisStep = 0;
                try
                {
                    // A Tag of "3" gives 3. A Tag that cannot be converted is swallowed, leaving
                    // 0, and 0 is still sent.
                    thisStep = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }

                // A dot's step is always sent through BackClicked, whatever its value.
                BackClicked?.Invoke(thisStep);
            }
        }
    }
}

/*
 * Builds a guide overlay for a dark web scan step: a semi-transparent black sheet with two
 * rectangular holes cut where the static PunchHole fields place them, each hole traced by a dashed
 * white outline, plus localized instructions. The constructor reads the static fields only once,
 * so they must be assigned before the control is created, and later changes do not move the holes.
 * Clicks on the arrow, close and dot images become NextClicked, HideClicked and BackClicked
 * events, which the host handles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideDarkWeb.xaml
    /// </summary>
    public partial class GuideDarkWeb : UserControl, ISwitchable
    {
        /// <summary>
        /// Position and size of the first hole, in the control's own coordinates; both the dimming
        /// geometry and the dashed outline read these.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        /// <summary>
        /// Second hole, read the same way; with zero width and height it cuts nothing from the
        /// sheet.
        /// </summary>
        public static int PunchHoleLocationX2Nd;
        public static int PunchHoleLocationY2Nd;
        public static int PunchHoleWidth2Nd;
        public static int PunchHoleHeight2Nd;

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        private readonly Path PanelGridPath;
        private int _radius;

        public GuideDarkWeb()
        {
            InitializeComponent();

            // Clears any inlines from the markup so the two localized paragraphs, separated by a
            // blank line made of the two newline runs, are the only text.
            TextBlockText.Inlines.Clear();
            TextBlockText.Inlines.Add(new Run(Strings.EnterAnEmailAddressAndClickSearchToSeeIfYourEmailAddressHasBeenPartOfADataBreachAndExposedOnTheDarkWeb));
            TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            TextBlockText.Inlines.Add(new Run(Strings.ToScanTheDarkWebForAnyOfYourPasswordsEnterThePasswordAndClickThePasswordOptionThenClickSearch));
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);
            _radius = 12;
            // The outline visual is added before the dimming Path; the reversal at the end of the
            // constructor relies on this order.
            var visu = CreateDrawingVisualRectangle();
            PanelDarkWeb.Children.Add(new VisualHost { Visual = visu });

            PanelGridPath = new Path
            {
                Name = "GridWeb",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0d),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // The outer rectangle starts at 0,0 and spans Width by Height, so as long as the holes
            // lie inside it, Stretch.Fill maps the geometry onto the Path without rescaling and
            // the holes stay aligned with their outlines.
            var gSource = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var gRect = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            
            // Create the combine geometry.
            var combined = Geometry.Combine(gSource, gRect, GeometryCombineMode.Exclude, null);
            
            // The second hole is wrapped in a group and excluded from the already cut sheet,
            // giving the full rectangle minus both holes, even where they overlap.
            var g = new GeometryGroup();
            var gRect2 = new RectangleGeometry(new Rect(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd, PunchHoleWidth2Nd, PunchHoleHeight2Nd));
            g.FillRule = FillRule.Nonzero;
            g.Children.Add(gRect2);

            var withSecondHole = Geometry.Combine(combined, g, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = withSecondHole;

            PanelDarkWeb.Children.Add(PanelGridPath);

            // Children are copied out and re-added in reverse: markup children, outline, Path
            // becomes Path, outline, markup children. Panels paint later children over earlier
            // ones unless ZIndex says otherwise, so the dark sheet ends up at the bottom and
            // everything else draws over it.
            var items = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement child in PanelDarkWeb.Children)
            {
                items.Add(child);
            }
            items.Reverse();
            PanelDarkWeb.Children.Clear();
            foreach (UIElement child in items)
            {
                PanelDarkWeb.Children.Add(child);
            }
        }

        /// <summary>
        /// Always asks for a one-step move forward.
        /// </summary>
        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// Strokes both hole rectangles with one dashed white pen, 1.5 wide, and a transparent
        /// fill, so only their borders show over the dimmed area.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);
            pen.DashStyle = DashStyles.Dash;
            
            var gBig = new GeometryGroup();
            var bigCircle = new RectangleGeometry(new Rect(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY),
                new System.Windows.Size(PunchHoleWidth, PunchHoleHeight)), 0, 0);
            var recIconLocation = new RectangleGeometry(new Rect(new System.Windows.Point(PunchHoleLocationX2Nd, PunchHoleLocationY2Nd),
                new System.Windows.Size(PunchHoleWidth2Nd, PunchHoleHeight2Nd)), 0,0);
            gBig.FillRule = FillRule.Nonzero;
            gBig.Children.Add(bigCircle);
            gBig.Children.Add(recIconLocation);

            // Draw the rectangles.
            drawingContext.DrawGeometry(Brushes.Transparent, pen, gBig);

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// ISwitchable member; any state passed in is ignored.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// The dot's Tag is converted to an int and sent as the BackClicked step, e.g. Tag "2"
        /// gives 2. A Tag that cannot be converted, such as "x", throws inside Convert and leaves
        /// step at 0, so the event still fires with 0. A null Tag raises nothing.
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

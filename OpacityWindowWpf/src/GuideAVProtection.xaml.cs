/*
 * Builds one step of an on-screen guide: a black, partly opaque overlay covering the whole
 * control, with a rectangular hole cut out, and a white dashed outline around that hole, shown
 * under localized instruction text. The overlay and the outline both read the static hole fields,
 * and only in the constructor, so those fields must be set before the control is created. Clicks
 * on the arrow, close and dot images raise NextClicked, BackClicked or HideClicked with a step
 * value for subscribers to act on.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;


namespace OpacityWindowWpf
{
    public partial class GuideAVProtection : UserControl, ISwitchable
    {
        #region PanelGrid Path variables
        Path PanelGridPath;

        #endregion

        #region PanelGrid X,Y,Width,Height variables
        /// <summary>
        /// Hole rectangle in the control's own coordinates, as a top-left corner plus a size. The
        /// fields are static, so every instance created afterwards uses the last values set; all
        /// zeros leave no hole and a zero-size outline.
        /// </summary>
        public static int PunchLocationX = 0;
        public static int PunchLocationY = 0;
        public static int PunchWidth = 0;
        public static int PunchHeight = 0;

        #endregion

        #region .ctor
        public GuideAVProtection()
        {
            InitializeComponent();

            // Clears any inlines from XAML so the two localized sentences are the only content,
            // split onto two lines by the newline run between them.
            TextBlockText.Inlines.Clear();
            TextBlockText.Inlines.Add(new Run(Strings.ClickTheSTARTButtonToInitiateTheScanProcess));
            TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            TextBlockText.Inlines.Add(new Run(Strings.YouCanSelectAQuickScanDeepScanOrCustomScan));
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            // The chained assignment gives both text blocks one shared brush built from the skin's
            // text color.
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // Create the DrawingVisual with some graphics
            var visual = CreateDrawingVisualRectangle();

            // Add the DrawingVisual to the VisualHost instance 
            // and add the host to the main Canvas
            PanelAVProtection.Children.Add(new VisualHost { Visual = visual });

            PanelGridPath = new Path();
            PanelGridPath.Name = "GridAv";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            // Skin.Opacity sets how much of the content under the dark area still shows through.
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            // Stretch.Fill maps the geometry's bounds onto Width by Height. The outer rectangle
            // starts at 0,0 with that same size, so the scale stays 1:1 and the hole lines up with
            // the dashed outline while the outer rectangle remains the bounds.
            PanelGridPath.Stretch = Stretch.Fill;
            // Width and Height are read just after InitializeComponent, so they hold whatever size
            // the XAML gave the control.
            PanelGridPath.Width = this.Width;
            PanelGridPath.Height = this.Height;

            var gD = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
            var gD1 = new RectangleGeometry(new Rect(PunchLocationX, PunchLocationY, PunchWidth, PunchHeight));

            // Exclude subtracts the hole from the full rectangle: with X 10, Y 20, width 100 and
            // height 40, everything is darkened except x 10 to 110 and y 20 to 60.
            var result = Geometry.Combine(gD, gD1, GeometryCombineMode.Exclude, null);
            PanelGridPath.Data = result;

            PanelAVProtection.Children.Add(PanelGridPath);
            // Reversing puts the overlay path first and the outline host second, followed by the
            // XAML children in reverse order. With equal ZIndex a panel draws later children on
            // top, so the text and buttons end up drawn over the dark layer and the outline.
            var reverseChildren = new System.Collections.Generic.List<UIElement>();

            // Fill the list
            foreach (UIElement element in PanelAVProtection.Children)
            {
                reverseChildren.Add(element);
            }

            // Revert the collection items order
            reverseChildren.Reverse();

            // Clear and fill-in the original collection
            PanelAVProtection.Children.Clear();

            // The children were cleared first because a UIElement can have only one visual parent,
            // and adding one that is already in the collection throws.
            foreach (var element in reverseChildren)
            {
                PanelAVProtection.Children.Add(element);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// The forward arrow raises NextClicked with a step of 1, and the back arrow below raises
        /// BackClicked with -1.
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

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        public delegate void HidePanel();

        public event HidePanel HideClicked;
        #endregion

        /// <summary>
        /// Uses the same static hole fields as the overlay, so the outline sits exactly on the
        /// cut-out.
        /// </summary>
        DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            // Drawing commands reach the visual only when the context is closed, so Close has to
            // run before the visual is returned.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF)), 1.5);
            borderPen.DashStyle = DashStyles.Dash;

            var rect = new Rect(new Point(PunchLocationX, PunchLocationY), new Size(PunchWidth, PunchHeight));

            // The transparent fill leaves the hole's content visible, and only the 1.5-wide white
            // dashed border is drawn.
            drawingContext.DrawRectangle(Brushes.Transparent, borderPen, rect);
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// ISwitchable member; the passed state is ignored because this step keeps none.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// A dot tagged 2 raises BackClicked(2); the tag value is passed on unchanged.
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
                    // A tag that cannot be converted, such as non-numeric text, throws here. The
                    // exception is swallowed and i stays 0, so BackClicked(0) is still raised.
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

/*
 * Builds one step of an on-screen guide: a translucent black layer over the panel with a
 * rectangular hole at the spot copied from GuideMain, and a dashed white outline around that hole.
 * The constructor builds all of this once. After that, the mouse handlers only forward clicks on
 * the next arrow, the close image and the step dots to whoever subscribed to the events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideDocuments.xaml
    /// </summary>
    public partial class GuideDocuments : UserControl, ISwitchable
    {
        private readonly System.Windows.Shapes.Path PanelGridPath;

        /// <summary>
        /// Here X and Y are the hole's top-left corner, and Width and Height are its size. The
        /// cut-out and the outline both use these same four values.
        /// </summary>
        public static int PunchHoleLocationX = (GuideMain.PunchHoleLocationX);
        public static int PunchHoleLocationY = (GuideMain.PunchHoleLocationY);
        public static int PunchHoleWidth = (GuideMain.PunchHoleWidth);
        public static int PunchHoleHeight = (GuideMain.PunchHoleHeight);

        public GuideDocuments()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.ClickHereToInitiateTheDocumentScan;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

            // The chained assignment gives both text blocks one shared brush instance.
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);


            // Add opacity layer
            var drawingVisual = CreateDrawingVisualRectangle();
            PanelDocuments.Children.Add(new VisualHost{Visual = drawingVisual});

            //Create Opacity Mask for Panel           

            PanelGridPath = new System.Windows.Shapes.Path
            {
                Name = "GridDocuments",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // Subtracting the hole from a rectangle the size of the control leaves a frame shape,
            // which darkens everything except the hole. The outer rectangle starts at 0,0 and
            // matches the Path's size, so Stretch.Fill does not rescale the hole's coordinates.
            var rectGeometry = new RectangleGeometry(new Rect(0, 0, Width, Height));
            // Create a RectangleGeometry. 
            var myCombinedGeometry = new RectangleGeometry(new Rect { X = PunchHoleLocationX, Y = PunchHoleLocationY, Width = PunchHoleWidth, Height = PunchHoleHeight });
            var combineGeometry = System.Windows.Media.Geometry.Combine(rectGeometry, myCombinedGeometry, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combineGeometry;

            PanelDocuments.Children.Add(PanelGridPath);
            // Reversing the children moves the mask and outline, which were added last, to the
            // front of the collection, so they render beneath the XAML content. For example,
            // [text, arrow, outline, mask] becomes [mask, outline, arrow, text].
            var tmpList = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement uiElem in PanelDocuments.Children)
                tmpList.Add(uiElem);

            tmpList.Reverse();

            PanelDocuments.Children.Clear();
            foreach (UIElement uiElem in tmpList)
                PanelDocuments.Children.Add(uiElem);
        }

        public delegate void Next(int step);

        public event Next NextClicked;

        public delegate void Back(int step);

        public event Back BackClicked;

        public delegate void HidePanel();

        public event HidePanel HideClicked;

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Always passes 1. The step dots report their index through BackClicked instead.
            NextClicked?.Invoke(1);

        }
        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// Draws the outline at the hole's exact rectangle with a transparent fill, so the hole
        /// stays see-through. The context must be closed before the visual renders.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();

            var myPen = new Pen(
            new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)), 1.5);

            myPen.DashStyle = DashStyles.Dash;

            var myRect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight));
            drawingContext.DrawRectangle(Brushes.Transparent, myPen, myRect);

            drawingContext.Close();

            return drawingVisual;
        }

        #region ISwitchable Members

        public void ForwardedObjectState(object state)
        {
        }

        #endregion

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The direct cast means this handler must be wired only to Image elements. A null Tag
            // raises nothing. A Tag of "2" raises BackClicked(2), and an unreadable Tag such as
            // "abc" leaves ind at 0, so BackClicked(0) is raised.
            var img = (Image)sender;
            if (img?.Tag == null) return;
            var tag = img.Tag;
            var ind = 0;
            try
            {
                ind = Convert.ToInt32(tag);
            }
            catch (Exception)
            {
                // ignored
            }
            BackClicked?.Invoke(ind);
        }
    }
}

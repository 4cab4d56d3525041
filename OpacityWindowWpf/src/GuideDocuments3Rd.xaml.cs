/*
 * Shows a documents guide step: a semi-transparent black sheet with one rectangular hole placed by
 * the static PunchHole fields, a dashed white frame around the hole, and localized text with Next
 * and Back labels. The constructor reads those fields only once, so they must be set before
 * construction, and later changes have no effect on this instance. Arrow, close and dot clicks are
 * raised as NextClicked, BackClicked and HideClicked for the host to act on.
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
    /// Interaction logic for GuideDocuments3Rd.xaml
    /// </summary>
    public partial class GuideDocuments3Rd : UserControl, ISwitchable
    {
        /// <summary>
        /// Hole position and size in the control's coordinates, used by both the dimming Path and
        /// the dashed frame.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        private readonly Path PanelGridPath;

        public GuideDocuments3Rd()
        {
            InitializeComponent();

            TextBlockText.Text = Strings.UserGuide_SetScreenContent_DoubleClickOnADocumentToShowItsLocationSelectTheCheckboxToAllowYouToMoveItToTheVaultOrIgnoreIt;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);
            // Added before the Path on purpose; after the reversal below the frame paints over the
            // sheet.
            var visu = CreateDrawingVisualRectangle();
            PanelDocuments2Nd.Children.Add(new VisualHost { Visual = visu });

            PanelGridPath = new Path
            {
                Name = "GridLogins2",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0d),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            // Matching the Path's own size from 0,0 means Stretch.Fill leaves the geometry
            // unscaled while the hole lies inside it, keeping the hole under its frame.
            var gSource = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var gRect = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            
            // Create the combine geometry.
            var combined = Geometry.Combine(gSource, gRect, GeometryCombineMode.Exclude, null);
            
            // The sheet is the whole rectangle minus the hole, leaving the area beneath the hole
            // undimmed.
            PanelGridPath.Data = combined;

            PanelDocuments2Nd.Children.Add(PanelGridPath);

            // Re-adding the children in reverse puts the Path first and markup children last; with
            // no ZIndex overriding it, later children paint on top, so text and buttons stay above
            // the dark sheet.
            var items = new System.Collections.Generic.List<UIElement>();
            foreach (UIElement child in PanelDocuments2Nd.Children)
            {
                items.Add(child);
            }
            items.Reverse();
            PanelDocuments2Nd.Children.Clear();
            foreach (UIElement child in items)
            {
                PanelDocuments2Nd.Children.Add(child);
            }
        }

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Uses -1 here, while dot clicks send their Tag number through the same event.
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        /// <summary>
        /// One dashed white rectangle, 1.5 wide, with transparent fill, drawn at exactly the hole's
        /// bounds.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5d);
            pen.DashStyle = DashStyles.Dash;

            var rect = new Rect(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), new System.Windows.Size(PunchHoleWidth, PunchHoleHeight));

            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);

            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// ISwitchable member; nothing is done with the state.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// The Tag becomes the step, e.g. "3" gives 3; an unconvertible Tag leaves 0 and still
        /// raises BackClicked, and a null Tag raises nothing.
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

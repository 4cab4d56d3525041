/*
 * Builds one step of an on-screen guide: localized instructions and Next/Back labels, plus a
 * dimmed full-size overlay with a rectangular hole that leaves one region of the screen undimmed.
 * The hole's position and size come from the static PunchHole fields, which the constructor reads
 * once. A dashed white frame is drawn around the hole. Clicks on the arrows, the close image and
 * the step dots are turned into the NextClicked, BackClicked and HideClicked events, which the
 * hosting code handles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    public partial class GuideDocuments2Nd : ISwitchable
    {
        /// <summary>
        /// Handlers receive -1 from the left arrow, or the number stored in a clicked dot's Tag.
        /// </summary>
        public delegate void Back(int step);

        public delegate void HidePanel();

        public delegate void Next(int step);


        /// <summary>
        /// Position and size of the hole in control coordinates. They are read only in the
        /// constructor, so set them before creating the instance. If all four are zero the hole is
        /// empty and the overlay covers everything.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        private readonly System.Windows.Shapes.Path PanelGridPath;


        public GuideDocuments2Nd()
        {
            InitializeComponent();

            TextBlockText.Inlines.Clear();
            TextBlockText.Inlines.Add(
                new Run(Strings.ReviewTheListOfDocumentsFound));
            TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            TextBlockText.Inlines.Add(
                new Run(Strings
                    .DoubleClickOnAnItemToViewItOrSelectTheCheckboxToDeleteThePasswordOrMoveItToTheVault));

            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
            TextBlockBack.Text = Strings.TxtGoBack;

            // The chained assignment gives all three text blocks one shared brush.
            TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);

            // The dashed frame uses the same rectangle as the hole, so the frame outlines the
            // undimmed area.
            var c = CreateDrawingVisualRectangle();
            var drawingVisual = new VisualHost {Visual = c};
            PanelDocuments2Nd.Children.Add(drawingVisual);



            PanelGridPath = new System.Windows.Shapes.Path();
            PanelGridPath.Name = "GridLogins2";
            PanelGridPath.Stroke = Brushes.Black;
            PanelGridPath.Fill = Brushes.Black;
            PanelGridPath.Opacity = Skin.Opacity;
            PanelGridPath.Margin = new Thickness(0);
            // With Stretch.Fill and the control's own Width and Height, the path's geometry maps
            // onto the control without scaling.
            PanelGridPath.Stretch = Stretch.Fill;
            PanelGridPath.Width = Width;
            PanelGridPath.Height = Height;
            
            var fullRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));

            var punchHole =
                new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth,
                    PunchHoleHeight));

            // Exclude removes the hole from the full rectangle. For example, on 800x600 with a
            // hole at (100,50) of size 200x40, everything is dimmed except x 100–300, y 50–90.
            var combined = Geometry.Combine(fullRectangle, punchHole, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = combined;

            PanelDocuments2Nd.Children.Add(PanelGridPath);



            // Reversing the child order moves the frame and overlay added here to the front of the
            // collection. Later panel children draw on top, so elements already in the panel
            // render above the overlay instead of being dimmed by it.
            var listitems = new System.Collections.Generic.List<UIElement>();

            foreach (UIElement uie in PanelDocuments2Nd.Children)
            {
                listitems.Add(uie);
            }

            listitems.Reverse();

            PanelDocuments2Nd.Children.Clear();

            foreach (UIElement uie in listitems)
            {
                PanelDocuments2Nd.Children.Add(uie);
            }
        }


        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (NextClicked != null)
                NextClicked(1);
        }


        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (BackClicked != null)
                BackClicked(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (HideClicked != null)
                HideClicked.Invoke();
        }

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;


        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            // The context must be closed before the visual holds any content, which happens just
            // before returning.
            var drawingContext = drawingVisual.RenderOpen();

            var borderPen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5);

            borderPen.DashStyle = DashStyles.Dash;


            var rect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY),
                new Size(PunchHoleWidth, PunchHoleHeight));
            drawingContext.DrawRectangle(Brushes.Transparent, borderPen, rect);


            drawingContext.Close();
            return drawingVisual;
        }


        public void ForwardedObjectState(object state)
        {
        }


        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var btn = (Image) sender;

            if (btn != null && btn.Tag != null)
            {
                var tag = btn.Tag;
                var iStep = 0;

                try
                {
                    // If the Tag cannot be converted, iStep keeps 0, and 0 is still sent as the
                    // step.
                    iStep = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }


                // Dot clicks go through BackClicked, the same event the left arrow raises with -1.
                if (BackClicked != null)
                    BackClicked(iStep);
            }
        }
    }
}

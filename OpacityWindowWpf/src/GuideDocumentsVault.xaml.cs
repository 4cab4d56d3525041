/*
 * Builds a guide step that shades the control with a semi-transparent black sheet, cuts a
 * rectangular hole in it and draws a white dashed frame around that hole, with translated text and
 * a Next label on top. The hole's top-left corner and size come from the four static PunchHole
 * fields. The constructor reads them once, so callers set them before creating the control. Clicks
 * on the arrows, dots and close image are raised as events for the host to change step or hide the
 * guide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OpacityWindowWpf
{
    public partial class GuideDocumentsVault : UserControl, ISwitchable
    {
        #region delegates

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();

        #endregion

        #region events

        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        #endregion

        #region variables

        /// <summary>
        /// Dark overlay whose geometry is fixed at construction and does not follow later size or
        /// PunchHole changes.
        /// </summary>
        private readonly Path PanelGridPath;
        /// <summary>
        /// Static and shared by all instances: X and Y are the hole's top-left corner and Width and
        /// Height its size. For example, 40, 60, 200, 100 gives a hole from x 40 to 240 and y 60 to
        /// 160.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        #endregion

        #region constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public GuideDocumentsVault()
        {
            InitializeComponent();
            TextBlockText.Text = Translation.Strings.ManageYourVaultFromHereWhereYouCanAddOrMoveDocumentsDefineCategoriesAndMore;
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;

            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // Added before the overlay so that, once the children are reversed, the frame sits
            // above the dark sheet.
            DrawingVisual visual1 = CreateDrawingVisualRectangle();
            PanelVault.Children.Add(new VisualHost { Visual = visual1 });

            PanelGridPath = new Path
            {
                Name = "GridVaultDoc",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0),
                Stretch = Stretch.Fill,
                Width = Width,
                Height = Height
            };

            var screenRectangle = new RectangleGeometry(new Rect(0, 0, Width, Height));
            var punchHole = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            // Subtracting the rectangle leaves the hole transparent, so the area it covers stays
            // unshaded.
            var completeGeometry = Geometry.Combine(screenRectangle, punchHole, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = completeGeometry;
            PanelVault.Children.Add(PanelGridPath);


            // reverse z order for correct layering
            var children = new List<UIElement>();
            // Reversing makes the overlay the bottom-most child and the frame the next, with the
            // markup's controls above them in reversed mutual order.
            foreach (UIElement child in PanelVault.Children)
            {
                children.Add(child);
            }
            children.Reverse();
            PanelVault.Children.Clear();
            foreach (UIElement child in children)
            {
                PanelVault.Children.Add(child);
            }
        }

        #endregion

        #region event handling

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // -1 is a relative step back, whereas the dot handler sends an absolute index.
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideClicked?.Invoke();
        }

        #endregion

        #region private methods

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            var drawingVisual = new DrawingVisual();

            var drawingContext = drawingVisual.RenderOpen();
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 2.0) {DashStyle = DashStyles.Dash};
            // Uses the same rectangle as the hole, so the 2.0-wide dashed frame lies on its
            // border.
            var rect = new System.Windows.Rect(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), new System.Windows.Size(PunchHoleWidth, PunchHoleHeight));

            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);
            // The drawing exists on the visual only after the context is closed.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Ignores the state it is given.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A non-Image sender makes this cast throw; a null sender is skipped by the check
            // below.
            var img = (Image)sender;
            if (img?.Tag != null)
            {
                var tag = img.Tag;
                var index = 0;
                try
                {
                    // Non-numeric or unconvertible tags are swallowed and index stays 0, so
                    // BackClicked then receives 0.
                    index = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }
                BackClicked?.Invoke(index);
            }
        }

        #endregion
    }

}

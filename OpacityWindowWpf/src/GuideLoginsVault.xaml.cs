/*
 * Builds a guide step with two translated lines of text over a semi-transparent black sheet that
 * has a rectangular hole and a white dashed frame around it. The four static PunchHole fields give
 * the hole's top-left corner and size and are read once by the constructor. A help arrow shifts
 * left for two language codes. BackClicked is raised only by the dot handler, carrying the dot's
 * tag index, while the right arrow and close image raise NextClicked and HideClicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OpacityWindowWpf
{
    public partial class GuideLoginsVault : UserControl, ISwitchable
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

        private readonly Path PanelGridPath;
        /// <summary>
        /// Shared by all instances. For example, 10, 20, 300, 80 gives a hole from x 10 to 310 and
        /// y 20 to 100.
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
        public GuideLoginsVault()
        {
            InitializeComponent();
            // Cleared so the markup's text is replaced by the runs below rather than added to.
            TextBlockText.Inlines.Clear();
            TextBlockText.Inlines.Add(new Run(Translation.Strings.HereYouCanAddEditOrDeletePasswordsFromTheVault){Foreground = new SolidColorBrush(Skin.TextColor)});
            // The newline run puts the two sentences on separate lines.
            TextBlockText.Inlines.Add(new Run(Environment.NewLine));
            TextBlockText.Inlines.Add(new Run(Translation.Strings.YouCanAlsoExportOrImportAPasswordDatabase) { Foreground = new SolidColorBrush(Skin.TextColor) }); 
            TextBlockNext.Text = Translation.Strings.ScreenTracking_ScreenTracking_Next;

            // The two text runs already carry their own foreground, so this brush reaches only
            // inlines without one, such as the newline run.
            TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // For these two codes the left margin drops by 20, e.g. from 100 to 80, while the
            // other margins stay the same.
            if (GuideMainMenu.Lang == "fr" || GuideMainMenu.Lang == "es") // arrow needs to move little
            {
                ImageHelpArrow.Margin = new Thickness(ImageHelpArrow.Margin.Left - 20, ImageHelpArrow.Margin.Top, ImageHelpArrow.Margin.Right, ImageHelpArrow.Margin.Bottom);
            }
            
            // Added before the overlay; the reversal below lifts it above the sheet.
            DrawingVisual visual1 = CreateDrawingVisualRectangle();
            PanelLogins.Children.Add(new VisualHost { Visual = visual1 });

            PanelGridPath = new Path
            {
                Name = "GridVault",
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
            // Excluding the hole leaves it transparent in the dark sheet.
            var completeGeometry = Geometry.Combine(screenRectangle, punchHole, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = completeGeometry;
            PanelLogins.Children.Add(PanelGridPath);


            // reverse z order for correct layering
            var children = new List<UIElement>();
            // The reversal puts the overlay lowest, the frame above it, and the markup's controls
            // on top in reversed mutual order.
            foreach (UIElement child in PanelLogins.Children)
            {
                children.Add(child);
            }
            children.Reverse();
            PanelLogins.Children.Clear();
            foreach (UIElement child in children)
            {
                PanelLogins.Children.Add(child);
            }
        }

        #endregion

        #region event handling

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Relative step of +1; nothing happens without a subscriber.
            NextClicked?.Invoke(1);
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
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 2.0) { DashStyle = DashStyles.Dash };
            // Same rectangle as the hole, so the dashed frame traces its border.
            var rect = new System.Windows.Rect(new System.Windows.Point(PunchHoleLocationX, PunchHoleLocationY), new System.Windows.Size(PunchHoleWidth, PunchHoleHeight));

            drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);
            // Closing commits the drawing to the visual.
            drawingContext.Close();

            return drawingVisual;
        }

        /// <summary>
        /// Ignores any state passed in.
        /// </summary>
        public void ForwardedObjectState(object state)
        {
        }

        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (Image)sender;
            if (img?.Tag != null)
            {
                var tag = img.Tag;
                var index = 0;
                try
                {
                    // A tag that cannot be converted is swallowed, and index stays 0.
                    index = Convert.ToInt32(tag);
                }
                catch (Exception)
                {
                }
                // Sends the dot's absolute index, not a relative step.
                BackClicked?.Invoke(index);
            }
        }

        #endregion
    }

}

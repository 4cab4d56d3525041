/*
 * Shows a guide step that dims the panel with a semi-opaque black layer, cuts a rectangular hole
 * in it and outlines the hole with a dashed white rectangle, with localized texts and skin colors
 * on the XAML text blocks. The hole comes from four static fields read once in the constructor, so
 * they must be set before the control is created. Arrow, close and dot clicks become events the
 * host uses to change steps or hide the guide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideProfile.xaml
    /// </summary>
    public partial class GuideProfile : ISwitchable
    {

        #region Public Delegates

        public delegate void Next(int step);
        public delegate void Back(int step);
        public delegate void HidePanel();

        #endregion // Public Delegates




        #region Public Events

        /// <summary>
        /// NextClicked always gets +1. BackClicked gets -1 from the left arrow or an absolute step
        /// taken from a dot's Tag.
        /// </summary>
        public event Next NextClicked;
        public event Back BackClicked;
        public event HidePanel HideClicked;

        #endregion // Public Events






        #region Private Properties

        private System.Windows.Shapes.Path PanelGridPath;

        #endregion // Private Properties








        #region Public Properties

        /// <summary>
        /// These are shared by every instance. Here X and Y are the hole's top-left corner and
        /// Width and Height are its size, not a centre and radii. With 100, 50, 30, 20 the hole
        /// covers x 100 to 130 and y 50 to 70.
        /// </summary>
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;

        #endregion // Public Properties







        #region Constructor

        public GuideProfile()
        {
            InitializeComponent();

            // Set the texts
            TextBlockText.Text = Strings.ReviewTheProfilesFound + 
                                 Strings.ClickOnAProfileToShowMoreInformationOrToDeleteIt;
            TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

            // Set Text color by Skin
            TextBlockText.Foreground = 
            TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

            // Create your visuals
            DrawingVisual myDrawingVisual = CreateDrawingVisualRectangle();

            // Add the VisualCollection to the Children collection of the Grid.
            PanelProfile.Children.Add(new VisualHost { Visual = myDrawingVisual });



            #region Path for the punch hole

            PanelGridPath = new System.Windows.Shapes.Path
            {
                Name = "GridProfile",
                Stroke = Brushes.Black,
                Fill = Brushes.Black,
                Opacity = Skin.Opacity,
                Margin = new Thickness(0, 0, 0, 0),
                Stretch = Stretch.Fill,
                      Width = Width,
                    Height = Height
            };


            RectangleGeometry rectangleGeometry1 = new RectangleGeometry(new Rect(0, 0, Width, Height));
            // The cut-out and the dashed outline are built from the same four fields, so they stay
            // aligned. Excluding this rectangle from the full-size one leaves the see-through
            // hole.
            RectangleGeometry rectangleGeometry2 = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
            Geometry pathGeometry = Geometry.Combine(rectangleGeometry1, rectangleGeometry2, GeometryCombineMode.Exclude, null);

            PanelGridPath.Data = pathGeometry;

            PanelProfile.Children.Add(PanelGridPath);

            #endregion // Path for the punch hole




            // Change the zOrder
            var listCanvasCols = new List<UIElement>();

            // The children are the XAML content, then the outline host, then the dark layer.
            // Re-adding them reversed puts the layer at the bottom, the outline over it and the
            // XAML content on top, with the XAML children's own order flipped.
            foreach (UIElement item in PanelProfile.Children)
                listCanvasCols.Add(item);

            listCanvasCols.Reverse();


            // Clear the Canvas
            PanelProfile.Children.Clear();
            // Add the new z-order
            foreach (UIElement item in listCanvasCols)
                PanelProfile.Children.Add(item);
        }


        #endregion // Constructor

        #region Events

        #region On Clicks

        private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to next screen
            NextClicked?.Invoke(1);
        }

        private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Go to the previous step
            BackClicked?.Invoke(-1);
        }

        private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Close the wizard
            HideClicked?.Invoke();
        }
        #endregion // On Clicks

        #endregion // Events







        #region Private methods
      
        /// <summary>
        /// Draws only the outline, using a transparent fill and a 2.0-wide dashed white pen. It
        /// closes the context to commit the drawing before the visual is returned.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            
            DrawingVisual drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            Brush brush = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));

            var linePen = new Pen(brush, 2.0) 
            { DashStyle = DashStyles.Dash };

            var dotRect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY),
                                   new Size(PunchHoleWidth, PunchHoleHeight));

            drawingContext.DrawRectangle(Brushes.Transparent, linePen, dotRect);
            
            // Persist the drawing content.
            drawingContext.Close();

            return drawingVisual;
        }

        #endregion // Private methods








        #region Public methods

        /// <summary>
        /// Switch between screens
        /// </summary>
        /// <param name="state"></param>
        public void ForwardedObjectState(object state)
        {
        }

        /// <summary>
        /// A dot's Tag is converted to the target step and sent through BackClicked. A non-Image
        /// sender or a null Tag does nothing, and a Tag that fails conversion sends step 0.
        /// </summary>
        private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get the TAG of switch screen
            if (!(sender is Image tempButton))
                return;

            if (tempButton.Tag == null)
                return;

            object tempObject = ((Image)sender).Tag;

            int step = 0;

            try
            {
                step = Convert.ToInt32(tempObject);
            }
            catch (Exception)
            {

            }
            // Switch
            BackClicked?.Invoke(step);
        }

        #endregion // Public methods


    }
}

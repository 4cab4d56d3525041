using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf;

/// <summary>
///     Interaction logic for GuideBrowsers2Nd.xaml, step 2 of the browsers topic
///     (GuideBrowsers, GuideBrowsers2Nd, GuideBrowsersSupport).
/// </summary>
public partial class GuideBrowsers2Nd : UserControl, ISwitchable
{
    public delegate void Back(int step);

    public delegate void HidePanel();

    public delegate void Next(int step);

    private Path PanelGridPath;

    public static int PunchHoleLocationX;
    public static int PunchHoleLocationY;
    public static int PunchHoleWidth;
    public static int PunchHoleHeight;

    /// <summary>
    /// Texts and both graphics are built once here from the statics, so set them before creating
    /// this step.
    /// </summary>
    public GuideBrowsers2Nd()
    {
        InitializeComponent();
        TextBlockText.Text = Strings.ConsiderRegularlyDeletingAnyBrowsingOrTrackingRecords;
        TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;
        TextBlockBack.Text = Strings.TxtGoBack;

        TextBlockText.Foreground = TextBlockNext.Foreground = TextBlockBack.Foreground = new SolidColorBrush(Skin.TextColor);
        // The outline is added before the overlay so that, once the children are reversed, it is
        // drawn above the dimming.
        this.PanelBrowser2Nd.Children.Add(new VisualHost { Visual = CreateDrawingVisualRectangle() });

        PanelGridPath = new Path
        {
            Name = "GridBrowsers2",
            Stroke = Brushes.Black,
            Fill = Brushes.Black,
            Opacity = Skin.Opacity,
            Margin = new Thickness(0),
            Stretch = Stretch.Fill,
            Width = this.Width,
            Height = this.Height
        };

        var mainRect = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));
        // This is a rectangle hole: X and Y are the top-left corner, and Width and Height the
        // size. A zero size leaves the whole page dimmed, and a negative size makes Rect throw.
        var punchHole = new RectangleGeometry(new Rect(PunchHoleLocationX, PunchHoleLocationY, PunchHoleWidth, PunchHoleHeight));
        PanelGridPath.Data = Geometry.Combine(mainRect, punchHole, GeometryCombineMode.Exclude, null);
        this.PanelBrowser2Nd.Children.Add(PanelGridPath);
        //Fix Z-position on images
        var list = new List<UIElement>();
        foreach (UIElement uiElement in this.PanelBrowser2Nd.Children) list.Add(uiElement);

        list.Reverse();

        PanelBrowser2Nd.Children.Clear();
        // Clear comes first because an element already in the canvas cannot be added a second
        // time.
        foreach (var uiElement in list) PanelBrowser2Nd.Children.Add(uiElement);
    }

    #region **** Event Handlers ****

    public event Next NextClicked;

    public event Back BackClicked;

    public event HidePanel HideClicked;

    private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e)
    {
        NextClicked?.Invoke(1);
    }

    private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e)
    {
        BackClicked?.Invoke(-1);
    }

    private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        HideClicked?.Invoke();
    }

    private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var sourceImage = (Image)sender;
        if (sourceImage?.Tag != null)
        {
            var result = 0;
            try
            {
                // A string Tag such as "-1" is parsed. Any failure is swallowed and 0 is sent.
                result = Convert.ToInt32(sourceImage.Tag);
            }
            catch (Exception)
            {
            }

            BackClicked?.Invoke(result);
        }
    }

    #endregion

    /// <summary>
    ///     Create a DrawingVisual that contains the dashed frame around the punch hole.
    /// </summary>
    private DrawingVisual CreateDrawingVisualRectangle()
    {
        var drawingVisual = new DrawingVisual();
        var drawingContext = drawingVisual.RenderOpen();

        var activeBorder = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5)
        {
            DashStyle = DashStyles.Dash
        };
        // Must match the hole rectangle in the constructor, so the frame traces its edge.
        var theRect = new Rect(new Point(PunchHoleLocationX, PunchHoleLocationY), new Size(PunchHoleWidth, PunchHoleHeight));
        drawingContext.DrawRectangle(Brushes.Transparent, activeBorder, theRect);
        drawingContext.Close();

        return drawingVisual;
    }

    #region ISwitchable Members

    public void ForwardedObjectState(object state)
    {
    }

    #endregion
}

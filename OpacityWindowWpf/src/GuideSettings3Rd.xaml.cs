/*
 * Builds one page of a guided walkthrough. The page shows localized text, a dark translucent
 * overlay covering the whole control except a rectangular hole, and a dashed white outline around
 * that hole. The constructor reads the hole's geometry once from four static fields, so callers
 * must assign them before creating the control. The arrows, close image and dots only raise events
 * and leave page switching to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf {
	public partial class GuideSettings3Rd : UserControl, ISwitchable {
		public delegate void Next(int step);

		public delegate void Back(int step);

		public delegate void HidePanel();


		private readonly Path PanelGridPath;

		/// <summary>
		/// Hole rectangle in the control's coordinates, with X and Y as its top-left corner. It is
		/// shared by every instance, so changing it affects only controls built afterwards.
		/// </summary>
		public static int PunchHoleLocationX3Rd;
		public static int PunchHoleLocationY3Rd;
		public static int PunchHoleWidth3Rd;
		public static int PunchHoleHeight3Rd;


		public GuideSettings3Rd() {
			InitializeComponent();

			TextBlockText.Text = Strings.ThisIsWhereYouScheduleYourAutomatedScanTimes;
			TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

			TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

			var drawingVisual = CreateDrawingVisualRectangle();
			PanelDarkWebSupport.Children.Add(new VisualHost {
				Visual = drawingVisual
			});

			Name = "SupportDarkWeb";

			PanelGridPath = new Path {
				Name = "GridDArkWebSupport",
				Stroke = Brushes.Black,
				Fill = Brushes.Black,
				Opacity = Skin.Opacity,
				Margin = new Thickness(0),
				Stretch = Stretch.Fill,
				Width = Width,
				Height = Height
			};

			// Example: with Width 800, Height 600 and a hole of (100, 50, 200, 40), excluding the
			// hole leaves everything dark except the box from (100, 50) to (300, 90).
			var geometryRec = new RectangleGeometry(new Rect(0, 0, Width, Height));
			var geometryPath = new RectangleGeometry(new Rect(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd, PunchHoleWidth3Rd,
				PunchHoleHeight3Rd));

			var newPathGeometry = Geometry.Combine(geometryRec, geometryPath, GeometryCombineMode.Exclude, null);
			PanelGridPath.Data = newPathGeometry;

			PanelDarkWebSupport.Children.Add(PanelGridPath);

			var childs = new List<UIElement>();

			foreach (UIElement element in PanelDarkWebSupport.Children) {
				childs.Add(element);
			}

			// Panel children added later render on top. Reversing therefore puts the overlay path
			// first and the dashed outline above it. Children declared in markup are reversed as
			// well.
			childs.Reverse();

			PanelDarkWebSupport.Children.Clear();

			foreach (UIElement element in childs) {
				PanelDarkWebSupport.Children.Add(element);
			}
		}


		public event Next NextClicked;
		public event Back BackClicked;
		public event HidePanel HideClicked;


		private void ArrowRight_MouseDown(object sender, MouseButtonEventArgs e) {
			NextClicked?.Invoke(1);
		}

		private void ArrowLeft_MouseDown(object sender, MouseButtonEventArgs e) {
			BackClicked?.Invoke(-1);
		}

		private void ImageClose_MouseDown(object sender, MouseButtonEventArgs e) {
			HideClicked?.Invoke();
		}

		private DrawingVisual CreateDrawingVisualRectangle() {
			var drawingVisual = new DrawingVisual();
			var drawingContext = drawingVisual.RenderOpen();

			var pen = new Pen(new SolidColorBrush(Color.FromRgb(255, 255, 255)), 1.5) {
				DashStyle = DashStyles.Dash
			};

			var rect = new Rect(
				new Point(PunchHoleLocationX3Rd, PunchHoleLocationY3Rd),
				new Size(PunchHoleWidth3Rd, PunchHoleHeight3Rd));

			drawingContext.DrawRectangle(Brushes.Transparent, pen, rect);
			drawingContext.Close();

			return drawingVisual;
		}

		public void ForwardedObjectState(object state) {
		}

		private void ImageDot_MouseDown(object sender, MouseButtonEventArgs e) {
			var dot = (Image)sender;

			if (dot?.Tag != null) {
				var index = dot.Tag;

				var index2 = 0;

				try {
					// A tag that cannot be converted leaves 0: a tag of "2" gives 2, while "x"
					// gives 0. The value goes out through BackClicked, the same event that carries
					// -1 from the left arrow.
					index2 = Convert.ToInt32(index);
				} catch (Exception) {
				}

				BackClicked?.Invoke(index2);
			}
		}
	}
}

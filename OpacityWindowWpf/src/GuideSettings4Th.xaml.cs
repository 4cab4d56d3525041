/*
 * Builds one guided-walkthrough page that darkens the whole control except a rectangular window
 * and draws a dashed white frame around that window beside localized text. The four static fields
 * give the window's geometry and are read only while the constructor runs, so they need values
 * first. Mouse handlers raise NextClicked, BackClicked or HideClicked, and subscribers decide what
 * happens next.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OpacityWindowWpf;
using OpacityWindowWpf.Translation;

namespace OpacityWindowWpf {
	public partial class GuideSettings4Th : UserControl, ISwitchable {
		public delegate void Next(int step);

		public delegate void Back(int step);

		public delegate void HidePanel();


		private readonly Path PanelGridPath;

		/// <summary>
		/// Top-left corner and size of the uncovered window, in the control's coordinates. These
		/// are static, so every later instance uses whatever values were last assigned.
		/// </summary>
		public static int PunchHoleLocationX4Th;
		public static int PunchHoleLocationY4Th;
		public static int PunchHoleWidth4Th;
		public static int PunchHoleHeight4Th;


		public GuideSettings4Th() {
			InitializeComponent();

			TextBlockText.Text = Strings.TheAntivirusSettingsAndPreferencesCanBePersonalizedFromThisScreen;
			TextBlockNext.Text = Strings.ScreenTracking_ScreenTracking_Next;

			TextBlockText.Foreground = TextBlockNext.Foreground = new SolidColorBrush(Skin.TextColor);

			var drawingVisual = CreateDrawingVisualRectangle();
			PanelDarkWebSupport.Children.Add(new VisualHost {
				Visual = drawingVisual
			});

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

			// Example: with Width 640, Height 480 and a window of (20, 30, 100, 60), the excluded
			// area runs from (20, 30) to (120, 90), and the rest of the control is dimmed.
			var geometryRec = new RectangleGeometry(new Rect(0, 0, Width, Height));
			var geometryPath = new RectangleGeometry(new Rect(PunchHoleLocationX4Th, PunchHoleLocationY4Th,
				PunchHoleWidth4Th, PunchHoleHeight4Th));

			var newPathGeometry = Geometry.Combine(geometryRec, geometryPath, GeometryCombineMode.Exclude, null);
			PanelGridPath.Data = newPathGeometry;

			PanelDarkWebSupport.Children.Add(PanelGridPath);

			var childs = new List<UIElement>();

			foreach (UIElement element in PanelDarkWebSupport.Children) {
				childs.Add(element);
			}

			// Because later panel children render on top, reversing moves the overlay to the
			// bottom so the dashed frame stays visible above it. Children from markup are reversed
			// too.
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
				new Point(PunchHoleLocationX4Th, PunchHoleLocationY4Th),
				new Size(PunchHoleWidth4Th, PunchHoleHeight4Th));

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
					// An unconvertible tag is swallowed and leaves 0, so a dot tagged "1" sends 1
					// and a tag of "a" sends 0. The result travels through BackClicked.
					index2 = Convert.ToInt32(index);
				} catch (Exception) {
				}

				BackClicked?.Invoke(index2);
			}
		}
	}
}

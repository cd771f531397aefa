/*
 * Reads the editor's configuration into `uiParams` and paints the editor into an off-screen
 * bitmap, which is then copied to the screen in one step. Each config helper returns the current
 * value when a property is absent or not requested, so a partial update leaves every other setting
 * as it was. Painting runs in a fixed order (histogram, grid, scales, labels, DRC,
 * classifications, zoom button), so later items are drawn on top of earlier ones. Cached drawing
 * resources (fonts, the rotated opacity label, the off-screen bitmap) are disposed and rebuilt
 * when their inputs change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using lornevia.data.model;
using Color = System.Drawing.Color;
using Vector = lornevia.toolkit.utility.Vector;
using Model = lornevia.imaging.volume.ClassificationEditorController.Model;
using ItemType = lornevia.imaging.volume.ClassificationEditorController.ItemType;

namespace lornevia.imaging.volume
{
	/// <summary> The editor's configuration and drawing: histogram, grid, scales, labels, DRC,
	/// classifications with their nodes and handles, modulation threshold and zoom button.</summary>
	public partial class ClassificationEditor
	{
		// Configuration attribute identifiers
		private const int CONFIG_VALUE = 1074221060;
		/// <summary>
		/// Value-type selectors passed to `getConfigProperty`; the helpers below cast the results
		/// to String[], int[] or double[] to match.
		/// </summary>
		private const int CONFIG_NATURAL_VALUE = 1074221074;
		private const int CONFIG_INT_VALUE = 1074221075;
		private const int CONFIG_DOUBLE_VALUE = 1074221078;

		/// <summary>
		/// Colour properties that take a single value; the first string of each is converted
		/// through `ImagingUtility.toColor`.
		/// </summary>
		private static readonly String[] colorProperties =
			{
				Model.Property.BACKGROUND_COLOR, Model.Property.AXIS_COLOR, Model.Property.SCALE_COLOR,
				Model.Property.LABEL_COLOR, Model.Property.ZOOM_BUTTON_COLOR, Model.Property.HISTOGRAM_OUTLINE_COLOR,
				Model.Property.DRC_COLOR, Model.Property.GRID_MINOR_COLOR, Model.Property.GRID_MAJOR_COLOR,
				Model.Property.ZOOM_BUTTON_DIM_COLOR
			};

		//--------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Reads the named configuration properties (all of them for null) into the UI parameters,
		/// then lays the widget out again.
		/// </summary>
		public virtual void updateConfig(java.util.Vector propertyPaths)
		{
			for (int i = 0; i < colorProperties.Length; i++)
			{
				// A null `propertyPaths` means every property is read; a missing or empty value
				// keeps the current colour.
				String[] colour = (String[]) config(propertyPaths, colorProperties[i], CONFIG_VALUE);
				if (colour != null && colour.Length > 0)
				{
					uiParams.setColor(colorProperties[i], lornevia.imaging.ImagingUtility.toColor(colour[0]));
				}
			}
			String[] custom = (String[]) config(propertyPaths, Model.Property.CUSTOM_COLORS, CONFIG_VALUE);
			if (custom != null)
			{
				java.awt.Color[] colours = new java.awt.Color[custom.Length];
				for (int i = 0; i < custom.Length; i++)
				{
					colours[i] = lornevia.imaging.ImagingUtility.toColor(custom[i]);
				}
				// The custom colours are kept in a static field, so they are shared by every
				// editor instance.
				ClassificationEditorController.WidgetUIParams.customColors = colours;
			}
			String[] font = (String[]) config(propertyPaths, Model.Property.SCALE_FONT, CONFIG_VALUE);
			if (font != null)
			{
				// The old font is disposed before it is replaced, because `Font` holds a GDI
				// handle.
				if (scaleFont != null) scaleFont.Dispose();
				scaleFont = newFont(font);
				// The width of "-00000" in the new font is stored as an estimate of the widest
				// scale label.
				uiParams.approximateScaleLabelWidth = TextRenderer.MeasureText("-00000", scaleFont).Width;
			}
			font = (String[]) config(propertyPaths, Model.Property.LABEL_FONT, CONFIG_VALUE);
			if (font != null)
			{
				if (labelFont != null) labelFont.Dispose();
				labelFont = newFont(font);
				// The cached opacity label image was drawn in the old font, so it is dropped and
				// `drawLabels` builds it again.
				dropOpacityLabel();
			}
			uiParams.nodeRadius = configInt(propertyPaths, Model.Property.NODE_RADIUS, uiParams.nodeRadius);
			uiParams.clickTolerance = configInt(propertyPaths, Model.Property.CLICK_TOLEANCE, uiParams.clickTolerance);
			// Each margin sets both the current and the desired value, both taken from the
			// configured value or else from the desired one.
			uiParams.leftMargin = uiParams.desiredLeftMargin = configInt(propertyPaths, Model.Property.LEFT_MARGIN, uiParams.desiredLeftMargin);
			uiParams.rightMargin = uiParams.desiredRightMargin = configInt(propertyPaths, Model.Property.RIGHT_MARGIN, uiParams.desiredRightMargin);
			uiParams.topMargin = uiParams.desiredTopMargin = configInt(propertyPaths, Model.Property.TOP_MARGIN, uiParams.desiredTopMargin);
			uiParams.bottomMargin = uiParams.desiredBottomMargin = configInt(propertyPaths, Model.Property.BOTTOM_MARGIN, uiParams.desiredBottomMargin);
			// Scale and zoom are replaced as whole arrays; painting reads `zoom[0]` and `zoom[1]`
			// as the visible density range.
			int[] range = (int[]) config(propertyPaths, Model.Property.SCALE, CONFIG_INT_VALUE);
			if (range != null)
			{
				uiParams.scale = range;
			}
			range = (int[]) config(propertyPaths, Model.Property.ZOOM, CONFIG_INT_VALUE);
			if (range != null)
			{
				uiParams.zoom = range;
			}
			// Flags are stored as numbers, with any positive value meaning true; passing the
			// current flag as 1 or 0 keeps it when the property is absent.
			uiParams.colorHistogram = configInt(propertyPaths, Model.Property.COLOR_HISTOGRAM, uiParams.colorHistogram ? 1 : 0) > 0;
			uiParams.gridMajorOpacity = configDouble(propertyPaths, Model.Property.GRID_MAJOR_OPACITY, uiParams.gridMajorOpacity);
			uiParams.gridMinorOpacity = configDouble(propertyPaths, Model.Property.GRID_MINOR_OPACITY, uiParams.gridMinorOpacity);
			uiParams.zoomButtonOpacity = configDouble(propertyPaths, Model.Property.ZOOM_BUTTON_OPACITY, uiParams.zoomButtonOpacity);
			ClassificationEditorController.MouseConfig mouse = uiParams.mouseConfig;
			mouse.addRemoveNodeMouseButton = configButton(propertyPaths, Model.Property.ADDREMOVE_NODE_MOUSE_BUTTON, mouse.addRemoveNodeMouseButton);
			mouse.dragMouseButton = configButton(propertyPaths, Model.Property.DRAG_MOUSE_BUTTON, mouse.dragMouseButton);
			mouse.widthMouseButton = configButton(propertyPaths, Model.Property.WIDTH_MOUSE_BUTTON, mouse.widthMouseButton);
			mouse.levelMouseButton = configButton(propertyPaths, Model.Property.LEVEL_MOUSE_BUTTON, mouse.levelMouseButton);
			mouse.drcMouseButton = configButton(propertyPaths, Model.Property.DRC_MOUSE_BUTTON, mouse.drcMouseButton);
			mouse.opacityModulationThresholdMouseButton = configButton(propertyPaths, Model.Property.OPACITY_MODULATION_THRESHOLD_MOUSE_BUTTON, mouse.opacityModulationThresholdMouseButton);
			mouse.opacityModulationToggleMouseButton = configButton(propertyPaths, Model.Property.OPACITY_MODULATION_TOGGLE_MOUSE_BUTTON, mouse.opacityModulationToggleMouseButton);
			mouse.contextMenuMouseButton = configButton(propertyPaths, Model.Property.CONTEXT_MENU_MOUSE_BUTTON, mouse.contextMenuMouseButton);
			String[] text = (String[]) config(propertyPaths, Model.Property.DENSITY_LABEL, CONFIG_VALUE);
			if (text != null && text.Length > 0)
			{
				uiParams.strDensityLabel = text[0];
			}
			text = (String[]) config(propertyPaths, Model.Property.OPACITY_LABEL, CONFIG_VALUE);
			if (text != null && text.Length > 0)
			{
				uiParams.strOpacityLabel = text[0];
				// A new opacity label text also invalidates the cached rotated image.
				dropOpacityLabel();
			}
			configTooltip(propertyPaths, Model.Property.NODE_TOOLTIP_FORMAT, ItemType.Node);
			configTooltip(propertyPaths, Model.Property.SEGMENT_TOOLTIP_FORMAT, ItemType.Segment);
			configTooltip(propertyPaths, Model.Property.ZOOM_IN_BUTTON_TOOLTIP_FORMAT, ItemType.ZoomInButton);
			configTooltip(propertyPaths, Model.Property.ZOOM_OUT_BUTTON_TOOLTIP_FORMAT, ItemType.ZoomOutButton);
			configTooltip(propertyPaths, Model.Property.CLASSIFICATION_HANDLE_TOOLTIP_FORMAT, ItemType.ClassificationHandle);
			configTooltip(propertyPaths, Model.Property.CLASSIFICATION_AREA_TOOLTIP_FORMAT, ItemType.ClassificationArea);
			configTooltip(propertyPaths, Model.Property.GRAPH_TOOLTIP_FORMAT, ItemType.Graph);
			configTooltip(propertyPaths, Model.Property.OPACITY_SCALE_TOOLTIP_FORMAT, ItemType.OpacityScale);
			configTooltip(propertyPaths, Model.Property.DENSITY_SCALE_TOOLTIP_FORMAT, ItemType.DensityScale);
			configTooltip(propertyPaths, Model.Property.LOWER_DRC_TOOLTIP_FORMAT, ItemType.LowerDRC);
			configTooltip(propertyPaths, Model.Property.UPPER_DRC_TOOLTIP_FORMAT, ItemType.UpperDRC);
			configTooltip(propertyPaths, Model.Property.OPACITY_MODULATION_TOOLTIP_FORMAT, ItemType.OpacityModulation);
			uiParams.tooltipDecimalPlaces = configInt(propertyPaths, Model.Property.TOOLTIP_DECIMAL_PLACES, uiParams.tooltipDecimalPlaces);
			uiParams.showTooltipsWhenEditing = configInt(propertyPaths, Model.Property.SHOW_TOOLTIPS_WHEN_EDITING, uiParams.showTooltipsWhenEditing ? 1 : 0) > 0;
			uiParams.hoverHighlightingEnabled = configInt(propertyPaths, Model.Property.HOVER_HIGHLIGHTING_ENABLED, uiParams.hoverHighlightingEnabled ? 1 : 0) > 0;
			onResize(this, EventArgs.Empty);
		}

		/// The property's values of the given type, or null when the property is not asked for or not set.
		private Object config(java.util.Vector propertyPaths, String name, int configType)
		{
			// With no model, or when `propertyPaths` is given but lacks the name, null is
			// returned; for example, a vector holding only `NODE_RADIUS` changes only the node
			// radius.
			if (getModel() == null || (propertyPaths != null && !propertyPaths.contains(name)))
			{
				return null;
			}
			return getConfigProperty(name, configType);
		}

		private int configInt(java.util.Vector propertyPaths, String name, int current)
		{
			int[] value = (int[]) config(propertyPaths, name, CONFIG_NATURAL_VALUE);
			// Only the first element is used; an empty array keeps the current value.
			return value != null && value.Length > 0 ? value[0] : current;
		}

		private double configDouble(java.util.Vector propertyPaths, String name, double current)
		{
			double[] value = (double[]) config(propertyPaths, name, CONFIG_DOUBLE_VALUE);
			return value != null && value.Length > 0 ? value[0] : current;
		}

		private int configButton(java.util.Vector propertyPaths, String name, int current)
		{
			String[] value = (String[]) config(propertyPaths, name, CONFIG_VALUE);
			return value != null && value.Length > 0 ? ClassificationEditorController.stringToMouseButton(value[0]) : current;
		}

		private void configTooltip(java.util.Vector propertyPaths, String name, ItemType type)
		{
			String[] value = (String[]) config(propertyPaths, name, CONFIG_VALUE);
			if (value != null && value.Length > 0)
			{
				// Formats are stored by the item type's numeric value.
				uiParams.tooltipFormats[type.value] = value[0];
			}
		}

		/// A font from its name and, when given, its point size.
		private static Font newFont(String[] font)
		{
			// An empty array gives the default name and size; a second entry is the point size.
			String name = font.Length > 0 ? font[0] : ClassificationEditorController.defaultFontName;
			// The size is parsed in the invariant culture, so "8.5" reads the same in every
			// locale; text that does not parse throws `FormatException`.
			float size = font.Length > 1 ? float.Parse(font[1], System.Globalization.CultureInfo.InvariantCulture) : ClassificationEditorController.defaultFontSize;
			return new Font(name, size);
		}

		private void dropOpacityLabel()
		{
			if (opacityLabelImage != null)
			{
				opacityLabelImage.Dispose();
			}
			// Cleared so that the next `drawLabels` call renders the label afresh.
			opacityLabelImage = null;
		}

		//--------------------------------------------------------------------------------------------------------
		/// <summary>
		/// The off-screen image has the size of the client area (at least one pixel).
		/// </summary>
		private void prepareOffscreenImage()
		{
			// Each side is at least one pixel, because `Bitmap` rejects a zero width or height, as
			// happens when the control is minimized.
			int width = Math.Max(1, clientArea.Width);
			int height = Math.Max(1, clientArea.Height);
			// The bitmap is reused while the client size is unchanged and replaced only on resize.
			if (imgOffscreen != null && imgOffscreen.Width == width && imgOffscreen.Height == height)
			{
				return;
			}
			if (imgOffscreen != null)
			{
				imgOffscreen.Dispose();
			}
			imgOffscreen = new Bitmap(width, height);
		}

		//--------------------------------------------------------------------------------------------------------
		private void paint(object sender, PaintEventArgs e)
		{
			prepareOffscreenImage();
			using (Graphics g = Graphics.FromImage(imgOffscreen))
			{
				g.Clear(uiParams.getGdiColor(Model.Property.BACKGROUND_COLOR));
				// Only the background is cleared when zoom or scale is missing, when the zoom
				// range is empty (for example {100, 100}), or when the classification area has no
				// size.
				if (uiParams.zoom != null && uiParams.scale != null && uiParams.zoom[1] > uiParams.zoom[0] &&
					classifArea.Width > 0 && classifArea.Height > 0)
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					drawHistogram(g);
					drawGrid(g);
					drawScales(g);
					drawLabels(g);
					drawDRC(g);
					drawClassifications(g);
					drawZoomButton(g);
				}
			}
			// The finished frame is copied in one step, so partial drawing never shows.
			e.Graphics.DrawImageUnscaled(imgOffscreen, 0, 0);
		}

		private int densityToX(double density)
		{
			// Only the x of the mapped point is used; the opacity passed is a placeholder 0.
			return controller.scaledToClassifArea(new Vector(density, 0)).x;
		}

		private int opacityToY(double opacity)
		{
			// The density is fixed at the left edge of the zoom range, and only y is used.
			return controller.scaledToClassifArea(new Vector(uiParams.zoom[0], opacity)).y;
		}

		private static Color withOpacity(Color colour, double opacity)
		{
			// Opacity is clamped to 0–255, so 0.4 gives 102 and values above 1 give 255.
			return Color.FromArgb(Math.Max(0, Math.Min(255, (int) (opacity * 255))), colour);
		}

		private static Color normalizedToGdi(double r, double g, double b)
		{
			return Color.FromArgb(toByte(r), toByte(g), toByte(b));
		}

		private static int toByte(double v)
		{
			// Rounds, so 0.5 gives 127.5, which becomes 128; out-of-range inputs are clamped.
			return Math.Max(0, Math.Min(255, (int) Math.Round(v * 255)));
		}

		private void drawHistogram(Graphics g)
		{
			double[] histogram = controller.getUIHistogram();
			int[] density = controller.getHistogramDensity();
			if (histogram == null || density == null)
			{
				return;
			}
			ClassificationEditorController.NormalizedColor[] colours = controller.getHistogramColors();
			Color outline = uiParams.getGdiColor(Model.Property.HISTOGRAM_OUTLINE_COLOR);
			g.SetClip(classifArea);
			int bottom = classifArea.Bottom;
			for (int i = 0; i < histogram.Length && i < density.Length; i++)
			{
				// Bins that are NaN, zero or negative draw nothing.
				if (double.IsNaN(histogram[i]) || histogram[i] <= 0)
				{
					continue;
				}
				int x = densityToX(density[i]);
				// A bin's value is its height as a fraction of the area: 0.25 in an area 200
				// pixels high draws a bar 50 pixels tall. The clip cuts off bars taller than the
				// area.
				int top = bottom - (int) (histogram[i] * classifArea.Height);
				Color colour = outline;
				// A bin gets its own colour only when colour histograms are on and that bin has a
				// colour; otherwise the outline colour is used.
				if (uiParams.colorHistogram && colours != null && i < colours.Length)
				{
					colour = normalizedToGdi(colours[i].r, colours[i].g, colours[i].b);
				}
				using (Pen pen = new Pen(colour))
				{
					g.DrawLine(pen, x, bottom, x, top);
				}
			}
			g.ResetClip();
		}

		private void drawGrid(Graphics g)
		{
			using (Pen minor = new Pen(withOpacity(uiParams.getGdiColor(Model.Property.GRID_MINOR_COLOR), uiParams.gridMinorOpacity)))
			using (Pen major = new Pen(withOpacity(uiParams.getGdiColor(Model.Property.GRID_MAJOR_COLOR), uiParams.gridMajorOpacity)))
			{
				foreach (long tick in ticks(uiParams.minorTickFrequency))
				{
					int x = densityToX(tick);
					// Each tick gets a vertical line, drawn with the major pen when the tick is a
					// multiple of the major frequency.
					g.DrawLine(isMajor(tick) ? major : minor, x, classifArea.Top, x, classifArea.Bottom);
				}
				// Horizontal lines at opacity 0.25, 0.5 and 0.75, with 0.5 drawn major; 0 and 1
				// lie on the area's edges.
				for (int i = 1; i < 4; i++)
				{
					int y = opacityToY(i * 0.25);
					g.DrawLine(i == 2 ? major : minor, classifArea.Left, y, classifArea.Right, y);
				}
			}
		}

		private bool isMajor(long tick)
		{
			// A major frequency of 0 or less gives no major ticks and also avoids a modulo by
			// zero.
			return uiParams.majorTickFrequency > 0 && tick % uiParams.majorTickFrequency == 0;
		}

		/// The multiples of the frequency that lie in the zoom range.
		private System.Collections.Generic.IEnumerable<long> ticks(int frequency)
		{
			// A frequency of zero or below, or `Integer.MAX_VALUE`, yields no ticks.
			if (frequency <= 0 || frequency == java.lang.Integer.MAX_VALUE)
			{
				yield break;
			}
			// The first multiple at or above `zoom[0]`: for zoom {-150, 400} and frequency 100,
			// ceil(-1.5) = -1, giving ticks -100, 0, …, 400. The `long` type keeps the stepping
			// from overflowing near the int limits.
			long first = (long) Math.Ceiling(uiParams.zoom[0] / (double) frequency) * frequency;
			for (long tick = first; tick <= uiParams.zoom[1]; tick += frequency)
			{
				yield return tick;
			}
		}

		private void drawScales(Graphics g)
		{
			Color axis = uiParams.getGdiColor(Model.Property.AXIS_COLOR);
			Color scale = uiParams.getGdiColor(Model.Property.SCALE_COLOR);
			Font font = scaleFont != null ? scaleFont : Font;
			using (Pen axisPen = new Pen(axis))
			using (Pen scalePen = new Pen(scale))
			using (Brush scaleBrush = new SolidBrush(scale))
			{
				g.DrawLine(axisPen, classifArea.Left, classifArea.Top, classifArea.Left, classifArea.Bottom);
				g.DrawLine(axisPen, classifArea.Left, classifArea.Bottom, classifArea.Right, classifArea.Bottom);
				// When no minor frequency is set, ticks fall at the major frequency, so every tick
				// is major.
				int minorTicks = uiParams.minorTickFrequency > 0 ? uiParams.minorTickFrequency : uiParams.majorTickFrequency;
				foreach (long tick in ticks(minorTicks))
				{
					int x = densityToX(tick);
					bool major = isMajor(tick);
					g.DrawLine(scalePen, x, classifArea.Bottom, x, classifArea.Bottom + (major ? uiParams.majorTickLength : uiParams.minorTickLength));
					if (major)
					{
						String label = tick.ToString();
						Size size = TextRenderer.MeasureText(label, font);
						// The label is centred horizontally under its tick, just below the major
						// tick mark.
						g.DrawString(label, font, scaleBrush, x - size.Width / 2, classifArea.Bottom + uiParams.majorTickLength);
					}
				}
				// Opacity ticks at 0, 0.25, …, 1; even steps are major and get the labels 0, 0.5
				// and 1.
				for (int i = 0; i <= 4; i++)
				{
					int y = opacityToY(i * 0.25);
					bool major = i % 2 == 0;
					g.DrawLine(scalePen, classifArea.Left - (major ? uiParams.majorTickLength : uiParams.minorTickLength), y, classifArea.Left, y);
					if (major)
					{
						// The invariant culture writes "0.5" rather than "0,5".
						String label = (i * 0.25).ToString(System.Globalization.CultureInfo.InvariantCulture);
						Size size = TextRenderer.MeasureText(label, font);
						// The label is right-aligned against the tick mark and centred on its
						// line.
						g.DrawString(label, font, scaleBrush, classifArea.Left - uiParams.majorTickLength - size.Width, y - size.Height / 2);
					}
				}
			}
		}

		private void drawLabels(Graphics g)
		{
			Color colour = uiParams.getGdiColor(Model.Property.LABEL_COLOR);
			Font font = labelFont != null ? labelFont : Font;
			using (Brush brush = new SolidBrush(colour))
			{
				if (uiParams.strDensityLabel != null)
				{
					Size size = TextRenderer.MeasureText(uiParams.strDensityLabel, font);
					// The density label is centred under the classification area and sits on the
					// bottom edge of the client area.
					g.DrawString(uiParams.strDensityLabel, font, brush, classifArea.Left + (classifArea.Width - size.Width) / 2, clientArea.Bottom - size.Height);
				}
				if (uiParams.strOpacityLabel != null)
				{
					// The label is drawn once into its own image and turned on its side.
					if (opacityLabelImage == null)
					{
						Size size = TextRenderer.MeasureText(uiParams.strOpacityLabel, font);
						opacityLabelImage = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
						using (Graphics lg = Graphics.FromImage(opacityLabelImage))
						{
							lg.Clear(Color.Transparent);
							lg.DrawString(uiParams.strOpacityLabel, font, brush, 0, 0);
						}
						// Turned 270 degrees so that the text reads from bottom to top beside the
						// vertical axis.
						opacityLabelImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					// Placed at the client's left edge and centred on the area's height.
					g.DrawImageUnscaled(opacityLabelImage, clientArea.Left, classifArea.Top + (classifArea.Height - opacityLabelImage.Height) / 2);
				}
			}
		}

		private void drawDRC(Graphics g)
		{
			int[] drc = controller.getDRC();
			if (drc == null)
			{
				return;
			}
			Color colour = uiParams.getGdiColor(Model.Property.DRC_COLOR);
			int r = uiParams.drcHandleRadius;
			using (Pen pen = new Pen(colour))
			using (Brush brush = new SolidBrush(colour))
			{
				pen.DashStyle = DashStyle.Dash;
				for (int i = 0; i < 2; i++)
				{
					int x = densityToX(drc[i]);
					// A DRC value outside the visible range gets neither a line nor a handle.
					if (x < classifArea.Left || x > classifArea.Right)
					{
						continue;
					}
					// Index 0 is the lower DRC and index 1 the upper one; a highlighted line is
					// drawn two pixels wide.
					bool highlight = uiParams.highlightItem == (i == 0 ? ItemType.LowerDRC : ItemType.UpperDRC);
					pen.Width = highlight ? 2 : 1;
					g.DrawLine(pen, x, classifArea.Top, x, classifArea.Bottom);
					// The handle is a triangle above the area pointing down at the line.
					g.FillPolygon(brush, new Point[] {new Point(x - r, classifArea.Top - 2 * r), new Point(x + r, classifArea.Top - 2 * r), new Point(x, classifArea.Top)});
				}
			}
		}

		private void drawClassifications(Graphics g)
		{
			DataSet selected = controller.getSelectedClassification();
			// The selected classification is skipped in this loop and drawn last, so it appears on
			// top.
			int count = controller.classificationCount();
			for (int i = 0; i < count; i++)
			{
				DataSet cl = controller.getClassification(i);
				if (cl != null && !cl.Equals(selected))
				{
					drawClassification(g, cl, false);
				}
			}
			if (selected != null)
			{
				drawClassification(g, selected, true);
			}
		}

		/// <summary>
		/// Fills the area under the opacity curve, draws the curve in short pieces coloured from
		/// the colour maps, then the nodes (of the selected one), the handle and the modulation
		/// threshold.
		/// </summary>
		private void drawClassification(Graphics g, DataSet cl, bool selected)
		{
			ClassificationProxy proxy = new ClassificationProxy(cl);
			double[] om = controller.getOpacityMap(proxy);
			// The opacity map holds (density, opacity) pairs; fewer than one full pair draws
			// nothing.
			if (om == null || om.Length < 2)
			{
				return;
			}
			double[] red = controller.getRedMap(proxy);
			double[] green = controller.getGreenMap(proxy);
			double[] blue = controller.getBlueMap(proxy);
			bool highlight = cl.Equals(uiParams.highlightClassification);
			int nodes = om.Length / 2;
			// The polygon is the nodes in `points[1..nodes]` plus two points on the bottom edge
			// under the first and last node, which close the area; three nodes give five points.
			Point[] points = new Point[nodes + 2];
			for (int i = 0; i < nodes; i++)
			{
				points[i + 1] = awtToGdi(controller.scaledToClassifArea(new Vector(om[2 * i], om[2 * i + 1])));
			}
			points[0] = new Point(points[1].X, classifArea.Bottom);
			points[nodes + 1] = new Point(points[nodes].X, classifArea.Bottom);
			// One colour for the whole classification, taken at the midpoint between the first and
			// last node densities (densities 100 and 300 give 200). It is used for the fill, the
			// handle and the threshold.
			Color middle = colourAt(red, green, blue, (om[0] + om[om.Length - 2]) / 2);
			g.SetClip(classifArea);
			// The fill is 40 % opaque when the classification is selected or highlighted, and 20 %
			// otherwise.
			using (Brush fill = new SolidBrush(withOpacity(middle, selected || highlight ? 0.4 : 0.2)))
			{
				g.FillPolygon(fill, points);
			}
			// Segment i runs from node `points[i]` to `points[i + 1]`, so the closing bottom
			// points are never stroked.
			for (int i = 1; i < nodes; i++)
			{
				Point start = points[i];
				Point end = points[i + 1];
				double length = Math.Sqrt((double) (end.X - start.X) * (end.X - start.X) + (double) (end.Y - start.Y) * (end.Y - start.Y));
				// A segment 50 pixels long with a `subSegmentLength` of 10 is split into 5 pieces;
				// any segment gets at least one piece.
				int pieces = Math.Max(1, (int) (length / subSegmentLength));
				for (int p = 0; p < pieces; p++)
				{
					double t0 = p / (double) pieces;
					double t1 = (p + 1) / (double) pieces;
					// Each piece is coloured at the density halfway along it, interpolated
					// linearly between the two node densities, so the curve follows the colour
					// maps.
					double density = om[2 * (i - 1)] + (om[2 * i] - om[2 * (i - 1)]) * (t0 + t1) / 2;
					using (Pen pen = new Pen(colourAt(red, green, blue, density), selected || highlight ? 2 : 1))
					{
						g.DrawLine(pen, (float) (start.X + (end.X - start.X) * t0), (float) (start.Y + (end.Y - start.Y) * t0),
							(float) (start.X + (end.X - start.X) * t1), (float) (start.Y + (end.Y - start.Y) * t1));
					}
				}
			}
			// The clip is removed before the nodes and handles are drawn, so that those near the
			// edges are drawn whole.
			g.ResetClip();
			if (selected)
			{
				int r = uiParams.nodeRadius;
				for (int i = 0; i < nodes; i++)
				{
					using (Brush brush = new SolidBrush(colourAt(red, green, blue, om[2 * i])))
					using (Pen pen = new Pen(uiParams.getGdiColor(Model.Property.AXIS_COLOR)))
					{
						// Each node is a circle of `nodeRadius` filled with the colour at its
						// density and outlined in the axis colour.
						g.FillEllipse(brush, points[i + 1].X - r, points[i + 1].Y - r, 2 * r, 2 * r);
						g.DrawEllipse(pen, points[i + 1].X - r, points[i + 1].Y - r, 2 * r, 2 * r);
					}
				}
				if (controller.getOpacityModulationMode(cl) != ClassificationEditorController.OpacityModulationMode.Disabled)
				{
					// The threshold is a dotted line across the area, with a small rectangle on
					// its left like a handle; it is drawn two pixels wide when highlighted.
					int y = opacityToY(ClassificationEditorController.getOpacityModulation(cl));
					using (Pen pen = new Pen(middle, uiParams.highlightItem == ItemType.OpacityModulation ? 2 : 1))
					using (Brush brush = new SolidBrush(middle))
					{
						pen.DashStyle = DashStyle.Dot;
						g.DrawLine(pen, classifArea.Left, y, classifArea.Right, y);
						g.FillRectangle(brush, classifArea.Left - 2 * uiParams.drcHandleRadius, y - uiParams.drcHandleRadius / 2, 2 * uiParams.drcHandleRadius, uiParams.drcHandleRadius);
					}
				}
			}
			Rectangle handle = awtToGdi(controller.calcClassificationHandle(cl));
			using (Brush brush = new SolidBrush(middle))
			using (Pen pen = new Pen(uiParams.getGdiColor(Model.Property.AXIS_COLOR), selected || highlight ? 2 : 1))
			{
				g.FillRectangle(brush, handle);
				g.DrawRectangle(pen, handle);
			}
		}

		/// The colour of the maps at a density; white where a map is missing.
		private static Color colourAt(double[] red, double[] green, double[] blue, double density)
		{
			// A missing map counts as full intensity for that channel, so without any maps the
			// colour is white.
			return normalizedToGdi(red == null ? 1 : ClassificationEditorController.interpolate(red, density),
				green == null ? 1 : ClassificationEditorController.interpolate(green, density),
				blue == null ? 1 : ClassificationEditorController.interpolate(blue, density));
		}

		/// <summary>
		/// A plus when a click zooms in on the DRC, a minus when it zooms out; dimmed when the DRC
		/// covers the whole scale.
		/// </summary>
		private void drawZoomButton(Graphics g)
		{
			if (zoomButtonArea.Width <= 0 || zoomButtonArea.Height <= 0)
			{
				return;
			}
			int[] drc = controller.getDRC();
			// The button is dimmed when there is no DRC or when the DRC equals the whole scale.
			bool dim = drc == null || (drc[0] == uiParams.scale[0] && drc[1] == uiParams.scale[1]);
			Color colour = uiParams.getGdiColor(dim ? Model.Property.ZOOM_BUTTON_DIM_COLOR : Model.Property.ZOOM_BUTTON_COLOR);
			bool highlight = uiParams.highlightItem == ItemType.ZoomInButton || uiParams.highlightItem == ItemType.ZoomOutButton;
			// A highlighted button is drawn fully opaque; otherwise it uses the configured
			// opacity.
			using (Pen pen = new Pen(withOpacity(colour, highlight ? 1.0 : uiParams.zoomButtonOpacity), 2))
			{
				g.DrawRectangle(pen, zoomButtonArea);
				int cx = zoomButtonArea.X + zoomButtonArea.Width / 2;
				int cy = zoomButtonArea.Y + zoomButtonArea.Height / 2;
				// Each arm of the sign is a quarter of the button width; the horizontal bar is
				// always drawn, and the vertical bar that makes a plus is added only for zooming
				// in.
				int arm = zoomButtonArea.Width / 4;
				g.DrawLine(pen, cx - arm, cy, cx + arm, cy);
				if (controller.determineZoomInOrOut())
				{
					g.DrawLine(pen, cx, cy - arm, cx, cy + arm);
				}
			}
		}
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;					// For Marshal.Copy(Byte[] from, int offset, IntPtr to, int length).

using lornevia.data;									// For DataSource.
using lornevia.data.model;								// For DataNode, DataSet.
using lornevia.imaging.viewer;							// For FormsViewer.
using lornevia.util;									// For AsyncResult.

using lornevia.application.core.exceptions;				// For AppIllegalArgumentException.
using lornevia.application.core.interfaces;				// For Logger.
using lornevia.application.core.utilities;				// For Log.
using lornevia.application.data.utilities;				// For DataModelUtil.
using lornevia.core;									// For ContextBroker, ContextAspectFactory.

namespace lornevia.application.ui.thumbnailbar
{
	/// This control displays an group in the current series (in the thumbnail view).
	/// 
	/// Ideally, it contains a DataViewer (instead of a PictureBox) and that
	/// viewer is configured to get the thumbnail image from the thumbnail source.
	/// 
	/// Since, we don't really need all the capabilities of the DataViewer, 
	/// we instead get hold of the thumbnail image ourselves and put it into the
	/// picture box as the background image.
	/// 
	/// An alternative would be to scale the full thumbnail image (on the fly).
	/// Currently, however we re-use the scaled-down version of the
	/// thumbnail image.
	public partial class ThumbnailViewer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Receives button releases on the tile; the button is passed on as is, so the listener
		/// decides which buttons count as clicks.
		/// </summary>
		public interface ThumbnailViewerListener {
			void clicked(ThumbnailViewer sender, MouseButtons button);
		}
		
		
		private System.ComponentModel.Container components = null;
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		private readonly ThumbnailBarCore core;
		private DataSource thumbnailDataSource;
		private Bitmap thumbnailBitmap;
		private FormsViewer thumbnailViewer;
		private ToolTip tooltip;
		private ThumbnailViewerListener listener;
		/** The most recent icon request; results of earlier requests are ignored. */
		private AsyncResult pendingIconResult;
		
		/** the group of this thumbnail. */
		private int group;
		/** the thumbnail of this group. */
		private int thumbnail;
		private int locationInSource;
		/** The displayed size in pixels (x & y sides are the same). */
		private int viewerSize;
		/** Keeps track of control thumbnail that may represent the start of a drag. */
		private System.Drawing.Rectangle dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
		
		private const int MARGIN = 4;
		
		/** DICOM tags. */
		private const int TAG_SERIES_DESCRIPTION = 0x0008103E;
		private const int TAG_IMAGE_POSITION = 0x00200032;
		private const int TAG_SAMPLES_PER_PIXEL = 0x00280002;
		private const int TAG_PHOTOMETRIC_INTERPRETATION = 0x00280004;
		private const int TAG_ROWS = 0x00280010;
		private const int TAG_COLUMNS = 0x00280011;
		private const int TAG_PIXEL_DATA = 0x7FE00010;
		
		
		/// <summary>
		/// The core must be non-null; construction ends by calling set(null, -1, -1), so a new tile
		/// starts empty with no listener and the default background colour.
		/// </summary>
		public ThumbnailViewer(ThumbnailBarCore core, int viewerSize)
		{
			logger = Log.getLogger(this);
			this.viewerSize = viewerSize;
			// InitializeComponent reads viewerSize for the initial Size, so the field must be
			// assigned before this call.
			InitializeComponent();
			
			if (core == null)
				throw new AppIllegalArgumentException("ThumbnailBarCore must be non-null.");
			this.core = core;
			tooltip = new ToolTip();
			
			// Handlers are attached only to controls present now; a FormsViewer added later by
			// initializeViewer does not receive them from here.
			addMouseUp(this);
			addMouseDown(this);
			addMouseMove(this);
			addQueryContinueDrag(this);
			
			// Group and thumbnail of -1 mean "no thumbnail": updateSource then finds no source and
			// updateSelected keeps the default colour.
			this.set(null, -1, -1);
			
			tooltip.InitialDelay = 50;
		}
		
		#region Disposal
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			
			base.Dispose(disposing);
		}
		#endregion
		
		
		//----------
		// Sizing
		//----------
		public virtual void setViewerSize(int viewerSize)
		{
			if (viewerSize == this.viewerSize)
				return;
			
			this.viewerSize = viewerSize;
			
			// Width and Height are both set to viewerSize, so the tile stays square.
			if (Width != viewerSize)
				Width = viewerSize;
			if (Height != viewerSize)
				Height = viewerSize;
				
			// The bitmap is rebuilt only when the new size leaves room inside the margins on both
			// sides; at 8 pixels or less the old bitmap stays.
			if (thumbnailBitmap != null && viewerSize > 2 * MARGIN)
				refreshThumbnailBitmap();
		}
		
		
		//------
		// Get
		//------
		
		public virtual void set(ThumbnailViewerListener listener, int group, int thumbnail)
		{
			setListener(listener);
			setThumbnail(group, thumbnail);
		}
		
		public virtual void unset()
		{
			set(null, -1, -1);
		}
		
		private void setListener(ThumbnailViewerListener listener)
		{
			this.listener = listener;
		}
		
		private ThumbnailViewerListener getListener()
		{
			return listener;
		}
		
		public virtual int getGroup()
		{
			return group;
		}
		
		public virtual void setThumbnail(int group, int thumbnail)
		{
			this.group = group;
			this.thumbnail = thumbnail;
			updateSource();
			updateSelected();
		}
		
		public virtual int getThumbnail()
		{
			return thumbnail;
		}
		
		private DataSource getSource()
		{
			return thumbnailDataSource;
		}
		
		private void updateSource()
		{
			DataSource source = null;
			if (group >= 0 && thumbnail >= 0)
				source = core.getThumbnailSource(group, thumbnail);
			
			// The displayed image is also chosen again when the core's location in the source has
			// changed, even if the source itself is the same.
			if (source != getSource() || core.getLocationInSource() != locationInSource)
			{
				// Remove the image viewer and the corresponding data slice
				// from the former thumbnail.
				if (source == null || source.content().size() <= 0)
				{
					pendingIconResult = null;
					cleanupViewer();
					cleanupBitmap();
				}
				else
				{
					DataNode image = getThumbnailImage(source);
					AsyncResult result = getIconFromImage(image);
					// The icon arrives asynchronously; IconListener either installs a bitmap or
					// falls back to an embedded viewer when the result comes in.
					pendingIconResult = result;
					result.notify(new IconListener(this));
					string tooltip = getThumbnailTooltip(image);
					setToolTip(this, tooltip);
				}
				
				// Stored even when null, so that a later call with the same empty source and
				// location does nothing.
				thumbnailDataSource = source;
			}
		}
		
		
		//---------
		// Helpers
		//---------
		private DataNode getThumbnailImage(DataSource source)
		{
			// Copied before sorting so that the source's own content order is left untouched.
			java.util.List images = new java.util.ArrayList(source.content());
			java.util.Collections.sort(images, positionComparator);
			// Recorded here so that updateSource can tell whether the location has changed since
			// the image was picked.
			locationInSource = core.getLocationInSource();
			// The location is treated as a percentage of the sorted list. For example, with 11
			// images and a location of 50, index (10 * 50) / 100 = 5 is picked. A location above
			// 100 would index past the end.
			return (DataNode) images.get((images.size() - 1) * locationInSource / 100);
		}
		
		private void setThumbnailBitmap(DataSet icon)
		{
			thumbnailBitmap = createThumbnailBitmap(icon);
			if (thumbnailBitmap != null)
			{
				BackgroundImage = thumbnailBitmap;
				// Centred rather than stretched, because the bitmap is already built at the tile
				// size minus the margins.
				BackgroundImageLayout = ImageLayout.Center;
			}
		}
		
		private void refreshThumbnailBitmap()
		{
			if (thumbnailBitmap == null || thumbnailDataSource == null)
				return;
			
			DataNode image = getThumbnailImage(thumbnailDataSource);
			AsyncResult result = getIconFromImage(image);
			DataSet icon = null;
			// Reads the state without waiting for completion or registering a listener; if the
			// icon is not ready yet, the current bitmap is kept.
			icon = (DataSet) result.state();
			if (icon != null)
				setThumbnailBitmap(icon);
		}
		
		
		public virtual string getThumbnailTooltip(DataNode image)
		{
			string toolTip = "";
			
			if (core.getModel().contains(ThumbnailBar.Model.tooltip))
			{
				// NOTE: The attribute _must_ be a list of _tags_.
				DataAttribute attr = core.getModel().get(ThumbnailBar.Model.tooltip);
				
				// Each entry names an attribute definition; entries without a definition are
				// logged and skipped.
				string[] values = (string[]) attr.toArray(new string[0]);
				if (values != null)
				{
					Infospace infospace = ContextBroker.infospace();
					for (int i = 0; i < values.Length; i++)
					{
						AttributeDefinition def = infospace.getAttributeDefinition(values[i]);
						if (def == null)
						{
							logger.error("Invalid item in the 'tooltip' attribute: " + values[i]);
							continue;
						}
						
						// NOTE: The attribute must reside within the image/node.
						DataAttribute at = DataModelUtil.getAttributeFromImage(image, def.getTag());
						
						if (at != null && at.size() > 0)
							toolTip += (at.toXmlString() + "\\");
					}
					
					if (toolTip != null && toolTip.EndsWith("\\"))
						toolTip = toolTip.Substring(0, toolTip.Length - 1);
				}
			}
			
			// If no tooltip values were found, falls back to the series description of the image's
			// series, or an empty string.
			return (toolTip == null || toolTip.Length <= 0) ? DataModelUtil.getSeriesFromImage(image).getStringAt(TAG_SERIES_DESCRIPTION, 0, "") : toolTip;
		}
		
		
		public virtual void updateSelected()
		{
			Color color = SystemColors.Control;
			
			// A selected thumbnail with active output uses the highlight colour; one without uses
			// the selected colour. Each colour must be configured as exactly three integers, r g
			// b, and otherwise falls back to green or dark green.
			if (group >= 0 && thumbnail >= 0 && core.isThumbnailSelected(group, thumbnail))
			{
				if (core.thumbnailHasActiveOutput(group, thumbnail))
				{
					if (!core.getModel().contains(ThumbnailBar.Model.highlightColor))
					{
						color = Color.Green;
					}
					else
					{
						DataAttribute attr = core.getModel().get(ThumbnailBar.Model.highlightColor);
						
						int[] values = (int[]) attr.toArray(new int[0]);
						if (values.Length != 3)
						{
							logger.warning("Invalid value for 'highlightColor' attribute. Expected format is: 'r g b'.");
							color = Color.Green;
						}
						else
						{
							// Color.FromArgb throws when a component lies outside 0 to 255.
							color = Color.FromArgb(values[0], values[1], values[2]);
						}
					}
				}
				else
				{
					if (!core.getModel().contains(ThumbnailBar.Model.selectedColor))
					{
						color = Color.DarkGreen;
					}
					else
					{
						DataAttribute attr = core.getModel().get(ThumbnailBar.Model.selectedColor);
						
						int[] values = (int[]) attr.toArray(new int[0]);
						if (values.Length != 3)
						{
							logger.warning("Invalid value for 'selectedColor' attribute. Expected format is: 'r g b'.");
							color = Color.DarkGreen;
						}
						else
						{
							color = Color.FromArgb(values[0], values[1], values[2]);
						}
					}
				}
			}
			
			// The colour is only assigned when it differs, which avoids a needless repaint.
			if (!color.Equals(BackColor))
				BackColor = color;
		}
		
		
		//---------
		// Utility
		//---------
		private void cleanupViewer()
		{
			// Clear the viewer, if we have one.
			if (thumbnailViewer != null)
			{
				// Clears the viewlet wired to the first data pin before disconnecting the port, so
				// the old image is released from the viewer.
				if (thumbnailViewer.port("#DataPort").count() > 0)
				{
					object wire = thumbnailViewer.port("#DataPort").pin(0).wire();
					if (wire is DataViewlet)
					{
						DataViewlet dv = (DataViewlet) wire;
						dv.clear();
					}
					thumbnailViewer.port("#DataPort").clear();
				}
				// Clears the tooltip on all children, including the viewer that is about to be
				// removed.
				setToolTip(this, null);
				Controls.Remove(thumbnailViewer);
				thumbnailViewer = null;
			}
		}
		
		private void cleanupBitmap()
		{
			if (thumbnailBitmap != null)
			{
				BackgroundImage = null;
				thumbnailBitmap = null;
			}
		}
		
		
		//
		// Helpers
		//
		/**
		 * Recursively add the 'mouseUp' to all children.
		 */
		private void addMouseUp(Control c)
		{
			foreach (Control child in c.Controls)
				addMouseUp(child);
			
			c.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mouseUp);
		}
		
		/**
		 * Recursively add the 'mouseDown' to all children.
		 */
		private void addMouseDown(Control c)
		{
			foreach (Control child in c.Controls)
				addMouseDown(child);
			
			c.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mouseDown);
		}
		
		/**
		 * Recursively add the 'mouseMove' to all children.
		 */
		private void addMouseMove(Control c)
		{
			foreach (Control child in c.Controls)
				addMouseMove(child);
			
			c.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mouseMove);
		}
		
		/// <summary>
		/// Children are passed to addMouseDown rather than to this method.
		/// </summary>
		private void addQueryContinueDrag(Control c)
		{
			foreach (Control child in c.Controls)
				addMouseDown(child);
			
			c.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.queryContinueDrag);
		}
		
		
		//
		// ToolTips
		//
		/**
		 * Recursively add the 'text' as tooltip to all children.
		 */
		private void setToolTip(Control c, string text)
		{
			foreach (Control child in c.Controls)
				setToolTip(child, text);
			
			tooltip.SetToolTip(c, text);
		}
		
		
		//
		// Mouse events
		//
		/**
		 * Used for mouse clicks (on MouseBut.MIDDLE and MouseButt.RIGHT). <BR>
		 */
		private void mouseUp(object sender, MouseEventArgs e)
		{
			// Any button release ends a possible drag, and the listener is told about every
			// button.
			dragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
			
			if (listener != null)
				listener.clicked(this, e.Button);
		}
		
		// Can use to determine where the drag starts
		/**
		 * Used for the beginning of drag events. <BR>
		 */
		private void mouseDown(object sender, MouseEventArgs e)
		{
			// Only the left button can start a drag; any other button clears the drag box.
			if (e.Button.Equals(MouseButtons.Left))
			{
				// Remember the point where the mouse down occurred.
				// The DragSize indicates the size that the mouse can move
				// before a drag event should be started.                
				Size dragSize = SystemInformation.DragSize;
				
				// Create a rectangle using the DragSize, with the mouse position as being
				// in the center of the rectangle.
				dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
			}
			else
				// Reset the rectangle if the mouse is not over a drag target.
				dragBoxFromMouseDown = Rectangle.Empty;
		}
		
		/**
		 * Used for mouse movement and performing the drag and drop at the appropriate moment. <BR>
		 */
		private void mouseMove(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left).Equals(MouseButtons.Left) &&
				!dragBoxFromMouseDown.Equals(Rectangle.Empty) &&
				!dragBoxFromMouseDown.Contains(e.X, e.Y))
			{
				// The source is passed under the "DataSource" format; it is null when the tile is
				// empty.
				System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject("DataSource", getSource());
				// Start drag and drop
				DoDragDrop(data, DragDropEffects.Copy);
			}
		}
		
		/**
		 * Used to continue the drag events in case they are not being performed in an appropriate location. <BR>
		 */
		private void queryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
		}
		
		
		private ContextAspectFactory factory()
		{
			return (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
		}
		
		private AsyncResult getIconFromImage(DataNode image)
		{
			return new IconAsyncResult(factory(), image);
		}
		
		/// <summary>
		/// Only MONOCHROME1, MONOCHROME2, PALETTE COLOR and RGB are dispatched; any other or
		/// missing photometric interpretation yields null, and setThumbnailBitmap then keeps the
		/// previous background image.
		/// </summary>
		private Bitmap createThumbnailBitmap(DataSet icon)
		{
			byte[] iconPixels = readPixelData(icon);
			
			Bitmap newBitmap = null;
			
			string photoInterp = icon.getStringAt(TAG_PHOTOMETRIC_INTERPRETATION, 0, null);
			
			// Monochrome
			if (string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0)
			{
				newBitmap = createMonochromeThumbnailBitmap(icon, iconPixels, photoInterp);
			}
			else if (string.CompareOrdinal(photoInterp, "MONOCHROME2") == 0)
			{
				newBitmap = createMonochromeThumbnailBitmap(icon, iconPixels, photoInterp);
			}
			// Color
			else if (string.CompareOrdinal(photoInterp, "PALETTE COLOR") == 0)
			{
				newBitmap = createPaletteThumbnailBitmap(icon, iconPixels);
			}
			else if (string.CompareOrdinal(photoInterp, "RGB") == 0)
			{
				newBitmap = createRgbThumbnailBitmap(icon, iconPixels);
			}
			
			return newBitmap;
		}
		
		/** Aware of the MARGIN. */
		private Bitmap createRgbThumbnailBitmap(DataSet icon, byte[] iconPixels)
		{
			int iconWidth = icon.getIntAt(TAG_COLUMNS, 0, 0);
			int iconHeight = icon.getIntAt(TAG_ROWS, 0, 0);
			
			int iconSamplesPerPixel = icon.getIntAt(TAG_SAMPLES_PER_PIXEL, 0, 0);
			
			// The bitmap fills the tile minus MARGIN on each side; when the tile is smaller than 2
			// * MARGIN no bitmap is built.
			int paddedThumbnailHeight = this.Height - 2 * MARGIN;
			int paddedThumbnailWidth = this.Width - 2 * MARGIN;
			if (paddedThumbnailHeight < 0 || paddedThumbnailWidth < 0) return null;
			
			// Try to resize to the max. dimensions possible without the need to repeat any icon pixels.
			int borderPixelLeft = 0;
			float heightFactor = 0.0f;
			float widthFactor = 0.0f;
			
			// Always keep the bitmap rectangular -> maximize the larger dimension first.
			int thumbnailWidth = paddedThumbnailWidth;
			int thumbnailHeight = paddedThumbnailHeight;
			// The larger icon dimension is fitted to the padded area and the other is scaled to
			// keep the aspect ratio. The leftover space is centred as black bars: top and bottom
			// when the icon is wider, left and right otherwise.
			bool widthLarger = (iconHeight < iconWidth);
			if (!widthLarger)
			{
				// Maximize the image height first.
				thumbnailWidth = java.lang.Math.round(paddedThumbnailHeight * ((float) iconWidth / iconHeight));
				borderPixelLeft = (paddedThumbnailWidth - thumbnailWidth) / 2;
				// The factors map each thumbnail pixel back to icon pixels; sampling uses the
				// nearest pixel, with no filtering.
				heightFactor = (float) iconHeight / paddedThumbnailHeight;
				widthFactor = (float) iconWidth / thumbnailWidth;
			}
			else
			{
				thumbnailHeight = java.lang.Math.round(paddedThumbnailWidth * ((float) iconHeight / iconWidth));
				borderPixelLeft = (paddedThumbnailHeight - thumbnailHeight) / 2;
				widthFactor = (float) iconWidth / paddedThumbnailWidth;
				heightFactor = (float) iconHeight / thumbnailHeight;
			}
			
			
			Bitmap bitmap = new Bitmap(paddedThumbnailWidth, paddedThumbnailHeight);
			// Lock and copy use Format24bppRgb, whose memory order is B,G,R, so the RGB source
			// samples are written in reverse order.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, paddedThumbnailWidth, paddedThumbnailHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			IntPtr scan0 = data.Scan0;
			int stride = data.Stride;
			
			int x;
			int i;
			int count;
			// Sized by stride, not width * 3, because GDI+ pads each row to a multiple of 4 bytes.
			byte[] result = new byte[paddedThumbnailHeight * stride];
			
			// Padded with black
			if (widthLarger)
			{
				// Top border
				for (i = 0; i < borderPixelLeft; i++)
				{
					int i1 = i * stride;
					x = 0; count = 0;
					while (x < paddedThumbnailWidth)
					{
						result[i1 +  count     ] = 0;
						result[i1 +  count  + 1] = 0;
						result[i1 +  count  + 2] = 0;
						x++; count += 3;
					}
				}
				
				// Icon part
				for (i = borderPixelLeft; i < borderPixelLeft + thumbnailHeight; i++)
				{
					int newY = java.lang.Math.round((i - borderPixelLeft) * heightFactor);
					int iconRowOffset = newY * iconWidth;
					int i1 = i * stride;
					x = 0; count = 0;
					while (x < paddedThumbnailWidth)
					{
						// The icon is assumed to be interleaved RGB (pixel by pixel). Samples that
						// would fall past the end of the icon data are written as black instead of
						// being read.
						int offset = java.lang.Math.round(iconRowOffset + x * widthFactor) * iconSamplesPerPixel;
						
						if (offset + 2 < iconPixels.Length)
						{
							result[i1 +  count     ] = iconPixels[offset + 2];
							result[i1 +  count  + 1] = iconPixels[offset + 1];
							result[i1 +  count  + 2] = iconPixels[offset + 0];
						}
						else
						{
							result[i1 +  count     ] = 0;
							result[i1 +  count  + 1] = 0;
							result[i1 +  count  + 2] = 0;
						}
						
						x++; count += 3;
					}
				}
				
				// Bottom border
				for (i = borderPixelLeft + thumbnailHeight; i < paddedThumbnailHeight; i++)
				{
					int i1 = i * stride;
					x = 0; count = 0;
					while (x < paddedThumbnailWidth)
					{
						result[i1 +  count     ] = 0;
						result[i1 +  count  + 1] = 0;
						result[i1 +  count  + 2] = 0;
						x++; count += 3;
					}
				}
			}
			else
			{
				// Icon part
				for (i = 0; i < paddedThumbnailHeight; i++)
				{
					int newY = java.lang.Math.round(i * heightFactor);
					int iconRowOffset = newY * iconWidth;
					int i1 = i * stride;
					// Left border
					x = 0; count = 0;
					while (x < borderPixelLeft)
					{
						result[i1 +  count     ] = 0;
						result[i1 +  count  + 1] = 0;
						result[i1 +  count  + 2] = 0;
						x++; count += 3;
					}
					
					// Non border
					x = borderPixelLeft; count = x * 3;
					while (x < borderPixelLeft + thumbnailWidth)
					{
						int offset = java.lang.Math.round(iconRowOffset + (x - borderPixelLeft) * widthFactor) * iconSamplesPerPixel;
						
						if (offset + 2 < iconPixels.Length)
						{
							result[i1 +  count     ] = iconPixels[offset + 2];
							result[i1 +  count  + 1] = iconPixels[offset + 1];
							result[i1 +  count  + 2] = iconPixels[offset + 0];
						}
						else
						{
							result[i1 +  count     ] = 0;
							result[i1 +  count  + 1] = 0;
							result[i1 +  count  + 2] = 0;
						}
						
						x++; count += 3;
					}
					
					// Right border
					x = borderPixelLeft + thumbnailWidth; count = x * 3;
					while (x < paddedThumbnailWidth)
					{
						result[i1 +  count     ] = 0;
						result[i1 +  count  + 1] = 0;
						result[i1 +  count  + 2] = 0;
						x++; count += 3;
					}
				}
			}
			
			Marshal.Copy(result, 0, scan0, result.Length);
			bitmap.UnlockBits(data);
			return bitmap;
		}
		
		public virtual byte[] readPixelData(DataSet dataSetWithPixelData)
		{
			BulkStreaming bulk = (BulkStreaming) dataSetWithPixelData.getBulkAt(TAG_PIXEL_DATA, 0);
			BulkStream stream = bulk.getStream();
			
			// Read the entire icon row from the icon stream.
			int bulkDataLength = stream.getLength();
			
			// Buffer size equals the whole pixel data length, so the full pixel data element is
			// read into memory at once.
			lornevia.data.dicom.DcmIO dcmIO = new lornevia.data.dicom.DcmIO(null, bulkDataLength);
			
			stream.read(dcmIO.getMapAddress(), bulkDataLength);
			
			byte[] iconRowPixels = new byte[bulkDataLength];
			dcmIO.read(0, bulkDataLength, iconRowPixels);
			
			return iconRowPixels;
		}
		
		
		private void InitializeComponent()
		{
			// Defaults
			BackColor = SystemColors.Control;
			
			// Size
			Name = "ThumbnailViewer";
			Size = new System.Drawing.Size(viewerSize, viewerSize);
		}
		
		#region Comparison
		private static readonly java.util.Comparator positionComparator = new PositionComparator();
		
		/// <summary>
		/// Sorts by the third component of the image position, largest first; null nodes go to the
		/// end. An image without a position gets Double.MIN_VALUE, which is the smallest positive
		/// double, not a negative value.
		/// </summary>
		private class PositionComparator : java.util.Comparator
		{
			public int compare(object o1, object o2)
			{
				if (o1 == o2) return 0;
				if (o1 == null) return 1;
				if (o2 == null) return -1;
				
				DataSet image1 = (DataNode)o1;
				DataSet image2 = (DataNode)o2;
				
				double val1 = image1.getDoubleAt(TAG_IMAGE_POSITION, 2, java.lang.Double.MIN_VALUE);
				double val2 = image2.getDoubleAt(TAG_IMAGE_POSITION, 2, java.lang.Double.MIN_VALUE);
				
				return (val1 > val2) ? -1 : ((val1 < val2) ? 1 : 0);
			}
		}
		#endregion
		
		
		//=============================================
		//
		// Supporting classes
		//
		//=============================================
		private class IconListener : AsyncResult.Listener
		{
			private readonly ThumbnailViewer viewer;
			
			public IconListener(ThumbnailViewer viewer)
			{
				this.viewer = viewer;
			}
			
			public void completed(AsyncResult ar)
			{
				if (ar != viewer.pendingIconResult)
					return;
				IconAsyncResult iconResult = (IconAsyncResult) ar;
				DataNode image = iconResult.getNode();
				
				DataSet icon = (DataSet) ar.state();
				if (icon != null && icon.contains(TAG_PIXEL_DATA))
				{
					viewer.cleanupViewer();
					viewer.setThumbnailBitmap(icon);
				}
				else
				{
					viewer.cleanupBitmap();
					// Without usable icon pixels, the image is rendered by a FormsViewer instead,
					// using a presentation state derived from the image with auto window/level
					// applied.
					if (viewer.thumbnailViewer == null)
					{
						viewer.thumbnailViewer = new FormsViewer();
						viewer.initializeViewer();
					}
					
					DataNode softCopyPresentation = lornevia.data.dicom.SoftcopyPresentation.derive(image);
					viewer.core.applyAutoWL(image, softCopyPresentation);
					
					DataViewlet viewlet = (DataViewlet) viewer.thumbnailViewer.port("#DataPort").pin(0).wire();
					// The clear and put are wrapped in one update so the viewlet swaps images in a
					// single step.
					viewlet.beginUpdate();
					viewlet.clear();
					viewlet.put(image, softCopyPresentation);
					viewlet.endUpdate();
				}
			}
		}
		
		private static class PixelAllocationType
		{
			/** Unsupported. */
			public const int UNKNOWN = -1;
			
			/** Monochrome, no lookup table (WL expected to be externally configurable). */
			public const int PIX8BITM1  = 0;
			public const int PIX16BITM1 = 1;
			public const int PIX12BITM1 = 2;
			public const int PIX10BITM1 = 3;
			/** Monochrome, includes a lookup table (WL: use nominal values, but otherwuse ignore W/L DataModel). */
			public const int PIX8BITM2  = 4;
			public const int PIX16BITM2 = 5;
			public const int PIX12BITM2 = 6;
			public const int PIX10BITM2 = 7;
			/** Color. */
			public const int PIX8BITRGB = 8;
			public const int PIX8BITPAL = 9;
			
			
			/// <summary>
			/// Returns UNKNOWN for any combination not listed, including 16-bit colour and 16-bit
			/// data with bits stored other than 10, 12 or 16.
			/// </summary>
			public static int getType(int bitsAllocated, int bitsStored, int samplesPerPixel, string photoInterp)
			{
				if (bitsAllocated == 8)
				{
					if (string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0)
					{
						if (samplesPerPixel == 1) return PixelAllocationType.PIX8BITM1;
					}
					else if (string.CompareOrdinal(photoInterp, "MONOCHROME2") == 0)
					{
						if (samplesPerPixel == 1) return PixelAllocationType.PIX8BITM2;
					}
					else if (string.CompareOrdinal(photoInterp, "PALETTE COLOR") == 0)
					{
						if (samplesPerPixel == 1) return PixelAllocationType.PIX8BITPAL;
					}
					else if (string.CompareOrdinal(photoInterp, "RGB") == 0)
					{
						if (samplesPerPixel == 3) return PixelAllocationType.PIX8BITRGB;
					}
				}
				else if (bitsAllocated == 16)
				{
					// With 16 bits allocated, a null photoInterp throws here, whereas in the 8-bit
					// branch it simply falls through to UNKNOWN.
					if (photoInterp.IndexOf("MONOCHROME", StringComparison.Ordinal) == 0)
					{
						if (bitsStored == 10)
							return (string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0) ? PixelAllocationType.PIX10BITM1 : PixelAllocationType.PIX10BITM2;
						else if (bitsStored == 12)
							return (string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0) ? PixelAllocationType.PIX12BITM1 : PixelAllocationType.PIX12BITM2;
						else if (bitsStored == 16)
							return (string.CompareOrdinal(photoInterp, "MONOCHROME1") == 0) ? PixelAllocationType.PIX16BITM1 : PixelAllocationType.PIX16BITM2;
					}
				}
				
				return PixelAllocationType.UNKNOWN;
			}
		}
	}
}

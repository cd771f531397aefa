/*
 * Shows one or more colour maps as a row or column of viewers inside a Windows Forms control.
 * ColourBarCLR passes its port and model calls to a ColourBarCore and listens for its events. On
 * add, remove or change events it creates, drops or updates a ColourBarCell at the same index,
 * which keeps its cell list parallel to the core's maps. Each cell wraps a viewer whose model
 * holds the colour map in a scheme data set, and turns its geometry by 90 degrees when resizing
 * moves it between tall and wide. A fixed 2x2 byte image is offered as a bulk stream, through a
 * streaming hub that holds the pixels and a stream object that holds the read position.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using java.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using Object = System.Object;
using String = System.String;

namespace lornevia.application.ui.colourbar
{

	[JavaInterface]
	public interface ColourBar : Actor,Portal,Attachable,Viewable
	{
		public const String MODEL = "#ModelPort";
		
		sealed class Model
		{
			/// <summary>
			/// Builds one shared prototype from the infospace's null data set on the first call
			/// only, then returns a new DataSet constructed from that prototype on every call.
			/// </summary>
			public static DataSet template()
			{
				if (Model.prototype == null)
					Model.prototype = new DataSet(ContextBroker.infospace().nullDataSet);
				return new DataSet(Model.prototype);
			}
			
			private static DataSet prototype;
		}
		
		sealed class Infoset
		{
			public const String prefix = "colourbar";
			
			/// <summary>
			/// Resolved once, when this class is first initialized, by looking up the "colourbar"
			/// prefix in the infospace.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix);
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(ColourBar.Infoset));
			}
			
			public static void  init()
			{
			}
		}
	}

	public partial class ColourBarCell
	{
		private Object parent;
		private ColourBarCellViewer cellViewer;
		private Viewer viewer;
		private DataCluster cluster;
		private DataView dataView;
		private GeomTrafo geomTrafo;
		/// <summary>
		/// True while geomTrafo carries a 90 degree turn that setOrientation applied and has not
		/// yet undone.
		/// </summary>
		private bool turned;
		private String[] colourMap;
		private Logger logger;
		private ColourBarCellViewer.Listener cellViewerListener;
		
		public class ViewerListener : ColourBarCellViewer.Listener
		{
			private ColourBarCell cell;
			
			public ViewerListener(ColourBarCell cell)
			{
				this.cell = cell;
			}
			
			public virtual void  resized()
			{
				cell.setOrientation();
			}
		}

		public ColourBarCell(Object parent,String[] colourMap)
		{
			this.cellViewerListener = new ColourBarCell.ViewerListener(this);
			this.parent = parent;
			this.colourMap = colourMap;
			cluster = new DataCluster(ContextBroker.infospace());
			logger = Log.getLogger(this);
			initialize();
		}
		
		//-------------------------------------------------
		// colour map
		
		public  virtual void  setColourMap(String[] colourMap)
		{
			this.colourMap = colourMap;
			// Storing the array alone changes nothing on screen; the private overload writes it
			// into the viewer's model.
			setColourMap();
		}
		
		//-------------------------------------------------
		// component
		
		public  virtual Object getControl() 
		{
			return viewer;
		}
		
		//-------------------------------------------------
		// helpers
		
		private void  setColourMap()
		{
			// Walks from the viewer model to its root data set and then to the scheme child, where
			// the colour map array is finally stored.
			DataSet model = viewer.getModel();
			DataSet root = model.getDataSetAt(1074221312, 0);
			DataSet scheme = root.getDataSetAt(1074221573, 0, null);
			// With no scheme present, a "viewer:Scheme" data set is created and attached to the
			// root first, so the map always has a place to go.
			if (scheme == null)
			{
				scheme = root.infospace().createDataSet("viewer:Scheme");
				root.setAt(1074221573, 0, scheme);
			}
			scheme.set(1074221060, colourMap);
		}
		
		//-------------------------------------------------
		// helpers
		
		private void  setOrientation()
		{
			DataSet area = geomTrafo.getDisplayedArea();
			// The longer side, e.g. 200 for a 20 by 200 viewer.
			double max = java.lang.Math.max(cellViewer.getWidth(), cellViewer.getHeight());
			// Turning only when the shape crosses between tall and wide keeps the turns paired:
			// 270 after 90 makes a full 360 and restores the start. Example: a turned viewer
			// resized to 20 by 200 gets turn(270) and turned becomes false; a later 200 by 20
			// resize turns 90 again.
			if (cellViewer.getWidth() < cellViewer.getHeight())
			{
				// near along top
				if (turned)
				{
					geomTrafo.turn(270);
					turned = false;
				}
			}
			else
			{
				// near along left
				if (!turned)
				{
					geomTrafo.turn(90);
					turned = true;
				}
			}
			// The longer side is written as the magnification ratio on every call, even when no
			// turn happened.
			area.setAt(lornevia.data.dicom.Dicom.presentationPixelMagnificationRatio, 0, max);
		}
		
		//-------------------------------------------------
		// stream class for image representation of the pseudo colour table
		
		[JavaInterfaces("1;lornevia/data/BulkStreaming;")]
		public class ColourBarCellImageStreaming:BulkStreaming
		{
			private int rows;
			private int cols;
			private int size;
			private int[] pixels;
			public  ColourBarCellImageStreaming()
			{
				// A 2 by 2 image with one byte per pixel, so size is 4; the first two bytes are
				// 255 and the last two are 0.
				rows = 2;
				cols = 2;
				this.size = rows * cols;
				this.pixels = new int[size];
				pixels[0] = 255;
				pixels[1] = 255;
				pixels[2] = 0;
				pixels[3] = 0;
			}
			
			public  virtual String getTransferSyntax()
			{
				return "1.2.840.10008.1.2.1";
			}
			
			public  virtual String getFileName()
			{
				// The runtime class name serves as the file name.
				return com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName();
			}
			
			public  virtual BulkStream getStream()
			{
				// Each call returns a new stream starting at position 0, so callers read
				// independently of one another.
				return new ColourBarCellImageStream(this);
			}
			
			[JavaFlags(0)]
			public  virtual int length()
			{
				return size;
			}
			
			/// <summary>
			/// Copies up to count pixel bytes from offset into the buffer at address and returns
			/// how many were written. Example with size 4: offset 3 and count 10 clip count to 1
			/// and write pixels[3]; offset 4 clips count to 0; offset 5 returns 0 at once.
			/// </summary>
			[JavaFlags(0)]
			public  virtual int read(long address,int offset,int count)
			{
				if ((offset < 0) || (count < 0))
					throw new IllegalArgumentException();
				if (offset > size)
					// beyond end of stream
					return 0;
				if ((offset + count) > size)
					// clip to end of stream
					count = size - offset;
				WriteBuffer buffer = new WriteBuffer(address, count);
				for (int k = offset; k < (offset + count); k++)
					buffer.putByte((sbyte) (pixels[k]));
				return count;
			}
		}

		[JavaInterfaces("1;lornevia/data/BulkStream;")]
		public class ColourBarCellImageStream:BulkStream
		{
			private readonly ColourBarCellImageStreaming hub;
			/// <summary>
			/// The cursor lives here rather than in the hub, which only serves reads at a given
			/// offset.
			/// </summary>
			private int position;

			public  ColourBarCellImageStream(ColourBarCellImageStreaming hub)
			{
				position = 0;
				this.hub = hub;
			}
			
			public  virtual void  setPosition(int pos)
			{
				// A position equal to the length is allowed and marks the end, where read then
				// returns 0.
				if (pos < 0 || pos > hub.length())
				{
					throw new IllegalArgumentException();
				}
				position = pos;
			}
			
			public  virtual int read(long buffer,int count)
			{
				// The position advances by the bytes fetched, so repeated reads walk through the
				// stream until 0 bytes are returned at the end.
				int numberOfFetchedBytes = hub.read(buffer, position, count);
				position += numberOfFetchedBytes;
				return numberOfFetchedBytes;
			}
			
			public  virtual String getTransferSyntax()
			{
				return hub.getTransferSyntax();
			}
			
			/// <summary>
			/// Reading and seeking are supported; write and setLength throw.
			/// </summary>
			public  virtual bool canRead()
			{
				return true;
			}
			
			public  virtual bool canWrite()
			{
				return false;
			}
			
			public  virtual bool canSeek()
			{
				return true;
			}
			
			public  virtual int getLength()
			{
				return hub.length();
			}
			
			public  virtual void  setLength(int length)
			{
				throw new UnsupportedOperationException();
			}
			
			public  virtual int getPosition()
			{
				return position;
			}
			
			public  virtual void  write(long buffer,int count)
			{
				throw new UnsupportedOperationException();
			}
		}
	}

	public class ColourBarCellViewer
	{
		private Listener listener;
		private Viewer viewer;

		public ColourBarCellViewer(Listener listener,Object parent)
		{
			this.listener = listener;
			// The FormsViewer is used as a Control, so width, height and the Resize event all come
			// from the Windows Forms control.
			viewer = new FormsViewer();
			Control control = (Control) viewer;
			control.Resize += viewer_Resize;
		}

		public  virtual Viewer getViewer()
		{
			return this.viewer;
		}
		
	    public  virtual int getWidth()
		{
			Control control = (Control) viewer;
			return control.Width;
		}

	    public  virtual int getHeight()
	    {
	        Control control = (Control) viewer;
	        return control.Height;
	    }

	    private void viewer_Resize(Object sender, EventArgs e)
		{
			// With no listener, resizes are ignored.
			if (listener != null)
			{
				listener.resized();
			}
		}
		
		//-------------------------------------------------
		// Listener
		[JavaInterface]
		public interface Listener
		{
			void  resized();
		}
	}

	[JavaInterfaces("1;lornevia/application/ui/colourbar/ColourBar;")]
	 public class ColourBarCLR:UserControl,ColourBar
	{
	    /// <summary>
	    /// core holds ports, model and colour maps; cells holds one ColourBarCell per core map at
	    /// the same index.
	    /// </summary>
	    private readonly ColourBarCore core;
	    private List cells;
	    private Container components;

		//-------------------------------------------------
		// construction
		
		public ColourBarCLR()
		{
			components = null;
			InitializeComponent();
			this.core = new ColourBarCore(this);
			// cells must exist and the core listener be registered before updateAll, which fills
			// the list from the core's current maps.
			cells = new ArrayList();
			this.core.addListener(new CoreListener(this));
			updateAll();
		}
		
		//-------------------------------------------------
		// dispose
		
		protected override void  Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		//-------------------------------------------------
		// ui events
		
		protected override void  OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Relays out the cells on every resize of the control.
			updateAppearance();
		}
		
		//-------------------------------------------------
		// Portal
		
		public  virtual Iterator ports()
		{
			return core.ports();
		}
		
		public  virtual Port port(String name)
		{
			return core.port(name);
		}
		
		public  virtual void  addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}
		
		public  virtual bool containsPort(String role)
		{
			return core.containsPort(role);
		}
		
		public  virtual void  clear()
		{
			core.clear();
		}
		
		public  virtual void  addListener(Portal.Listener listener)
		{
            core.addListener(listener);
		}
		
		public  virtual void  removeListener(Portal.Listener listener)
		{
            core.removeListener(listener);
		}
		
		//-------------------------------------------------
		// Actor
		
		public  virtual DataSet getModel()
		{
			return core.getModel();
		}
		
		public  virtual void  setModel(DataSet model)
		{
			core.setModel(model);
		}
		
		public  virtual void  attached(Pin pin)
		{
			core.attached(pin);
		}
		
		public  virtual void  detached(Pin pin)
		{
			core.detached(pin);
		}
		
		//-------------------------------------------------
		// actor events
		
		private void  handleColourBarEvent(ColourBarCore.ColourBarEvent e)
		{
			// Event types not matched here are ignored. Each index is a position in the core's map
			// list and is used unchanged as the position in cells.
			if (e is ColourBarCore.ColourBarAppearanceChanged)
			{
				updateAppearance();
			}
			else if (e is ColourBarCore.ColourBarColourMapAdded)
			{
				insertColourMap(((ColourBarCore.ColourBarColourMapAdded) e).index());
			}
			else if (e is ColourBarCore.ColourBarColourMapRemoved)
			{
				removeColourMap(((ColourBarCore.ColourBarColourMapRemoved) e).index());
			}
			else if (e is ColourBarCore.ColourBarColourMapChanged)
			{
				updateColourMap(((ColourBarCore.ColourBarColourMapChanged) e).index());
			}
		}
		
		//-------------------------------------------------
		// internals
		
		private void  updateAll()
		{
			// Removes index 0 once per existing cell, emptying the list, then inserts one cell per
			// core map in order, rebuilding cells from scratch.
			for (int k = cells.size(); k-- > 0;)
			{
				removeColourMap(0);
			}
			for (int k = 0; k < core.getNumMaps(); k++)
			{
				insertColourMap(k);
			}
		}
		
		private void  updateAppearance()
		{
			int mapCount = cells.size();
			if (mapCount > 0)
			{
				// Wider than tall lays cells side by side; integer division drops the remainder.
				// Example: Width 301, Height 40 and 3 maps give cells 100 wide at lefts 0, 100 and
				// 200, leaving 1 pixel unused.
				if (Width > Height)
				{
					int cellWidth = Width / mapCount;
					int cellHeight = Height;
					for (int k = 0; k < mapCount; k++)
					{
						ColourBarCell ColourBarCell = (ColourBarCell) cells.get(k);
						Control control = (Control) ColourBarCell.getControl();
						control.Left = k * cellWidth;
						control.Top = 0;
						control.Width = cellWidth;
						control.Height = cellHeight;
					}
				}
				else
				{
					int cellWidth = Width;
					// A square or tall control stacks cells: Width 40, Height 90 and 2 maps give
					// cells 45 high at tops 0 and 45.
					int cellHeight = Height / mapCount;
					for (int k = 0; k < mapCount; k++)
					{
						ColourBarCell ColourBarCell = (ColourBarCell) cells.get(k);
						Control control = (Control) ColourBarCell.getControl();
						control.Left = 0;
						control.Top = k * cellHeight;
						control.Width = cellWidth;
						control.Height = cellHeight;
					}
				}
			}
			// Visibility follows the core even when there are no cells to lay out.
			Visible = core.getVisible();
		}
		
		private void  insertColourMap(int index)
		{
			// The new cell gets the core's map at this index, takes the same index in cells, and
			// its viewer control becomes a child before layout is redone.
			ColourBarCell ColourBarCell = new ColourBarCell(this, core.getColourMap(index));
			cells.add(index, ColourBarCell);
			Controls.Add((Control) ColourBarCell.getControl());
			updateAppearance();
		}
		
		private void  removeColourMap(int index)
		{
			ColourBarCell ColourBarCell = (ColourBarCell) cells.get(index);
			// The child control is removed while the cell is still in the list, then the list
			// entry goes, shifting later cells down one index.
			Controls.Remove((Control) ColourBarCell.getControl());
			cells.remove(index);
			updateAppearance();
		}
		
		private void  updateColourMap(int index)
		{
			ColourBarCell ColourBarCell = (ColourBarCell) cells.get(index);
			// Only the colour map changes here; sizes and positions are left as they are.
			ColourBarCell.setColourMap(core.getColourMap(index));
		}
		
		private void  InitializeComponent()
		{
			Name = "ScrollBarCLR";
		}
		
		public class CoreListener : ColourBarCore.Listener
		{
			private ColourBarCLR owner;
			
			public CoreListener(ColourBarCLR owner)
			{
				this.owner = owner;
			}
			
			public virtual void  occurred(ColourBarCore.ColourBarEvent e)
			{
				// Being nested, this class can call the owner's private handler, which keeps that
				// handler off the public surface.
				owner.handleColourBarEvent(e);
			}
		}
	}
}

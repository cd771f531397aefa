/*
 * Controls a remote extrusion node (Proxy type 800) that combines binary inputs into a volume.
 * Inputs are tracked in a vector that is created on first use. Adding an input sends a Geometry
 * link message with its orientation, translation and zoom, and removing one sends an unlink with
 * no payload. Extents and the expression are sent as properties and the delta priority as a
 * Specific message. Incoming PRE_EXTRUDERCOMPUTE messages become ComputeEvent objects for the
 * listeners registered through addComputeListener.
 */
using System;

namespace lornevia.toolkit.imaging
{
	
	using com.ms.vjsharp;
	using lornevia.toolkit.utility;
	
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+BinaryVolumeExporter;")]
	public class Extruder : Proxy, Topology.BinaryVolumeExporter
	{
		private const int EXTRUDER_MSG_BASE = 800100;
		
		private const int EXTRUDER_MSG_DELTA_PRIORITY = 800101;
		
		/// <summary>
		/// getDeltaPriority returns this stored value, which starts at zero and is never read back
		/// from the connection.
		/// </summary>
		private int delta;
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public java.util.Vector inputs;

		private const int EXTRUDER_INPUT = 8001;
		
		private const int EXTRUDER_EXTENTS = 8002;
		
		private const int EXTRUDER_EXPRESSION = 8003;
		
		private const int PRE_EXTRUDERCOMPUTE = 800302;
		
		public static Extruder newInstance(ImagingConnection connection)
		{
			return new Extruder(connection);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public Extruder(Connection connection) : base(connection, 800)
		{
			this.delta = 0;
		}
		
		/// <summary>To create an event of type PRE_EXTRUDERCOMPUTE. </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			Proxy.Event proxyEvent;
			// Only PRE_EXTRUDERCOMPUTE messages produce an event object; every other type yields
			// null.
			if (type == PRE_EXTRUDERCOMPUTE)
				proxyEvent = new ComputeEvent(this, message);
			else
				proxyEvent = null;
			return proxyEvent;
		}
		
		public virtual int getDeltaPriority()
		{
			return this.delta;
		}
		
		public virtual void  setDeltaPriority(int delta)
		{
			this.delta = delta;
			new Specific(this, EXTRUDER_MSG_DELTA_PRIORITY).pack((int) delta).send();
		}
		
		public virtual bool hasInput(Topology.BinaryExporter input)
		{
			return ((System.Object) inputs != null)?inputs.contains(input):false;
		}
		
		public virtual void  addInput(Topology.BinaryExporter input, Matrix orientation, Vector translation, double zoomFactor)
		{
			if (input == null)
				throw new java.lang.NullPointerException("Null argument to addInput");
			if ((System.Object) inputs == null)
				inputs = new java.util.Vector(4);
			// A duplicate is ignored silently, so an input that is already attached gets no second
			// link message.
			if (inputs.contains(input))
				return ;
			inputs.addElement(input);
			// Geometry converts the matrix and vector to float arrays and links the input under
			// the EXTRUDER_INPUT label with type 17.
			me().connection.send(new Geometry(17, (Proxy) input, me(), true, EXTRUDER_INPUT, 0, orientation, translation, zoomFactor));
		}
		
		public virtual void  removeInput(Topology.BinaryExporter input)
		{
			if ((System.Object) inputs == null || !inputs.contains(input))
				return ;
			inputs.removeElement(input);
			// Unlinks by passing add as false with no payload, using the same type 17 and
			// EXTRUDER_INPUT label as addInput.
			me().connection.link((Proxy) input, me(), 17, false, EXTRUDER_INPUT, 0, (sbyte[]) null);
		}
		
		public virtual void  clearInput()
		{
			if ((System.Object) inputs == null || inputs.size() == 0)
				return ;
			// The loop iterates over a copy because removeInput deletes from inputs, which would
			// disturb an enumeration of the live vector.
			java.util.Enumeration elements = ((java.util.Vector) inputs.clone()).elements();
			while (elements.hasMoreElements())
			{
				Topology.BinaryExporter input = (Topology.BinaryExporter) elements.nextElement();
				removeInput(input);
			}
			inputs.removeAllElements();
		}
		
		public virtual void  setExtents(Extents extents)
		{
			Extruder em = this;
			int type = EXTRUDER_EXTENTS;
			int index = 0;

			// The first corner fills slots 0 to 2 and the other corner fills 3 to 5, so corners
			// (0,0,0) and (64,64,32) give {0,0,0,64,64,32}.
			int[] ints = new int[6];
			ints[0] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getCorner().x());
			ints[1] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getCorner().y());
			ints[2] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getCorner().z());
			ints[3] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getOtherCorner().x());
			ints[4] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getOtherCorner().y());
			ints[5] = com.ms.vjsharp.util.Utilities.doubleToInt(extents.getOtherCorner().z());
			em.setProperty(type, index, ints);
		}
		
		public virtual void  setExpression(System.String expression)
		{
			setProperty(EXTRUDER_EXPRESSION, 0, expression);
		}
		
		public virtual void  addComputeListener(Proxy.Listener listener)
		{
			addEventListener(PRE_EXTRUDERCOMPUTE, listener);
		}
		
		/// <summary>
		/// Undoes addComputeListener; both methods use the PRE_EXTRUDERCOMPUTE event type.
		/// </summary>
		public virtual void  removeFinishListener(Proxy.Listener listener)
		{
			removeEventListener(PRE_EXTRUDERCOMPUTE, listener);
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Specific:Proxy.Specific
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Extruder enclosing;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(Extruder enclosing_instance, int type):base(enclosing_instance.me(), type)
			{
				this.enclosing = enclosing_instance;
				if ((System.Object) enclosing_instance == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) enclosing_instance);
			}
		}
		
		/// <summary>Extruder geometry messages.
		/// 
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class Geometry : Core.ConnectWithLabel
		{
			/// <summary>
			/// The payload holds orientation and translation values plus the zoom and two trailing
			/// ints; with a 3x3 matrix and 3-vector that is 9 + 3 + 1 + 2 = 15 words.
			/// </summary>
			public Geometry(int type, int source, int sink, bool add, int labelName, int labelType, float[] orientation, float[] translation, float zoomFactor) : base(type, source, sink, add, labelName, labelType, Core.Format.Bits32, orientation.Length + translation.Length + 1 + 2)
			{
				// Values are written in this order: orientation, translation, zoom, then the ints
				// 1 and 0, which fills the word count reserved in the base call.
				for (int i = 0; i < orientation.Length; i++)
					putFloat(orientation[i]);
				for (int j = 0; j < translation.Length; j++)
					putFloat(translation[j]);
				putFloat(zoomFactor);
				putInt(1);
				putInt(0);
			}
			
			/// <summary>
			/// Passes the proxies' handles instead of the objects and narrows zoomFactor to float.
			/// </summary>
			public Geometry(int type, Proxy source, Proxy sink, bool add, int labelName, int labelType, Matrix orientation, Vector translation, double zoomFactor):this(type, source.handle, sink.handle, add, labelName, labelType, Extruder.Geometry.toFloat(orientation), Extruder.Geometry.toFloat(translation), (float) zoomFactor)
			{
			}
			
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static float[] toFloat(Matrix matrix)
			{
				// Entries are stored row by row, so entry (r, c) goes to index 3r + c; for
				// example, get(1, 2) goes to slot 5. Only the top-left 3x3 block is read.
				float[] values = new float[9];

				int i = 0;
				for (int r = 0; r < 3; r++)
				{
					for (int c = 0; c < 3; c++)
					{
						values[i] = (float) matrix.get(r, c);
						i++;
					}
				}

				return values;
			}

			
			[com.ms.vjsharp.cor.JavaFlags(8)]
			public static float[] toFloat(Vector vector)
			{
				// Copies exactly components 0 to 2 of the vector.
				float[] values = new float[3];

				for (int i = 0; i < 3; i++)
					values[i] = (float) vector.get(i);

				return values;
			}
		}
		
		/// <summary>Compute progress event.
		/// 
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ComputeEvent : Proxy.Event
		{
			public readonly int total_passes;
			
			public readonly int current_pass;
			
			public readonly int percentage_complete;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ComputeEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// The three ints are read in this order, so the message must carry total passes,
				// then current pass, then percentage.
				this.total_passes = message.getInt();
				this.current_pass = message.getInt();
				this.percentage_complete = message.getInt();
			}
			
			public bool isComplete()
			{
				bool complete;
				// Both conditions must hold, so pass 2 of 3 at 100 percent is not complete, and
				// neither is pass 3 of 3 at 99 percent.
				if (this.percentage_complete != 100 || this.current_pass != this.total_passes)
					complete = false;
				else
					complete = true;
				return complete;
			}
		}
	}
}

/*
 * Client-side proxy for a server object whose input is a Topology.BinaryVolumeExporter and which
 * is itself a Topology.VisibilityFilterExporter. Each setter caches its value in a field and sends
 * a set request; each getter returns only that cached field and never asks the server. Set
 * requests go through SpecificSet, which puts a SetCommand value and a zero word ahead of the
 * caller's arguments and pads the buffer before sending. Incoming event codes are turned by
 * constructEvent into FinishEvent or ChangeEvent objects. Listeners are registered under those
 * same codes.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging
{
	
	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+VisibilityFilterExporter;")]
	public class BinaryVolumeTransformer:Proxy, Topology.VisibilityFilterExporter
	{
		[JavaFlags(0)]
		public Topology.BinaryVolumeExporter input;
		
		[JavaFlags(0)]
		public bool gradient;
		
		private const int BP_DELTA_PRIORITY = 776;
		
		/// <summary>
		/// Last delta priority sent. It starts at 0 and only setDeltaPriority changes it.
		/// </summary>
		private int delta;
		/// <summary>
		/// Last position sent, starting at the origin. getPosition hands out a new Vector built
		/// from this field rather than the field itself.
		/// </summary>
		private Vector position;
		
		/// <summary>
		/// Event codes used both by constructEvent and as listener keys, so a listener added with
		/// addFinishListener is keyed to the code that constructEvent turns into a FinishEvent.
		/// </summary>
		private const int PRE_BVFFINISH = 293;
		private const int PRE_BVFCHANGE = 291;
		
		public static BinaryVolumeTransformer newInstance(ImagingConnection connection)
		{
			return new BinaryVolumeTransformer(connection);
		}
		
		[JavaFlags(4)]
		public BinaryVolumeTransformer(Connection connection):base(connection, 150)
		{
			delta = 0;
			position = new Vector(0.0, 0.0, 0.0);
		}
		
		[JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			Proxy.Event evt;
			// Any code other than these two yields null.
			switch (type)
			{
				
				case PRE_BVFFINISH: 
					evt = new BinaryVolumeTransformer.FinishEvent(this, message);
					break;
				
				case PRE_BVFCHANGE: 
					evt = new BinaryVolumeTransformer.ChangeEvent(this, message);
					break;
				
				default: 
					evt = null;
					break;
				
			}
			return evt;
		}
		
		public virtual void setInput(Topology.BinaryVolumeExporter input)
		{
			// The base setInput receives the current and the new proxy, and its result, cast back,
			// becomes the stored input.
			this.input = (Topology.BinaryVolumeExporter) setInput((Proxy) this.input, (Proxy) input, 7);
		}
		
		public virtual Topology.BinaryVolumeExporter getInput()
		{
			return input;
		}
		
		public virtual void setGradient(bool gradient)
		{
			this.gradient = gradient;
			// true is packed as 1 and false as 0. The field is updated before sending, and
			// getGradient only reads the field.
			new BinaryVolumeTransformer.SpecificSet(this, BinaryVolumeTransformer.SetCommand.Gradient).pack(gradient?1:0).send();
		}
		
		public virtual bool getGradient()
		{
			return gradient;
		}
		
		public virtual void  setDeltaPriority(int value)
		{
			delta = value;
			new BinaryVolumeTransformer.SpecificSet(this, BinaryVolumeTransformer.SetCommand.DeltaPriority).pack(delta).send();
		}
		
		public virtual int getDeltaPriority()
		{
			return delta;
		}
		
		public virtual void  setPosition(Vector position)
		{
			// A new Vector is built from the argument before storing it.
			this.position = new Vector(position);
			// The x, y and z components are packed in that order after the command header.
			new BinaryVolumeTransformer.SpecificSet(this, BinaryVolumeTransformer.SetCommand.Position).pack(position.x()).pack(position.y()).pack(position.z()).send();
		}
		
		public virtual Vector getPosition()
		{
			return new Vector(position);
		}
		
		public virtual void  addFinishListener(Proxy.Listener listener)
		{
			addEventListener(BinaryVolumeTransformer.PRE_BVFFINISH, listener);
		}
		
		public virtual void  removeFinishListener(Proxy.Listener listener)
		{
			removeEventListener(BinaryVolumeTransformer.PRE_BVFFINISH, listener);
		}
		
		public virtual void  addChangeListener(Proxy.Listener listener)
		{
			addEventListener(BinaryVolumeTransformer.PRE_BVFCHANGE, listener);
		}
		
		public virtual void  removeChangeListener(Proxy.Listener listener)
		{
			removeEventListener(BinaryVolumeTransformer.PRE_BVFCHANGE, listener);
		}
		[JavaFlags(34)][InnerAttribute]
		private class Specific:Proxy.Specific
		{
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] [JavaFlags(32770)] private BinaryVolumeTransformer owner;
			
			[JavaFlags(0)]
			public Specific(BinaryVolumeTransformer a, int type):base(a.me(), type)
			{
				this.owner = a;if (a == null) ObjectImpl.getClass(null);
			}
		}
		/// <summary>
		/// Command codes for SpecificSet. Values come from the Ordinal base through the shared
		/// ordinals list, and lookup maps an integer back through that same list.
		/// </summary>
		[JavaFlags(58)]
		private sealed class SetCommand:Ordinal
		{
			private static java.util.Vector ordinals = new java.util.Vector();
			
			
			
			[JavaFlags(24)]
			public static BinaryVolumeTransformer.SetCommand lookup(int value)
			{
				return (BinaryVolumeTransformer.SetCommand) Ordinal.lookup(value, ordinals);
			}
			public static readonly BinaryVolumeTransformer.SetCommand DeltaPriority = new BinaryVolumeTransformer.SetCommand("DeltaPriority");
			public static readonly BinaryVolumeTransformer.SetCommand Comp = new BinaryVolumeTransformer.SetCommand("Comp");
			public static readonly BinaryVolumeTransformer.SetCommand KernelSize = new BinaryVolumeTransformer.SetCommand("KernelSize");
			public static readonly BinaryVolumeTransformer.SetCommand Position = new BinaryVolumeTransformer.SetCommand("Position");
			public static readonly BinaryVolumeTransformer.SetCommand Gradient = new BinaryVolumeTransformer.SetCommand("Gradient");
			
			private SetCommand(System.String name):base(name, ordinals)
			{
			}
			
			[JavaFlags(4227077)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		[JavaFlags(34)][InnerAttribute]
		private class SpecificSet:BinaryVolumeTransformer.Specific
		{
			private const int BVF_SET = 636;
			
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] [JavaFlags(32770)] private BinaryVolumeTransformer owner;
			
			[JavaFlags(0)]
			public SpecificSet(BinaryVolumeTransformer a, BinaryVolumeTransformer.SetCommand type):base(a, BinaryVolumeTransformer.SpecificSet.BVF_SET)
			{
				
				
				this.owner = a;if (a == null) ObjectImpl.getClass(null);
				// Every set request starts with the command's value and a zero word, so callers
				// pack only their own arguments after it.
				pack(type.value);pack(0);
			}
			
			public override void  send()
			{
				// pad(8) is applied to every set request before the base send.
				pad(8);
				base.send();
			}
		}
		[JavaFlags(57)]
		public sealed class FinishEvent:Proxy.Event
		{
			private readonly bool comp_vf;
			private readonly bool comp_grad;
			
			[JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Two ints follow the event header, and any nonzero value reads as true: first for
				// the visibility filter, then for the gradient.
				this.comp_vf = message.getInt() != 0;
				this.comp_grad = message.getInt() != 0;
			}
			
			public bool computedVisibilityFilter()
			{
				return comp_vf;
			}
			
			public bool computedGradient()
			{
				return comp_grad;
			}
		}
		[JavaFlags(57)]
		public sealed class ChangeEvent:Proxy.Event
		{
			public readonly double x;
			public readonly double y;
			public readonly double z;
			
			[JavaFlags(0)]
			public ChangeEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Three doubles are read in x, y, z order.
				x = message.getDouble();
				y = message.getDouble();
				z = message.getDouble();
			}
		}
	}
}

using System;
using java.lang;
using java.util;
using com.ms.vjsharp.lang;

using lornevia.core;

using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.protocol;

using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// This class is used to asynchronously save image printed by print JOB into a file of the given format.
	/// </summary>
	public partial class SheetSaver
	{
		private PresentationEngine engine;
		private Picture picture;
		private System.String format;
		private System.String filename;
		private SheetSaver.Listener listener;
		private static Logger  logger = Logger.getLogger(java.lang.Class.FromType(typeof(SheetSaver)));
		private readonly AsyncResult.Listener reader;
		private readonly DataEntity.TraverseHandler mgrseeker;
		/// <summary>
		/// Fire-and-forget: the instance is kept alive by the work it starts, and results reach
		/// only the listener.
		/// </summary>
		public static void save(PresentationEngine engine, System.String filename, System.String format, SheetSaver.Listener listener)
		{
			new SheetSaver(engine, filename, format, listener);
		}

		private VirtualManager manager(System.String name)
		{
			// With a null name this returns the first engine composite found; with a name, only
			// the composite whose name matches.
			return (VirtualManager) engine.getModel().traverse(mgrseeker, name);
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>Creates a string that represents the current object.
		/// @returns A string that represents the current object.
		/// </summary>
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		private class PictureReader : AsyncResult.Listener
		{
			private SheetSaver owner;

			public virtual void completed(AsyncResult ar)
			{
				// Stores the rendered picture before saving, so save runs only after the
				// asynchronous render completes.
				this.owner.picture = (Picture) ar.state();
				this.owner.save();
			}

			public PictureReader(SheetSaver owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}
			/// <returns> Memberwise shallow copy of the object. </returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Creates a string that represents the current object.
			/// @returns A string that represents the current object.
			/// </summary>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
		private class ManagerSeeker : DataEntity.TraverseHandler
		{
			private SheetSaver owner;

			public virtual System.Object handle(DataEntity candidate, System.Object relay, java.util.List path)
			{
				// Aspect slot holding the composite's manager within the engine's aspects.
				int aspectKey = PresentationEngine.Model.Context.windowManagerInstance;
				if (com.ms.vjsharp.lang.StringImpl.equals(candidate.name(), PresentationEngine.Model.Composite.Name))
				{
					DataSet composite = (DataSet) candidate;
					// Composites not attached to this engine are skipped, so managers from other
					// engines are never returned.
					if (composite.contains(owner.engine))
					{
						if (relay == null)
							return composite.aspects(this.owner.engine).get(aspectKey);
						else if (relay.Equals(composite.getStringAt(PresentationEngine.Model.Composite.name, 0, "")))
							return composite.aspects(this.owner.engine).get(aspectKey);
					}
				}
				return null;
			}

			public ManagerSeeker(SheetSaver owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}
			/// <returns> Memberwise shallow copy of the object. </returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Creates a string that represents the current object.
			/// @returns A string that represents the current object.
			/// </summary>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Listener
		{
			/// <summary>
			/// Called with the target filename once the sheet has been written.
			/// </summary>
			void complete(System.String filename);

			/// <summary>
			/// Called instead of complete, with a reason, when saving does not succeed.
			/// </summary>
			void failed(System.String filename, System.String reason);
		}
	}
}

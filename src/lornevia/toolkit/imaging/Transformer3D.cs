/*
 * Client-side proxy for a 3D transform object of server type 112, built from a rotation matrix, a
 * translation vector, a uniform scale and a policy. Each setter stores its value and calls update,
 * which sends the whole state in one request. The constructor runs reset, so identity rotation,
 * zero translation, scale 1 and the Default policy are sent as soon as the object is built.
 * Rotations pass through validate on the way in and are cloned on the way out, while translations
 * are held and returned as given.
 */
using System;
using System.ComponentModel;
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging
{
	public sealed partial class Transformer3D:Proxy, Topology.Transform3Exporter
	{
		public static Transformer3D newInstance(ImagingConnection connection)
		{
			return new Transformer3D(connection);
		}

		/// <summary>
		/// Unlike the handle fields of the other proxies, this keeps the exporter object itself.
		/// </summary>
		public Topology.Transform3Exporter input;

		public TransformPolicy policy;

		public lornevia.toolkit.utility.Matrix rotation;

		public lornevia.toolkit.utility.Vector translation;

		public double scale;

		public const double PI = Math.PI;

		private const int TX3_SET = 620;

		public Transformer3D(Connection connection):base(connection, 112)
		{
			reset();
		}

		public Topology.Transform3Exporter getInput()
		{
			return this.input;
		}

		public void setInput(Topology.Transform3Exporter value)
		{
			// The base receives the old and new proxies for slot 5 before the field changes.
			setInput((Proxy) this.input, (Proxy) value, 5);
			this.input = value;
		}

		public TransformPolicy getPolicy()
		{
			return this.policy;
		}

		public void setPolicy(TransformPolicy value)
		{
			// Changing the policy sends an update to the server at once.
			this.policy = value;
			update();
		}

		private lornevia.toolkit.utility.Matrix validate(lornevia.toolkit.utility.Matrix mtx)
		{
			// A matrix that fails isRotationValid throws here, and the stored rotation stays as it
			// was.
			if (!lornevia.toolkit.utility.Matrix.isRotationValid(mtx, 1.0))
			{
				throw new java.lang.IllegalArgumentException("invalid rotation");
			}
			// Storing a clone keeps later edits to the caller's matrix from changing what update
			// sends.
			return (lornevia.toolkit.utility.Matrix) mtx.MemberwiseClone();
		}

		public void  set(lornevia.toolkit.utility.Matrix rotation, lornevia.toolkit.utility.Vector translation, double scale)
		{
			Transformer3D a = this;
			// Validation runs first, so an invalid rotation throws before translation or scale are
			// touched and before anything is sent.
			this.rotation = a.validate(rotation);
			this.translation = translation;
			this.scale = scale;
			update();
		}

		public lornevia.toolkit.utility.Matrix getRotation()
		{
			return (lornevia.toolkit.utility.Matrix) this.rotation.MemberwiseClone();
		}

		public void setRotation(lornevia.toolkit.utility.Matrix value)
		{
			Transformer3D b = this;
			rotation = b.validate(value);
			update();
		}

		public lornevia.toolkit.utility.Vector getTranslation()
		{
			return this.translation;
		}

		public void setTranslation(lornevia.toolkit.utility.Vector value)
		{
			this.translation = value;
			update();
		}

		public double getScale()
		{
			return this.scale;
		}

		public void setScale(double value)
		{
			this.scale = value;
			update();
		}

		public void reset()
		{
			rotation = lornevia.toolkit.utility.Matrix.identity();
			translation = new lornevia.toolkit.utility.Vector(0.0, 0.0, 0.0);
			scale = 1.0;
			policy = TransformPolicy.Default;
			update();
		}

		/// <summary>
		/// Sends the whole transform in one TX3_SET: the policy, the rotation (nine doubles, row by
		/// row), the translation and the scale.
		/// </summary>
		private void update()
		{
			new Specific(this, TX3_SET).pack(policy.value).pack(rotation).pack(translation).pack(scale).send();
		}

		private class Specific:Proxy.Specific
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Transformer3D owner;
			public Specific(Transformer3D owner, int type):base(owner.me(), type)
			{
			    this.owner = owner;
			}

		}
		public class TransformPolicy:lornevia.toolkit.utility.Ordinal
		{
			/// <summary>
			/// This list must be declared before Default and Inverse, because static fields
			/// initialise in text order and each constructor hands this list to the base.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();
			
			public static readonly TransformPolicy Default = new TransformPolicy("Default");
			
			public static readonly TransformPolicy Inverse = new TransformPolicy("Inverse");

			private TransformPolicy(System.String name):base(name, ordinals)
			{
			}

			/// <summary>
			/// Maps a value received from the server back to the policy held in ordinals.
			/// </summary>
			public static TransformPolicy lookup(int value)
			{
				return (TransformPolicy)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}
			
			public override Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
	}
}

/*
 * Defines integer status codes for memory operations and two fixed sets of named instances, Access
 * and Domain, both built on Ordinal. Each nested class registers its instances in its own private
 * static vector as they are constructed. Its lookup(int) searches only that vector, so an integer
 * maps back to an Access or a Domain instance but never to a member of the other set.
 */
namespace lornevia.toolkit.imaging;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

public class Memory
{
	public const int MEMORY_STATUS_OK = 0;

	public const int MEMORY_STATUS_FAILURE = 3;

	public const int MEMORY_BAD_MALLOC = 4;

	public const int MEMORY_STATUS_NO_PERMISSION = 5;

	public Memory()
	{
	}

	[JavaFlags(0x408005)]
	[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
	public virtual object MemberwiseClone()
	{
		ObjectImpl.clone(this);
		object @return = base.MemberwiseClone();
		return @return;
	}

	[JavaFlags(0x408001)]
	public override string ToString()
	{
		string @return = ObjectImpl.jloToString(this);
		return @return;
	}

	[JavaFlags(0x000039)]
	public sealed class Access : lornevia.toolkit.utility.Ordinal
	{
		/// <summary>
		/// This field must stay declared above the static instances: C# runs static initializers in
		/// textual order, so moving it below would hand the constructors a null vector.
		/// </summary>
		private static java.util.Vector ordinals = new java.util.Vector();

		public static readonly Memory.Access ReadOnly = new Access("ReadOnly");

		public static readonly Memory.Access WriteOnce = new Access("WriteOnce");

		public static readonly Memory.Access ReadWrite = new Access("ReadWrite");

		/// <summary>
		/// Only the name and the shared vector are passed; unlike the policy classes in
		/// Multiclassifier, no explicit value is given here.
		/// </summary>
		private Access(string name)
			: base(name, ordinals)
		{
		}

		[JavaFlags(0x00000008)]
		public static Memory.Access lookup(int value)
		{
			// The search runs only over this class's vector, and the result is cast back to
			// Access.
			Memory.Access @return = (Memory.Access) (lornevia.toolkit.utility.Ordinal.lookup(value, ordinals));
			return @return;
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}
	}

	[JavaFlags(0x000039)]
	public sealed class Domain : lornevia.toolkit.utility.Ordinal
	{
		/// <summary>
		/// This field is declared ahead of Host and Accelerator for the same initialization-order
		/// reason as in Access.
		/// </summary>
		private static java.util.Vector ordinals = new java.util.Vector();

		public static readonly Memory.Domain Host = new Domain("Host");

		public static readonly Memory.Domain Accelerator = new Domain("Accelerator");

		private Domain(string name)
			: base(name, ordinals)
		{
		}

		[JavaFlags(0x00000008)]
		public static Memory.Domain lookup(int value)
		{
			// The search covers only Domain instances; values registered by Access are not in this
			// vector.
			Memory.Domain @return = (Memory.Domain) (lornevia.toolkit.utility.Ordinal.lookup(value, ordinals));
			return @return;
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}
	}
}

namespace lornevia.imaging.planner {
	using global::System;
	
	/// <summary>
	/// <p>
	/// Image classes are used for tagging the graphic elements associated with images
	/// so that they can be represented by different graphic templates.  This can be
	/// useful for making some images appear different from others.
	/// </p>
	/// </summary>
	public sealed class ImageClass {
		
		public const string Regular = ".regular";
		
		public const string Current = ".current";
		
		public const string End = ".end";
		
		public const string Reference = ".reference";
		
		public const string Centre = ".centre";
		
		public const string Virtual = ".virtual";
		
		[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
		[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public new object MemberwiseClone() {
			global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString() {
			return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}

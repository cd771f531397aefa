/*
 * Public-field holder for a file's name, type and size, used as the element type that importFiles
 * in IRemoteNonDicomInput returns.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.remoteInterfaces
{
    public class InputFileIdInfo
    {
		public string fileName;
		
		public string fileType;
		
		public long size;
		
		public InputFileIdInfo()
		{
            fileName = null;
			fileType = null;
			size = 0L;
		}
		
		/// <summary>
		/// Delegates with fileType set to the empty string, not null: InputFileIdInfo("a.txt",
		/// 1024) gives fileName "a.txt", fileType "" and size 1024.
		/// </summary>
		public InputFileIdInfo(string name, long sz)
			: this(name, "", sz)
		{
		}
		
		public InputFileIdInfo(string name, string type, long sz)
		{
            fileName = null;
			fileType = null;
			size = 0L;
			fileName = name;
			fileType = type;
			size = sz;
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}

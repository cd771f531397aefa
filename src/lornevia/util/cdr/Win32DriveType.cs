/*
 * Wraps each of the seven Win32 drive-type codes, 0 through 6, in a shared named instance that
 * gives back its integer through toInt and its name through ToString. fromInt turns a raw code
 * into the matching instance. Equals is not overridden, so comparisons are by reference and only
 * the static instances match one another.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
namespace lornevia.util.cdr
{
	public class Win32DriveType
	{
		public static readonly Win32DriveType DRIVE_UNKNOWN = new Win32DriveType("DRIVE_UNKNOWN", 0);
		public static readonly Win32DriveType DRIVE_NO_ROOT_DIR = new Win32DriveType("DRIVE_NO_ROOT_DIR", 1);
		public static readonly Win32DriveType DRIVE_REMOVABLE = new Win32DriveType("DRIVE_REMOVABLE", 2);
		public static readonly Win32DriveType DRIVE_FIXED = new Win32DriveType("DRIVE_FIXED", 3);
		public static readonly Win32DriveType DRIVE_REMOTE = new Win32DriveType("DRIVE_REMOTE", 4);
		public static readonly Win32DriveType DRIVE_CDROM = new Win32DriveType("DRIVE_CDROM", 5);
		public static readonly Win32DriveType DRIVE_RAMDISK = new Win32DriveType("DRIVE_RAMDISK", 6);
	
		private readonly String myName;
		private readonly int value;
		
		/// <summary>
		/// The constructor is public, so an instance built here never compares equal to the
		/// constants, even with the same value.
		/// </summary>
		public Win32DriveType(String myName, int value)
		{
			this.myName = myName;
			this.value = value;
		}
		
		public override String ToString() // JavaToDotNetAdapter
		{
			return myName;
		}
		
		public virtual int toInt()
		{
			return value;
		}
		
		public static Win32DriveType fromInt(int value)
		{
			// Any code outside 0 to 6, such as −1 or 7, maps to DRIVE_UNKNOWN, so
			// fromInt(x).toInt() returns x only for 0 through 6.
			switch (value)
			{
				case 0: 
					return DRIVE_UNKNOWN;
				
				case 1: 
					return DRIVE_NO_ROOT_DIR;
				
				case 2: 
					return DRIVE_REMOVABLE;
				
				case 3: 
					return DRIVE_FIXED;
				
				case 4: 
					return DRIVE_REMOTE;
				
				case 5: 
					return DRIVE_CDROM;
				
				case 6: 
					return DRIVE_RAMDISK;
				
				default: 
					return DRIVE_UNKNOWN;
				
			}
		} // fromInt
	
	    public virtual Object MemberwiseClone()
	    {
	    	com.ms.vjsharp.lang.ObjectImpl.clone(this);
		    return base.MemberwiseClone();
	    }
	
	}
}

/*
 * Describes one database column by level, name, type code and size, all fixed at construction.
 * isUnicode is true only for type code 231 (TYPE_NVARCHAR), and every other code, including
 * unknown ones, counts as not Unicode. dataType has no getter and is read through its public
 * field.
 */
using System;
using com.ms.vjsharp.lang;
namespace lornevia.data.imagemanager.sql
{
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class DbColumn
	{
		public readonly int level;

		public readonly System.String name;

		public readonly int dataType;

		public readonly int size;

		public const int TYPE_NVARCHAR = 231;

		public DbColumn(int level, System.String name, int dataType, int size)
		{
			this.level = level;
			this.name = name;
			this.size = size;
			this.dataType = dataType;
		}

		public virtual int getLevel()
		{
			return level;
		}

		public virtual System.String getName()
		{
			return name;
		}

		public virtual int getSize()
		{
			return size;
		}

		public virtual bool isUnicode()
		{
			return dataType == TYPE_NVARCHAR;
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}

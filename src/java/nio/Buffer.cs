/*
 * Holds the mark, position, limit and capacity cursor state shared by NIO buffer subclasses, which
 * add the storage and the element access. Subclasses call the assert helpers before reading or
 * writing, to turn a lack of room into underflow, overflow or index exceptions. alignWith copies
 * another buffer's cursor state onto this one.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace java.nio
{

	public abstract class Buffer
	{
		public abstract bool isReadOnly(); 
		/// <summary>
		/// A mark of -1 means no mark is set; reset throws while it is -1.
		/// </summary>
		private int _mark;
		private int _position;
		private int _limit;
		private int _capacity;
		
		[JavaFlags(4)]
		public Buffer(int capacity)
		{
			_mark = - 1;
			_position = 0;
			_limit = 0;
			_capacity = 0;
			if (_capacity < 0)
			{
				throw new java.lang.IllegalArgumentException();
			}
			_limit = capacity;
			_capacity = capacity;
		}
		
		[JavaFlags(17)]
		public int capacity()
		{
			return _capacity;
		}
		
		[JavaFlags(17)]
		public Buffer clear()
		{
			_limit = _capacity;
			_position = 0;
			_mark = - 1;
			return this;
		}
		
		[JavaFlags(17)]
		public Buffer flip()
		{
			// Makes the written part readable: for example position 5 and limit 10 become position
			// 0 and limit 5.
			_limit = _position;
			_position = 0;
			_mark = - 1;
			return this;
		}
		
		[JavaFlags(17)]
		public bool hasRemaining()
		{
			int has;
			if (remaining() > 0) has = 1; else has = 0;
			return (has != 0);
		}
		
		[JavaFlags(17)]
		public int limit()
		{
			return _limit;
		}
		
		[JavaFlags(17)]
		public Buffer limit(int newLimit)
		{
			if (newLimit < 0 || newLimit > _capacity)
			{
				throw new java.lang.IllegalArgumentException();
			}
			// A mark beyond the new limit is dropped, and a position beyond it is pulled back to
			// the new limit.
			if (newLimit < _mark)
			{
				_mark = - 1;
			}
			if (_position > newLimit)
			{
				_position = newLimit;
			}
			_limit = newLimit;
			return this;
		}
		
		[JavaFlags(17)]
		public Buffer mark()
		{
			_mark = _position;
			return this;
		}
		
		[JavaFlags(17)]
		public int position()
		{
			return _position;
		}
		
		[JavaFlags(17)]
		public Buffer position(int newPosition)
		{
			if (newPosition < 0 || newPosition > _limit)
			{
				throw new java.lang.IllegalArgumentException();
			}
			// The mark is dropped when the new position is before it; a position exactly at it
			// keeps it.
			if (newPosition < _mark)
			{
				_mark = - 1;
			}
			_position = newPosition;
			return this;
		}
		
		[JavaFlags(17)]
		public int remaining()
		{
			return _limit - _position;
		}
		
		[JavaFlags(17)]
		public Buffer reset()
		{
			// Fails unless mark was called and the mark was not dropped since by clear, flip,
			// rewind or a move below it.
			if (_mark == - 1)
			{
				throw new InvalidMarkException();
			}
			_position = _mark;
			return this;
		}
		
		[JavaFlags(17)]
		public Buffer rewind()
		{
			_position = 0;
			_mark = - 1;
			return this;
		}
		
		[JavaFlags(20)]
		public void  assertUnderflow()
		{
			if (!hasRemaining())
			{
				throw new BufferUnderflowException();
			}
		}
		
		[JavaFlags(20)]
		public void  assertUnderflow(int length)
		{
			if (remaining() < length)
			{
				throw new BufferUnderflowException();
			}
		}
		
		[JavaFlags(20)]
		public void  assertOverflow()
		{
			if (!hasRemaining())
			{
				throw new BufferOverflowException();
			}
		}
		
		[JavaFlags(20)]
		public void  assertOverflow(int length)
		{
			if (remaining() < length)
			{
				throw new BufferOverflowException();
			}
		}
		
		[JavaFlags(20)]
		public void  assertIndex(int index)
		{
			if (index < 0 || index >= limit())
			{
				throw new java.lang.IndexOutOfBoundsException();
			}
		}
		
		[JavaFlags(28)]
		public static void  assertArraySize(int arraylength, int offset, int length)
		{
			// Fails when offset+length runs past the array, for example offset 2 and length 5 in
			// an array of 6.
			if (offset < 0 || length < 0 || arraylength < length + offset)
			{
				throw new java.lang.IndexOutOfBoundsException();
			}
		}
		
		[JavaFlags(4)]
		public virtual void  alignWith(Buffer buffer)
		{
			// The limit is set first so that the position calls below stay within range. When the
			// other buffer has a mark, position is first moved to it and mark is called, so the
			// mark is copied before the real position is restored.
			limit(buffer._limit);
			if (buffer._mark >= 0)
			{
				position(buffer._mark);
				mark();
			}
			position(buffer._position);
		}
		
		public override System.String ToString()
		{
			return (new System.Text.StringBuilder(ObjectImpl.jloToString(this)).Append("[pos=").Append(_position).Append(", lim=").Append(_limit).Append(", cap=").Append(_capacity).Append("]")).ToString();
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
            ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}

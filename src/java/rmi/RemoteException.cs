/*
 * IOException that can carry a nested Throwable in detail. All three constructors chain to the
 * two-argument one, which refuses the exception itself as its cause. getMessage appends the nested
 * exception after the base message, and getCause returns detail.
 */
using System;
using com.ms.vjsharp.lang;


namespace java.rmi
{
	public class RemoteException : java.io.IOException
	{
		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public override System.Object MemberwiseClone()
		{
			System.Object result;
			result = base.MemberwiseClone();
			ObjectImpl.clone(this);

			return result;
		}

		public RemoteException()
			: this((System.String)(null), (java.lang.Throwable)null)
		{
		}

		public RemoteException(System.String s)
			: this(s, (java.lang.Throwable)null)
		{
		}

		public RemoteException(System.String s, java.lang.Throwable e)
			: base(s)
		{
			if (e == this)
			{
				throw new java.lang.IllegalArgumentException();
			}
			this.detail = e;
		}

		public override System.String getMessage()
		{
			System.String result;

			// detail is a public field and can later be set to this, so a self reference is
			// treated like having no detail, both here and in getCause.
			if (this.detail == this || this.detail == null)
			{
				result = base.getMessage();
			}
			else
			{
				// For example, base message "call failed" with a detail gives "call failed; nested
				// exception is:" followed by a newline, a tab and the detail's string form.
				result = new java.lang.StringBuffer().append(base.getMessage()).append("; nested exception is:\n\t").append((System.Object)this.detail).ToString();
			}

			return result;
		}

		virtual public java.lang.Throwable getCause()
		{
			java.lang.Throwable result;
			if (this.detail != this)
				result = this.detail;
			else
				result = null;

			return result;
		}

		private const long serialVersionUID = -5148567311918794206L;
		public java.lang.Throwable detail;
	}
}

/*
 * Wraps a .NET StackFrame behind Java-style accessors so that the application exceptions can
 * expose their traces. A null frame yields placeholder values instead of failing. The J# attribute
 * marks the class as java.io.Serializable.
 */
using System;
using java.lang;

namespace lornevia.application.core.exceptions
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/io/Serializable;")]
    public class StackTraceElement : java.io.Serializable
	{
        private System.Diagnostics.StackFrame stackFrame;

        public StackTraceElement(System.Diagnostics.StackFrame stackFrame)
        {
            this.stackFrame = stackFrame;
        }

		/// <summary>
		/// Two elements are equal when they hold the same StackFrame reference. A bare StackFrame
		/// argument is compared against the wrapped frame directly.
		/// </summary>
		public override bool Equals(object obj)
		{
            if (obj is StackTraceElement)
                return stackFrame == ((StackTraceElement) obj).stackFrame;
            return stackFrame == obj;
		}
		
		public virtual System.String getClassName()
		{
			return stackFrame != null ? stackFrame.GetMethod().DeclaringType.FullName : "UnknownClass";
		}
		
		public virtual System.String getFileName()
		{
            return stackFrame != null ? stackFrame.GetFileName() : "UnknownFile";
        }
		
		public virtual int getLineNumber()
		{
			return stackFrame != null ? stackFrame.GetFileLineNumber() : 0;
		}
		
		public virtual System.String getMethodName()
		{
			return stackFrame != null ? stackFrame.GetMethod().Name : "UnknownMethod";
		}
		
		public override int GetHashCode()
		{
            return stackFrame == null ? 0 : stackFrame.GetHashCode();
		}
		
		public virtual bool isNativeMethod()
		{
			return stackFrame != null && false;
		}
		
		public override System.String ToString()
		{
			return getClassName() + "." + getMethodName() + "() in " + getFileName() + ":line " + getLineNumber();
		}		
	}
}

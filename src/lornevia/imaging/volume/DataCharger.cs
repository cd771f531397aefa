/*
 * Keeps undo snapshots of one DataSet that is fixed at construction. push stores a copy of its
 * current contents. pop writes the newest copy back into that same instance. commit drops the
 * newest copy without restoring it. Both pop and commit do nothing when no snapshot exists.
 */
namespace lornevia.imaging.volume
{
	using com.ms.vjsharp.cor;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.util;
	using java.util;

	[JavaFlags(32)]
	public class DataCharger
	{
	 public readonly DataSet state;
	 private Stack stack;

	 public DataCharger(DataSet paramDataSet)
	{
		stack = new Stack();
		state = paramDataSet;
	}

	 public virtual void push()
	{
		stack.push((DataSet)state.copy());
	}

	 public virtual void commit()
	{
		if (stack.size() > 0)
		{
			stack.pop();
		}
	}

	 public virtual void pop()
	{
		if (stack.size() == 0)
		{
			return;
		}
		DataSet localDataSet = (DataSet)stack.pop();
		state.beginUpdate();
		state.clear();
		// The held instance is refilled rather than swapped, so every holder of state sees the
		// restore.
		state.replace(localDataSet);
		state.endUpdate();
	}

	 public virtual int size()
	{
		return stack.size();
	}

	 [JavaFlags(4227077)]
	 public virtual object MemberwiseClone()
	{
		com.ms.vjsharp.lang.ObjectImpl.clone(this);
		return base.MemberwiseClone();
	}

	 [JavaFlags(4227073)]
	 public override string ToString()
	{
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
	}
	}
}

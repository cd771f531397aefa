/*
 * Forwards dataset, sequence and attribute events unchanged to an output DataTransformer, but only
 * inside an update transaction. The caller must call beginUpdate, then set OutputTransformer
 * exactly once, then send events, then call endUpdate; a forwarding call made outside that window,
 * or before the output is set, throws IllegalStateException. Setting the output also starts an
 * update on it, and endUpdate ends that update.
 */
namespace lornevia.data.dicom
{
	using DataTransformer = lornevia.data.DataTransformer;
	using AtomicUpdateable = lornevia.util.AtomicUpdateable;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;
	using IllegalStateException = java.lang.IllegalStateException;

	[JavaInterfaces("1;lornevia/data/dicom/Transcoder;")]
	public class PassThroughTranscoder : Transcoder
	{
		private DataTransformer _outputTransformer;

		public virtual DataTransformer OutputTransformer
		{
			get
			{
				DataTransformer outputTransformer = _outputTransformer;
				return outputTransformer;
			}
			set
			{
				// Rejects a second assignment within one transaction as well as any assignment
				// outside one; beginUpdate clears the field, which is what allows a new output in
				// the next transaction.
				if (!isInTransaction || _outputTransformer != null)
				{
					throw new IllegalStateException("Invalid operation. OutputTransformer must be set only once, and within a transaction.");
				}
				_outputTransformer = value;
				_outputTransformer.beginUpdate();
			}
		}

		public virtual void beginDataset(string type)
		{
			if (isInTransaction && _outputTransformer != null)
			{
				_outputTransformer.beginDataset(type);
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
		}

		public virtual void endDataset()
		{
			if (isInTransaction && _outputTransformer != null)
			{
				_outputTransformer.endDataset();
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
		}

		public virtual bool beginSequence(int tag)
		{
			bool b;
			if (isInTransaction && _outputTransformer != null)
			{
				// The output's beginSequence result is passed back unchanged.
				b = _outputTransformer.beginSequence(tag);
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
			return b;
		}

		public virtual void endSequence()
		{
			if (isInTransaction && _outputTransformer != null)
			{
				_outputTransformer.endSequence();
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
		}

		public virtual void beginUpdate()
		{
			if (isInTransaction)
			{
				throw new IllegalStateException("beginUpdate called in the middle of a transaction.");
			}
			// Dropping the previous output here means the getter returns null until the new
			// transaction's output is set.
			_outputTransformer = null;
			isInTransaction = true;
		}

		public virtual void endUpdate()
		{
			// The flag is cleared first, and the output is kept after its endUpdate, so the getter
			// still returns it until the next beginUpdate.
			isInTransaction = false;
			if (_outputTransformer != null)
			{
				_outputTransformer.endUpdate();
			}
		}

		public virtual void addAttribute(int tag, object value)
		{
			if (isInTransaction && _outputTransformer != null)
			{
				_outputTransformer.addAttribute(tag, value);
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
		}

		[JavaFlags(0)]
		public bool isInTransaction;

		public virtual void reset()
		{
			if (isInTransaction && _outputTransformer != null)
			{
				_outputTransformer.reset();
			}
			else
			{
				throw new IllegalStateException("OutputTransformer property not set or reset() called outside of a transaction.");
			}
		}

		public PassThroughTranscoder()
		{
			_outputTransformer = null;
			isInTransaction = false;
		}
	}
}

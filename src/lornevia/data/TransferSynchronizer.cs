using java.lang;
using java.util;
using lornevia.util;

namespace lornevia.data
{
	
	/// <summary> Implementation of the DataTransformer for transfering data between
    /// different DataSets in other threads (containers in particural) instead of blocking
    /// whole XML traversal and maping into the abstract model.
    /// </summary>
	
	public class TransferSynchronizer:AbstractAsyncResult, DataTransformer
	{
        /// <summary> Actions for the transformer.</summary>
        private ArrayList actions;

        /// <summary> Encountered exception propagated to listeners.</summary>
        private Exception exception;

		/// <summary> Bulk data attribute.</summary>
		private Command bulk;

		public TransferSynchronizer()
		{
			// Commands are only queued here; a preallocated list avoids regrowth during large
			// traversals.
			actions = new ArrayList(1024);
			exception = null;
			bulk = null;
		}
		
		public virtual void  beginDataset(System.String type)
		{
			actions.add(new Command(Command.beginDataset, 0, type));
		}
		
		public virtual void  endDataset()
		{
			actions.add(new Command(Command.endDataset, 0, null));
		}
		
		public virtual bool beginSequence(int tag)
		{
			actions.add(new Command(Command.beginSequence, tag, null));
            return true;
		}
		
		public virtual void  endSequence()
		{
            actions.add(new Command(Command.endSequence, 0, null));
		}
		
		public virtual void  addAttribute(int tag, System.Object value)
		{
			Command command = new Command(Command.addAttribute, tag, value);
			// Pixel data and the other bulk tag are remembered so a consumer can take the value
			// without it being replayed.
			if (tag == 0x7FE00010 || tag == 0x2001107D)
			{
				bulk = command;
			}
			actions.add(command);
		}
		
		public virtual void  reset()
		{
			// Clearing also drops any recorded exception and bulk reference, so the instance can
			// be reused for the next traversal.
			actions.clear();
			exception = null;
			bulk = null;
		}

        public virtual bool isEmpty()
        {
            return actions.isEmpty();
        }

        public virtual void  beginUpdate()
		{
		}
		
		public virtual void  endUpdate()
		{
		}
		
		public override System.Object state()
		{
			// The async state is the recorded exception, and null means no failure.
			return exception;
		}

        public override System.Object identity()
        {
            return null;
        }
		
		public virtual System.Object stealBulk()
		{
			if (bulk == null)
			{
				return null;
			}
			// Taking the bulk value marks its queued command as skip, so it is not applied to the
			// dataset a second time; only the last bulk attribute added is tracked.
			bulk.code = Command.skip;
			return bulk.value;
		}

		/// <summary> Plays the recorded actions into the target, in order; a bulk that was stolen is
		/// left out, and so is a sequence item that the target does not open (up to its end).
		/// </summary>
		public virtual void  playback(DataTransformer target)
		{
			int skipped = 0;
			for (int i = 0; i < actions.size(); i++)
			{
				Command command = (Command) actions.get(i);
				if (skipped > 0)
				{
					if (command.code == Command.beginSequence)
						skipped++;
					else if (command.code == Command.endSequence)
						skipped--;
					continue;
				}
				switch (command.code)
				{
					case Command.beginDataset: target.beginDataset((System.String) command.value); break;
					case Command.endDataset: target.endDataset(); break;
					case Command.beginSequence: if (!target.beginSequence(command.tag)) skipped = 1; break;
					case Command.endSequence: target.endSequence(); break;
					case Command.addAttribute: target.addAttribute(command.tag, command.value); break;
					case Command.beginUpdate: target.beginUpdate(); break;
					case Command.endUpdate: target.endUpdate(); break;
				}
			}
		}

		/// <summary> Command object.<br></summary>
		private sealed class Command
		{
			/// <summary>
			/// The codes are distinct small integers; skip must stay different from every real
			/// action code.
			/// </summary>
			public const System.Int32 beginDataset = 0;
			
			public const System.Int32 endDataset = 1;
			
			public const System.Int32 beginSequence = 2;
			
			public const System.Int32 endSequence = 3;
			
			public const System.Int32 addAttribute = 4;
			
			public const System.Int32 beginUpdate = 5;
			
			public const System.Int32 endUpdate = 6;
			
			public const System.Int32 skip = 7;
			
			public System.Int32 code;
			
			public System.Int32 tag;
			
			public System.Object value;
			
			public Command(System.Int32 code, System.Int32 tag, System.Object value)
			{
				this.code = code;
				this.tag = tag;
				this.value = value;
			}
		}
	}
}

using System.ComponentModel;
using java.util;
using lornevia.data.model;

#pragma warning disable 1591

namespace lornevia.util {
/// <summary>
/// This class is to be used for debugging purposes.
/// </summary>
public class EavesDropper {
	
	//***                         STATIC ATTRIBUTES                              ***//

	/// <summary>The sets currently being monitored.</summary>
	public static readonly List sets = new ArrayList();

	/// <summary>The Log4J logger object.</summary>
	public static readonly Logger logger = Logger.getLogger(typeof(EavesDropper).FullName);

	/// <summary>Monitors state change events of monitored data sets.</summary>
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static StateChangeListener listener;

	//***                             Constructors                               ***//
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private EavesDropper() {}

	//***                           Member Functions                             ***//

	/// <summary>
	/// Starts monitoring an observable data set. This function is idemptotent so
	/// it can be used at any point in the flow without worrying side effects.
	/// </summary>
	/// <param name="set">the data set to be monitored</param>
	public static void listen(DataSet set) {
		// Membership in the set list keeps the shared listener from being attached twice to the
		// same set.
		if (sets.contains(set)) return;
		sets.add(set);
		// One shared listener is used for every set, so it has to be assigned before the first
		// call to listen.
		set.addListener(listener);
	}

	/// <summary>
	/// Stops monitoring an observable data set. This function is idemptotent so
	/// it can be used at any point in the flow without worrying side effects.
	/// </summary>
	/// <param name="set">the data set to be monitored</param>
	public static void unlisten(DataSet set) {
		if (!sets.contains(set)) return;
		sets.remove(set);
		// Removal stays symmetric with listen, so the listener is detached once for each time it
		// was attached.
		set.removeListener(listener);
	}

	/// <summary>
	/// Stops monitoring all observable data sets. This function is idemptotent
	/// so it can be used at any point in the flow without worrying side effects.
	/// </summary>
	public static void clear() {
		while (sets.size() > 0) unlisten((DataSet)sets.get(0));
	}

	// Local class that wraps a monitor function
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class LoggingListener : StateChangeListener {

		public virtual void occurred(object source,
		                            StateChangeEvent @event) {
			// Recurrent events are skipped so that each change is logged only once.
			if (@event.isRecurrent()) return;
			// The source is always cast to DataSet, so a source that is not a DataSet throws an
			// exception here.
			DataSet set = (DataSet)source;
	
			// Initial source and number output
			java.lang.StringBuffer s = new java.lang.StringBuffer();
			// The prefix marks whether the source is the DataNode subtype or a plain DataSet.
			s.append((source is DataNode) ? "Event from DataNode " : "Event from DataSet ");
			s.append(set.name()).append(" [").append(set.ordinal()).append("] ");
			s.append("Size=").append(@event.size());
	
			// Content of the state change event
			for (int i = 0; i < @event.size(); i++) {
				if (@event.get(i) is AttributeStateChange) {
					AttributeStateChange a = (AttributeStateChange)@event.get(i);
					s.append(" | AttributeStateChange ");
					s.append("transition=").append(a.transition().ToString());
					s.append(", tag=").append(a.tag());
				}
				else if (@event.get(i) is AspectStateChange) {
					AspectStateChange a = (AspectStateChange)@event.get(i);
					s.append(" | AspectStateChange ");
					s.append("transition=").append(a.transition().ToString());
					s.append(", context=").append(a.context());
					s.append(", aspect=").append(a.tag());
				}
				else {
					s.append(" | Unknown event type");
				}
			}
	
			// A whole event, with every change it holds, becomes one debug line, for example
			// "Event from DataSet X [2] Size=1 | AttributeStateChange transition=..., tag=...".
			logger.debug(s.ToString());
		}
	}
}
}

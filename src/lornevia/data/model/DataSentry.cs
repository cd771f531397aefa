/*
 * Passes state changes from one DataSet on to its own listeners. It subscribes to that data set
 * only while it has listeners and a subject. During each dispatch it records the source data set
 * as the origin and raises a depth counter that blocks nested dispatch unless recursive is set.
 * The relay methods build events themselves and send them through the same dispatch path.
 */
using cor = com.ms.vjsharp.cor;
using lornevia.util;
using lornevia.core;
namespace lornevia.data.model
{
public class DataSentry
: DataSentryBase, AtomicUpdateable, StateChangeListener
{  public DataSet subject;
   /// <summary>
   /// The source of the dispatch in progress, returned by origin(). Outside a dispatch it holds its
   /// earlier value.
   /// </summary>
   public DataSet cd;
   /// <summary>
   /// How many dispatches are running on the stack. Only values above zero matter.
   /// </summary>
   public int recurrency;
   public bool recursive;
   private EventMulticaster changedInner;
   /// <summary>
   /// Cached listener array. It is cleared whenever listeners change and rebuilt on the next
   /// dispatch.
   /// </summary>
   private java.util.EventListener[] ce;
    public DataSentry() : this(null)
    {
    }

   public DataSentry(DataSet subject)
    { cd = null;
      recurrency = 0;
      recursive = false;
      setDataSet(subject);
    }
    /// <summary>
    /// Moving to a new subject moves the subscription with it. A null subject leaves the sentry
    /// disengaged.
    /// </summary>
    public virtual void setDataSet(DataSet value)
     { if(subject==value) return;
       if(isEngaged()) disengage();
       subject = value;
       if(isEngaged()) engage();
     }

  public virtual DataSet getDataSet()
   { DataSet s;
     s = subject;
     return s;
   } 
  
  public virtual DataSet DataSet 
   {[cor::JavaFlags(0x0)]
     get 
      { DataSet result; 
        result = this.getDataSet();
        return result;
      }
     [cor::JavaFlags(0x0)]
     set 
      { this.setDataSet(value);
      } 
   }// DataSentry.DataSet


  public virtual bool isEngaged()
   { bool s;
     s = subject!=null && changedInner!=null;
     return s;
   } 
  
  public virtual void addListener(StateChangeListener listener)
   { if(listener==null) return;
     // The first listener starts the subscription to the subject.
     if(subject!=null && changedInner==null) 
         engage();
     if(changedInner==null)
         changedInner=new EventMulticaster();
     changedInner.add(listener);
     ce=null;
   } 
  
  public virtual void removeListener(StateChangeListener listener)
   { if(listener==null || changedInner==null) return;
     changedInner.remove(listener);
     ce=null;
     // Removing the last listener drops the multicaster and ends the subscription.
     if(changedInner.isEmpty()) 
        changedInner = null;
     if(subject!=null && changedInner==null)
         disengage();
   } 
  
  private java.util.EventListener[] sinkCache()
   { java.util.EventListener[] s;
     if(ce == null && changedInner != null)
           ce = changedInner.invocations();
     s = ce;
     return s;
   } 
  
  public virtual void occurred(object source, StateChangeEvent e)
   { DataSentry access;
     java.util.EventListener[] code;
     access = this;
     if(!isEngaged() || e == null) return; 
     // Without the recursive flag, events raised while listeners are being called are dropped.
     if (this.recurrency > 0 && this.recursive == false) return;
     // origin() returns this source only while the listeners are being called; it is restored to
     // its previous value afterwards, even when a listener throws.
     DataSet prior = this.cd;
     // The source must be a DataSet, or this cast throws.
     this.cd = (DataSet)source;
     code = access.sinkCache();
     try
       {  this.recurrency++;   
          for(int cursor=0; cursor < code.Length; cursor++)
              (code[cursor] as StateChangeListener).occurred(this,e);
       }
     finally
      { this.recurrency--; 
        this.cd = prior;
      }
   } 
 

 [cor::JavaFlags(0x4)]
   public virtual void engage()
    { subject.addListener(this);
    }
 [cor::JavaFlags(0x4)]
   public virtual void disengage()
    { subject.removeListener(this);
    }
 
   public virtual DataSet origin()
    { DataSet s;
      s = cd;
      return s;
    }
   public virtual bool isRecursive()
    { bool s;
      s = recursive;
      return s;
    }
   public virtual void setRecursive(bool value)
    { recursive = value;
    }
   public virtual bool isRecurrent()
    { bool s;
      s = recurrency > 0 ? true : false;
      return s;
    }

   /// <summary>
   /// Both update calls are forwarded to the subject. Without a subject they throw
   /// IllegalStateException.
   /// </summary>
   public virtual void beginUpdate()
    { if(subject!=null)
               subject.beginUpdate();
           else throw new java.lang.IllegalStateException();
    }

   public virtual void endUpdate()
    { if(subject!=null)
                subject.endUpdate();
            else throw new java.lang.IllegalStateException();
    } 
 
  public virtual void relay(StateChangeEvent @event)
   { if(!isEngaged()) return;
     // The event is dispatched with the subject as its origin.
     occurred(subject, @event);
   }

   public virtual void relay(StateChange[] changes)
   { if(!isEngaged()) return;
     occurred(subject, new StateChangeEvent(subject,false,changes));
   }
   public virtual void relay(Context context)
    { if(isEngaged()) relay(subject,context);
    } 
 
  [cor::JavaFlags(0x4)]
  public virtual void relay(DataSet dataset, Context context)
   { if(!isEngaged()) return;
     // One Relayed change for each attribute, followed by one for each aspect tag in the context.
     // With 3 attributes and 2 tags the array has 5 entries, and the tags sit at indexes 3 and 4.
     int[]   tags = dataset.contains(context) ? dataset.aspects(context).tags() : new int[0];
     int setCount= dataset.size();
     StateChange[]  rechanges =   new StateChange[setCount+tags.Length];
     
     for(int i=0; i<setCount; i++)
      rechanges[i] = new AttributeStateChange(StateTransition.Relayed,dataset.getAt(i).definition());
     
     for(int j=0; j<tags.Length; j++)
       rechanges[j+setCount] = new AspectStateChange(StateTransition.Relayed,tags[j],context);

     occurred(dataset,new StateChangeEvent(dataset,false,rechanges));

    }

}
} // namespace lornevia.data.model

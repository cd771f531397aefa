using System;

using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;
using lornevia.data;


namespace lornevia.data.imagemanager.dicom
{
  /// <summary>
  /// Query/retrieve SCP.
  /// </summary>
  public class QueryRetrieveService {

    // Context.
    private InstanceIndexer indexer;
    // SCP support.
    private DcmQueryRetrieveSCP scp;
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctx">The context.</param>
    /// <param name="indexer">The instance indexer.</param>
    public QueryRetrieveService (DicomContext ctx, InstanceIndexer indexer) {
      this.indexer = indexer;
      scp = new DcmQueryRetrieveSCP(ctx);
      scp.setStorage(new QueryHandler(this));
    }

    /// <summary>
    /// Activate the service.
    /// </summary>
    public void activate () {
      scp.activate();
    }
    /// <summary>
    /// Stop the service.
    /// </summary>
    public void stop () {
      scp.stop();
    }

    private class QueryHandler : DcmQueryRetrieveSCP.Storage {

      private QueryRetrieveService outer;

      public QueryHandler (QueryRetrieveService outer) {
        this.outer = outer;
      }

      /// <summary>
      /// The query runs to completion before returning, so the returned Query id can only be
      /// cancelled from another thread.
      /// </summary>
      public object queryIndex (
        DataSet     query, 
        DcmQueryRetrieveSCP.IndexResultHandler    result,
        bool        instance) {
        // Initialize.
        var target = new Query(outer,query,result,instance);
        // Run in the calling thread.
        target.run();
        return target;
      }
      public void cancelQuery (object queryId) {
        // Ids that are not Query objects are ignored.
        if (!(queryId is Query)) {
          return;
        }
        ((Query)queryId).cancel();
      }
      public void closeStorage () {
        // Do nothing.
      }

    }

    /// <summary>
    /// Type for performing client-server transactions.
    /// </summary>
    /// <remarks>
    /// This type implements the worker part of the
    /// provider-servant relationship for processing
    /// query requests.
    /// </remarks>

    private class Query : InstanceIndexer.FindListener {
      private bool instance;
      private DataSet query;
      private DcmQueryRetrieveSCP.IndexResultHandler handler;
      private bool cancelled;
      // for patient-level query
      private bool patientLevelQuery;
      private java.util.HashSet patientKeys;
      private bool pidAdded;//patient ID was added, remove if results aren't patient-level
      private bool pnAdded;// patient name was added, remove if results aren't patient-level
      private QueryRetrieveService outer;

    /// <summary>
    /// Constructor.
    /// </summary>
    public Query (QueryRetrieveService outer, DataSet query, DcmQueryRetrieveSCP.IndexResultHandler result, bool instance) {
      this.outer = outer;
      cancelled = false;
      patientLevelQuery = false;
      pidAdded=false;
      pnAdded=false;
      this.query = query;
      this.handler = result;
      this.instance = instance;
      if(!instance){
        //check for patient level query
        String level = query.getStringAt(Attributes.RETRIEVE_LEVEL, 0, "");
        // The level must be exactly PATIENT; any other value or a missing level disables duplicate
        // removal.
        patientLevelQuery = "PATIENT".Equals(level);
        if(patientLevelQuery){
          patientKeys = new java.util.HashSet();
          if(!query.contains(Attributes.PATIENTS_NAME)){
            // Name and ID are requested even when the client did not ask, since they form the
            // duplicate key; the flags mark them for removal from each result.
            query.set(Attributes.PATIENTS_NAME, null);
            pnAdded=true;
          }
          if(!query.contains(Attributes.PATIENT_ID)){
            query.set(Attributes.PATIENT_ID, null);
            pidAdded=true;
          }
        }
      }
    }

    /// <summary>
    /// Cancel this query.
    /// </summary>
    public void cancel () {
      cancelled = true;
    }

    /// <summary>
    /// Processing code.
    /// </summary>
    public void run () {
      try {
        if (instance) {
          outer.indexer.findInstances(query,this);
        } else {
          outer.indexer.find(query,this);
        }
      } catch (Exception e) {
        var ex = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
        Logger.getLogger(java.lang.Class.FromType(typeof(QueryRetrieveService))).error(Platform.toString(ex));
        handler.queryFail("Processing failure");
        return;
      }
      handler.queryFinished();
    }

    /// <summary>
    /// Query callback.
    /// </summary>
    public bool result (DataSet res) {
      if (cancelled) {
        // Returning false stops the indexer from sending further results.
        return false;
      }
      // handle duplicates for patient-level queries
      if(patientLevelQuery){
        // check for duplicates
        String name = res.getStringAt(Attributes.PATIENTS_NAME, 0, null);
        String id = res.getStringAt(Attributes.PATIENT_ID, 0, null);
        if(name==null)name="";
        if(id == null)id="";
        // Missing name or ID counts as empty, so "A" with no ID gives key "A_#_"; records without
        // both values collapse into one result.
        String tag = name+"_#_"+id;
        if(patientKeys.contains(tag)){
          // A duplicate returns true so the search continues without passing it on.
          return true;
        }
        patientKeys.add(tag);
        // remove temp attributes
        if(pnAdded)res.remove(Attributes.PATIENTS_NAME);
        if(pidAdded)res.remove(Attributes.PATIENT_ID);

        
      }
      // pass result
      handler.queryResult(res,false);
      return true;
    }
    }//Query class

  }//QueryRetrieveService class
}

/*
 * Sends data requests to a Product one at a time. useData drops any queued request that has the
 * same id, queues a new UsedDataManagerResult, and processQueue starts the oldest queued one
 * whenever none is running. A started result passes its id and data to product.useData. It
 * completes once the product's AsyncResult completes, taking that result's state.
 * CurrentResultListener then clears currentResult and starts the next request, so requests run
 * strictly in arrival order.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.util;
using AsyncResult = lornevia.c4.AsyncResult;

namespace lornevia.application.plugin
{
	/// <summary>
	/// manager, data objects
	/// </summary>
	public class UsedDataManager
	{
		/// <summary>
		/// Receives every request's id and data, and serves as the identity of every result.
		/// </summary>
		private UsedDataManager.Product product;
		/// <summary>
		/// The one request now running, or null when idle; processQueue starts a new request only
		/// when this is null.
		/// </summary>
		private UsedDataManager.UsedDataManagerResult currentResult;
		/// <summary>
		/// Requests waiting to run, oldest first; the running request is no longer in this list.
		/// </summary>
		private java.util.List dataQueue;

		/// <summary>constructor</summary>
		public UsedDataManager(UsedDataManager.Product product)
		{
			this.product = product;                
			currentResult = null;
			dataQueue = new java.util.ArrayList();
		}

		/// <summary>
		/// use data with id
		/// </summary>
		public virtual AsyncResult useData(String id, String data)
		{
            
            UsedDataManager.UsedDataManagerResult result = null;

            // Only waiting requests are searched, so a request already running with the same id is
            // left to finish.
            java.util.Iterator iter = dataQueue.iterator();
            while(iter.hasNext()){
                UsedDataManager.UsedDataManagerResult curr = (UsedDataManager.UsedDataManagerResult)iter.next();
                if (StringImpl.equals(curr.id, id))
                {
                    result = curr;
                    break;
                }
            }
           

            if(result != null) {
				// Completes the replaced request with a null state before dropping it, so its
				// waiters are released instead of left hanging.
				result.abort();
                dataQueue.remove(result);
                result = null;
            }

            result = new UsedDataManagerResult(this, id, data);
			dataQueue.add(result);
			processQueue();
            return result;
		}

		/// <summary>private method</summary>
		private void  processQueue()
		{
			if (currentResult == null && !dataQueue.isEmpty())
            {
				// Takes the head of the list, so requests run first in, first out.
				currentResult = (UsedDataManager.UsedDataManagerResult) dataQueue.remove(0);
				currentResult.start();
				// When this request completes, the listener clears currentResult and calls
				// processQueue again, which keeps the chain going.
				currentResult.notify(new CurrentResultListener(this));
			}
		}

        /// <summary>private method</summary>
        private void currentResultComplete(AsyncResult result)
		{
			currentResult = null;
			processQueue();
		}

		private class UsedDataManagerResult : AsyncResultBase
		{
            private UsedDataManager manager;
            
			public String id;
			private String data;
			private Object state;

			/// <summary>
			/// constructor
			/// </summary>
            public UsedDataManagerResult(UsedDataManager manager, String id, String data)
			{
                this.manager = manager;
				this.id = id;
				this.data = data;
				state = null;
			}


            /// <summary>private method</summary>
            private void resultComplete(AsyncResult result)
            {                
                // Copies the product's state before complete(), so listeners that call getState
                // see the product's outcome.
                state = result.getState();
                                
                complete();   
            }

			/// <summary>
			/// Hands the data to the product; the request completes with the product's result.
			/// </summary>
			public virtual void  start()
			{
				AsyncResult result = manager.product.useData(manager, id, data);
				result.notify(new UseDataListener(this));
			}

			/// <summary>abort the sending process</summary>
			public virtual void  abort()
			{                
				// An aborted request reports a null state, which tells it apart from one the
				// product finished.
				state = null;
				complete();
			}


			/// <seealso cref="lornevia.c4.utilities.AsyncResultBase.getIdentity()">
			/// </seealso>
			public override Object getIdentity()
			{
				// Every request from one manager reports the same product as its identity.
				return manager.product;
			}


			/// <seealso cref="lornevia.c4.utilities.AsyncResultBase.getState()">
			/// </seealso>
			public override Object getState()
			{
				return state;
			}

			public class UseDataListener : AsyncResult.Listener
			{
                private UsedDataManager.UsedDataManagerResult request;

				public virtual void  complete(AsyncResult result)
				{
					request.resultComplete(result);
				}

				public UseDataListener(UsedDataManager.UsedDataManagerResult request)
				{
					this.request = request;
				}
			}
		}

		public class CurrentResultListener : AsyncResult.Listener
		{
            private UsedDataManager manager;
			
            public virtual void  complete(AsyncResult result)
			{
                manager.currentResultComplete(result);
			}

			public CurrentResultListener(UsedDataManager manager)
			{
				this.manager = manager;
			}
		}

		[JavaFlags(512)]
		public interface Product
		{
			AsyncResult useData(UsedDataManager mgr, String id, String data);
		}
	}
}

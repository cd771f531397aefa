/*
 * Tests, as an asynchronous result, whether an imaging connection has gone idle. Test is a staged
 * Runnable on the connection's postmaster: it flushes, asks the RemoteTimer for an idle reply with
 * itself as listener, and on an idle reply is posted twice more before it reads the connection
 * serial and completes. Its state is TRUE when that serial equals the one predicted at the query,
 * one past the serial at that time. RetryTest chains fresh Tests until enough TRUE results have
 * been seen.
 */
using System;
using java.io;
using java.lang;
using java.nio;
using lornevia.util;
using lornevia.toolkit.imaging;
using com.ms.vjsharp.cor;

namespace lornevia.toolkit {
	public class Idler {
		private ImagingConnection _connection;

		public Idler(ImagingConnection connection) { 
			_connection = connection;
		}

		/// <summary>
		/// Completes only after retries + 1 Tests report TRUE; FALSE results start another Test
		/// without counting.
		/// </summary>
		public virtual AsyncResult evaluate(int retries) {
			return new RetryTest(_connection, retries).init();
		}
		
		public virtual AsyncResult evaluate() {
			return new Test(_connection).init();
		}

		[JavaFlags(41)]
		[JavaInterfaces("2;java/lang/Runnable;lornevia/toolkit/Proxy+Listener;")]
		public class Test : AbstractAsyncResult, Runnable, Proxy.Listener {
			[JavaFlags(0)]
			public RemoteTimer.IdleReply _reply;

			private Stage _stage;
			private int _signature;
			private int _serial;

			private readonly ImagingConnection _connection;

			public Test(ImagingConnection connection) {
				_connection = connection;
				// With -1 here and _serial starting at 0, state() is FALSE until the stages set
				// real values.
				_signature = -1;
			}

			public override object state() {
				return _signature != _serial ? (object) java.lang.Boolean.FALSE : (object) java.lang.Boolean.TRUE;
			}

			public override object identity() {
				return _connection;
			}

			public virtual Test init() {
				// Only the first call starts the test; later calls return the same instance.
				if(_stage == null) {
					_stage = Stage.Query;
					post();
				}
				return this;
			}

			private void post() {
				_connection.postmaster.post(this);
			}

			public virtual void run() {
				if(_stage == Stage.Query) {
					_connection.remoteflush();
					RemoteTimer.getInstance(_connection).queryIdle(this, null);
					// Evaluate compares the later serial against this prediction, so serial 41
					// here gives signature 42.
					_signature = _connection.get_Serial() + 1;
					_stage = Stage.Dispatch;
				}
				else if(_stage == Stage.Dispatch) {
					// Dispatch and Quiescent only hand this Runnable back to the postmaster, so
					// Evaluate runs after two further passes.
					post();
					_stage = Stage.Quiescent;
				}
				else if(_stage == Stage.Quiescent) {
					post();
					_stage = Stage.Evaluate;
				}
				else if(_stage == Stage.Evaluate) {
					_serial = _connection.get_Serial();
					_stage = Stage.Completed;
					complete();
				}
			}

			public virtual void occurred(Proxy.Message message) {
				// An idle reply resumes the stage chain at Dispatch; any other reply completes at
				// once without reading the serial again.
				_reply = (RemoteTimer.IdleReply) message;
				if(_reply.idle())
					run();
				else {
					_stage = Stage.Completed;
					complete();
				}
			}

			public override string ToString() {
				return new StringBuffer().
					append("Test @").append(_stage).
					append(", reply [").append(_reply).append("]..[").
					append("serial=").append(_serial).append(", ").
					append("signature=").append(_signature).append("]").ToString();
			}

			[JavaFlags(58)]
			private sealed class Stage : IntEnum {
				public static readonly Stage Query = new Stage("Query", 0);
				public static readonly Stage Dispatch = new Stage("Dispatch", 1);
				public static readonly Stage Quiescent = new Stage("Quiescent", 2);
				public static readonly Stage Evaluate = new Stage("Evaluate", 3);
				public static readonly Stage Completed = new Stage("Completed", 4);

				[JavaFlags(4)]
				public Stage(string name, int value) : base(name, value) {}
			}
		}

		[JavaFlags(42)]
		[JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		private class RetryTest : AbstractAsyncResult, AsyncResult.Listener {
			private int _retries;
			private Test _inner;

			private readonly ImagingConnection _connection;

			public RetryTest(ImagingConnection connection, int retries) {
				_connection = connection;
				_retries = retries + 1;
			}

			[JavaFlags(0)]
			public virtual RetryTest init() {
				_inner = new Test(_connection).init();
				_inner.notify(this);
				return this;
			}

			public override object state() {
				return _inner.state();
			}

			public override object identity() {
				return _inner.identity();
			}

			public virtual void completed(AsyncResult result) {
				// Only TRUE results count down; after init replaces the inner Test, state and
				// identity follow the new one.
				if(java.lang.Boolean.TRUE.Equals(result.state()))
					_retries--;
				if(_retries == 0)
					complete();
				else
					init();	
			}
		}
	}
}

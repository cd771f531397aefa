/*
 * Manages sessions opened by id and guid, one of them primary, and reports the current session id
 * and all ids asynchronously.
 */
namespace lornevia.c4
{
	using System;
	
	public interface Session
	{
		public const System.String PRIMARY = "";

        AsyncResult openSession(System.String id, System.String guid);
        AsyncResult closeSession(System.String id);
        AsyncResult getPrimarySession();
        AsyncResult getSession(System.String id);
        AsyncResult getSessionId();
        AsyncResult getSessionIds();
        AsyncResult addListener(Listener listener);
        AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            /// <summary>
            /// The added flag tells whether the session with this id was opened or closed.
            /// </summary>
            AsyncResult sessionChanged(Session session, System.String id, bool added);
        }
    }
} 

/*
 * Maps names and class names to numeric ids assigned by the peer on a Connection, with one
 * Registrar per connection kept in the connection's association under INSTANCE. Each Token sends a
 * REQUEST as soon as it is built, and its id() waits for the Reply that constructReply decodes.
 * The constructor requests a fixed list of tokens up front, while other names get tokens on
 * demand, cached in the unknown list. singleton() first runs init once, which writes configuration
 * items keyed by token ids, then gets a SINGLETON query from the association by key and waits for
 * its Singleton reply.
 */
using lornevia.toolkit;
using lornevia.toolkit.utility;

using Class = java.lang.Class;
using List = java.util.List;
using ArrayList = java.util.ArrayList;

namespace lornevia.toolkit.imaging
{
public class Registrar : Proxy
{
private const int KLASS = 20050525;
/// <summary>
/// REQUEST is sent by Token, and SINGLETON by Single.query; constructReply decodes REPLY and
/// SINGLETON.
/// </summary>
private static int REQUEST = 1001;
private static int REPLY = 2001;
private static int SINGLETON = 1002;
private const string INSTANCE = "..oereserved.lornevia.toolkit.Registrar@instance";
private static readonly Association.Factory FACTORY = new InstanceFactory();
/// <summary>
/// Wait passed to sync when singleton() waits for a Singleton reply.
/// </summary>
private static int FAILSAFE = 30000;
private const string PREFIX = "..oereserved.lornevia.toolkit.Registrar@singleton";
private static readonly Association.Factory SINGLES = new SingletonFactory();
/// <summary>
/// Wait used by Token.id before it gives up.
/// </summary>
private const int TIMEOUT = 5000;
/// <summary>
/// Tokens made on demand by token(name, klass), searched after known.
/// </summary>
private List unknown;
private Token[] known;

private bool initialized;

private Registrar(Connection connection) : base(connection,KLASS) {

unknown = new ArrayList(3);
// Each Token sends its request while it is being built, so constructing a Registrar sends all 17
// requests at once.
known = new Token[] {
new Token(this,Class.FromType(typeof(ClientPeer))),
new Token(this,Class.FromType(typeof(BulkResource))),
new Token(this,Class.FromType(typeof(BulkMarshaller))),
new Token(this,Class.FromType(typeof(BulkCache))),
new Token(this,BulkCache.REQUEST),
new Token(this,BulkCache.DELIVERY),
new Token(this,BulkCache.RELEASE),
new Token(this,BulkCache.SUBSCRIBE),
new Token(this,BulkCache.NOTIFY),
new Token(this,BulkCache.RESOLVE),
new Token(this,Class.FromType(typeof(ActiveSet))),
new Token(this,ActiveSet.SUBSCRIBE),
new Token(this,Class.FromType(typeof(PropertySet))),
new Token(this,PropertySet.LINK),
new Token(this,"IAP_STRING"),
new Token(this,Class.FromType(typeof(BulkRaster))),
new Token(this,BulkRaster.INIT),
};

initialized = false;
}

public static Registrar getInstance(Connection connection) {
Registrar result;

// The association is keyed by INSTANCE, so every call for the same connection gets the Registrar
// that InstanceFactory builds.
result = (Registrar)connection.getAssociation().get(INSTANCE,FACTORY,connection);
return result;
}

private Registrar.Token lookup(string name) {
int n;
Registrar.Token token;

lock(this) {
for(n = 0;n < known.Length;n += 1) {
// Known entries match only by reference, so a string with equal text that is a different object
// skips this loop and is matched by Equals against unknown instead.
if((object)known[n].name == (object)name) {
return known[n];
}
}

for(n = 0;n < unknown.size();n += 1) {
token = (Registrar.Token)unknown.get(n);
if(token.name.Equals(name)) {
return token;
}
}

return null;
}
}

private Registrar.Token token(string name,bool klass) {
Registrar.Token result;

// C# locks are reentrant, so the nested lock in lookup is fine, and lookup plus add happen as one
// step, so concurrent callers share one token.
lock(this) {
result = lookup(name);
if(result == null) {
result = new Token(this,name,klass);
unknown.add(result);
}

return result;
}
}

public virtual Registrar.Token token(string name) {
return token(name,false);
}

public virtual Registrar.Token token(Class klass) {
return token(klass.getName(),true);
}

/// <summary>
/// The flag is set under the lock before any work is done, so only the first caller publishes.
/// Later callers may return before that publishing has finished.
/// </summary>
private void init() {

lock(this) {
if(initialized) {
return;
}

initialized = true;
}
         Configurator cns = Configurator.getInstance(connection);

         // With a BulkCache id of 7, this writes "Object.7.Name" = "BulkCache". Each id() call may
         // wait up to TIMEOUT and throws if no reply has come.
         string item = "Object." + token(Class.FromType(typeof(BulkCache))).id();
         cns.putItem(item + ".Name","BulkCache");
         cns.putItem(item + ".Path","Presentation");

         item = "Object." + token(Class.FromType(typeof(BulkMarshaller))).id();
         cns.putItem(item + ".Name","BulkMarshaller");
         cns.putItem(item + ".Path","Presentation");

         item = "Object." + token(Class.FromType(typeof(BulkResource))).id();
         cns.putItem(item + ".Name","BulkResource");
         cns.putItem(item + ".Path","Presentation");

         item = "Object." + token(Class.FromType(typeof(ClientPeer))).id();
         cns.putItem(item + ".Name","ClientPeer");
         cns.putItem(item + ".Path","Presentation");
 
         cns.flush();
}

public override Proxy.Reply constructReply(int type,ReadBuffer message) {
Proxy.Reply result;

if(type == REPLY) {
result = new Registrar.Reply(this,this,message);
}
else if(type == SINGLETON) {
result = new Singleton(this,this,message);
}
else {
// Any other message type gets no reply object here.
result = null;
}

return result;
}

public virtual int singleton(Class klass,string name,bool permanent) {
Single query;
AsyncReplyOOB async;
Singleton result;

init();

query = new Single(this,klass,name,
  permanent);
// The key combines name, class and permanent, so matching calls share one association entry, whose
// query SINGLES creates through Single.query.
async = (AsyncReplyOOB)getAssociation().get(query.key(),SINGLES,query);
async.sync(FAILSAFE);
result = (Singleton)async.state();
return result.ext;
}
private class Single
{
public readonly Class klass;
public readonly string name;
public readonly bool permanent;
private readonly Registrar registrar;

public Single(Registrar registrar,Class klass,string name,bool permanent) {
this.registrar = registrar;
this.klass = klass;
this.name = name;
this.permanent = permanent;
}

public virtual Registrar me() {
return registrar;
}

public virtual AsyncReplyOOB query() {
AsyncReplyOOB reply;
int k,n;

reply = new AsyncReplyOOB(registrar);
k = registrar.token(klass).id();
n = registrar.token(name).id();
// Packed in order: listener handle, class id, name id, permanent flag, then 0.
new Specific(registrar,SINGLETON).
pack(registrar.addListener(reply,null)).
pack(k).
pack(n).
pack(permanent).
pack(0).
send();
return reply;
}

public virtual string key() {

return PREFIX + "+" + name + "+" + klass + "+" + (permanent ? "true" : "false");
}
}//class Single

public class Singleton : ReplyOOB
{
public readonly int key;
public readonly int klass;
public readonly int name;
public readonly bool permanent;
public readonly int ext;

public Singleton(Registrar rg,Proxy source,ReadBuffer mess) : base(source,mess) {
int t;

// Fields come in a fixed order. A nonzero fourth int means permanent, and ext is what singleton()
// returns.
key = mess.getInt();
klass = mess.getInt();
name = mess.getInt();
if(mess.getInt() == 0) {
t = 0;
}
else {
t = 1;
}
permanent = t != 0;
ext = mess.getInt();

raise();
}
}//class Singleton

private class Reply : ReplyOOB
{
public readonly int id;

public Reply(Registrar rg,Proxy source,ReadBuffer mess) : base(source,mess) {

// The first int is skipped and the second is the assigned id.
mess.skipInt();
id = mess.getInt();
raise();
}

public override string ToString() {

return base.ToString() + ": " + id;
}
}//class Reply

public class SingletonFactory : Association.Factory
{
public virtual object newInstance(string key,object arg) {
Single single;

single = (Single)arg;
return single.query();
}
}

public class Token : AsyncReplyOOB
{
public readonly string name;

public Token(Registrar registrar,string name) : this(registrar,name,false) {
}

public Token(Registrar registrar,Class klass) : this(registrar,klass.getName(),true) {
}

internal Token(Registrar registrar,string name,bool klass) : base(registrar) {

this.name = name;
// The klass flag tells the peer whether name is a class name.
new Specific(registrar,REQUEST).
pack(registrar.addListener(this,null)).pack(klass).
pack(name).send();
}

public virtual int id() {

// Throws IllegalStateException if no reply arrived within TIMEOUT.
sync(TIMEOUT);
if(!isCompleted()) {
throw new java.lang.IllegalStateException(this+": id unknown");
}

Registrar.Reply reply = (Registrar.Reply)state();
return reply.id;
}

}//class Token

public class InstanceFactory : Association.Factory
{
public virtual object newInstance(string key,object arg) {

return new Registrar((Connection)arg);
}
}

}
}

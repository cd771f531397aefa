/*
 * Mirrors a server-side resource property as a sorted map of string options, shared per connection
 * through Association. putItem, removeItem and the indexer change the map and raise a dirty
 * counter. flush calls resolve, which on first use looks up the atoms, asks the server for the
 * current property and parses the reply with load. It then writes every option back as key:value
 * lines if anything changed. Edits are synchronized on the instance, and resolve takes the same
 * lock while it reads the map.
 */
namespace lornevia.toolkit
{
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Iterable = java.lang.Iterable;
using Iterator = java.util.Iterator;
using Map = java.util.Map;
using SortedMap = java.util.SortedMap;
using TreeMap = java.util.TreeMap;
using lornevia.toolkit.utility;
using lornevia.util;

public class Configurator : Single, Iterable, IEnumerable
{
public class InstanceFactory : Association.Factory
{
public InstanceFactory(){}
public virtual object newInstance(System.String key, object arg)
{
return new Configurator(((Connection)arg));
}


}
private const System.String INSTANCE = "..oereserved.lornevia.toolkit.Configurator@instance";
private static readonly Association.Factory FACTORY = new InstanceFactory();
private Int32 name;
private Int32 type;
private SortedMap options;
/// <summary>
/// Number of changes since the last write; zero means resolve has nothing to send.
/// </summary>
private Int32 dirty = 0;
public static Configurator getInstance(Connection connection)
{
return ((Configurator)(connection.getAssociation().@get(INSTANCE, FACTORY, connection)));
}


public Configurator(Connection connection)
:base(connection, Catalog.IAP_CONFIG, Catalog.CONFIG_EXTERNAL_HANDLE)
{
dirty = 0;
options = new TreeMap();
}


[MethodImpl(MethodImplOptions.Synchronized)]
public virtual void putItem(System.String key, System.String value)
{
// Storing a value equal to the current one is skipped, so it does not mark the map dirty.
if (options.containsKey(key) && value.Equals(options.get(key))){
return;
}
options.put(key, value);
++dirty;
}


[MethodImpl(MethodImplOptions.Synchronized)]
public virtual void removeItem(System.String key)
{
if (!options.containsKey(key)){
return;
}
options.remove(key);
++dirty;
}


[MethodImpl(MethodImplOptions.Synchronized)]
public virtual System.String getItem(System.String key)
{
return options == (null) ? null : (System.String)((Map)options).get(key);
}


[IndexerName("at")]
public System.String this[System.String key]
{
get
{
return getItem(key);
}
set
{
putItem(key, value);
}
}


public virtual Iterator iterator()
{
return options.entrySet().iterator();
}


public virtual IEnumerator GetEnumerator()
{
return new lornevia.util.Enumerator(iterator());
}
public virtual void flush()
{
resolve();
}
private void resolve()
{
// The first resolve looks up the atoms and loads the server's current settings; name stays set
// once they are loaded, so this runs until the server replies in time.
if ((name== (0))){
Atoms atom=new Atoms(connection);
atom.preload(new System.String[] { Catalog.IAP_STRING, Catalog.RESOURCE_PROPERTY_NAME, Catalog.IAP_INTEGER, Catalog.IAP_FLOAT, Catalog.IAP_INTEGERS, Catalog.IAP_SIZE, Catalog.IAP_POINT, Catalog.IAP_RECTANGLE });
name = atom.@get(Catalog.RESOURCE_PROPERTY_NAME);
type = atom.@get(Catalog.IAP_STRING);
AsyncResult promise = queryPropertyOOB(name, type, null);
connection.flush();
lock(promise)
{
if (!promise.isCompleted()){
try{
// Monitor.Wait needs the promise lock taken just above; an interrupt ends the wait early and
// execution falls through to the completion check.
System.Threading.Monitor.Wait(promise, 3000);
}
catch (System.Threading.ThreadInterruptedException){
}
}
}
if ((promise.isCompleted())){
Proxy.PropertyReply reply=(Proxy.PropertyReply)promise.state();
load(new java.io.ByteArrayInputStream(reply.getByteBuffer().array()));
}
else{
name = 0;
return;
}
}
if ((dirty== (0))){
return;
}
System.Text.StringBuilder resourceBuffer=new System.Text.StringBuilder();
lock(this)
{
// dirty is cleared inside the lock before the map is read, so edits made while the property is
// sent raise it again and trigger the repeat resolve below.
dirty = 0;
Iterator entryKeys = options.keySet().iterator();
Iterator entryValues = options.values().iterator();
while (entryKeys.hasNext())
{
resourceBuffer.Append((System.String)entryKeys.next());
resourceBuffer.Append(":");
resourceBuffer.Append((System.String)entryValues.next());
// For example, options {a:1, b:2} become "a:1\nb:2\n".
resourceBuffer.Append("\n");
}
}
setProperty(name, type, resourceBuffer.ToString());
connection.remoteflush();
if ((dirty > 0)){
resolve();
}
}


[MethodImpl(MethodImplOptions.Synchronized)]
public virtual void load(java.io.InputStream stream)
{
java.io.LineNumberReader reader = new java.io.LineNumberReader(new java.io.InputStreamReader(stream));
System.String line="";
System.Text.StringBuilder lineBuffer=null;
while ((true))
{
try{
line = reader.readLine();
}
catch (java.io.IOException x){
Connection.getLogger().warn(x);
return;
}
if ((line== (null))){
break;
}
// Lines shorter than 3 characters and lines starting with ! or # are dropped, continuation lines
// included.
if ((line.Length < 3)){
continue ;
}
if ((line.StartsWith("!", StringComparison.Ordinal))){
continue ;
}
if ((line.StartsWith("#", StringComparison.Ordinal))){
continue ;
}
// A trailing backslash continues the line: the text before the first backslash is buffered and
// joined with the next line.
if ((line.EndsWith("\\", StringComparison.Ordinal))){
if ((lineBuffer== (null))){
lineBuffer = new System.Text.StringBuilder();
}
lineBuffer.Append(line.Substring(0, line.IndexOf('\\')));
continue ;
}
if ((lineBuffer != (null))){
line = lineBuffer.Append(line).ToString();
lineBuffer = null;
}
// Splits at the first colon, so a value may contain colons; for example, "a: b:c" gives key a and
// value b:c. Lines without a colon are ignored.
Int32 split=line.IndexOf(':');
if ((split < 0)){
continue ;
}
System.String key=line.Substring(0, split).Trim();
System.String value=line.Substring(split + 1).Trim();
options.put(key, value);
// Loaded entries count as changes, so after the first load resolve writes the server's settings
// back.
++dirty;
}
}
}
}

/*
 * Represents the connection's client record on the server as a Proxy of kind IAP_CLIENT, and sends
 * its name, host, user and process id as attributes. newInstance(connection) goes through the
 * connection's Association, so one Client built by InstanceFactory is shared per connection;
 * newInstance with a handle builds a new Client on every call. Each setter takes a value from its
 * argument or from fallbacks and, if it finds one, sends it in a Specific message. Setters return
 * this so that calls can be chained.
 */
namespace lornevia.toolkit
{
using System;
using System.Runtime.InteropServices;
public class Client : Proxy
{
/// <summary>
/// Association key under which the shared Client of a connection is stored.
/// </summary>
private const System.String INSTANCE = "..oereserved.lornevia.toolkit.Client@instance";
private static readonly Association.Factory FACTORY = new InstanceFactory();
private const Int32 CLIENT_NAME = 0;
private const Int32 CLIENT_HOST = 1;
private const Int32 CLIENT_USER = 2;
private const Int32 CLIENT_PROC = 3;
private const Int32 CLIENT_SETATTR = 60;
[DllImport("ixtevio.dll", EntryPoint="Client_getUserName", CharSet=CharSet.Unicode)]
private extern static System.String getUserName();
[DllImport("ixtevio.dll", EntryPoint="Client_getProcessId", CharSet=CharSet.Unicode)]
private extern static System.String getProcessId();
public static Client newInstance(Connection connection)
{
return ((Client)(connection.getAssociation().@get(INSTANCE, FACTORY, connection)));
}


public static Client newInstance(Connection connection, Int32 handle)
{
return new Client(connection, handle);
}


public Client(Connection connection)
:base(connection, Catalog.IAP_CLIENT, (connection.getClientHandle()))
{
}


public Client(Connection connection, Int32 handle)
:base(connection, Catalog.IAP_CLIENT, handle)
{
}


public override void watch()
{
}


public override void destroy()
{
}


public virtual Client setName(System.String name)
{
// A null argument falls back to the application.name property, and nothing is sent if that is null
// as well.
if ((((System.Object)name)== (null))){
name = java.lang.System.getProperty("application.name");
}
if ((((System.Object)name)!= (null))){
new Client.Specific(this, CLIENT_NAME).pack(name).send();
}
return this;
}


/// <summary>
/// Tries the argument, then the "host.name" property, then the machine's name.
/// </summary>
public virtual Client setHost(System.String name)
{
if ((((System.Object)name)== (null))){
name = java.lang.System.getProperty("host.name");
}
if ((((System.Object)name)== (null))){
name = System.Environment.MachineName;
}
if ((((System.Object)name)!= (null))){
new Client.Specific(this, CLIENT_HOST).pack(name).send();
}
return this;
}


public virtual Client setUser(System.String name)
{
if ((((System.Object)name)== (null))){
name = java.lang.System.getProperty("user.name");
}
if ((((System.Object)name)== (null))){
name = getUserName();
}
// Reached after trying the argument, then user.name, then the native Client_getUserName; nothing
// is sent if all of them give null.
if ((((System.Object)name)!= (null))){
new Client.Specific(this, CLIENT_USER).pack(name).send();
}
return this;
}


public virtual Client setProcessId(System.String name)
{
if ((((System.Object)name)== (null))){
name = java.lang.System.getProperty("process.id");
}
if ((((System.Object)name)== (null))){
name = getProcessId();
}
if ((((System.Object)name)!= (null))){
new Client.Specific(this, CLIENT_PROC).pack(name).send();
}
return this;
}
private class Specific : Proxy.Specific
{
public Specific(Client client, Int32 type)
:base(client.me(), CLIENT_SETATTR)
{
// The message holds CLIENT_SETATTR, then this attribute index, then whatever the setter packs.
pack(type);
}


}
public class InstanceFactory
: Association.Factory
{
public InstanceFactory(){}
public virtual Object newInstance(System.String key, Object arg)
{
return new Client(((Connection)arg));
}


}
}
}

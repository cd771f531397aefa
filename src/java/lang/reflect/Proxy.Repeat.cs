/*
 * Builds Java-style dynamic proxy classes at run time with Reflection.Emit, then looks them up.
 * getProxyClass checks the interface list and wraps it with the loader in a ProxyInfo key. It
 * looks that key up in a cache and, on a miss, emits a new type that derives from proxyType and
 * implements every listed interface. Each emitted method calls getMethodInfo to find its interface
 * method again, boxes its arguments into an object array and passes both to doInvoke. The results
 * of doInvoke are unboxed or discarded to match the interface signature. The static maps link the
 * emitting step to the emitted code when it runs: interfaceTypes is filled while types are built
 * and read back by getMethodInfo.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using java.io;

namespace java.lang.reflect
{
    using System = global::System;
	
	[JavaInterfaces("1;java/io/Serializable;")]
	public class Proxy : java.io.Serializable
	{
		private const System.String PROXY_NAME_PREFIX = "$Proxy";
		private const System.String PROXY_ASSEMBLY_NAME = "ProxyAssembly";
		private const System.String PROXY_MODULE_NAME = "ProxyModule";
		/// <summary>
		/// Single dynamic assembly and module that hold every generated proxy type; createClass
		/// defines each new type in moduleBuilder.
		/// </summary>
		private static AssemblyBuilder assemblyBuilder;
		private static ModuleBuilder moduleBuilder;
		/// <summary>
		/// Cache from ProxyInfo keys to generated Class objects; it is also the lock that
		/// getProxyClass takes around the check-and-create step.
		/// </summary>
		private static Map proxyClasses;
		/// <summary>
		/// Maps an interface's full .NET type name to its Type, so that generated code can find a
		/// MethodInfo by name and index when it runs.
		/// </summary>
		private static Map interfaceTypes;
		/// <summary>
		/// Maps a primitive return Type to the indirect-load opcode used after unboxing a primitive
		/// result from doInvoke.
		/// </summary>
		private static Map opcodeTypeMap;
		private static System.Type voidType;
		private static System.Type proxyType;
		private static System.Type handlerType;
		private static System.Type[] proxyCtorParameterTypes;
		private static TypeAttributes typeAttributes;
		/// <summary>
		/// Signatures already emitted on the type being built; createClass replaces it for each new
		/// proxy type.
		/// </summary>
		private static Set definedSignatures;
		/// <summary>
		/// Handler that receives each call; getInvocationHandler reads it back from a proxy
		/// instance.
		/// </summary>
		[JavaFlags(4)]
		public InvocationHandler h;
		
		[JavaFlags(4)]
		public Proxy(InvocationHandler h)
		{
			this.h = h;
		}
		
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static InvocationHandler getInvocationHandler(System.Object proxy)
		{
			// Only classes held in the cache count as proxies, so any other object is rejected
			// before the cast below.
			if (!isProxyClass(ObjectImpl.getClass(proxy)))
			{
				throw new IllegalArgumentException("proxy object is not a proxy class implementation.");
			}
			InvocationHandler tempInvocationHandler;
			tempInvocationHandler = ((Proxy) proxy).h;
			return tempInvocationHandler;
		}
		
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static java.lang.Class getProxyClass(ClassLoader loader, java.lang.Class[] interfaces)
		{
			java.lang.Class class_Renamed = null;
			// The checked list keeps the caller's order, and ProxyInfo compares lists in order, so
			// the same interfaces given as [A, B] and as [B, A] produce two different proxy
			// classes.
			ProxyInfo proxyInfo = new ProxyInfo(loader, verifyProxyArguments(loader, interfaces));
			// The lookup and the insert run under one lock, so two threads asking for the same key
			// get the same Class and the type is emitted once.
			lock (proxyClasses)
			{
				if (proxyClasses.containsKey(proxyInfo))
				{
					class_Renamed = (java.lang.Class) proxyClasses.get(proxyInfo);
				}
				else
				{
					class_Renamed = createClass(proxyInfo);
					proxyClasses.put(proxyInfo, class_Renamed);
				}
			}
			java.lang.Class tempClass;
			tempClass = class_Renamed;
			return tempClass;
		}
		
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static bool isProxyClass(java.lang.Class cl)
		{
			bool tempBoolean;
			// Scans every cached value, so the cost grows with the number of proxy classes
			// created.
			tempBoolean = proxyClasses.values().contains(cl);
			return tempBoolean;
		}
		
		[JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		private static List verifyProxyArguments(ClassLoader loader, java.lang.Class[] interfaces)
		{
			// Checks each entry in order and only later entries are compared against earlier ones,
			// so the first problem found decides which exception is thrown.
			if (interfaces == null)
			{
				throw new IllegalArgumentException("interfaces argument must not be null.");
			}
			System.String privatePackageName = null;
			List seenInterfaces = new ArrayList(interfaces.Length);
			for (int loop = 0; loop < interfaces.Length; loop++)
			{
				if (interfaces[loop] == null)
				{
					throw new IllegalArgumentException("interfaces argument must not have null entries.");
				}
				if (!interfaces[loop].isInterface())
				{
					throw new IllegalArgumentException("interfaces argument must contain only interfaces.");
				}
				if (seenInterfaces.contains(interfaces[loop]))
				{
					throw new IllegalArgumentException("interfaces argument must not contain duplicate interfaces.");
				}
				int modifiers = interfaces[loop].getModifiers();
				// All private interfaces must share one package; the first private interface seen
				// sets that package.
				if (Modifier.isPrivate(modifiers))
				{
					System.String packageName = getPackageName(interfaces[loop]);
					if (privatePackageName == null)
					{
						privatePackageName = packageName;
					}
					else if (!StringImpl.equals(packageName, privatePackageName))
					{
						throw new IllegalArgumentException("interfaces argument must not contain private interfaces from different packages.");
					}
				}
                // Compares each method of the current interface with every method of the
                // interfaces accepted so far; a match on name and parameter types with a different
                // return type is rejected, because one emitted method could not implement both.
                for (int i = 0; i < interfaces[loop].getMethods().Length; i++)
                {
                    Method method = interfaces[loop].getMethods()[i];
					java.lang.Class[] paramTypes = method.getParameterTypes();
					java.lang.Class returnType = method.getReturnType();
					for (java.util.Iterator iter = seenInterfaces.iterator(); iter.hasNext(); )
					{
						java.lang.Class cl = (java.lang.Class) iter.next();
                        for (int j = 0; j < cl.getMethods().Length; j++)
                        {
                            Method method2 = cl.getMethods()[j];
							java.lang.Class[] paramTypes2 = method2.getParameterTypes();
							java.lang.Class returnType2 = method2.getReturnType();
							if (StringImpl.equals(method.getName(), method2.getName()) && paramTypes.Length == paramTypes2.Length)
							{
								bool sameSig = true;
								for (int i2 = 0; i2 < paramTypes.Length; i2++)
								{
									if (!paramTypes[i2].Equals(paramTypes2[i2]))
									{
										sameSig = false;
										break;
									}
								}
								if (sameSig)
								{
									if (!returnType.Equals(returnType2))
									{
										throw new IllegalArgumentException("interface argument must not contain interfaces that have methods with the same parameter types but a different return type.");
									}
								}
							}
						}
					}
				}
				// Added only after all checks pass, so the duplicate test and the return-type test
				// only ever see accepted interfaces.
				seenInterfaces.add(interfaces[loop]);
			}
			List tempList;
			tempList = seenInterfaces;
			return tempList;
		}
		
		private static java.lang.Class createClass(ProxyInfo proxyInfo)
		{
			// The type name comes from the ProxyInfo hash; for example a null loader and one
			// interface whose hash is 5 give 17*37+5 = 634 and the name "$Proxy.634".
			System.String className = PROXY_NAME_PREFIX + "." + StringImpl.valueOf(proxyInfo.GetHashCode());
			System.Type[] interfaceTypes = proxyInfo.getInterfaceTypes();
			TypeBuilder typeBuilder = moduleBuilder.DefineType(className, typeAttributes, proxyType, interfaceTypes);
			generateConstructor(typeBuilder);
			// Cleared per type, so a method shared by two of this proxy's interfaces is emitted
			// once, while other proxy types still get their own copies.
			definedSignatures = new HashSet();
			for (int loop = 0; loop < interfaceTypes.Length; loop++)
			{
				generateMethods(typeBuilder, interfaceTypes[loop]);
			}
			// CreateType completes the type; the builder calls above must all come before it.
			System.Type returnType = typeBuilder.CreateType();
            java.lang.Class javaReturnType = java.lang.Class.FromType(returnType);
            return javaReturnType;
		}
		
		private static void  generateConstructor(TypeBuilder typeBuilder)
		{
			// The emitted constructor only forwards its first argument to the matching base
			// constructor and does no other work.
			ConstructorInfo ctorInfo = proxyType.GetConstructor(proxyCtorParameterTypes);
			ConstructorBuilder ctorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, proxyCtorParameterTypes);
			ILGenerator ilGenerator = ctorBuilder.GetILGenerator();
			ilGenerator.Emit(OpCodes.Ldarg_0);
			ilGenerator.Emit(OpCodes.Ldarg_1);
			ilGenerator.Emit(OpCodes.Call, ctorInfo);
			ilGenerator.Emit(OpCodes.Ret);
		}
		
		private static void  generateMethods(TypeBuilder typeBuilder, System.Type interfaceType)
		{
			// Registers the interface by full name so getMethodInfo, called from emitted code, can
			// find it again.
			if (!interfaceTypes.containsKey(interfaceType.FullName))
			{
				interfaceTypes.put(interfaceType.FullName, interfaceType);
			}
			System.Reflection.MethodInfo[] methodInfos = interfaceType.GetMethods();
			if (methodInfos != null)
			{
				for (int loop = 0; loop < methodInfos.Length; loop++)
				{
					System.Reflection.MethodInfo methodInfo = methodInfos[loop];
					System.Reflection.ParameterInfo[] parameterInfos = methodInfo.GetParameters();
					System.Type[] methodParameterTypes = new System.Type[parameterInfos.Length];
					// The key is the name plus each parameter's assembly-qualified type name
					// joined by ";", for example "m;System.Int32, mscorlib, ...". The return type
					// is left out because verifyProxyArguments already rejects methods that differ
					// only in return type.
					System.String signature = methodInfo.Name;
					for (int loop2 = 0; loop2 < parameterInfos.Length; loop2++)
					{
						methodParameterTypes[loop2] = parameterInfos[loop2].ParameterType;
						signature = signature + ";" + methodParameterTypes[loop2].AssemblyQualifiedName;
					}
					// A method with the same name and parameters already defined on the type also
					// implements this interface method, so it is not defined again.
					if (definedSignatures.contains(signature))
					{
						continue;
					}
					definedSignatures.add(signature);
					MethodBuilder methodBuilder = typeBuilder.DefineMethod(methodInfo.Name, MethodAttributes.Public | MethodAttributes.Virtual, CallingConventions.Standard, methodInfo.ReturnType, methodParameterTypes);
					ILGenerator ilGenerator = methodBuilder.GetILGenerator();
					// An empty object array is made only to get the Type of object[] for the local
					// that holds the arguments.
					System.Object[] argumentArray = new System.Object[0];
					System.Type argumentArrayType = java.lang.Class.ToType(ObjectImpl.getClass(argumentArray));
					Label end = ilGenerator.DefineLabel();
					MethodInfo doInvokeInfo = proxyType.GetMethod("doInvoke");
					// Local 0 holds the result; for void methods it is typed as object and never
					// read.
					if (methodInfo.ReturnType.Equals(voidType))
					{
						ilGenerator.DeclareLocal(java.lang.Class.ToType(java.lang.Class.FromType(typeof(System.Object))));
					}
					else
					{
						ilGenerator.DeclareLocal(methodInfo.ReturnType);
					}
					ilGenerator.DeclareLocal(argumentArrayType);
					// Pushes this, the interface name and this method's index in GetMethods, then
					// calls getMethodInfo; this relies on GetMethods returning methods in the same
					// order when the proxy runs as it did here.
					ilGenerator.Emit(OpCodes.Ldarg_0);
					ilGenerator.Emit(OpCodes.Ldstr, interfaceType.FullName);
					ilGenerator.Emit(OpCodes.Ldc_I4, loop);
					MethodInfo getMethodInfo = proxyType.GetMethod("getMethodInfo");
					ilGenerator.Emit(OpCodes.Call, getMethodInfo);
					// Builds a new object[] sized to the parameter count; with no parameters the
					// empty array stays on the stack as the last doInvoke argument.
					ilGenerator.Emit(OpCodes.Ldc_I4, methodParameterTypes.Length);
					ilGenerator.Emit(OpCodes.Newarr, java.lang.Class.ToType(java.lang.Class.FromType(typeof(System.Object))));
					if (methodParameterTypes.Length > 0)
					{
						// The array goes into local 1 so it can be reloaded for each element store
						// and pushed again once filled.
						ilGenerator.Emit(OpCodes.Stloc_1);
						for (int counter = 0; counter < methodParameterTypes.Length; counter++)
						{
							ilGenerator.Emit(OpCodes.Ldloc_1);
							ilGenerator.Emit(OpCodes.Ldc_I4, counter);
							// Argument 0 is this, so parameter counter is argument counter+1;
							// value-type arguments are boxed to fit the object array.
							ilGenerator.Emit(OpCodes.Ldarg, counter + 1);
							if (methodParameterTypes[counter].IsValueType)
							{
								ilGenerator.Emit(OpCodes.Box, methodParameterTypes[counter]);
							}
							ilGenerator.Emit(OpCodes.Stelem_Ref);
						}
						ilGenerator.Emit(OpCodes.Ldloc_1);
					}
					// Called with this, the MethodInfo and the argument array on the stack;
					// doInvoke returns an object.
					ilGenerator.Emit(OpCodes.Callvirt, doInvokeInfo);
					if (!methodInfo.ReturnType.Equals(voidType))
					{
						// A value-type result is unboxed and then loaded: enums with a 4-byte
						// integer load, other structs with Ldobj, primitives with the opcode from
						// opcodeTypeMap; reference results are left as they are.
						if (methodInfo.ReturnType.IsValueType)
						{
							ilGenerator.Emit(OpCodes.Unbox, methodInfo.ReturnType);
							if (methodInfo.ReturnType.IsEnum)
							{
								ilGenerator.Emit(OpCodes.Ldind_I4);
							}
							else if (!methodInfo.ReturnType.IsPrimitive)
							{
								ilGenerator.Emit(OpCodes.Ldobj, methodInfo.ReturnType);
							}
							else
							{
								ilGenerator.Emit((OpCode) opcodeTypeMap.get(methodInfo.ReturnType));
							}
						}
						// The result goes into local 0 and is loaded again at the end label before
						// returning.
						ilGenerator.Emit(OpCodes.Stloc_0);
						ilGenerator.Emit(OpCodes.Br_S, end);
						ilGenerator.MarkLabel(end);
						ilGenerator.Emit(OpCodes.Ldloc_0);
					}
					else
					{
						// For void methods the object returned by doInvoke is popped so the stack
						// is empty at Ret.
						ilGenerator.Emit(OpCodes.Pop);
						ilGenerator.MarkLabel(end);
					}
					ilGenerator.Emit(OpCodes.Ret);
				}
			}
			// Recurses into inherited interfaces; their methods with signatures already emitted
			// are skipped by the check above.
			System.Type[] childInterfaces = interfaceType.GetInterfaces();
			for (int loop = 0; loop < childInterfaces.Length; loop++)
			{
				generateMethods(typeBuilder, childInterfaces[loop]);
			}
		}
		
		/// <summary>
		/// Public because the emitted proxy methods call it by name; it returns null when the type
		/// name is not registered or the index is past the end of GetMethods.
		/// </summary>
		[JavaFlags(12)]
		public static System.Reflection.MethodInfo getMethodInfo(System.String typeName, int index)
		{
			System.Reflection.MethodInfo retVal = null;
			System.Object tempObject;
			tempObject = interfaceTypes;
			System.Threading.Monitor.Enter(tempObject);
			try
			{
				if (interfaceTypes.containsKey(typeName))
				{
					System.Type interfaceType = (System.Type) interfaceTypes.get(typeName);
					System.Reflection.MethodInfo[] methodInfos = interfaceType.GetMethods();
					if (index < methodInfos.Length)
					{
						retVal = methodInfos[index];
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject);
			}
			System.Reflection.MethodInfo tempMethodInfo;
			tempMethodInfo = retVal;
			return tempMethodInfo;
		}
		
		private static System.String getPackageName(java.lang.Class klass)
		{
			// Returns the text before the last dot, for example "a.b.C" gives "a.b"; a name with
			// no dot gives an empty string.
			System.String packageName = "";
			System.String name = klass.getName();
			int lastDot = StringImpl.lastIndexOf(name, '.');
			if (lastDot >= 0)
			{
				packageName = StringImpl.substring(name, 0, lastDot);
			}
			System.String tempString;
			tempString = packageName;
			return tempString;
		}
		
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			System.Object tempObject;
			tempObject = base.MemberwiseClone();
			return tempObject;
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
            System.String tempString = ObjectImpl.jloToString(this);
			return tempString;
		}
		
		[JavaFlags(42)]
		private class ProxyInfo
		{
			private int hashCode;
			private ClassLoader loader;
			private List interfaces;
			
			public ProxyInfo(ClassLoader loader, List interfaces)
			{
				// The hash starts at 17 and for the loader, then each interface in list order,
				// becomes hash*37 plus that item's hash; a null loader is skipped rather than
				// counted as zero.
				this.hashCode = 17;
				this.loader = loader;
				if (this.loader != null)
				{
					this.hashCode = this.hashCode * 37 + (((System.Object) this.loader is System.String)?StringImpl.hashCode((System.String) (System.Object) this.loader):ObjectImpl.hashCode(((System.Object) this.loader)));
				}
				this.interfaces = interfaces;
				if (this.interfaces != null)
				{
					for (java.util.Iterator iter = this.interfaces.iterator(); iter.hasNext(); )
					{
						java.lang.Class cl = (java.lang.Class) iter.next();
						this.hashCode = this.hashCode * 37 + (((System.Object) cl is System.String)?StringImpl.hashCode((System.String) (System.Object) cl):ObjectImpl.hashCode(((System.Object) cl)));
					}
				}
			}
			
			public virtual ClassLoader getClassLoader()
			{
				ClassLoader tempClassLoader;
				tempClassLoader = loader;
				return tempClassLoader;
			}
			
			public virtual List getInterfaces()
			{
				List tempList;
				tempList = interfaces;
				return tempList;
			}
			
			public virtual System.Type[] getInterfaceTypes()
			{
				System.Type[] tempTypes;
				int arraySize = interfaces.size();
				// The list size is never negative, so an array is always allocated; its element
				// order follows the interface list.
				if (arraySize >= 0)
				{
					tempTypes = new System.Type[arraySize];
				}
				else
				{
					throw new NegativeArraySizeException();
				}
				// Each Java Class is turned into its .NET Type so TypeBuilder can take them as
				// interfaces.
				for (int loop = 0; loop < interfaces.size(); loop++)
				{
					java.lang.Class cls = (java.lang.Class) interfaces.get(loop);
					tempTypes[loop] = java.lang.Class.ToType(cls);
				}
				System.Type[] tempType;
				tempType = tempTypes;
				return tempType;
			}
			
			public override bool Equals(System.Object obj)
			{
				bool returnValue = true;
				if (!(obj is ProxyInfo))
				{
					returnValue = false;
				}
				else
				{
					ProxyInfo other = (ProxyInfo) obj;
					// Loaders match when both are null or when they are Equals; the interface
					// lists are then compared the same way, and List equality depends on order.
					if ((loader == null && other.loader != null) || loader != null && other.loader == null || (loader != null && other.loader != null && !loader.Equals(other.loader)))
					{
						returnValue = false;
					}
					else if ((interfaces == null && other.interfaces != null) || (interfaces != null && other.interfaces == null) || (interfaces != null && other.interfaces != null && !interfaces.Equals(other.interfaces)))
					{
						returnValue = false;
					}
				}
				bool tempBoolean;
				tempBoolean = returnValue;
				return tempBoolean;
			}
			
			/// <summary>
			/// Returns the value fixed in the constructor, so Equals and GetHashCode stay
			/// consistent while the list is not changed.
			/// </summary>
			public override int GetHashCode()
			{
				int tempInt;
				tempInt = hashCode;
				return tempInt;
			}
			
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				System.Object tempObject;
				tempObject = base.MemberwiseClone();
				return tempObject;
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				System.String tempString = ObjectImpl.jloToString(this);
				return tempString;
			}
		}
	}
}

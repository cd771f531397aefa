using System;

namespace java.lang.reflect
{
	/// <summary>	The base class for proxy classes. </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/io/Serializable;")]
	public class Proxy:
		java.io.Serializable
	{
		// prefix used to construct proxy class names
		/// <summary>	The proxy name prefix. </summary>
		private const string PROXY_NAME_PREFIX = "$Proxy";

		// assembly name for proxy classes
		/// <summary>	Name of the proxy assembly. </summary>
		private const string PROXY_ASSEMBLY_NAME = "ProxyAssembly";

		// module name for proxy classes
		/// <summary>	Name of the proxy module. </summary>
		private const string PROXY_MODULE_NAME = "ProxyModule";

		// the nested class ProxyInfo is used to hash the list of interfaces 
		// a proxy class implements.

		/// <summary>	Information about the proxy. </summary>
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class ProxyInfo:
			global::System.Object
		{
			/// <summary> Hash code calculated from proxied interface types. </summary>
			private int hashCode = 17;

			/// <summary> Class loader for the proxy. </summary>
			private java.lang.ClassLoader loader;

			/// <summary> List of interfaces the proxy class implements. </summary>
			private java.util.List interfaces;
			/**
			* Constructs a new instance of <code>Proxy.ProxyInfo</code>.
			* Calculates the proxy's hash code from the implemented interfaces
			* and the used class loader.
			* 
			* @param loader
			*            the class loader that has defined the proxy class
			* @param interfaces
			*            the set of interfaces the proxy class implements
			*/

			public ProxyInfo(java.lang.ClassLoader loader, java.util.List interfaces) {
				this.loader = loader;
				if (this.loader  != null)
				{
					// Each step folds in one more hash with the multiplier 37, so two interfaces A
					// then B give (17*37+hA)*37+hB, and swapping their order gives a different
					// key.
					hashCode = hashCode * 37 + this.loader.GetHashCode();
				}
				this.interfaces = interfaces;
				if (this.interfaces  != null)
				{
					// Iteration follows list order, which expandInterfaces fixes from the order
					// the caller passed in.
					for (java.util.Iterator iter = this.interfaces .iterator(); iter
						.hasNext(); )
					{
						java.lang.Class cls = (java.lang.Class) iter.next();
						hashCode = hashCode * 37 + cls.GetHashCode();
					}
				}
			}
			
			public virtual java.lang.ClassLoader getClassLoader() {
				return loader;
			}
			
			public virtual java.util.List getInterfaces() {
				return interfaces;
			}
			
			/// <summary>	Gets the interface types. </summary>
			///
			/// <returns>	The interface types. </returns>

			public virtual global::System.Type[] getInterfaceTypes() {
				global::System.Type[] ret = new global::System.Type[ interfaces.size() ];
				for (int i = 0; i < interfaces.size(); i++) {
					java.lang.Class cls = (java.lang.Class) interfaces.get(i);
					ret[i] = java.lang.Class.ToType(cls);
				}
				return ret;
			}
			
			/// <summary>
			/// Two infos are equal only when both loaders are null or equal and both interface
			/// lists are null or equal by list order; this keeps equal infos hashing alike.
			/// </summary>
			public override bool Equals(global::System.Object obj) {
				bool ret = true;
				// checks the class loader
				{
					if (!(obj is Proxy.ProxyInfo))
						ret = false;
					else
					{
						Proxy.ProxyInfo t = (Proxy.ProxyInfo) obj;
						// check the class loader
						if (((this.loader  == null && t.loader  != null) ) || ((this.loader  != null && t.loader  == null) ) || (this.loader  != null && t.loader  != null && !this.loader .Equals(t.loader ))
							)
						{
							ret = false;
						}
						else // checks the interface list
						{
							if (((this.interfaces  == null && t.interfaces  != null) ) || ((this.interfaces  != null && t.interfaces  == null) ) || (this.interfaces  != null && t.interfaces  != null && !this.interfaces .Equals(t.interfaces ))
								)
							{
								ret = false;
							}
						}
					}
				}
				return ret;
			}
			
			public override int GetHashCode() {
				return hashCode;
			}
		}

		/// <summary>	Assembly builder for the proxy classes. </summary>
		private static global::System.Reflection.Emit.AssemblyBuilder assemblyBuilder;

		/// <summary>	Module builder for the proxy classes. </summary>
		private static global::System.Reflection.Emit.ModuleBuilder moduleBuilder;

		/// <summary>	Collection of proxy classes. </summary>
		private static java.util.Map proxyClasses;

		/// <summary>	Collection of interface types. </summary>
		private static java.util.Map interfaceTypes;

		/// <summary>	Collection of opcode types. </summary>
		private static java.util.Map opcodeTypeMap;

		// common used Type elements
		/// <summary>	Type of the void. </summary>
		private static  global::System.Type voidType;

		/// <summary>	Type of the proxy. </summary>
		private static  global::System.Type proxyType;

		/// <summary>	Type of the handler. </summary>
		private static  global::System.Type handlerType;

		/// <summary>	Information describing the proxy constructor parameter. </summary>
		private static  global::System.Type[] proxyCtorParameterTypes;

		/// <summary>	The attributes of the type. </summary>
		private static global::System.Reflection.TypeAttributes typeAttributes;

		/// <summary>
		/// One dynamic module in this domain holds every proxy class; the maps start empty and
		/// opcodeTypeMap gives the indirect load for each primitive return type.
		/// </summary>
		static Proxy()
		{
			assemblyBuilder = global::System.AppDomain.CurrentDomain.DefineDynamicAssembly(
				new global::System.Reflection.AssemblyName(PROXY_ASSEMBLY_NAME),
				global::System.Reflection.Emit.AssemblyBuilderAccess.Run);
			moduleBuilder = assemblyBuilder.DefineDynamicModule(PROXY_MODULE_NAME);
			proxyClasses = new java.util.HashMap();
			interfaceTypes = new java.util.HashMap();
			opcodeTypeMap = new java.util.HashMap();
			opcodeTypeMap.put(typeof(bool), global::System.Reflection.Emit.OpCodes.Ldind_U1);
			opcodeTypeMap.put(typeof(sbyte), global::System.Reflection.Emit.OpCodes.Ldind_I1);
			opcodeTypeMap.put(typeof(byte), global::System.Reflection.Emit.OpCodes.Ldind_U1);
			opcodeTypeMap.put(typeof(char), global::System.Reflection.Emit.OpCodes.Ldind_U2);
			opcodeTypeMap.put(typeof(short), global::System.Reflection.Emit.OpCodes.Ldind_I2);
			opcodeTypeMap.put(typeof(ushort), global::System.Reflection.Emit.OpCodes.Ldind_U2);
			opcodeTypeMap.put(typeof(int), global::System.Reflection.Emit.OpCodes.Ldind_I4);
			opcodeTypeMap.put(typeof(uint), global::System.Reflection.Emit.OpCodes.Ldind_U4);
			opcodeTypeMap.put(typeof(long), global::System.Reflection.Emit.OpCodes.Ldind_I8);
			opcodeTypeMap.put(typeof(ulong), global::System.Reflection.Emit.OpCodes.Ldind_I8);
			opcodeTypeMap.put(typeof(float), global::System.Reflection.Emit.OpCodes.Ldind_R4);
			opcodeTypeMap.put(typeof(double), global::System.Reflection.Emit.OpCodes.Ldind_R8);
			voidType = typeof(void);
			proxyType = typeof(Proxy);
			handlerType = typeof(InvocationHandler);
			proxyCtorParameterTypes = new global::System.Type[] { handlerType };
			typeAttributes = global::System.Reflection.TypeAttributes.Public | global::System.Reflection.TypeAttributes.Class | global::System.Reflection.TypeAttributes.Sealed;
		}

		/// <summary>
		/// Returns an instance of the proxy class for the interfaces that dispatches every call
		/// to the handler.
		/// </summary>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static global::System.Object newProxyInstance(java.lang.ClassLoader loader, java.lang.Class[] interfaces, InvocationHandler h)
		{
			if (h == null)
			{
				throw new java.lang.NullPointerException();
			}
			java.lang.Class proxyClass = getProxyClass(loader, interfaces);
			return global::System.Activator.CreateInstance(java.lang.Class.ToType(proxyClass), new global::System.Object[] { h });
		}

		/// <summary>	Returns the method at the given index of a registered interface type,
		/// 			or null if the type is unknown or the index is out of range. </summary>
		[com.ms.vjsharp.cor.JavaFlags(12)]
		public static global::System.Reflection.MethodInfo getMethodInfo(global::System.String typeName, int index) {
			global::System.Reflection.MethodInfo retVal = null;  
			{
				// Lock the shared map because generated methods call this from any thread on every
				// proxied call.
				lock (interfaceTypes)
				{
					if (interfaceTypes.containsKey(typeName))
					{
						global::System.Type t = (global::System.Type) interfaceTypes.get(typeName);
						global::System.Reflection.MethodInfo [] methods = t.GetMethods();
						// A negative index is not guarded here and would throw on the array
						// access.
						if (index < methods.Length)
						{
							retVal = methods[index];
						}
					}
				}
			}
			return retVal;
		}
 
		
		/// <summary>	Handler. </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public InvocationHandler h;
		
		/// <summary>	Default constructor. </summary>
		///
		/// <param name="h">	The InvocationHandler to process. </param>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public Proxy(InvocationHandler h)
		{
			this.h = h;
		}

		/// <summary>
		/// Invokes a method on a proxy instance. This method is used by 
		/// emitted methods an is utilized to create the method invocation
		/// in the first place.
		/// </summary>
		/// <param name="methodInfo">method information object</param>
		/// <param name="args">list of method arguments</param>
		/// <returns>return object</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Throwable;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
  public virtual global::System.Object doInvoke(global::System.Reflection.MethodInfo methodInfo, global::System.Object[] args)
		{
			global::System.Reflection.ParameterInfo[] paras = methodInfo.GetParameters();
			global::System.String methodName = methodInfo.Name;
			java.lang.Class[] parameterTypes = new java.lang.Class[ paras.Length ];
			for (int i = 0; i < paras.Length; i++)
			{
				parameterTypes[i] = java.lang.Class.FromType(paras[i].ParameterType);
			}
			// The handler gets the Method looked up by name and parameter types on the declaring
			// interface.
			java.lang.reflect.Method method = java.lang.Class.FromType(methodInfo.DeclaringType).getMethod(methodName, parameterTypes);
			global::System.Object ret = h.invoke(this, method, args);
			return ret;
		}

		/// <summary>
		/// Returns the invocation handler for the specified proxy instance.
		/// </summary>
		/// <param name="proxy">proxy instance</param>
		/// <returns>invocation handler</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static InvocationHandler getInvocationHandler(global::System.Object proxy)
		{
			// A proxy is only recognized when its class was cached by getProxyClass; a null proxy
			// throws on GetType.
			if (!isProxyClass(java.lang.Class.FromType(proxy.GetType())))
			{
				throw new java.lang.IllegalArgumentException("proxy object is not a proxy class implementation.");
			}
			InvocationHandler hand = ((Proxy) proxy).h;
			return hand;
		}

		/// <summary>
		/// Returns the assiociated proxy class for the specified class loader
		/// and list of interfaces. A new internal implementation will be generated
		/// if there does not already exist one.
		/// </summary>
		/// <param name="loader">classloader</param>
		/// <param name="interfaces">list of interfaces</param>
		/// <returns>assiciated proxy class</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static java.lang.Class getProxyClass(java.lang.ClassLoader loader, java.lang.Class[] interfaces)
		{
			java.lang.Class proxy = null;
			// expands interfce array
			java.util.List interfaceList = new java.util.ArrayList(interfaces.Length);
			// Expanding first means super-interfaces join the cache key and the checks, and
			// duplicates are dropped while first-seen order is kept.
			expandInterfaces(interfaces, interfaceList);
			// verifies the arguments
			verifyProxyArguments(loader, interfaceList);
			// converts the list to a ProxyInfo instance for hashing
			ProxyInfo info = new ProxyInfo(loader, interfaceList);
			// Equal loader and interface order reuse one generated type; the same interfaces in
			// another order build a new type.
			lock (proxyClasses)
			{
				if (proxyClasses.containsKey(info))
				{
					proxy = (java.lang.Class) proxyClasses.get(info);
				}
				else
				{
					proxy = createClass(info);
					proxyClasses.put(info, proxy);
				}
			}
			return proxy;
		}

		/// <summary>
		/// Returns whether the specified class represents a proxy class.
		/// </summary>
		/// <param name="cl">class to test</param>
		/// <returns>true if proxy class, false otherwise</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		public static bool isProxyClass(java.lang.Class cl)
		{
			return proxyClasses.values().contains(cl);
		}

		/// <summary>	Expands the interfaces. </summary>
		///
		/// <param name="interfaces">	  The interfaces. </param>
		/// <param name="interfaceList">  List of interfaces. </param>

		private static void expandInterfaces(java.lang.Class[] interfaces, java.util.List interfaceList)
		{
			for (int i = 0; i < interfaces.Length; i++)
			{
				java.lang.Class iface = interfaces[i];
				if (!interfaceList.contains(iface))
				{
					interfaceList.add(iface);
				}
				// Recursion continues even for an interface already listed, so its parents are
				// walked again but never added twice.
				expandInterfaces(iface.getInterfaces(), interfaceList);
			}
		}

		/// <summary>	Verify proxy arguments. </summary>
		///
		/// <param name="loader">	  The loader. </param>
		/// <param name="interfaces"> The interfaces. </param>

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/IllegalArgumentException;")]
		private static void verifyProxyArguments(java.lang.ClassLoader loader, java.util.List interfaces)
		{
			if (interfaces == null)
			{
				throw new java.lang.IllegalArgumentException("interfaces argument must not be null.");
			}
			global::System.String pName = null;
			for (java.util.Iterator iter = interfaces.iterator(); iter.hasNext(); )
			{
				java.lang.Class cClass = (java.lang.Class) iter.next();
				if (cClass == null)
				{
					throw new java.lang.IllegalArgumentException("interfaces argument must not have null entries.");
				}
				if (!cClass.isInterface())
				{
					throw new java.lang.IllegalArgumentException("interfaces argument must contain only interfaces.");
				}
				int modifiers = cClass.getModifiers();
				// Private interfaces must all share one package name; public ones are not checked
				// against each other.
				if (java.lang.reflect.Modifier.isPrivate(modifiers))
				{
					global::System.String cName = getPackageName(cClass);
					if (pName == null)
					{
						pName = cName;
					}
					else if (!(cName.Equals(pName)))
					{
						throw new java.lang.IllegalArgumentException("interfaces argument must not contain private interfaces from different packages.");
					}
				}           
				// check for methods with the same name
				Method[] methods1 = cClass.getMethods();
				for (int i = 0; i < methods1.Length; i++)
				{
					java.lang.Class[] paramTypes = methods1[i].getParameterTypes();
					java.lang.Class retType = methods1[i].getReturnType();
					for (java.util.Iterator it = interfaces.iterator(); it.hasNext(); )
					{
						java.lang.Class iface = (java.lang.Class) it.next();
						if (cClass != iface)
						{
							Method[] methods2 = iface.getMethods();
							for (int j = 0; j < methods2.Length; j++)
							{
								java.lang.Class[] paramTypes2 = methods2[j].getParameterTypes();
								java.lang.Class retType2 = methods2[j].getReturnType();
								// Methods in different interfaces with the same name and parameter
								// types must return the same type, since one generated method
								// serves both.
								if (methods1[i].getName().Equals(methods2[j].getName()) && paramTypes.Length == paramTypes2.Length)
								{
									bool sameParams = true;
									for (int p = 0; p < paramTypes.Length; p++)
									{
										if (!paramTypes[p].Equals(paramTypes2[p]))
										{
											sameParams = false;
											break;
										}
									}
									if (sameParams && !retType.Equals(retType2))
									{
										throw new java.lang.IllegalArgumentException("interface argument must not contain interfaces that have methods with the same parameter types but a different return type.");
									}
								}
							}
						}
					}
				}
			} 
		}

		/// <summary>	Creates a class. </summary>
		///
		/// <param name="proxyInfo">	Information describing the proxy. </param>
		///
		/// <returns>	The generated proxy class. </returns>
		private static java.lang.Class createClass(ProxyInfo proxyInfo)
		{
			// proxy class name
			global::System.String proxyName = PROXY_NAME_PREFIX + "." + string.Format("{0:x}", com.ms.vjsharp.lang.StringImpl.valueOf(proxyInfo.GetHashCode()));
			// create new type builder
			global::System.Type[] types = proxyInfo.getInterfaceTypes();
			// The type derives from Proxy so the emitted constructor and doInvoke calls bind to
			// this base class.
			global::System.Reflection.Emit.TypeBuilder typeBuilder = moduleBuilder.DefineType(proxyName, typeAttributes, proxyType, types);
			// generate constructor
			generateConstructor(typeBuilder);
			// generate methods
			generateMethods(typeBuilder, types);
			// create the type associated with the current type builder
			global::System.Type newType = typeBuilder.CreateType();
			// return a java.lang.Class instance
			return java.lang.Class.FromType(newType);
		}

		/// <summary>	Generates a constructor. </summary>
		///
		/// <param name="typeBuilder">	The type builder. </param>
		private static void generateConstructor(global::System.Reflection.Emit.TypeBuilder typeBuilder)
		{
			// get the parent class constructor
			global::System.Reflection.ConstructorInfo parentConstructor =
				proxyType.GetConstructor(proxyCtorParameterTypes);
			// define constructor
			global::System.Reflection.Emit.ConstructorBuilder ctorBuilder =
				typeBuilder.DefineConstructor(
				global::System.Reflection.MethodAttributes.Public,
				global::System.Reflection.CallingConventions.Standard, 
				proxyCtorParameterTypes);
			// implement the non-default constructor
			global::System.Reflection.Emit.ILGenerator ilGenerator = ctorBuilder.GetILGenerator();
			// The emitted constructor only forwards its single handler argument to the base Proxy
			// constructor.
			ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldarg_0);
			ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldarg_1);
			ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Call, parentConstructor);
			ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ret);
		}

		/// <summary>	Generates the methods. </summary>
		///
		/// <param name="typeBuilder">	   The type builder. </param>
		/// <param name="interfaceTypes">  Collection of interface types. </param>
		private static void generateMethods(global::System.Reflection.Emit.TypeBuilder typeBuilder, global::System.Type[] interfaceTypes)
		{
			java.util.Set definedSignatures = new java.util.HashSet();
			for (int itc = 0; itc < interfaceTypes.Length; itc++)
			{
				global::System.Type itfType = interfaceTypes[itc];
				// saves typename for later use with getMethodInfo() method
				{
					// The interface type is stored under its full name so getMethodInfo can later
					// turn the name and index pushed by the emitted code back into a MethodInfo.
					if (!Proxy.interfaceTypes.containsKey(itfType.FullName))
					{
						Proxy.interfaceTypes.put(itfType.FullName, itfType);
					}
				}
				// get all interfacce methods
				global::System.Reflection.MethodInfo[] itfMethodInfos = itfType.GetMethods();
				if (itfMethodInfos != null)
				{
					for (int mic = 0; mic < itfMethodInfos.Length; mic++)
					{
						global::System.Reflection.MethodInfo itfMethodInfo = itfMethodInfos[mic];
						// get method parameters
						global::System.Reflection.ParameterInfo[] parameters =
							itfMethodInfo.GetParameters();
						global::System.Type[] paraTypes = new global::System.Type[ parameters.Length ];
						global::System.String signature = itfMethodInfo.Name;
						for (int i = 0; i < parameters.Length; i++)
						{
							paraTypes[i] = parameters[i].ParameterType;
							signature = signature + ";" + paraTypes[i].AssemblyQualifiedName;
						}
						// A method with the same name and parameters already defined on the type also
						// implements this interface method, so it is not defined again.
						if (!definedSignatures.add(signature))
						{
							continue;
						}
						// define the current method and implement it
						global::System.Reflection.Emit.MethodBuilder methodBuilder =
							typeBuilder.DefineMethod(
							itfMethodInfo.Name,
							global::System.Reflection.MethodAttributes.FamANDAssem |
							global::System.Reflection.MethodAttributes.Family | 
							global::System.Reflection.MethodAttributes.Virtual,
							global::System.Reflection.CallingConventions.Standard,
							itfMethodInfo.ReturnType,
							paraTypes);
						global::System.Reflection.Emit.ILGenerator ilGenerator = methodBuilder.GetILGenerator();
						// prepare argument list
						global::System.Object[] dummy = new global::System.Object[0];
						global::System.Type dummyType = java.lang.Class.ToType(com.ms.vjsharp.lang.ObjectImpl.getClass(dummy));
						// define return label
						global::System.Reflection.Emit.Label returnLabel = ilGenerator.DefineLabel();
						// get the doInvoke() method
						global::System.Reflection.MethodInfo doInvokeMI = proxyType.GetMethod("doInvoke");
						// define locals to be used
						if (itfMethodInfo.ReturnType.Equals(voidType))
						{
							ilGenerator.DeclareLocal(java.lang.Class.ToType(java.lang.Class.FromType(typeof(global::System.Object))));
						}
						else
						{
							ilGenerator.DeclareLocal(itfMethodInfo.ReturnType);
						}
						// Local 1 holds the argument array; local 0 holds the return value.
						ilGenerator.DeclareLocal(dummyType);
						// => this
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldarg_0);
						// => method info
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldstr, itfType.FullName);
						// The index mic is the position in GetMethods(), so getMethodInfo must see
						// the same ordering for the right method to come back.
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldc_I4, mic);
						global::System.Reflection.MethodInfo methodInfoMI = proxyType.GetMethod("getMethodInfo");
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Call, methodInfoMI);
						// the parameter array
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldc_I4, paraTypes.Length);
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Newarr, java.lang.Class.ToType(java.lang.Class.FromType(typeof(global::System.Object))));
						// With no parameters the empty array stays on the stack and goes straight
						// to doInvoke.
						if (paraTypes.Length > 0)
						{
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Stloc_1);
							for (int p = 0; p < paraTypes.Length; p++)
							{
								ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldloc_1);
								ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldc_I4, p);
								// Ldarg is p + 1 because argument 0 is this.
								ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldarg, p + 1);
								if (paraTypes[p].IsValueType)
								{
									// Value-type arguments are boxed so they fit into the object
									// array.
									ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Box, paraTypes[p]);
								}
								ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Stelem_Ref);
							}
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldloc_1);
						}
						// => call doInvoke()
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Callvirt, doInvokeMI);
						// handle returned Object
						if (!itfMethodInfo.ReturnType.Equals(voidType))
						{
							if (itfMethodInfo.ReturnType.IsValueType)
							{
								// unbox the value
								ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Unbox, itfMethodInfo.ReturnType);
								if (itfMethodInfo.ReturnType.IsEnum)
								{
									// Enum returns are read as a 4-byte integer after unboxing.
									ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldind_I4);
								}
									// check for primitives
								else if (!itfMethodInfo.ReturnType.IsPrimitive)
								{
									ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldobj, itfMethodInfo.ReturnType);
								}
								else
								{
									// Primitive returns use the load opcode stored for that type
									// in opcodeTypeMap.
									ilGenerator.Emit((global::System.Reflection.Emit.OpCode)opcodeTypeMap.get(itfMethodInfo.ReturnType));
								} 
							}
							// for all types
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Stloc_0);
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Br_S, returnLabel);
							ilGenerator.MarkLabel(returnLabel);
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ldloc_0);
						}
							// on void methods remove the 'null' from the stack
						else
						{
							// A void method still gets doInvoke's result on the stack, so it is
							// dropped before returning.
							ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Pop);
							ilGenerator.MarkLabel(returnLabel);
						}
						// => done
						ilGenerator.Emit(global::System.Reflection.Emit.OpCodes.Ret);
					}
				}
			}
		}

		/// <summary>	Gets the package name. </summary>
		///
		/// <param name="klass">	The java.lang.Class. </param>
		///
		/// <returns>	The package name. </returns>
		private static global::System.String getPackageName(java.lang.Class klass)
		{
			global::System.String ret = "";
			global::System.String name = klass.getName();
			// A name with no dot yields the empty package name, so such classes all count as one
			// package.
			int idx = name.LastIndexOf('.');
			if (idx >= 0)
			{
				ret = name.Substring(0, idx);
			}
			return ret;
		}
	}
}

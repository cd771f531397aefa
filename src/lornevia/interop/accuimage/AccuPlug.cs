/*
 * Wraps a native AccuImage peer behind two parallel sets of P/Invoke imports with the same
 * entry-point names: one set in accuni.dll with ANSI strings and one in accuniw.dll with UTF-16
 * strings. The constructor fixes which library to use and creates the peer, passing the plug
 * itself as the sink. The peer handle it gets back is stored and fed to every later call. Each
 * other member tests the unicode flag and forwards its arguments to the matching a- or w-suffixed
 * import, so a peer is only ever handed back to the library that made it. Streaming members open a
 * series or update, add tagged typed values, and close it again.
 */
using lornevia;
namespace lornevia.interop.accuimage
{
	using System;
	using Plug = lornevia.interop.Plug;
	using PlugImpl = lornevia.interop.PlugImpl;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using ChangeEvent = lornevia.data.DataSource.ChangeEvent;

	/// <summary>
	/// <code>AccuPlug</code> provides native access to AccuImage and it's plugins. 
	/// </summary>
	public abstract class AccuPlug : PlugImpl, AccuSink, Plug.WindowHandle
	{
		/// <summary>
		/// window handle can belong to the single native or wide 
		/// implementation. Therefore we need to keep track of the 
		/// implementation to use only compatible routines
		/// </summary>
		private bool unicode = false;

		/// <summary>
		/// Native window handle for the invisible AccuImage frame
		/// </summary>
		private long peerHandle = 0;

		/// <summary>*******************************************************************
		/// ASCII Native methods
		/// *******************************************************************
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nicreate", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern long nicreatea(System.String srv, System.String dllspath, AccuSink obj);
		/// <summary>
		/// Releases a peer made by nicreatea; within this class it is reached only through the
		/// private nidispose wrapper, which returns the long result unexamined.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nidispose")]
		private static extern long nidisposea(long peer);
		/// <summary>
		/// The bool result uses default interop marshaling as a four-byte Win32 BOOL, and it is
		/// what setWindowSize reports back to its caller.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_setwindowsize")]
		private static extern bool nisetwindowsizea(long peer, int left, int top, int width, int height);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nireset")]
		private static extern long nireseta(long peer);
		/// <summary>
		/// Plugin names are marshaled as ANSI strings in this set, so characters outside the system
		/// code page can be replaced before the native side receives them.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nilaunchplugin", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern long nilaunchplugina(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nicloseplugin", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern long nicloseplugina(long peer, System.String pname);
		/// <summary>
		/// The bool arguments here also marshal as four-byte BOOL values; enableConversion and
		/// deleteImportedFiles drop the long these return, while the ni-prefixed wrappers pass it
		/// on.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nienableconversion")]
		public static extern long nienableconversiona(long peer, bool convert);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nideleteimportedfiles")]
		public static extern long nideleteimportedfilesa(long peer, bool deleteFiles);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nicloseplugins")]
		public static extern long niclosepluginsa(long peer);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niloadplugindata", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern long niloadplugindataa(long peer, System.String pname);
		/// <summary>
		/// Returns a native window handle as a 64-bit long; handle() and nihandle() give it back
		/// unchanged.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nihandle", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern long nihandlea(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niisactive", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern bool niisactivea(long peer, System.String pname);
		/// <summary>**********************************************************************
		/// Streaming access to AccuPlug
		/// **********************************************************************
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nibeginupdate")]
		public static extern void nibeginupdatea(long peer, int count);
		/// <summary>
		/// Streaming imports return nothing, so the wrappers below have no result to check and
		/// cannot report a failed step.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niendupdate")]
		public static extern void niendupdatea(long peer);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nibeginimage")]
		public static extern void nibeginimagea(long peer);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niendimage")]
		public static extern void niendimagea(long peer);
		/// <summary>
		/// Array-valued adds take the array and a separate length; the wrappers pass both through
		/// without comparing them, so the caller keeps length within the array. For example
		/// niaddinteger(peer, tag, new int[] { 512, 512 }, 2) sends two integers under one tag.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddinteger")]
		public static extern void niaddintegera(long peer, int tag, int[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddshort")]
		public static extern void niaddshorta(long peer, int tag, short[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niadddouble")]
		public static extern void niadddoublea(long peer, int tag, double[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddfloat")]
		public static extern void niaddfloata(long peer, int tag, float[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddstring", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern void niaddstringa(long peer, int tag, System.String value, int length);
		/// <summary>
		/// The address is a plain 64-bit number passed by value, so marshaling neither pins nor
		/// copies anything. Whatever memory it names stays the caller's to keep valid for the call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddbulk")]
		public static extern void niaddbulka(long peer, int tag, long address, long length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nibeginseries", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern void nibeginseriesa(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niendseries", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern void niendseriesa(long peer, System.String pname);
		/// <summary>
		/// Takes only a count, while its matching end call niendseriesupdate takes a plugin name
		/// instead.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_nibeginseriesupdate")]
		public static extern void nibeginseriesupdatea(long peer, int count);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niendseriesupdate", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern void niendseriesupdatea(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddseriesstring", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern void niaddseriesstringa(long peer, int tag, System.String value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddseriesdouble")]
		public static extern void niaddseriesdoublea(long peer, int tag, double[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuni.dll", EntryPoint = "AccuPlug_niaddseriesinteger")]
		public static extern void niaddseriesintegera(long peer, int tag, int[] value, int length);
		/// <summary>*******************************************************************
		/// WIDE Native methods
		/// *******************************************************************
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nicreate", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern long nicreatew(System.String srv, System.String dllspath, AccuSink obj);
		/// <summary>
		/// The wide set mirrors the ANSI set entry point for entry point. Only the library and, for
		/// string parameters, CharSet.Unicode differ, so a peer from one set is not passed to the
		/// other.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nidispose")]
		private static extern long nidisposew(long peer);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_setwindowsize")]
		private static extern bool nisetwindowsizew(long peer, int left, int top, int width, int height);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nireset")]
		private static extern long niresetw(long peer);
		/// <summary>
		/// Strings in this set travel as UTF-16 with no code-page conversion.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nilaunchplugin", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long nilaunchpluginw(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nicloseplugin", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long niclosepluginw(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nienableconversion")]
		public static extern long nienableconversionw(long peer, bool convert);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nideleteimportedfiles")]
		public static extern long nideleteimportedfilesw(long peer, bool deleteFiles);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nicloseplugins")]
		public static extern long niclosepluginsw(long peer);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niloadplugindata", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long niloadplugindataw(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nihandle", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long nihandlew(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niisactive", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern bool niisactivew(long peer, System.String pname);
		/// <summary>**********************************************************************
		/// Streaming access to AccuPlug
		/// **********************************************************************
		/// </summary>
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nibeginupdate")]
		public static extern void nibeginupdatew(long peer, int count);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niendupdate")]
		public static extern void niendupdatew(long peer);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nibeginimage")]
		public static extern void nibeginimagew(long peer);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niendimage")]
		public static extern void niendimagew(long peer);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddinteger")]
		public static extern void niaddintegerw(long peer, int tag, int[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddshort")]
		public static extern void niaddshortw(long peer, int tag, short[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niadddouble")]
		public static extern void niadddoublew(long peer, int tag, double[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddfloat")]
		public static extern void niaddfloatw(long peer, int tag, float[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddstring", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern void niaddstringw(long peer, int tag, System.String value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddbulk")]
		public static extern void niaddbulkw(long peer, int tag, long address, long length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nibeginseries", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern void nibeginseriesw(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niendseries", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern void niendseriesw(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_nibeginseriesupdate")]
		public static extern void nibeginseriesupdatew(long peer, int count);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niendseriesupdate", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern void niendseriesupdatew(long peer, System.String pname);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddseriesstring", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern void niaddseriesstringw(long peer, int tag, System.String value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddseriesdouble")]
		public static extern void niaddseriesdoublew(long peer, int tag, double[] value, int length);
		[System.Runtime.InteropServices.DllImport("accuniw.dll", EntryPoint = "AccuPlug_niaddseriesinteger")]
		public static extern void niaddseriesintegerw(long peer, int tag, int[] value, int length);
		/// <summary>
		/// Creates the native peer in the ANSI or the wide library; the plug itself is the sink
		/// through which AccuImage sends its requests back. The server is the one the "server"
		/// preference names, or the library's default when it names none.
		/// </summary>
		public AccuPlug(System.String dllspath, bool unicode)
		{
			// Must come before the next line, because nicreate reads this flag to pick the
			// library. With the order swapped, every plug would be created through accuni.dll,
			// since the field still holds its false initializer.
			this.unicode = unicode;
			// The plug is handed to native code as the sink before peerHandle is assigned, so a
			// callback that reaches peer() while nicreate is still running reads 0. The preference
			// lookup is keyed by the AccuPlug class even when a subclass is being constructed.
			this.peerHandle = nicreate(lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(AccuPlug)), "server", null), dllspath, this);
		}

		/// <summary>Return native rendering context </summary>
		public virtual long peer()
		{
			// Read by every public wrapper that takes no peer argument. Holds whatever nicreate
			// returned and is not reassigned afterwards, not even by reset.
			return peerHandle;
		}

		/// <summary> Notification of model changes</summary>
		public override void  onModelChanged(StateChangeEvent e)
		{
		}

		/// <summary> Notification of data changes</summary>
		public override void  onDataChanged(ChangeEvent e)
		{
		}

		/// <summary>
		/// These five operations are left to subclasses; this class gives them no body and does not
		/// call them itself.
		/// </summary>
		public abstract void  AddReference(System.String uid, int frame, System.String pname);

		public abstract void  GetSeriesList(System.String patientId, System.String modality, System.String studyDate, System.String pname);

		/// <summary>
		/// Unlike the other four, this takes only a directory name and no plugin name.
		/// </summary>
		public abstract void  ImportImages(System.String dirName);

		public abstract void  LoadSeries(System.String seriesUid, System.String studyUid, System.String pname);

		public abstract void  RemoveReference(System.String pname);

		/// <summary>Launch an AccuPlugin</summary>
		public virtual void  launchPlugin(System.String pname)
		{
			// Forwards through peer() and discards the native long result. nilaunchplugin below
			// makes the same call with an explicit peer and returns that result.
			if (unicode)
			{
				nilaunchpluginw(peer(), pname);
			}
			else
			{
				nilaunchplugina(peer(), pname);
			}
		}

		/// <summary> Sets AccuImageRendering Window Size</summary>
		public virtual bool setWindowSize(int left, int top, int width, int height)
		{
			// false is only a starting value, since both branches overwrite it with the native
			// answer. This is the same native call as the private nisetwindowsize, but always on
			// this plug's own peer.
			bool result = false;
			if (!unicode)
			{
				result = nisetwindowsizea(peer(), left, top, width, height);
			}
			else
			{
				result = nisetwindowsizew(peer(), left, top, width, height);
			}
			return result;
		}

		/// <summary> Call plugin to load it's data</summary>
		public virtual void  loadPluginData(System.String pname)
		{
			// Goes through peer() like launchPlugin and ignores the returned long.
			if (unicode)
			{
				niloadplugindataw(peer(), pname);
			}
			else
			{
				niloadplugindataa(peer(), pname);
			}
		}

		/// <summary>Close an AccuPlugin</summary>
		public virtual void  closePlugin(System.String pname)
		{
			// Names one plugin; closePlugins below acts on the whole peer instead.
			if (unicode)
			{
				niclosepluginw(peer(), pname);
			}
			else
			{
				nicloseplugina(peer(), pname);
			}
		}

		/// <summary>Close all AccuPlugins </summary>
		public virtual void  closePlugins()
		{
			// Takes no plugin name, so one call covers every plugin the peer holds, as the native
			// side defines it.
			if (unicode)
			{
				niclosepluginsw(peer());
			}
			else
			{
				niclosepluginsa(peer());
			}
		}

		/// <summary> get HWND of rendering window.</summary>
		public virtual long handle(System.String pname)
		{
			// 0 is only a starting value; either branch replaces it. The test is written as
			// !unicode here but as unicode in launchPlugin, and both still route a true flag to
			// accuniw.dll.
			long result = 0;
			if (!unicode)
			{
				result = nihandlea(peer(), pname);
			}
			else
			{
				result = nihandlew(peer(), pname);
			}
			return result;
		}

		/// <summary> check if plugin is active</summary>
		public virtual bool isActive(System.String pname)
		{
			// false is replaced by the native answer in both branches.
			bool result = false;
			if (!unicode)
			{
				result = niisactivea(peer(), pname);
			}
			else
			{
				result = niisactivew(peer(), pname);
			}
			return result;
		}

		/// <summary> Whether to enable indexed image conversion in AccuImage. </summary>
		public virtual void  enableConversion(bool convert)
		{
			// Only the flag is sent; the native long result is dropped.
			if (unicode)
			{
				nienableconversionw(peer(), convert);
			}
			else
			{
				nienableconversiona(peer(), convert);
			}
		}

		/// <summary>Whether to delete imported files</summary>
		public virtual void  deleteImportedFiles(bool deleteFiles)
		{
			// Same pattern as enableConversion: flag in, result discarded.
			if (unicode)
			{
				nideleteimportedfilesw(peer(), deleteFiles);
			}
			else
			{
				nideleteimportedfilesa(peer(), deleteFiles);
			}
		}

		/// <summary> Reinitializes the native peer</summary>
		public virtual void  reset()
		{
			// Acts on the existing peer, so peerHandle stays the same after a reset.
			if (unicode)
			{
				niresetw(peer());
			}
			else
			{
				nireseta(peer());
			}
		}

		/// <summary>
		/// Called from the constructor, so it sees unicode exactly as the constructor just set it;
		/// its return value becomes peerHandle.
		/// </summary>
		private long nicreate(System.String srv, System.String dllspath, AccuSink obj)
		{
			long result = 0;
			if (!unicode)
			{
				result = nicreatea(srv, dllspath, obj);
			}
			else
			{
				result = nicreatew(srv, dllspath, obj);
			}
			return result;
		}

		/// <summary>
		/// Takes the peer explicitly instead of reading peerHandle, and leaves peerHandle
		/// untouched.
		/// </summary>
		private long nidispose(long peer)
		{
			long result = 0;
			if (!unicode)
			{
				result = nidisposea(peer);
			}
			else
			{
				result = nidisposew(peer);
			}
			return result;
		}

		/// <summary>
		/// Same dispatch as setWindowSize, but with a caller-supplied peer.
		/// </summary>
		private bool nisetwindowsize(long peer, int left, int top, int width, int height)
		{
			bool result = false;
			if (!unicode)
			{
				result = nisetwindowsizea(peer, left, top, width, height);
			}
			else
			{
				result = nisetwindowsizew(peer, left, top, width, height);
			}
			return result;
		}

		/// <summary>
		/// The ternary makes the same unicode choice as the if/else wrappers.
		/// </summary>
		private long nireset(long peer)
		{
			return unicode ? niresetw(peer) : nireseta(peer);
		}

		/// <summary>start plugin </summary>
		public virtual long nilaunchplugin(long peer, System.String pname)
		{
			// From here on, the public ni-prefixed wrappers take the peer as a parameter instead
			// of calling peer(). This instance's flag still picks the library, so the peer passed
			// in has to come from the same library.
			long result = 0;
			if (!unicode)
			{
				result = nilaunchplugina(peer, pname);
			}
			else
			{
				result = nilaunchpluginw(peer, pname);
			}
			return result;
		}

		/// <summary>close plugin </summary>
		public virtual long nicloseplugin(long peer, System.String pname)
		{
			// Returns the native long so the caller can inspect it, which closePlugin does not do.
			long result = 0;
			if (!unicode)
			{
				result = nicloseplugina(peer, pname);
			}
			else
			{
				result = niclosepluginw(peer, pname);
			}
			return result;
		}

		/// <summary> Whether to enable indexed image conversion in AccuImage. </summary>
		public virtual long nienableconversion(long peer, bool convert)
		{
			// Returns the native long that enableConversion discards.
			long result = 0;
			if (!unicode)
			{
				result = nienableconversiona(peer, convert);
			}
			else
			{
				result = nienableconversionw(peer, convert);
			}
			return result;
		}

		/// <summary>Whether to delete imported files</summary>
		public virtual long nideleteimportedfiles(long peer, bool deleteFiles)
		{
			// Returns the native long that deleteImportedFiles discards.
			long result = 0;
			if (!unicode)
			{
				result = nideleteimportedfilesa(peer, deleteFiles);
			}
			else
			{
				result = nideleteimportedfilesw(peer, deleteFiles);
			}
			return result;
		}

		/// <summary>close plugins</summary>
		public virtual long nicloseplugins(long peer)
		{
			// Explicit-peer form of closePlugins, with the result returned.
			long result = 0;
			if (!unicode)
			{
				result = niclosepluginsa(peer);
			}
			else
			{
				result = niclosepluginsw(peer);
			}
			return result;
		}

		/// <summary>call plugin to load it's data</summary>
		public virtual long niloadplugindata(long peer, System.String pname)
		{
			// Explicit-peer form of loadPluginData, with the result returned.
			long result = 0;
			if (!unicode)
			{
				result = niloadplugindataa(peer, pname);
			}
			else
			{
				result = niloadplugindataw(peer, pname);
			}
			return result;
		}

		/// <summary>get HWND of rendering window.</summary>
		public virtual long nihandle(long peer, System.String pname)
		{
			// Explicit-peer form of handle; 0 is overwritten by either branch.
			long result = 0;
			if (!unicode)
			{
				result = nihandlea(peer, pname);
			}
			else
			{
				result = nihandlew(peer, pname);
			}
			return result;
		}

		/// <summary>check if plugin is active</summary>
		public virtual bool niisactive(long peer, System.String pname)
		{
			// Explicit-peer form of isActive.
			bool result = false;
			if (!unicode)
			{
				result = niisactivea(peer, pname);
			}
			else
			{
				result = niisactivew(peer, pname);
			}
			return result;
		}

		/// <summary>begin updating an existing series - count gives number of images to be added </summary>
		public virtual void  nibeginupdate(long peer, int count)
		{
			// No call order is enforced in this class; these wrappers only forward. Pairing begin
			// and end calls with the count given here is left to the caller and the native side.
			if (unicode)
			{
				nibeginupdatew(peer, count);
			}
			else
			{
				nibeginupdatea(peer, count);
			}
		}

		/// <summary>end streaming update to an AccuImage series</summary>
		public virtual void  niendupdate(long peer)
		{
			// Closes what nibeginupdate opened; nothing here tracks whether an update is actually
			// open.
			if (unicode)
			{
				niendupdatew(peer);
			}
			else
			{
				niendupdatea(peer);
			}
		}

		/// <summary>begin streaming new image update to an AccuImage series</summary>
		public virtual void  nibeginimage(long peer)
		{
			// Paired with niendimage below. This class keeps no record of an open image, so an
			// unmatched call reaches native code as is.
			if (unicode)
			{
				nibeginimagew(peer);
			}
			else
			{
				nibeginimagea(peer);
			}
		}

		/// <summary>end streaming update to an AccuImage series</summary>
		public virtual void  niendimage(long peer)
		{
			// Ends the image opened by nibeginimage on the same peer.
			if (unicode)
			{
				niendimagew(peer);
			}
			else
			{
				niendimagea(peer);
			}
		}

		/// <summary>
		/// Sends 32-bit ints; length is forwarded unchanged.
		/// </summary>
		public virtual void  niaddinteger(long peer, int tag, int[] value, int length)
		{
			if (unicode)
			{
				niaddintegerw(peer, tag, value, length);
			}
			else
			{
				niaddintegera(peer, tag, value, length);
			}
		}

		/// <summary>
		/// short[] values travel as 16-bit integers, with the same array-plus-length contract as
		/// niaddinteger.
		/// </summary>
		public virtual void  niaddshort(long peer, int tag, short[] value, int length)
		{
			if (unicode)
			{
				niaddshortw(peer, tag, value, length);
			}
			else
			{
				niaddshorta(peer, tag, value, length);
			}
		}

		/// <summary>
		/// Doubles travel as 64-bit floating-point values.
		/// </summary>
		public virtual void  niadddouble(long peer, int tag, double[] value, int length)
		{
			if (unicode)
			{
				niadddoublew(peer, tag, value, length);
			}
			else
			{
				niadddoublea(peer, tag, value, length);
			}
		}

		/// <summary>
		/// Floats are 32-bit, so a double must be narrowed by the caller before it reaches this
		/// call.
		/// </summary>
		public virtual void  niaddfloat(long peer, int tag, float[] value, int length)
		{
			if (unicode)
			{
				niaddfloatw(peer, tag, value, length);
			}
			else
			{
				niaddfloata(peer, tag, value, length);
			}
		}

		/// <summary>
		/// The encoding of value follows the flag: the ANSI code page via accuni.dll, or UTF-16 via
		/// accuniw.dll. length is forwarded unchanged, in whatever unit the native side counts.
		/// </summary>
		public virtual void  niaddstring(long peer, int tag, System.String value, int length)
		{
			if (unicode)
			{
				niaddstringw(peer, tag, value, length);
			}
			else
			{
				niaddstringa(peer, tag, value, length);
			}
		}

		/// <summary>
		/// Both address and length are 64-bit here, unlike the int lengths of the array adds.
		/// </summary>
		public virtual void  niaddbulk(long peer, int tag, long address, long length)
		{
			if (unicode)
			{
				niaddbulkw(peer, tag, address, length);
			}
			else
			{
				niaddbulka(peer, tag, address, length);
			}
		}

		/// <summary>begin a new (streamed) AccuImage series</summary>
		public virtual void  nibeginseries(long peer, System.String pname)
		{
			// A series is named by pname at both ends; niendseries takes the same kind of name.
			if (unicode)
			{
				nibeginseriesw(peer, pname);
			}
			else
			{
				nibeginseriesa(peer, pname);
			}
		}

		/// <summary>end streaming update to an AccuImage series</summary>
		public virtual void  niendseries(long peer, System.String pname)
		{
			// Ends the series begun by nibeginseries; the name is sent again rather than
			// remembered here.
			if (unicode)
			{
				niendseriesw(peer, pname);
			}
			else
			{
				niendseriesa(peer, pname);
			}
		}

		/// <summary>begin updating an existing series - count gives number of images to be added </summary>
		public virtual void  nibeginseriesupdate(long peer, int count)
		{
			// The series-update counterpart of nibeginupdate, again taking a count with no name.
			if (unicode)
			{
				nibeginseriesupdatew(peer, count);
			}
			else
			{
				nibeginseriesupdatea(peer, count);
			}
		}

		/// <summary>end streaming update to an AccuImage series</summary>
		public virtual void  niendseriesupdate(long peer, System.String pname)
		{
			// Supplies the plugin name only at the end of a series update, not at its start.
			if (unicode)
			{
				niendseriesupdatew(peer, pname);
			}
			else
			{
				niendseriesupdatea(peer, pname);
			}
		}

		/// <summary>
		/// Series-level string value, with the same encoding rule as niaddstring.
		/// </summary>
		public virtual void  niaddseriesstring(long peer, int tag, System.String value, int length)
		{
			if (unicode)
			{
				niaddseriesstringw(peer, tag, value, length);
			}
			else
			{
				niaddseriesstringa(peer, tag, value, length);
			}
		}

		/// <summary>
		/// Series-level doubles, with the same array-plus-length contract as the per-image adds.
		/// </summary>
		public virtual void  niaddseriesdouble(long peer, int tag, double[] value, int length)
		{
			if (unicode)
			{
				niaddseriesdoublew(peer, tag, value, length);
			}
			else
			{
				niaddseriesdoublea(peer, tag, value, length);
			}
		}

		/// <summary>
		/// Series-level integers; length must still fit within value, since it is not checked here.
		/// </summary>
		public virtual void  niaddseriesinteger(long peer, int tag, int[] value, int length)
		{
			if (unicode)
			{
				niaddseriesintegerw(peer, tag, value, length);
			}
			else
			{
				niaddseriesintegera(peer, tag, value, length);
			}
		}
	}
}

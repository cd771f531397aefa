/*
 * Declares a COM interface with a fixed GUID whose methods take patient, study, series, directory
 * and reference values as strings, with a frame number for added references.
 */
using System;
using System.Configuration.Assemblies;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using lornevia.data;
using lornevia.util;
using lornevia.core;

namespace lornevia.interop.accuimage {
    /// <summary>
    /// Derived from IUnknown rather than IDispatch, it is reached only through its vtable, so the
    /// declared order of methods sets the slots and must not change.
    /// </summary>
    [GuidAttribute("CCF098F3-C79D-46D0-ABE7-D151AD575B21"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface AccuSink {
        void RemoveReference(String pname);
        void LoadSeries(String seriesUid, String studyUid, String pname);
        void GetSeriesList(String patientId,
                String modality, String studyDate, String pname);
        void ImportImages(String dirName);
        void AddReference(String uid, int frame, String pname);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using lornevia.application.telleren;
using lornevia.application.telleren.net;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.data;
using lornevia.net.client;
using lornevia.toolkit;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The Telleren product (parts 021, 022, 023, 005; issue 11).
    /// </summary>
    public class TellerenTests
    {
        static TellerenTests()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            ManualResetEvent bound = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                ContextBroker.bindToObject(ContextBroker.POSTMASTER);
                bound.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            bound.WaitOne();
        }

        private class DebugHandler : lornevia.util.Logger.Handler
        {
            public override void handle(lornevia.util.Logger.Event e) { Console.Error.WriteLine("LOG " + e.getLevel() + " " + e.getLoggerName() + " " + e.getMessage()); }
        }

        /// <summary>The product's parent in c4, which hosts it: its own context and no services of its own to hand out
        /// (so the product uses its own menu and data services).</summary>
        private class ParentHost : lornevia.c4.Host
        {
            private readonly lornevia.c4.utilities.Context context = new lornevia.c4.utilities.Context();
            public lornevia.c4.AsyncResult getDescription() { return new lornevia.c4.utilities.CompletedResult(this, "parent"); }
            public lornevia.c4.AsyncResult getServices() { return new lornevia.c4.utilities.CompletedResult(this, new string[0]); }
            public lornevia.c4.AsyncResult getService(string name, lornevia.c4.Context context) { return new lornevia.c4.utilities.CompletedResult(this, null); }
            public lornevia.c4.AsyncResult getContext() { return new lornevia.c4.utilities.CompletedResult(this, context); }
            public lornevia.c4.AsyncResult addListener(lornevia.c4.Host.Listener listener) { return new lornevia.c4.utilities.CompletedResult(this, null); }
            public lornevia.c4.AsyncResult removeListener(lornevia.c4.Host.Listener listener) { return new lornevia.c4.utilities.CompletedResult(this, null); }
        }

        private class Job : java.lang.Runnable
        {
            private readonly Func<object> body;
            public object value;
            public Exception error;
            public readonly ManualResetEventSlim done = new ManualResetEventSlim();
            public Job(Func<object> body) { this.body = body; }
            public void run()
            {
                try { value = body(); }
                catch (Exception e) { error = e; }
                done.Set();
            }
        }

        private static T OnUi<T>(Func<T> body)
        {
            Job job = new Job(() => body());
            ((Postmaster)ContextBroker.bindToObject(ContextBroker.POSTMASTER)).post(job);
            Assert.True(job.done.Wait(60000), "the UI job didn't finish");
            if (job.error != null)
                throw new Exception("on the UI thread", job.error);
            return (T)job.value;
        }

        [Fact]
        public void TellerenStartsLoadsAStudyFromTheServerAndShowsReview()
        {
            lornevia.util.Logger.getRootLogger().addHandler(new DebugHandler());
            string catalog = lornevia.c4.utilities.ProductCatalog.getUserCatalogLocation();
            Directory.CreateDirectory(catalog);
            File.Copy(Path.Combine(MonoProcess.Out, "catalog", "i-response_cs.xml"), Path.Combine(catalog, "i-response_cs.xml"), true);
            Telleren product = OnUi(() => new Telleren());
            lornevia.c4.AsyncResult result = OnUi(() => { product.setHost(new ParentHost()); return product.initialize(); });
            for (int i = 0; i < 600 && !result.isComplete(); i++)
                Thread.Sleep(100);
            Assert.True(result.isComplete());
            Assert.Equal(MainUI.Page.Review, OnUi(() => product.getMainUI().getCurrentPage()));
        }
    }
}

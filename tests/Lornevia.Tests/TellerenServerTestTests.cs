using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using lornevia.application.telleren.net.servertest;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Telleren's built-in self test (part 022), switched on by its Enabled setting, on the server of
    /// TellerenTests (in a process of its own, as each test class runs). Telleren's 2D protocol makes it beside the
    /// review composer and the measure controls; it logs its start to C:\NIHtest.txt and to the application's logger,
    /// loads the series of its model (its template, the setting ServerTest.template) from that server and, once the
    /// series is shown, starts its checks by drawing a tumour ROI on the image. The ROI's measurement is the fDM
    /// calculator's, whose licence check (for any caller but the mirror UI's own assembly, which is the program's one
    /// assembly here) refuses: the checks stop there, before their first result.
    /// </summary>
    public class TellerenServerTestTests
    {
        private const string LogFile = @"C:\NIHtest.txt";

        [Fact]
        public void ServerTestSwitchedOnLoadsFromTheServerLogsItsStartAndStartsItsChecks()
        {
            int port = TellerenTests.server.port;
            string template = Path.Combine(Path.GetTempPath(), "servertest-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(template, "<servertest:ServerTest xmlns:servertest=\"urn:lornevia.application.telleren.net.servertest.ServerTest/ServerTestInfoset.xml\">"
                + "<servertest:host>http://127.0.0.1:" + port + "</servertest:host><servertest:archive>http://127.0.0.1:" + port + "/archive</servertest:archive>"
                + "<servertest:uid>" + TellerenTests.SeriesUid + "</servertest:uid></servertest:ServerTest>");
            Preference.setBoolean(java.lang.Class.FromType(typeof(ServerTest)), "Enabled", true);
            Platform.setSystemProperty("lornevia/application/telleren/net/servertest/ServerTest.template", "file://" + template);
            // The log file's drive root, there on Windows (under Mono, a folder "C:" of the current directory).
            string results = Path.GetFullPath(LogFile);
            Directory.CreateDirectory(Path.GetDirectoryName(results));
            File.Delete(results);
            Log log = new Log();
            lornevia.application.services.logger.Logger4n.getRootLoggerInstance().addHandler(log);
            // The self test loads as soon as the protocol is built, at the start.
            TellerenTests.Started started = TellerenTests.Product();

            Assert.StartsWith("Starting GALVOTIX tests on ", File.ReadAllText(results));
            Assert.True(log.Has("Starting GALVOTIX tests on "), log.ToString());
            Assert.True(log.Has("Loading host=http://127.0.0.1:" + port + "&sid=&usr=&archive=http://127.0.0.1:" + port + "/archive&uid=" + TellerenTests.SeriesUid));
            // Its first check draws the ROI on the series it loaded, shown in the review composer's viewer.
            Func<bool> drawn = () => TellerenTests.OnUi(() =>
            {
                lornevia.application.imaging.viewpage.ViewPageUI viewPage = (lornevia.application.imaging.viewpage.ViewPageUI)started.product.getMainUI().getViewPage();
                lornevia.imaging.protocol.Composer review = (lornevia.imaging.protocol.Composer)viewPage.getCurrentPage().getObjects().get("Review.1");
                DataView shown = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView((lornevia.imaging.viewer.Viewer)review.component("Viewer.2D"));
                return shown.length(0) > 0 && shown.presentation(new DataPoint(0)).select(".//dicom:GraphicLayer[dicom:graphicLayer='Tumor@abc']").Length > 0;
            });
            for (int i = 0; i < 300 && !drawn(); i++)
                Thread.Sleep(100);
            Assert.True(drawn());
            Assert.Contains(TellerenTests.Requests(), r => r.StartsWith("/stack?") && r.Contains("id=" + TellerenTests.SeriesUid));
        }

        /// <summary>Takes the application's log messages.</summary>
        private sealed class Log : lornevia.application.core.interfaces.Logger.Handler
        {
            public readonly List<string> messages = new List<string>();

            public void handle(object message)
            {
                lock (messages)
                    messages.Add(message.ToString());
            }

            public override string ToString()
            {
                lock (messages)
                    return string.Join(" / ", messages);
            }

            public bool Has(string text)
            {
                lock (messages)
                    return messages.Exists(m => m.Contains(text));
            }
        }
    }
}

/*
 * Tests the application's data layer on DICOM files written into fresh folders. It covers loading
 * files into the shared application data context; the views, matchers and comparators that pick
 * and order images; the distributor, aligner, transient view and worklist; and a few utilities.
 * Work on the context and its components goes through AppFixture.OnPostmaster, and values captured
 * inside those lambdas are asserted as soon as the call returns. Every test that uses the shared
 * context calls clearData first, and listeners and PET matcher preferences are removed or reset in
 * finally blocks. Views fill over time in chunks, so Loaded polls them until their load ends.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using lornevia.application.data;
using lornevia.application.data.comparators;
using lornevia.application.data.matchers;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// 014's data store: DICOM files loaded into the application's data context and seen through
    /// its data views, each choosing images by the matcher its model names and ordering them by its comparator, as a
    /// view page's protocol configures them.
    /// </summary>
    public class AppDataTests
    {
        /// <summary>
        /// CT images are built with modality "CT" and PET images with "PT"; the PET matchers are
        /// expected to pass over the CT image even where it carries ATTN.
        /// </summary>
        private const string CT = "1.2.840.10008.5.1.4.1.1.2", PET = "1.2.840.10008.5.1.4.1.1.128";

        /// <summary>A data view's model as a protocol gives it: enabled, its matcher and comparator, chunked loading.</summary>
        internal static DataSet ViewModel(string matcher, string comparator, int chunk)
        {
            DataSet model = AppFixture.Space.createDataSet(DataDictionary.Element);
            // The matcher and the comparator are given as full type names (typeof(...).FullName in
            // the callers). A null comparator leaves the attribute unset, and the PET view in the
            // first test relies on that default order.
            model.setAt(Config.klass, 0, matcher);
            if (comparator != null)
                model.setAt(DataDictionary.Attributes.comparatorClass, 0, comparator);
            // The initial and later chunk sizes are the same and both delays are 10, so with a
            // chunk of 1 a view takes its images one per step; Loaded's 20-second limit has to
            // cover every step.
            model.setAt(DataDictionary.Attributes.loadChunkInitial, 0, chunk);
            model.setAt(DataDictionary.Attributes.loadChunk, 0, chunk);
            model.setAt(DataDictionary.Attributes.loadDelayInitial, 0, 10);
            model.setAt(DataDictionary.Attributes.loadDelay, 0, 10);
            model.setAt(DataDictionary.Attributes.enabled, 0, 1);
            return model;
        }

        /// <summary>Waits until the view has loaded what it waits for (its load progress back to none).</summary>
        internal static List<DataSet> Loaded(ContextDataView view, int count)
        {
            // Polls for up to 20 seconds, sleeping 20 ms between tries.
            Stopwatch watch = Stopwatch.StartNew();
            List<DataSet> images = null;
            while (watch.ElapsedMilliseconds < 20000)
            {
                // Reads loadProgress at index 1 (0 when absent) together with the content on the
                // postmaster. images stays null while progress is nonzero, so a half-loaded view
                // is never counted.
                AppFixture.OnPostmaster(() => images = view.getModel().getIntAt(DataDictionary.Attributes.loadProgress, 1, 0) == 0
                    ? AppFixture.Items<DataSet>(view.content()) : null);
                // Only an exact count returns; a view that holds more keeps being polled until the
                // time is up.
                if (images != null && images.Count == count)
                    return images;
                Thread.Sleep(20);
            }
            // On timeout the assertion fails with -1 as the actual count if progress never reached
            // zero, else with the last count seen.
            Assert.Equal(count, images == null ? -1 : images.Count);
            return images;
        }

        [Fact]
        public void DicomFilesLoadIntoTheDataContextAndEachViewTakesItsImagesInSliceOrder()
        {
            string dir = AppFixture.NewFolder();
            // Only the first three CT files carry this image type; the localizer gets a different
            // one.
            string axial = "(0008,0008) CS [ORIGINAL\\PRIMARY\\AXIAL]";
            string[] files =
            {
                AppFixture.Dicom(dir, "1.2.3.1.1", AppFixture.Image(CT, "CT", "1.2.3.1", 1, 20, axial), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.1.2", AppFixture.Image(CT, "CT", "1.2.3.1", 2, 0, axial), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.1.3", AppFixture.Image(CT, "CT", "1.2.3.1", 3, 10, axial), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.2.1", AppFixture.Image(CT, "CT", "1.2.3.2", 1, 0, "(0008,0008) CS [ORIGINAL\\PRIMARY\\LOCALIZER]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.5.1", AppFixture.Image(PET, "PT", "1.2.3.5", 1, 5, "(0028,0051) CS [ATTN\\DECY]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.5.2", AppFixture.Image(PET, "PT", "1.2.3.5", 2, -5, "(0028,0051) CS [ATTN\\DECY]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.3.6.1", AppFixture.Image(PET, "PT", "1.2.3.6", 1, 5, "(0028,0051) CS [DECY]"), 1, 2, 3, 4),
            };

            DataContext context = AppFixture.Context;
            ContextDataView ctView = null, petView = null;
            AppFixture.OnPostmaster(() =>
            {
                // The context is shared between tests, so it is emptied before this test loads its
                // seven files.
                context.clearData();
                context.loadData(files);
                ctView = new ContextDataView();
                ctView.setModel(ViewModel(typeof(DataMatcherCT).FullName, typeof(ComparatorPosition).FullName, 1));
                petView = new ContextDataView();
                // The PET view gets no comparator, so it uses the default order.
                petView.setModel(ViewModel(typeof(DataMatcherPETA).FullName, null, 1));
            });
            // All seven files reach the source, the localizer and the DECY-only PET included; only
            // the views choose among them.
            Assert.Equal(7, context.getSource().content().size());
            // A single patient node means every file written by AppFixture.Image shares patient
            // PID1.
            DataNode patient = Assert.Single(AppFixture.Items<DataNode>(context.getCluster().getRoot().children()));
            Assert.Equal("PID1", patient.getStringAt(Dicom.patientId, 0));

            // the axial CT slices, one chunk at a time, in their order along the slice normal
            List<DataSet> ct = Loaded(ctView, 3);
            // Positions 0, 10 and 20 give instances 2, 3 and 1. The localizer, though CT, is the
            // one CT image left out.
            Assert.Equal(new[] { "1.2.3.1.2", "1.2.3.1.3", "1.2.3.1.1" }, ct.ConvertAll(i => i.getStringAt(Dicom.sopInstanceUid, 0)));
            // the attenuation corrected PET slices, by the default order (slice position, then instance)
            List<DataSet> pet = Loaded(petView, 2);
            Assert.Equal(new[] { "1.2.3.5.2", "1.2.3.5.1" }, pet.ConvertAll(i => i.getStringAt(Dicom.sopInstanceUid, 0)));

            // new data in the context reaches the views; clearing it empties them
            AppFixture.OnPostmaster(() => context.loadData(new[] { AppFixture.Dicom(dir, "1.2.3.1.4", AppFixture.Image(CT, "CT", "1.2.3.1", 4, 30, axial), 1, 2, 3, 4) }));
            // Position 30 lies beyond 20, so the new slice comes fourth.
            Assert.Equal("1.2.3.1.4", Loaded(ctView, 4)[3].getStringAt(Dicom.sopInstanceUid, 0));
            AppFixture.OnPostmaster(() => context.clearData());
            // Clearing the context takes every image out of both views, and each must get back to
            // zero progress.
            Loaded(ctView, 0);
            Loaded(petView, 0);
        }

        /// <summary>
        /// Records each broker callback as a short string; the test asserts only the data events.
        /// </summary>
        private sealed class BrokerEvents : DataBroker.Listener
        {
            public readonly List<string> events = new List<string>();
            public void modelAdded(string name, DataEntity entity) { events.Add("model+ " + name); }
            public void modelRemoved(string name, DataEntity entity) { events.Add("model- " + name); }
            public void dataAdded(string name, object data) { events.Add("data+ " + name); }
            public void dataRemoved(string name, object data) { events.Add("data- " + name); }
        }

        [Fact]
        public void NamedDataIsInTheSourceOnlyWhileLoadedAndItsListenersHearOfIt()
        {
            string dir = AppFixture.NewFolder();
            string[] prior = { AppFixture.Dicom(dir, "1.2.5.1.1", AppFixture.Image(CT, "CT", "1.2.5.1", 1, 0), 1, 2, 3, 4) };
            string[] current = { AppFixture.Dicom(dir, "1.2.5.2.1", AppFixture.Image(CT, "CT", "1.2.5.2", 1, 0), 1, 2, 3, 4) };
            DataContext context = AppFixture.Context;
            BrokerEvents events = new BrokerEvents();
            List<string> uids = null;
            // Takes a snapshot of the source's SOP instance UIDs, sorted ordinally so the
            // assertions don't depend on the source's order.
            System.Action source = () =>
            {
                uids = AppFixture.Items<DataSet>(context.getSource().content()).ConvertAll(i => i.getStringAt(Dicom.sopInstanceUid, 0));
                uids.Sort(string.CompareOrdinal);
            };
            AppFixture.OnPostmaster(() =>
            {
                context.clearData();
                // The listener is added after clearData, so only this test's events are recorded.
                context.addListener(events);
                context.loadData(current);
                // false names the data without loading it, so its image stays out of the source.
                context.addData("prior", prior, false);
                source();
            });
            try
            {
                // added but not loaded: named, not seen
                Assert.Equal(new[] { "1.2.5.2.1" }, uids);
                Assert.Contains("prior", AppFixture.Items<string>(context.getDataNames()));
                // A name that was never added gives a null cluster.
                Assert.Null(context.getDataCluster("other"));
                AppFixture.OnPostmaster(() => { context.loadData("prior"); source(); });
                Assert.Equal(new[] { "1.2.5.1.1", "1.2.5.2.1" }, uids);
                AppFixture.OnPostmaster(() => { context.unloadData("prior"); source(); });
                Assert.Equal(new[] { "1.2.5.2.1" }, uids);
                // the same data again under its name keeps its entry (loading it); other data replaces the entry
                AppFixture.OnPostmaster(() => { context.addData("prior", prior, true); context.addData("prior", current, false); source(); });
                Assert.Equal(new[] { "1.2.5.2.1" }, uids);
                object removed = null;
                AppFixture.OnPostmaster(() => { removed = context.removeData("prior"); source(); });
                // removeData gives back the very array last stored under the name.
                Assert.Same(current, removed);
                Assert.Empty(AppFixture.Items<string>(context.getDataNames()));
                // Traced: the first addData gives data+. Loading, unloading and re-adding the same
                // data add nothing. Replacing it with current gives data- then data+, and
                // removeData gives the last data-.
                Assert.Equal(new[] { "data+ prior", "data- prior", "data+ prior", "data- prior" }, events.events);
                // filters belong to the other (new school) mode; the primary data is no one's to replace
                Assert.Throws<java.lang.UnsupportedOperationException>(() => context.addFilter(null));
                Assert.Throws<java.lang.IllegalArgumentException>(() => context.addModel(DataContext.PRIMARY, null));
            }
            finally
            {
                // The context outlives the test, so the listener must be removed even when an
                // assertion fails.
                context.removeListener(events);
            }
        }

        /// <summary>
        /// Records each change as its transition and the node's SOP instance UID, with an empty UID
        /// where the change has no node or the node lacks one.
        /// </summary>
        private sealed class ClusterChanges : DataSource.ChangeListener
        {
            public readonly List<string> changes = new List<string>();
            public void occurred(DataSource sender, DataSource.ChangeEvent e)
            {
                foreach (DataSource.Change change in e)
                    changes.Add(change.transition() + " " + (change.node() == null ? "" : change.node().getStringAt(Dicom.sopInstanceUid, 0, "")));
            }
        }

        [Fact]
        public void ThePrimaryClusterStillTellsOfWhatIsReadIntoItAfterALoad()
        {
            string dir = AppFixture.NewFolder();
            string image = AppFixture.Dicom(dir, "1.2.6.1.1", AppFixture.Image(CT, "CT", "1.2.6.1", 1, 0), 1, 2, 3, 4);
            // the same image again, with a comment that it did not have
            string again = AppFixture.Dicom(AppFixture.NewFolder(), "1.2.6.1.1", AppFixture.Image(CT, "CT", "1.2.6.1", 1, 0, "(0020,4000) LT [again]"), 1, 2, 3, 4);
            ClusterChanges listener = new ClusterChanges();
            AppFixture.OnPostmaster(() =>
            {
                AppFixture.Context.clearData();
                AppFixture.Context.loadData(new[] { image });
                DataCluster cluster = AppFixture.Context.getCluster();
                // Added only after the first load, so only the reread is heard.
                cluster.addListener(listener);
                try
                {
                    cluster.beginUpdate();
                    // Rereads the same instance straight into the primary cluster between
                    // beginUpdate and endUpdate.
                    new DcmReader().read(cluster, again);
                    cluster.endUpdate();
                }
                finally
                {
                    cluster.removeListener(listener);
                }
            });
            // Exactly one change: the reread image, sharing its UID with the loaded one, is
            // reported as Modified rather than as an addition.
            Assert.Equal(new[] { StateTransition.Modified + " 1.2.6.1.1" }, listener.changes);
        }

        /// <summary>A PET matcher's preferences (of its own class).</summary>
        private static void Expressions(System.Type matcher, string attenuated, string unattenuated, bool ignoreCorrectedImage)
        {
            // Preferences are kept per matcher class, so PETA and PETU settings are separate. The
            // matchers read them when constructed, as the throwing constructors below show.
            java.lang.Class klass = java.lang.Class.FromType(matcher);
            Preference.setString(klass, "PETAttenuatedExpression", attenuated);
            Preference.setString(klass, "PETUnattenuatedExpression", unattenuated);
            Preference.setBoolean(klass, "IgnoreCorrectedImageAttribute", ignoreCorrectedImage);
        }

        [Fact]
        public void PetMatchersTellAttenuationCorrectedSeriesByDescriptionOrCorrectedImage()
        {
            string dir = AppFixture.NewFolder();
            // By SOP instance UID order: PET described WB CTAC, PET described WB NAC, PET with
            // DECY\ATTN, and CT with ATTN.
            string[] files =
            {
                AppFixture.Dicom(dir, "1.2.6.1.1", AppFixture.Image(PET, "PT", "1.2.6.1", 1, 0, "(0008,103e) LO [WB CTAC]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.6.2.1", AppFixture.Image(PET, "PT", "1.2.6.2", 1, 0, "(0008,103e) LO [WB NAC]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.6.3.1", AppFixture.Image(PET, "PT", "1.2.6.3", 1, 0, "(0028,0051) CS [DECY\\ATTN]"), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.6.4.1", AppFixture.Image(CT, "CT", "1.2.6.4", 1, 0, "(0028,0051) CS [ATTN]"), 1, 2, 3, 4),
            };
            List<DataNode> images = LoadSorted(files);
            // Gives one y or n per image, in UID order.
            System.Func<DataScope.Matcher, string> matched = m => string.Concat(images.ConvertAll(i => m.isMatch(i) ? "y" : "n"));
            try
            {
                // by the corrected image attribute (ATTN) alone
                Assert.Equal("yyyn", matched(new DataMatcherPET()));
                Assert.Equal("nnyn", matched(new DataMatcherPETA()));
                Assert.Equal("yynn", matched(new DataMatcherPETU()));
                // by the series description: what the expression finds is attenuation corrected, or (the other
                // expression) what it doesn't find
                Expressions(typeof(DataMatcherPETA), "CTAC", "", false);
                // Image 1 now matches by the CTAC description; image 3 still matches by ATTN,
                // since that attribute is not ignored.
                Assert.Equal("ynyn", matched(new DataMatcherPETA()));
                Expressions(typeof(DataMatcherPETU), "", "NAC", true);
                // With the corrected-image attribute ignored, image 3 counts as unattenuated
                // although it has ATTN, and image 1 is left out.
                Assert.Equal("nyyn", matched(new DataMatcherPETU()));
                Expressions(typeof(DataMatcherPETA), "CTAC", "NAC", false);
                // Both expressions set at once make the constructor throw.
                Assert.Throws<lornevia.application.core.exceptions.AppIllegalStateException>(() => new DataMatcherPETA());
                Expressions(typeof(DataMatcherPETA), "", "", true);
                // No expression set while the attribute is ignored also makes it throw.
                Assert.Throws<lornevia.application.core.exceptions.AppIllegalStateException>(() => new DataMatcherPETA());
            }
            finally
            {
                // Put back to empty expressions, not ignoring the attribute, so matchers built
                // later see those settings.
                Expressions(typeof(DataMatcherPETA), "", "", false);
                Expressions(typeof(DataMatcherPETU), "", "", false);
            }
        }

        /// <summary>An image under a series of its own, the series with the given date and time (null: none).</summary>
        /// <summary>The application context's images after it loaded only these files, in SOP instance UID order.</summary>
        private static List<DataNode> LoadSorted(string[] files)
        {
            List<DataNode> images = null;
            AppFixture.OnPostmaster(() =>
            {
                AppFixture.Context.clearData();
                AppFixture.Context.loadData(files);
                images = AppFixture.Items<DataNode>(AppFixture.Context.getSource().content());
            });
            // Sorted on the test thread after the snapshot; callers index images by this order, so
            // images[0] has the lowest UID.
            images.Sort((a, b) => string.CompareOrdinal(a.getStringAt(Dicom.sopInstanceUid, 0), b.getStringAt(Dicom.sopInstanceUid, 0)));
            return images;
        }

        /// <summary>
        /// Builds an image node whose parent is a new series node. Series Date (0x00080021) and
        /// Series Time (0x00080031) are set only when given, so null leaves them absent.
        /// </summary>
        private static DataNode SeriesImage(string date, string time)
        {
            DataNode image = new DataNode(AppFixture.Space.getDataSetDefinition(Dicom.Image));
            DataNode series = new DataNode(AppFixture.Space.getDataSetDefinition(Dicom.Series));
            if (date != null)
                series.setAt(0x00080021, 0, date);
            if (time != null)
                series.setAt(0x00080031, 0, time);
            image.setParent(series);
            return image;
        }

        [Fact]
        public void SeriesWithoutDateOrTimeCompareEqualAndSortAfterDatedOnes()
        {
            ComparatorSeriesDateTime comparator = new ComparatorSeriesDateTime();
            // undated2 has a date but no time.
            DataNode undated1 = SeriesImage(null, null), undated2 = SeriesImage("20200101", null), dated = SeriesImage("20200101", "120000");
            // Both lack a time and compare equal both ways, so a date without a time counts as
            // undated.
            Assert.Equal(0, comparator.compare(undated1, undated2));
            Assert.Equal(0, comparator.compare(undated2, undated1));
            // Undated sorts after dated: +1 one way and -1 the other.
            Assert.Equal(1, comparator.compare(undated1, dated));
            Assert.Equal(-1, comparator.compare(dated, undated1));
        }

        [Fact]
        public void IdentifierFilterAndMatcherTakeAnEmptyListAfterNoneAsAChange()
        {
            DataFilterIdentifiers filter = new DataFilterIdentifiers();
            Assert.Null(filter.identifiers);
            // set tells whether the identifiers changed. Going from null to an empty list is a
            // change; an empty list after an empty list is not.
            Assert.True(filter.set(0, new string[0]));
            Assert.NotNull(filter.identifiers);
            Assert.False(filter.set(0, new string[0]));
            Assert.True(filter.set(3, new[] { "1.2.3" }));
            // Equal contents in a new array don't count as a change, while null after a list does.
            Assert.False(filter.set(3, new[] { "1.2.3" }));
            Assert.True(filter.set(3, null));
            Assert.Null(filter.identifiers);

            // Starts with no identifiers, so an empty list is a change here too.
            DataMatcherIdentifiers matcher = new DataMatcherIdentifiers("series", null);
            Assert.True(matcher.set("series", new string[0]));
            Assert.NotNull(matcher.identifiers);
            Assert.True(matcher.set("series", null));
            Assert.Null(matcher.identifiers);
        }

        [Fact]
        public void AutoWLHistogramGivesTheSameWindowWhenSetAgain()
        {
            // A flat histogram of 100 bins, each with a count of 1.
            int[] counts = new int[100];
            for (int i = 0; i < counts.Length; i++)
                counts[i] = 1;
            lornevia.application.data.utilities.AutoWL.Histogram once = new lornevia.application.data.utilities.AutoWL.Histogram(null);
            once.setHistogram(counts);
            lornevia.application.data.utilities.AutoWL.Histogram twice = new lornevia.application.data.utilities.AutoWL.Histogram(null);
            twice.setHistogram(counts);
            twice.setHistogram(counts);
            Assert.Equal(1, once.minimum());
            Assert.Equal(98, once.maximum());
            // Setting the same counts twice must give the window that one set gives, 1 to 98.
            Assert.Equal(once.minimum(), twice.minimum());
            Assert.Equal(once.maximum(), twice.maximum());
        }

        [Fact]
        public void PersonNamesSplitIntoGroupsOnEqualsAndPartsOnCaret()
        {
            Assert.Equal("Doe John", lornevia.application.data.utilities.DicomUtil.personNameToDisplay("Doe^John"));
            // Five caret parts, in DICOM's order of family, given, middle, prefix and suffix, come
            // out as suffix, prefix, family, given and middle.
            Assert.Equal("Jr Dr Doe John M", lornevia.application.data.utilities.DicomUtil.personNameToDisplay("Doe^John^M^Dr^Jr"));
            // The indexes count components across groups: 0 and 1 are the first group's family and
            // given names. 5 and 6 take the second group's, which fits five components per group.
            Assert.Equal("Doe John", lornevia.application.data.utilities.DicomUtil.personNameToDisplay("Doe^John=Yamada^Taro", new[] { 0, 1 }));
            Assert.Equal("Yamada Taro", lornevia.application.data.utilities.DicomUtil.personNameToDisplay("Doe^John=Yamada^Taro", new[] { 5, 6 }));
        }

        [Fact]
        public void AlignerEndsWithAOneSliceViewBeforeADescendingViewFarFromIt()
        {
            string dir = AppFixture.NewFolder();
            string[] files =
            {
                AppFixture.Dicom(dir, "1.2.7.1.1", AppFixture.Image(CT, "CT", "1.2.7.1", 1, 100), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.7.2.1", AppFixture.Image(CT, "CT", "1.2.7.2", 1, 30), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.7.2.2", AppFixture.Image(CT, "CT", "1.2.7.2", 2, 20), 1, 2, 3, 4),
                AppFixture.Dicom(dir, "1.2.7.2.3", AppFixture.Image(CT, "CT", "1.2.7.2", 3, 10), 1, 2, 3, 4),
            };
            List<DataNode> images = LoadSorted(files);
            DataViewlet one = new DataViewlet(), descending = new DataViewlet();
            // images[0] is 1.2.7.1.1 by the UID sort; the rest go into the descending viewlet.
            one.put(images[0], null);
            for (int i = 1; i < 4; i++)
                descending.put(images[i], null);
            DataViewAligner aligner = null;
            AppFixture.OnPostmaster(() =>
            {
                aligner = new DataViewAligner();
                aligner.port(DataViewAligner.INPUT).connect("one", one);
                aligner.port(DataViewAligner.INPUT).connect("descending", descending);
            });
            System.Exception failure = null;
            // Runs the two private realignment steps in order by reflection on a background
            // thread. A realignment that never ends then fails the Join after 20 seconds instead
            // of hanging the run, and IsBackground keeps such a thread from holding the process
            // open.
            Thread realign = new Thread(() =>
            {
                try
                {
                    // the slice offsets of its realignment (the outputs then take the images at them)
                    foreach (string step in new[] { "reconfigureParticipants", "reconfigureOffsets" })
                        typeof(DataViewAligner).GetMethod(step, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(aligner, null);
                }
                catch (System.Exception e) { failure = e; }
            }) { IsBackground = true };
            realign.Start();
            Assert.True(realign.Join(20000), "the aligner's realignment does not end");
            Assert.Null(failure);
        }

        [Fact]
        public void DistributorCreatesTheOutputsItsModelDefines()
        {
            AppFixture.OnPostmaster(() =>
            {
                DataDistributor distributor = new DataDistributor();
                DataSet output = AppFixture.Space.createDataSet(DataDistributor.Model.Output.Name);
                // One Output entry mapping input pin "in" to output pin "out".
                output.setAt(DataDistributor.Model.Output.outputPin, 0, "out");
                output.setAt(DataDistributor.Model.Output.inputPin, 0, "in");
                DataSet model = AppFixture.Space.createDataSet(Config.Element);
                model.setAt(DataDistributor.Model.output, 0, output);
                distributor.setModel(model);
                // setModel alone creates the output pin "out", wired to a DataScope.
                Assert.Equal(1, distributor.port(DataDistributor.Ports.OUTPUT).count());
                Assert.IsType<DataScope>(distributor.port(DataDistributor.Ports.OUTPUT).pin("out").wire());
            });
        }

        [Fact]
        public void DistributorGroupOfAnImageWithoutAGroupingAttributeTakesNoImageThatHasIt()
        {
            string dir = AppFixture.NewFolder();
            string typed = AppFixture.Dicom(dir, "1.2.11.1.1", AppFixture.Image(CT, "CT", "1.2.11.1", 1, 0, "(0008,0008) CS [ORIGINAL\\PRIMARY\\AXIAL]"), 1, 2, 3, 4);
            // Has no image type (0x00080008) at all.
            string untyped = AppFixture.Dicom(dir, "1.2.11.1.2", AppFixture.Image(CT, "CT", "1.2.11.1", 2, 5), 1, 2, 3, 4);
            AppFixture.OnPostmaster(() =>
            {
                // A cluster of its own, so the shared context is left alone.
                DataCluster input = new DataCluster(AppFixture.Space);
                new DcmReader().read(input, typed);
                new DcmReader().read(input, untyped);
                List<DataNode> images = AppFixture.Items<DataNode>(input.content());
                DataNode withType = images.Find(i => i.contains(0x00080008)), withoutType = images.Find(i => !i.contains(0x00080008));
                // grouping on the modality and the image type
                DataSet grouping = AppFixture.Space.createDataSet(Config.Element);
                grouping.setAt(0x00080060, 0, "CT");
                grouping.setAt(0x00080008, 0, "AXIAL");
                // The criteria come from the untyped image with grouping on modality and image
                // type.
                DataDistributor.DataDistributorMatcher group = new DataDistributor.DataDistributorMatcher(DataDistributor.createCriteria(withoutType, grouping));
                Assert.True(group.isMatch(withoutType));
                // The image type, absent from the criteria's image, must be absent in a match too,
                // so the typed image is excluded.
                Assert.False(group.isMatch(withType));
            });
        }

        [Fact]
        public void TransientViewClearsARenderedImageButKeepsWhatItsModelGives()
        {
            AppFixture.OnPostmaster(() =>
            {
                DataSet item = AppFixture.Space.createDataSet(Config.Element);
                item.setAt(0x00080060, 0, "OT");
                DataSet model = AppFixture.Space.createDataSet(Config.Element);
                // The model's item, with modality OT, becomes the view's first image.
                model.setAt(Config.element, 0, item);
                TransientDataView view = new TransientDataView();
                view.setModel(model);
                DataNode image = AppFixture.Items<DataNode>(view.content())[0];
                string series = DataModelUtilSeries(image);
                // Slice thickness (0x00180050) and SOP class UID (0x00080016) are set by hand
                // after the view built the image.
                image.setAt(0x00180050, 0, "2.5");
                image.setAt(0x00080016, 0, CT);
                // Calls the private clearAllAttributes by reflection; renaming it breaks the
                // lookup.
                typeof(TransientDataView).GetMethod("clearAllAttributes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(view, new object[] { image });
                // what the model gives and what only the image-only attributes don't name stay; the image-only go
                Assert.Equal("OT", image.getStringAt(0x00080060, 0, null));
                Assert.True(image.contains(0x00180050));
                Assert.False(image.contains(0x00080016));
                // The image ends up under a different series UID than before.
                Assert.NotEqual(series, DataModelUtilSeries(image));
            });
        }

        [Fact]
        public void WorklistGroupsAnInputConnectedBeforeItsModel()
        {
            string image = AppFixture.Dicom(AppFixture.NewFolder(), "1.2.7.1.1", AppFixture.Image(CT, "CT", "1.2.7.1", 1, 0), 1, 2, 3, 4);
            AppFixture.OnPostmaster(() =>
            {
                DataCluster input = new DataCluster(AppFixture.Space);
                new DcmReader().read(input, image);
                Worklist worklist = new Worklist();
                // The input is connected before any model exists, so grouping must still happen
                // once the model comes.
                worklist.port(Worklist.INPUTDATASOURCE).connect(input);
                DataSet model = AppFixture.Space.createDataSet(Worklist.Model.Name);
                worklist.setModel(model);
                // one work item, the image's study (the granularity the model leaves to its default)
                Assert.Equal(new[] { "1.2.3" }, model.get(Worklist.Model.worklist).toArray());
            });
        }

        [Fact]
        public void WorklistRegroupsItsImagesWhenItsGranularityChanges()
        {
            string image = AppFixture.Dicom(AppFixture.NewFolder(), "1.2.8.1.1", AppFixture.Image(CT, "CT", "1.2.8.1", 1, 0), 1, 2, 3, 4);
            AppFixture.OnPostmaster(() =>
            {
                DataCluster input = new DataCluster(AppFixture.Space);
                new DcmReader().read(input, image);
                Worklist worklist = new Worklist();
                DataSet model = AppFixture.Space.createDataSet(Worklist.Model.Name);
                // Here the model comes first and the input is connected after it.
                model.setAt(Worklist.Model.granularity, 0, "Series");
                worklist.setModel(model);
                worklist.port(Worklist.INPUTDATASOURCE).connect(input);
                Assert.Equal(new[] { "1.2.8.1" }, model.get(Worklist.Model.worklist).toArray());
                // by patient: its ID and name
                model.setAt(Worklist.Model.granularity, 0, "Patient");
                // The patient work item is the ID and the name joined with no separator.
                Assert.Equal(new[] { "PID1Doe^Jane" }, model.get(Worklist.Model.worklist).toArray());
            });
        }

        [Fact]
        public void WorklistTakesASecondModel()
        {
            AppFixture.OnPostmaster(() =>
            {
                Worklist worklist = new Worklist();
                worklist.setModel(AppFixture.Space.createDataSet(Worklist.Model.Name));
                DataSet model = AppFixture.Space.createDataSet(Worklist.Model.Name);
                worklist.setModel(model);
                // The second model replaces the first.
                Assert.Same(model, worklist.getModel());
            });
        }

        [Fact]
        public void WorklistGroupsItsInputForAModelConnectedAgain()
        {
            string image = AppFixture.Dicom(AppFixture.NewFolder(), "1.2.9.1.1", AppFixture.Image(CT, "CT", "1.2.9.1", 1, 0), 1, 2, 3, 4);
            AppFixture.OnPostmaster(() =>
            {
                DataCluster input = new DataCluster(AppFixture.Space);
                new DcmReader().read(input, image);
                Worklist worklist = new Worklist();
                worklist.port(Worklist.INPUTDATASOURCE).connect(input);
                worklist.setModel(AppFixture.Space.createDataSet(Worklist.Model.Name));
                // Clearing the model keeps the input connected for the next one.
                worklist.setModel(null);
                // a model of the same granularity, the input still connected
                DataSet model = AppFixture.Space.createDataSet(Worklist.Model.Name);
                worklist.setModel(model);
                Assert.Equal(new[] { "1.2.3" }, model.get(Worklist.Model.worklist).toArray());
            });
        }

        [Fact]
        public void WorklistTakesAnEditOfItsOutputAfterItsInputGrew()
        {
            string dir = AppFixture.NewFolder();
            string first = AppFixture.Dicom(dir, "1.2.10.1.1", AppFixture.Image(CT, "CT", "1.2.10.1", 1, 0), 1, 2, 3, 4);
            string second = AppFixture.Dicom(dir, "1.2.10.2.1", AppFixture.Image(CT, "CT", "1.2.10.2", 1, 0), 1, 2, 3, 4);
            AppFixture.OnPostmaster(() =>
            {
                DataCluster input = new DataCluster(AppFixture.Space);
                new DcmReader().read(input, first);
                Worklist worklist = new Worklist();
                DataSet model = AppFixture.Space.createDataSet(Worklist.Model.Name);
                model.setAt(Worklist.Model.granularity, 0, "Series");
                worklist.setModel(model);
                worklist.port(Worklist.INPUTDATASOURCE).connect(input);
                model.setAt(Worklist.Model.currentWorkItem, 0, "1.2.10.1");
                DataViewlet output = (DataViewlet)worklist.port(Worklist.OUTPUTDATASOURCE).pin(0).wire();
                // a second series comes while the first is shown, whose image then takes a new presentation
                new DcmReader().read(input, second);
                DataNode image = AppFixture.Items<DataNode>(output.content())[0];
                output.put(image, (DataNode)AppFixture.Space.createDataSet(Dicom.PresentationState));
                // The new presentation state applies to the shown image and adds none, and the
                // second series stays out of the output.
                Assert.Equal(1, output.content().size());
            });
        }

        private static string DataModelUtilSeries(DataNode image)
        {
            // The UID of the series the image belongs to, or null when it has none.
            return lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(image).getStringAt(Dicom.SeriesInstanceUID, 0, null);
        }
    }
}

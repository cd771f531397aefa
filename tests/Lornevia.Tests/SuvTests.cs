using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using lornevia.application.imaging.utilities;
using lornevia.application.services.suvmgr;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// SUV of PET images: the SUV manager (025) watches the PET images of the application's data
    /// context and keeps, per series, the scale that turns a pixel's activity concentration (Bq/ml) into SUV by
    /// body weight, lean body mass (James) or body surface area (DuBois), from the dose decayed to the series time;
    /// the imaging parts ask it through SuvUtils (015), as the pixel value and measurement tools do.
    /// </summary>
    public class SuvTests
    {
        private const string PET = "1.2.840.10008.5.1.4.1.1.128";
        private static int series;

        /// <summary>Loads a PET image (pixel 5000, rescale slope 2: 10000 Bq/ml) with the given header lines; gives the image.</summary>
        private static DataSet LoadPet(params string[] lines)
        {
            string uid = "1.2.4." + Interlocked.Increment(ref series);
            List<string> dump = AppFixture.Image(PET, "PT", uid, 1, 0, "(0028,1053) DS [2]", "(0028,1052) DS [0]", "(0054,1001) CS [BQML]");
            dump.AddRange(lines);
            string file = AppFixture.Dicom(AppFixture.NewFolder(), uid + ".1", dump, 5000, 5000, 5000, 5000);
            AppFixture.OnPostmaster(() =>
            {
                SuvUtils.getCurrentSuvType();
                AppFixture.Context.clearData();
                AppFixture.Context.loadData(new[] { file });
            });
            return Assert.Single(AppFixture.Items<DataNode>(AppFixture.Context.getSource().content()));
        }

        /// <summary>
        /// The SUV of the image's 10000 Bq/ml in the given mode, once the manager has the series' data (-1 when it has
        /// none in that mode after 2 s).
        /// </summary>
        private static double Suv(DataSet image, string mode)
        {
            double scale = -1;
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                AppFixture.OnPostmaster(() =>
                {
                    SuvUtils.setCurrentSuvType(mode);
                    scale = SuvUtils.getCurrentPixelScaleValue(image);
                });
                if (scale >= 0)
                    break;
                Thread.Sleep(20);
            } while (watch.ElapsedMilliseconds < 2000);
            return scale < 0 ? scale : 10000 * scale;
        }

        private static readonly string[] Injection =
        {
            "(0008,0031) TM [100000]",
            "(0008,0070) LO [ACME]",
            "(0054,1102) CS [START]",
            "(0054,0016) SQ (Sequence with undefined length)",
            "(fffe,e000) na (Item with undefined length)",
            "(0018,1072) TM [090000]",
            "(0018,1074) DS [370000000]",
            "(0018,1075) DS [6586.2]",
            "(fffe,e00d) na (ItemDelimitationItem)",
            "(fffe,e0dd) na (SequenceDelimitationItem)",
        };

        private static string[] With(string[] lines, params string[] more)
        {
            List<string> all = new List<string>(lines);
            all.AddRange(more);
            return all.ToArray();
        }

        [Fact]
        public void SuvByBodyWeightLeanBodyMassAndBodySurfaceAreaOfAKnownDoseWeightAndTime()
        {
            DataSet image = LoadPet(With(Injection, "(0010,0040) CS [M]", "(0010,1030) DS [70]", "(0010,1020) DS [1.75]"));
            // 370 MBq injected at 9:00, scanned at 10:00: F-18 (half-life 6586.2 s) has decayed to 253.31 MBq
            double activity = 370e6 * Math.Pow(2, -3600 / 6586.2);
            Assert.Equal(253.31, activity / 1e6, 2);
            // body weight: 70000 g
            Assert.Equal(10000 * 70000 / activity, Suv(image, SuvMgr.BodyWeightString), 9);
            Assert.Equal(2.763, Suv(image, SuvMgr.BodyWeightString), 3);
            // lean body mass of a man: 1.1 W - 128 (W/H)^2 = 56.52 kg
            Assert.Equal(10000 * 56520 / activity, Suv(image, SuvMgr.LeanBodyMassString), 9);
            // body surface area: 0.007184 W^0.425 H^0.725 = 1.8481 m^2 = 18481 cm^2
            Assert.Equal(10000 * 0.007184 * Math.Pow(70, 0.425) * Math.Pow(175, 0.725) * 1e4 / activity, Suv(image, SuvMgr.BodySurfaceAreaString), 9);
            Assert.Equal(0.730, Suv(image, SuvMgr.BodySurfaceAreaString), 3);
            Assert.Equal("LBM", SuvUtils.suvModeShortLabel(SuvMgr.LeanBodyMassString));
        }

        [Fact]
        public void LeanBodyMassOfAWomanByHerFormulaAndNoneWithoutSexOrHeight()
        {
            double activity = 370e6 * Math.Pow(2, -3600 / 6586.2);
            DataSet woman = LoadPet(With(Injection, "(0010,0040) CS [F]", "(0010,1030) DS [60]", "(0010,1020) DS [1.60]"));
            // 1.07 W - 148 (W/H)^2 = 64.2 - 20.8125 = 43.3875 kg
            Assert.Equal(10000 * 43387.5 / activity, Suv(woman, SuvMgr.LeanBodyMassString), 9);
            DataSet unknown = LoadPet(With(Injection, "(0010,0040) CS [O]", "(0010,1030) DS [60]", "(0010,1020) DS [1.60]"));
            Assert.Equal(10000 * 60000 / activity, Suv(unknown, SuvMgr.BodyWeightString), 9);
            Assert.Equal(-1, Suv(unknown, SuvMgr.LeanBodyMassString));
            DataSet noHeight = LoadPet(With(Injection, "(0010,0040) CS [F]", "(0010,1030) DS [60]"));
            Assert.Equal(10000 * 60000 / activity, Suv(noHeight, SuvMgr.BodyWeightString), 9);
            Assert.Equal(-1, Suv(noHeight, SuvMgr.BodySurfaceAreaString));
            Assert.Equal(-1, Suv(noHeight, SuvMgr.LeanBodyMassString));
        }

        [Fact]
        public void GeDoseInMegabecquerelScanAfterMidnightAndDoseAtAdministration()
        {
            // a GE scanner's 370 (MBq) dose, injected at 23:30, scanned at 0:30
            string[] ge =
            {
                "(0008,0031) TM [003000]", "(0008,0070) LO [GE MEDICAL SYSTEMS]", "(0054,1102) CS [START]",
                "(0054,0016) SQ (Sequence with undefined length)", "(fffe,e000) na (Item with undefined length)",
                "(0018,1072) TM [233000]", "(0018,1074) DS [370]", "(0018,1075) DS [6586.2]",
                "(fffe,e00d) na (ItemDelimitationItem)", "(fffe,e0dd) na (SequenceDelimitationItem)",
                "(0010,1030) DS [70]",
            };
            Assert.Equal(10000 * 70000 / (370e6 * Math.Pow(2, -3600 / 6586.2)), Suv(LoadPet(ge), SuvMgr.BodyWeightString), 9);
            // images decay corrected to the administration take the dose as it is
            string[] admin = With(Injection, "(0010,1030) DS [70]");
            admin[2] = "(0054,1102) CS [ADMIN]";
            Assert.Equal(10000 * 70000 / 370e6, Suv(LoadPet(admin), SuvMgr.BodyWeightString), 9);
            // no dose, no SUV
            Assert.Equal(-1, Suv(LoadPet("(0010,1030) DS [70]"), SuvMgr.BodyWeightString));
        }

        /// <summary>
        /// The SUV patient information dialog: a dose typed in mCi is put in the MBq box as the mCi box is left (10 mCi
        /// is 370 MBq); 3000 mCi, within the mCi box's range, is more than the MBq box takes: it gets its maximum.
        /// </summary>
        [Fact]
        public void DoseInMillicurieFillsTheMegabecquerelBoxUpToItsMaximum()
        {
            AppFixture.OnPostmaster(() =>
            {
                using (var dialog = new lornevia.application.mirror.ui.suvpatientinfo.SuvPatientInfoUI())
                {
                    System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                    var mCi = (System.Windows.Forms.NumericUpDown)dialog.GetType().GetField("doseCurieUpDown", any).GetValue(dialog);
                    var mBq = (System.Windows.Forms.NumericUpDown)dialog.GetType().GetField("doseUpDown", any).GetValue(dialog);
                    System.Reflection.MethodInfo leave = dialog.GetType().GetMethod("doseCurieUpDown_Leave", any);
                    mCi.Value = 10;
                    leave.Invoke(dialog, new object[] { mCi, EventArgs.Empty });
                    Assert.Equal(370m, mBq.Value);
                    mCi.Value = 3000;
                    leave.Invoke(dialog, new object[] { mCi, EventArgs.Empty });
                    Assert.Equal(100000m, mBq.Value);
                }
            });
        }

        [Fact]
        public void HotSpotValueTakesAGroupOfOneMemberBesideAPinOfNoGroup()
        {
            AppFixture.OnPostmaster(() =>
            {
                DataNode image = (DataNode)AppFixture.Space.createDataSet(Dicom.Image);
                DataViewlet view = new DataViewlet();
                view.put(image, SoftcopyPresentation.derive(image));
                HotSpotValue hotSpot = new HotSpotValue();
                // pin 0 is the one member of group "spot"; pin 9 is in no group
                hotSpot.port(HotSpotValue.DATA).connect("0", view);
                hotSpot.port(HotSpotValue.DATA).connect("9", view);
                DataSet model = HotSpotValue.Model.template();
                DataSet group = AppFixture.Space.createDataSet(HotSpotValue.Model.Group.Name);
                group.setAt(HotSpotValue.Model.Group.name, 0, "spot");
                DataSet member = AppFixture.Space.createDataSet(HotSpotValue.Model.Group.Member.Name);
                member.setAt(HotSpotValue.Model.Group.Member.name, 0, "a");
                member.setAt(HotSpotValue.Model.Group.Member.pin, 0, "0");
                member.set(HotSpotValue.Model.Group.Member.point, new[] { 0 });
                group.add(HotSpotValue.Model.Group.member, member);
                model.add(HotSpotValue.Model.group, group);
                hotSpot.setModel(model);
                Assert.Same(model, hotSpot.getModel());
                hotSpot.setModel(null);
            });
        }
    }
}

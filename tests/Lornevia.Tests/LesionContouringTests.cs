using System;
using System.Drawing;
using Lornevia.Segmentation.Framework;
using Lornevia.Segmentation.LesionContouring;
using lornevia.application.mirror.imaging.utilities;
using Xunit;
using Brush = Lornevia.Segmentation.PushTool.PushTool;

namespace Lornevia.Tests
{
    /// <summary>
    /// Lesion contouring and the push tool on lesions the tests draw: the segmenter as
    /// ContourUtils' contour generation makes it for a lesion type (when no parameter set is chosen), outlines edited
    /// as the EditContour interactor edits them (its anchors a quarter and three quarters round from the dragged point)
    /// and pushed as the PushTool interactor pushes them (its brush moved from the last mouse position to the new one).
    /// </summary>
    public class LesionContouringTests
    {
        /// <summary>A size x size image with value on the pixels within radius of the centre and background elsewhere.</summary>
        private static Image2D Disc(int size, float radius, ushort value, ushort background)
        {
            Image2D image = new Image2D(size, size);
            for (int x = 0; x < size; x++)
                for (int y = 0; y < size; y++)
                    image[x, y] = InDisc(x, y, size / 2, radius) ? value : background;
            return image;
        }

        private static bool InDisc(int x, int y, int centre, float radius)
        {
            return (x - centre) * (x - centre) + (y - centre) * (y - centre) <= radius * radius;
        }

        /// <summary>Whether the pixel centre lies inside the closed outline (even-odd rule).</summary>
        private static bool Inside(PointF[] outline, int x, int y)
        {
            bool inside = false;
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
            {
                if ((outline[i].Y > y) != (outline[j].Y > y) && x < outline[j].X + (outline[i].X - outline[j].X) * (y - outline[j].Y) / (outline[i].Y - outline[j].Y))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>The pixels of the disc that the outline leaves out and the pixels outside the disc that it takes in.</summary>
        private static int[] Misses(PointF[] outline, int size, float radius)
        {
            int[] misses = new int[2];
            for (int x = 0; x < size; x++)
                for (int y = 0; y < size; y++)
                    if (InDisc(x, y, size / 2, radius) != Inside(outline, x, y))
                        misses[InDisc(x, y, size / 2, radius) ? 0 : 1]++;
            return misses;
        }

        private static double Radius(PointF p, float centre)
        {
            return Math.Sqrt((p.X - centre) * (p.X - centre) + (p.Y - centre) * (p.Y - centre));
        }

        [Fact]
        public void LesionIsOutlinedFromItsRoughDiameterThenEditedAndPushed()
        {
            // a lesion of radius 10 (317 pixels) at (32, 32), drawn across roughly from (24, 32) to (40, 32)
            Image2D image = Disc(64, 10, 1000, 100);
            ILesionSegmenter segmenter = LesionSegmenterBuilder.Make(ContourUtils.Mode.mrct1);
            SegmentedItem item = new SegmentedItem();
            segmenter.Segment(image, new PointF(24, 32), new PointF(40, 32), 550, 900, ref item);

            PointF[] outline = item.GetContour();
            int[] misses = Misses(outline, 64, 10);
            Assert.True(misses[0] + misses[1] <= 24, "the outline misses " + misses[0] + " lesion pixels and takes in " + misses[1] + " others");

            // The point nearest the mouse (the rightmost) is dragged out to (46, 32).
            int n = outline.Length, active = 0;
            for (int i = 1; i < n; i++)
                if (outline[i].X > outline[active].X)
                    active = i;
            int[] anchors = { (active + n / 4) % n, (active + 3 * n / 4) % n };
            SegmentedItem edited = new SegmentedItem();
            segmenter.EditContour(new EditInfo(new SegmentedItem(outline, anchors), image, active, new PointF(46, 32), 550, 900), ref edited);

            PointF[] reshaped = edited.GetContour();
            Assert.Contains(new PointF(46, 32), reshaped);
            Assert.Equal(new[] { outline[anchors[1]], outline[anchors[0]] }, new[] { reshaped[edited.FixedPoints[0]], reshaped[edited.FixedPoints[1]] });
            // the far side, from one anchor to the other, stays as it was
            for (int i = anchors[0]; i != anchors[1]; i = (i + 1) % n)
                Assert.Contains(outline[i], reshaped);

            // The brush (radius 5), pressed inside the lesion a pixel from its right edge and dragged 4 pixels right,
            // pushes that edge out to its rim at (50, 32); the left side stays.
            Brush brush = new Brush(5);
            brush.Contour = outline;
            Assert.True(brush.Push(new PointF(41, 32), new PointF(45, 32)));

            PointF[] pushed = brush.Contour;
            Assert.True(Inside(pushed, 49, 32) && !Inside(outline, 43, 32));
            Assert.True(Misses(pushed, 64, 10)[1] > misses[1] + 20);
            foreach (PointF p in outline)
                if (p.X < 32)
                    Assert.Contains(p, pushed);
        }

        [Theory]
        [InlineData("bright", 8)]
        [InlineData("Dark", 12)]
        [InlineData("mixed", 8)]
        public void LesionAppearanceChoosesWhichEdgeIsTheOutline(string appearance, int radius)
        {
            // a bright core (radius 8) in a dark ring (to radius 12) on a mid-grey background: the core's edge goes
            // from bright to dark outwards, the ring's from dark to grey; mixed takes the stronger
            Image2D image = Disc(64, 12, 0, 500);
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    if (InDisc(x, y, 32, 8))
                        image[x, y] = 1000;
            ILesionSegmenter segmenter = LesionSegmenterBuilder.Make(ContourUtils.Mode.mrct1);
            segmenter.SetParam("LesionAppearance", appearance);
            SegmentedItem item = new SegmentedItem();
            segmenter.Segment(image, new PointF(22, 32), new PointF(42, 32), 500, 1000, ref item);

            foreach (PointF p in item.GetContour())
                Assert.InRange(Radius(p, 32), radius - 1, radius + 0.5);
        }

        [Fact]
        public void OutlineIsCarriedToTheLesionInTheNextImage()
        {
            SegmentedItem item = new SegmentedItem();
            ILesionSegmenter segmenter = LesionSegmenterBuilder.Make(ContourUtils.Mode.mrct2);
            segmenter.Segment(Disc(64, 10, 1000, 100), new PointF(24, 32), new PointF(40, 32), 550, 900, ref item);

            // in the next image the lesion has grown to radius 11
            SegmentedItem next = new SegmentedItem();
            segmenter.Propagate(item, Disc(64, 11, 1000, 100), 550, 900, 2, ref next);

            int[] misses = Misses(next.GetContour(), 64, 11);
            Assert.True(misses[0] + misses[1] <= 28, "the outline misses " + misses[0] + " lesion pixels and takes in " + misses[1] + " others");
        }

        [Fact]
        public void StoredAnchorsStayInPlaceOverFurtherEdits()
        {
            // The EditContour interactor keeps the anchors an edit returns and hands them to the next edit.
            Image2D image = Disc(64, 10, 1000, 100);
            ILesionSegmenter segmenter = LesionSegmenterBuilder.Make(ContourUtils.Mode.mrct1);
            SegmentedItem item = new SegmentedItem();
            segmenter.Segment(image, new PointF(24, 32), new PointF(40, 32), 550, 900, ref item);
            PointF[] outline = item.GetContour();
            int n = outline.Length;
            SegmentedItem first = new SegmentedItem();
            segmenter.EditContour(new EditInfo(new SegmentedItem(outline, new[] { n / 4, 3 * n / 4 }), image, 0, new PointF(46, 32), 550, 900), ref first);

            // the second drag takes the point the first one left at (46, 32) down to (44, 38)
            PointF[] once = first.GetContour();
            int active = Array.IndexOf(once, new PointF(46, 32));
            SegmentedItem second = new SegmentedItem();
            segmenter.EditContour(new EditInfo(first, image, active, new PointF(44, 38), 550, 900), ref second);

            PointF[] twice = second.GetContour();
            Assert.Contains(new PointF(44, 38), twice);
            Assert.DoesNotContain(new PointF(46, 32), twice);
            Assert.Equal(new[] { outline[3 * n / 4], outline[n / 4] }, new[] { twice[second.FixedPoints[0]], twice[second.FixedPoints[1]] });
        }

        [Fact]
        public void BrushFromOutsideDentsTheOutlineAndOneThatMissesLeavesIt()
        {
            SegmentedItem item = new SegmentedItem();
            LesionSegmenterBuilder.Make(ContourUtils.Mode.mrct1).Segment(Disc(64, 10, 1000, 100), new PointF(24, 32), new PointF(40, 32), 550, 900, ref item);
            Brush brush = new Brush(5);
            brush.Contour = item.GetContour();

            Assert.False(brush.Push(new PointF(2, 2), new PointF(10, 4)));
            Assert.Equal(item.GetContour(), brush.Contour);

            // dragged in from the right to (38, 32), the brush leaves the rim of its last place: the edge at (33, 32)
            Assert.True(brush.Push(new PointF(50, 32), new PointF(38, 32)));
            Assert.False(Inside(brush.Contour, 34, 32));
            Assert.True(Inside(brush.Contour, 32, 32));
        }
    }
}

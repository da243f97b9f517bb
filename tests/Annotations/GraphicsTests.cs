/*
 * Checks annotation graphics by drawing each one on a white bitmap and reading back single pixels
 * at chosen points, and by calling their hit tests, size properties, serialization and property
 * checks. The Draw helper makes that bitmap the graphic's container before drawing, so graphics
 * that size themselves measure against it. Pixels are compared as ARGB integers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Annotations;
using Xunit;

namespace SELVARIA.Tests.Annotations
{
    public class GraphicsTests
    {
        /// <summary>
        /// GetPixel returns colors that are not named colors, and Color equality also compares
        /// names, so comparing whole Color values would fail even when the pixel matches.
        /// </summary>
        static readonly int White = Color.White.ToArgb(), Black = Color.Black.ToArgb(), Red = Color.Red.ToArgb();

        /// <summary>Draws the graphic on a white 200 x 200 bitmap, which is also its container.</summary>
        static Bitmap Draw(GraphicObject graphic)
        {
            // The 96 dpi resolution matters: the embedded image test below expects image sizes to
            // be scaled from the image's dpi to this one.
            var bitmap = new Bitmap(200, 200);
            bitmap.SetResolution(96, 96);
            graphic.Container = bitmap;
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                graphic.Draw(g);
            }
            return bitmap;
        }

        static int At(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToArgb();
        }

        [Fact]
        public void RectangleAndEllipse_OutlineFillPositionAndRotation()
        {
            // The box spans x 20..120 and y 30..80. So (20, 55) lies on the left edge, (70, 80) on
            // the bottom edge, (70, 55) is the unfilled middle and (10, 55) is outside.
            var rectangle = Draw(new RectangleGraphic(new Point(20, 30), new Size(100, 50)));
            Assert.Equal(Black, At(rectangle, 20, 55));
            Assert.Equal(Black, At(rectangle, 70, 80));
            Assert.Equal(White, At(rectangle, 70, 55));
            Assert.Equal(White, At(rectangle, 10, 55));

            var filled = Draw(new RectangleGraphic(new Point(20, 30), new Size(100, 50)) { Fill = true, FillColor = Color.Red });
            Assert.Equal(Red, At(filled, 70, 55));
            Assert.Equal(Black, At(filled, 20, 55));

            var ellipse = Draw(new EllipseGraphic(new Point(20, 30), new Size(100, 50)) { Fill = true, FillColor = Color.Red });
            Assert.Equal(Red, At(ellipse, 70, 55));
            // (22, 32) is inside the bounding box but outside the ellipse's curve, so it stays
            // white even with fill on.
            Assert.Equal(White, At(ellipse, 22, 32));
            Assert.Equal(Black, At(ellipse, 20, 55));

            // 90 degrees about the top-left corner: the box now lies to the left of (100, 30).
            var rotated = Draw(new RectangleGraphic(new Point(100, 30), new Size(60, 40), 90f) { Fill = true, FillColor = Color.Red });
            // Turning the 60 x 40 box by 90 degrees about (100, 30) makes it cover x 60..100 and y
            // 30..90. (80, 60) falls inside it, and (130, 50), where the unturned box would have
            // been, stays white.
            Assert.Equal(Red, At(rotated, 80, 60));
            Assert.Equal(White, At(rotated, 130, 50));
        }

        [Fact]
        public void Line_DrawsAndHitTests()
        {
            // The line is 3 px wide along y = 100, so (100, 110), ten pixels below it, is neither
            // drawn nor hit.
            var line = new LineGraphic(new Point(10, 100), new Point(190, 100), 3f, Color.Black);
            var bitmap = Draw(line);
            Assert.Equal(Black, At(bitmap, 100, 100));
            Assert.Equal(White, At(bitmap, 100, 110));
            Assert.Equal(new Point(190, 100), line.GetEndPosition());
            Assert.True(line.HitTest(new Point(100, 100)));
            Assert.False(line.HitTest(new Point(100, 110)));

            // Rotation turns the line about its start (10, 100), so it now runs down from there
            // and passes through (10, 150). It no longer passes through (100, 100).
            line.Rotation = 90f;
            Assert.True(line.HitTest(new Point(10, 150)));
            Assert.False(line.HitTest(new Point(100, 100)));
            Assert.Equal(Black, At(Draw(line), 10, 150));

            var box = new RectangleGraphic(new Point(100, 30), new Size(60, 40), 90f);
            // The hit test agrees with the pixels drawn for the same turned box in the first test.
            Assert.True(box.HitTest(new Point(80, 60)));
            Assert.False(box.HitTest(new Point(130, 50)));
        }

        [Fact]
        public void Text_DrawsAndAutoSizes()
        {
            var text = new TextGraphic(new Point(10, 10), "WWWW", new Font(FontFamily.GenericSansSerif, 20f), Color.Black);
            Assert.True(text.AutoSize);
            var bitmap = Draw(text);
            // The size is read after Draw and checked only within loose ranges, because
            // GenericSansSerif maps to whatever sans-serif font is installed.
            Assert.InRange(text.Width, 40, 150);
            Assert.InRange(text.Height, 20, 60);
            // Counts non-white pixels inside the reported box; more than 50 shows the text was
            // drawn within the size the graphic reports.
            int dark = 0;
            for (int x = 10; x < 10 + text.Width; x++)
                for (int y = 10; y < 10 + text.Height; y++)
                    if (At(bitmap, x, y) != White) dark++;
            Assert.True(dark > 50);
            Assert.Equal(White, At(bitmap, 190, 190));
        }

        static Bitmap RedImage(int size, float dpi)
        {
            var image = new Bitmap(size, size);
            image.SetResolution(dpi, dpi);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.Red);
            return image;
        }

        [Fact]
        public void EmbeddedImage_DrawsAndAutoSizesToTheContainer()
        {
            // 150 px at 72 dpi drawn into a 96 dpi container gives 150 × 96 / 72 = 200, which
            // fills the 200 × 200 bitmap, so the corner (190, 190) is red.
            var graphic = new EmbeddedImageGraphic(new Point(0, 0), RedImage(150, 72));
            var bitmap = Draw(graphic);
            Assert.Equal(200, graphic.Width);
            Assert.Equal(200, graphic.Height);
            Assert.Equal(Red, At(bitmap, 190, 190));

            // The size follows the container, not the surface drawn on: 200 × 96 / 72 = 266.7,
            // reported as 267, so the result is rounded rather than truncated.
            var container = new Bitmap(10, 10);
            container.SetResolution(96, 96);
            graphic = new EmbeddedImageGraphic(new Point(0, 0), RedImage(200, 72)) { Container = container };
            using (var g = Graphics.FromImage(new Bitmap(300, 300)))
                graphic.Draw(g);
            Assert.Equal(267, graphic.Width);
        }

        [Fact]
        public void LinkedImage_LoadsOnceMissingDrawsNothingAndReloadsAfterSerialization()
        {
            // A GUID in the name keeps concurrent runs from sharing the file.
            var path = Path.Combine(Path.GetTempPath(), "selvaria-linked-" + Guid.NewGuid() + ".png");
            RedImage(50, 96).Save(path, ImageFormat.Png);
            try
            {
                var graphic = new LinkedImageGraphic(new Point(10, 10), path);
                // Getting the same instance twice shows the image is loaded once and then kept.
                Assert.Same(graphic.GetImage(), graphic.GetImage());
                // The 50 px image drawn at (10, 10) covers 10..59 on both axes, so (40, 40) is
                // red.
                Assert.Equal(Red, At(Draw(graphic), 40, 40));
                Assert.Equal(50, graphic.Width);

                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, graphic);
                stream.Position = 0;
                // The copy drawing red shows the deserialized graphic can load the image again
                // from ImagePath.
                var copy = (LinkedImageGraphic)new BinaryFormatter().Deserialize(stream);
                Assert.Equal(path, copy.ImagePath);
                Assert.Equal(new Point(10, 10), copy.GetPosition());
                Assert.Equal(Red, At(Draw(copy), 40, 40));

                // A path that does not exist gives a null image, and drawing then leaves the
                // bitmap white instead of throwing.
                var missing = new LinkedImageGraphic(new Point(10, 10), path + ".missing");
                Assert.Null(missing.GetImage());
                Assert.Equal(White, At(Draw(missing), 40, 40));
            }
            finally
            {
                // The temporary file is deleted even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void LineWidth_RejectsZeroAndNegative()
        {
            var line = new LineGraphic();
            // Zero and negative widths throw, while a fractional width such as 2.5 is kept
            // exactly.
            Assert.Throws<ArgumentOutOfRangeException>(() => line.LineWidth = 0f);
            Assert.Throws<ArgumentOutOfRangeException>(() => line.LineWidth = -1f);
            line.LineWidth = 2.5f;
            Assert.Equal(2.5f, line.LineWidth);
        }
    }
}

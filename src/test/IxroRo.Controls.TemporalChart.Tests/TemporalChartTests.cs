/*
 * Checks the chart by rendering it into a bitmap and probing pixel colours rather than inspecting
 * its state. Each test builds lines with Line, sizes a chart with Chart and renders it with Paint.
 * It then maps expected points to pixels with Place, whose layout arithmetic must match the
 * chart's own. Near, Find and Count scan inclusive pixel rectangles for colours that match a
 * predicate. The colours assumed are a white background, red point markers, bluish dotted grid
 * lines, a dark red title, a swatch in each line's colour, and an all-violet control when there is
 * nothing to plot.
 */
using System;
using System.Drawing;
using Xunit;

namespace IxroRo.Controls.Tests
{
    public class TemporalChartTests
    {
        /// <summary>
        /// Gap in pixels that Place assumes on each side of the plot area; the tests also use it to
        /// find the x-axis row and the top grid line.
        /// </summary>
        private const float Margin = 25f;

        [Fact]
        public void PaintsPointsLinesTitleAndLegendOnWhite()
        {
            ChartLine first = Line(Color.Blue, new DateTime(2026, 11, 4), 12, new DateTime(2026, 11, 10), 47, new DateTime(2026, 11, 19), 33);
            ChartLine second = Line(Color.Green, new DateTime(2026, 11, 6), 5, new DateTime(2026, 11, 15), 71, new DateTime(2026, 11, 22), 58);
            TemporalChart chart = Chart(640, 480, first, second);
            chart.Title = "Sales";

            using (Bitmap bitmap = Paint(chart))
            {
                // step 2, values 4..72; dates from Monday 11/02 to the Monday after Sunday 11/22
                DateTime minDate = new DateTime(2026, 11, 2);
                DateTime maxDate = new DateTime(2026, 11, 23);
                // A pixel in the bottom margin must stay the white background colour.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(300, 470).ToArgb());
                foreach (ChartLine line in chart.Lines)
                {
                    PointF previous = PointF.Empty;
                    for (int i = 0; i < line.Points.Count; i++)
                    {
                        PointF place = Place(chart, line.Points[i], minDate, maxDate, 4, 72);
                        // Each point must have a reddish marker within two pixels of its computed
                        // spot, whatever the line's colour.
                        Assert.True(Near(bitmap, place, 2, c => c.R > 200 && c.G < 80 && c.B < 80), "red dot at " + place);
                        if (i > 0)
                        {
                            // The midpoint between consecutive points lies on the straight segment
                            // joining them, so it should carry the line's colour within Like's
                            // tolerance and one pixel of slack.
                            PointF middle = new PointF((previous.X + place.X) / 2, (previous.Y + place.Y) / 2);
                            Assert.True(Near(bitmap, middle, 1, c => Like(c, line.Color)), "line colour at " + middle);
                        }
                        previous = place;
                    }
                }
                // The title is searched for only in the top 20-pixel band, left of x 530.
                Assert.True(Find(bitmap, 0, 0, 530, 20, c => c.R > 100 && c.R < 170 && c.G < 40 && c.B < 40), "dark red title");
                // Both swatches need an exact ARGB match in the same narrow strip to the right of
                // the plot.
                Assert.True(Find(bitmap, 520, 25, 530, 80, c => c.ToArgb() == first.Color.ToArgb()), "first legend swatch");
                Assert.True(Find(bitmap, 520, 25, 530, 80, c => c.ToArgb() == second.Color.ToArgb()), "second legend swatch");
            }

            // one value: the scale spans a step above it, 120..121
            TemporalChart single = Chart(640, 480, Line(Color.Blue, new DateTime(2026, 11, 4), 120));
            using (Bitmap bitmap = Paint(single))
            {
                // A 2-day offset within a 7-day span, with value 120 at the bottom of the scale,
                // gives about (162.1, 455) on a 640x480 chart.
                PointF place = Place(single, single.Lines[0].Points[0], new DateTime(2026, 11, 2), new DateTime(2026, 11, 9), 120, 121);
                Assert.True(Near(bitmap, place, 2, c => c.R > 200 && c.G < 80 && c.B < 80), "red dot at " + place);
                // The top of the scale, 121, maps to y = Margin, so a bluish grid pixel is
                // expected within one pixel of that row.
                Assert.True(Find(bitmap, 300, (int)Margin - 1, 500, (int)Margin + 1, c => c.B > c.R + 20), "grid line at 121");
            }
        }

        [Fact]
        public void DrawsADateTickUnderEachMondayPoint()
        {
            ChartLine line = Line(Color.Blue, new DateTime(2026, 11, 2), 10, new DateTime(2026, 11, 9), 95, new DateTime(2026, 11, 16), 40);
            TemporalChart chart = Chart(640, 480, line);

            using (Bitmap bitmap = Paint(chart))
            {
                foreach (ChartPoint point in line.Points)
                {
                    PointF place = Place(chart, point, new DateTime(2026, 11, 2), new DateTime(2026, 11, 23), 10, 95);
                    int x = (int)Math.Round(place.X);
                    // This is one pixel below the x-axis row at Height - Margin, where a dark tick
                    // is expected within one pixel either side of the point's x.
                    int belowAxis = chart.Height - (int)Margin + 1;
                    Assert.True(Find(bitmap, x - 1, belowAxis, x + 1, belowAxis + 1, c => c.R + c.G + c.B < 300), "date tick under " + point.Date.ToShortDateString());
                }
            }
        }

        [Fact]
        public void RepaintsWhenResized()
        {
            TemporalChart chart = Chart(640, 480, Line(Color.Blue, new DateTime(2026, 11, 2), 10));
            // The handle is created first, because WinForms raises Invalidated only for a control
            // whose handle exists.
            chart.CreateControl();
            bool invalidated = false;
            chart.Invalidated += (sender, e) => invalidated = true;

            chart.Size = new Size(400, 300);

            Assert.True(invalidated);
        }

        [Fact]
        public void PaintsVioletWhenNothingToPlot()
        {
            // A chart with no lines and a chart whose lines hold no points must both render every
            // pixel violet.
            Assert.True(AllViolet(Chart(80, 60)));
            Assert.True(AllViolet(Chart(80, 60, new ChartLine("empty"), new ChartLine("empty too"))));
        }

        [Fact]
        public void ValueStepIsOneTwoOrFiveTimesAPowerOfTenAndBoundsRoundOutward()
        {
            // range 1000: a twentieth is 50; bounds -1130..-130 round out to -1150..-100, 21 steps
            ChartLine line = Line(Color.Blue, new DateTime(2026, 11, 2), -1130, new DateTime(2026, 11, 4), -130);
            TemporalChart chart = Chart(640, 480, line);

            using (Bitmap bitmap = Paint(chart))
            {
                foreach (ChartPoint point in line.Points)
                {
                    PointF place = Place(chart, point, new DateTime(2026, 11, 2), new DateTime(2026, 11, 9), -1150, -100);
                    Assert.True(Near(bitmap, place, 2, c => c.R > 200 && c.G < 80 && c.B < 80), "red dot at " + place);
                }
                // On a 480-pixel chart the plot is 430 pixels high, so each of the 21 steps is
                // about 20.48 pixels.
                float stepSize = (chart.Height - Margin * 2) / 21;
                for (int i = 1; i <= 21; i++)
                {
                    int y = (int)Math.Round(chart.Height - Margin - i * stepSize);
                    // In a band 201 pixels wide and 3 high, at least one but fewer than 150 bluish
                    // pixels means the grid line is dotted rather than solid.
                    int dots = Count(bitmap, 300, y - 1, 500, y + 1, c => c.B > c.R + 20);
                    Assert.True(dots > 0 && dots < 150, "dotted grid line " + i);
                    int between = (int)Math.Round(chart.Height - Margin - (i - 0.5f) * stepSize);
                    // No bluish pixel may appear halfway between grid lines, which rules out extra
                    // lines at half steps.
                    Assert.Equal(0, Count(bitmap, 300, between, 500, between, c => c.B > c.R + 20));
                }
            }
        }

        /// <summary>
        /// Builds a line named after the colour from alternating DateTime and int arguments; an odd
        /// count throws on the missing value, and other types fail the casts.
        /// </summary>
        private static ChartLine Line(Color color, params object[] datesAndValues)
        {
            ChartLine line = new ChartLine(color.Name);
            line.Color = color;
            for (int i = 0; i < datesAndValues.Length; i += 2)
            {
                line.Points.Add(new ChartPoint((DateTime)datesAndValues[i], (int)datesAndValues[i + 1]));
            }
            return line;
        }

        /// <summary>
        /// Passing no lines leaves the chart empty, which the violet test relies on.
        /// </summary>
        private static TemporalChart Chart(int width, int height, params ChartLine[] lines)
        {
            TemporalChart chart = new TemporalChart();
            chart.Size = new Size(width, height);
            chart.Lines.AddRange(lines);
            return chart;
        }

        /// <summary>
        /// Renders the whole control through DrawToBitmap; the caller owns the bitmap and must
        /// dispose of it.
        /// </summary>
        private static Bitmap Paint(TemporalChart chart)
        {
            Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
            return bitmap;
        }

        /// <summary>
        /// x scales the date's offset from minDate across the width minus 100, 10 and both margins,
        /// and y rises from the bottom margin in proportion to the value within minValue..maxValue.
        /// For a 640x480 chart the plot is 480 by 430 pixels.
        /// </summary>
        private static PointF Place(TemporalChart chart, ChartPoint point, DateTime minDate, DateTime maxDate, int minValue, int maxValue)
        {
            float xLength = chart.Width - 100 - 10 - Margin * 2;
            float yLength = chart.Height - Margin * 2;
            float x = Margin + xLength * (float)((point.Date - minDate).TotalDays / (maxDate - minDate).TotalDays);
            float y = chart.Height - Margin - yLength * (point.Value - minValue) / (maxValue - minValue);
            return new PointF(x, y);
        }

        private static bool Like(Color actual, Color expected)
        {
            // A sum of channel differences under 150 accepts antialiased edges where the line
            // colour blends with the background.
            return Math.Abs(actual.R - expected.R) + Math.Abs(actual.G - expected.G) + Math.Abs(actual.B - expected.B) < 150;
        }

        private static bool Near(Bitmap bitmap, PointF place, int radius, Func<Color, bool> match)
        {
            int x = (int)Math.Round(place.X);
            int y = (int)Math.Round(place.Y);
            // Searches a square of side 2*radius+1 centred on the rounded point.
            return Find(bitmap, x - radius, y - radius, x + radius, y + radius, match);
        }

        private static bool Find(Bitmap bitmap, int left, int top, int right, int bottom, Func<Color, bool> match)
        {
            return Count(bitmap, left, top, right, bottom, match) > 0;
        }

        /// <summary>
        /// Bounds are inclusive on all sides, and GetPixel throws if the rectangle reaches outside
        /// the bitmap.
        /// </summary>
        private static int Count(Bitmap bitmap, int left, int top, int right, int bottom, Func<Color, bool> match)
        {
            int count = 0;
            for (int y = top; y <= bottom; y++)
            {
                for (int x = left; x <= right; x++)
                {
                    if (match(bitmap.GetPixel(x, y)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        private static bool AllViolet(TemporalChart chart)
        {
            using (Bitmap bitmap = Paint(chart))
            {
                // True only when no pixel differs from violet.
                return !Find(bitmap, 0, 0, chart.Width - 1, chart.Height - 1, c => c.ToArgb() != Color.Violet.ToArgb());
            }
        }
    }
}

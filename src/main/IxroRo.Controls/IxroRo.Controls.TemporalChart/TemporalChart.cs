/*
 * A Windows Forms control that plots series of dated integer values against a weekly date axis and
 * a value axis, with a title and a color legend on the right. On each paint, CanPaint first checks
 * that some line has a point; if none does, the control is filled violet. Otherwise
 * ComputeDatesAndValuesMinMax finds the data extremes, picks a grid step and widens both ranges
 * outward: values to multiples of the step, and dates to whole Monday-to-Monday weeks. Draw then
 * paints the grid, the series, the title and the legend, all reading those shared fields. A strip
 * of _legendWidth plus 10 pixels on the right is kept out of the plot area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace IxroRo.Controls
{
    public partial class TemporalChart : Control
    {
        /// <summary>
        /// Pixel gap around the plot area; value labels are right-aligned into the left gap and
        /// date labels sit in the bottom gap.
        /// </summary>
        private readonly float _margin = 25f;
        private readonly float _pointSize = 4;
        private readonly float _dateLineSize = 4;
        private readonly int _legendWidth = 100;
        private readonly int _legendColorWidth = 10;

        /// <summary>
        /// The min/max fields hold the data extremes, and the Draw fields hold the widened axis
        /// bounds; all are recomputed on every paint.
        /// </summary>
        private DateTime _minDate;
        private DateTime _maxDate;
        private DateTime _minDrawDate;
        private DateTime _maxDrawDate;

        private int _minValue;
        private int _maxValue;
        private int _minDrawValue;
        private int _maxDrawValue;
        /// <summary>
        /// Step mantissas; the chosen grid step is one of these times a power of ten.
        /// </summary>
        private readonly int[] _valueStepPossibilities = { 1, 2, 5 } ;
        private int _valueStep = 20;
        /// <summary>
        /// The target number of grid intervals: the value range divided by this gives the ideal
        /// step.
        /// </summary>
        private readonly int _preferredValueStep = 20;

        private Pen _gridPen;
        private Font _headerFont;
        private Font _titleFont;
        private Font _legendFont;
        private Brush _legendBrush;

        private string _title;
        private List<ChartLine> _lines; 
     
        public TemporalChart()
        {
            // Runs first so Font is already set when the header, title and legend fonts are
            // derived from it.
            InitializeComponent();

            _lines = new List<ChartLine>();
            _gridPen = new Pen(Color.FromArgb(204, 221 , 238), 1);
            _gridPen.DashStyle = DashStyle.Dot;
            _headerFont = this.Font;
            _title = "Alex Example";
            _titleFont = new Font(Font.FontFamily, 10, FontStyle.Bold);
            _legendFont = new Font(Font.FontFamily, 8, FontStyle.Regular);
            _legendBrush = new SolidBrush(Color.FromArgb(244, 247, 251));
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Bounds are recomputed before every draw because Lines can change between paints and the
        /// control never invalidates itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (CanPaint())
            {
                Update(e.Graphics);
                Draw(e.Graphics);
            }
            else
            {
                e.Graphics.Clear(Color.Violet);
            }
        }

        /// <summary>
        /// Returns true only when at least one line has at least one point; without such a point
        /// the min/max fields would never be set, and the date axis would have no span.
        /// </summary>
        private bool CanPaint() 
        {
            bool canPaint = true;

            if (_lines.Count == 0)
            {
                canPaint = false;
            }
            else
            {
                bool noPoints = true;
                foreach (ChartLine line in _lines)
                {
                    if (line.Points.Count > 0)
                    {
                        noPoints = false;
                        break;
                    }
                }

                if (noPoints)
                {
                    canPaint = false;
                }
            }

            return canPaint;
        }

        public List<ChartLine> Lines
        {
            get { return _lines; }
            set { _lines = value; }
        }

        private void Update(Graphics g)
        {
            ComputeDatesAndValuesMinMax();
        }

        /// <summary>
        /// The first point seen seeds all four extremes, so they need no sentinel values.
        /// </summary>
        private void ComputeDatesAndValuesMinMax() 
        {
            bool initSet = false;
            foreach (ChartLine line in _lines)
            {
                foreach (ChartPoint point in line.Points)
                {
                    if (!initSet)
                    {
                        _minDate = point.Date;
                        _maxDate = point.Date;
                        _minValue = point.Value;
                        _maxValue = point.Value;
                        initSet = true;
                    }
                    else
                    {
                        // DateTime has no Math.Min overload, so the comparison uses ticks; the
                        // rebuilt DateTime has Unspecified Kind.
                        _minDate = new DateTime(Math.Min(_minDate.Ticks, point.Date.Ticks));
                        _maxDate = new DateTime(Math.Max(_maxDate.Ticks, point.Date.Ticks));
                        _minValue = Math.Min(_minValue, point.Value);
                        _maxValue = Math.Max(_maxValue, point.Value);
                    }
                }
            }


            ComputeValuesStep();

            // C# % keeps the sign of the dividend, so negative minimums need the complement. With
            // step 5, a minimum of 7 gives remainder 2 and 5, and -7 gives remainder -2, dv 3 and
            // -10.
            int remainder = _minValue % _valueStep;
            int dv;
            if (remainder != 0)
            {
                dv = remainder > 0 ? remainder : _valueStep - Math.Abs(remainder);
                _minDrawValue = _minValue - dv;
            }
            else
            {
                _minDrawValue = _minValue;
            }

            // The maximum is rounded up to the next multiple: with step 5, 23 becomes 25 and -7
            // becomes -5.
            remainder = _maxValue % _valueStep;
            if (remainder != 0)
            {
                dv = remainder < 0 ? Math.Abs(remainder) : _valueStep - remainder;
                _maxDrawValue = _maxValue + dv;
            }
            else
            {
                _maxDrawValue = _maxValue;
            }

            // When every value is the same multiple of the step, the range would be zero; widening
            // it by one step keeps the divisions in DrawValuesGrid and ComputePoint nonzero. For
            // example, all values at 10 give step 1 and a 10 to 11 axis.
            if (_maxDrawValue == _minDrawValue)
            {
                _maxDrawValue = _minDrawValue + _valueStep;
            }

            // Starts at the Monday on or before the earliest day and ends at the Monday after the
            // Sunday on or after the latest day, so the span is always a whole number of weeks, at
            // least one.
            _minDrawDate = FindMonday(_minDate.Date);
            _maxDrawDate = FindSunday(_maxDate.Date).AddDays(1);

        }

        private void ComputeValuesStep() 
        {
            //Find the best step

            int totalValues = _maxValue - _minValue;
            _valueStep = NormalizeValueStep(totalValues);

        }

        /// <summary>
        /// The ideal step is range / 20, using integer division. It is scaled into 0 to 10 by a
        /// power of ten, and the nearest of 1, 2 or 5 times that power wins; ties keep the earlier
        /// candidate. Example: range 430 gives 21, multiplier 10, candidates 10, 20 and 50, so 20.
        /// A range under 20 gives 0 and step 1, so the step is at least 1.
        /// </summary>
        private int NormalizeValueStep(int totalValues) 
        {
            int finalValueStep = 0;

            int perfectStep = totalValues / _preferredValueStep;
            int multiplier = ComputeMultiplier(perfectStep);

            int bestDiff = Math.Abs(_valueStepPossibilities[0] * multiplier - perfectStep);
            finalValueStep = _valueStepPossibilities[0] * multiplier;

            int curDiff;
            foreach (int step in _valueStepPossibilities)
            {
                curDiff = Math.Abs(step * multiplier - perfectStep);
                if (curDiff < bestDiff)
                {
                    finalValueStep = step * multiplier;
                    bestDiff = curDiff;
                }
            }

            return finalValueStep;
        }

        /// <summary>
        /// Multiplies by ten until perfectStep / multiplier is at most 10: 21 gives 10, 150 gives
        /// 100, and 10 itself stays 1.
        /// </summary>
        private int ComputeMultiplier(int perfectStep)
        {
            int multiplier = 1;
            float tempPerfectStep = (float)perfectStep / (float)multiplier;

            while (tempPerfectStep < 0 || tempPerfectStep > 10)
            {
                multiplier = multiplier * 10;
                tempPerfectStep = (float)perfectStep / (float)multiplier;
            }
            return multiplier;
        }

        private DateTime FindSunday(DateTime date)
        {
            while (date.DayOfWeek != DayOfWeek.Sunday) date = date.AddDays(1);
            return date;
        }

        private DateTime FindMonday(DateTime date)
        {
            while (date.DayOfWeek != DayOfWeek.Monday) date = date.AddDays(-1);
            return date;
        }

        /// <summary>
        /// Each step paints over the earlier ones, so the grid lies beneath the series and the
        /// title and legend lie on top.
        /// </summary>
        private void Draw(Graphics g) 
        {
            g.Clear(Color.White);

            g.SmoothingMode = SmoothingMode.HighQuality;

            DrawGrid(g);
            DrawLine(g);
            DrawTitle(g);
            DrawLegend(g);
        }

        private void DrawLegend(Graphics g) 
        {
            int padding = 2;
            // Row height is the measured legend-font text height plus padding, and the background
            // spans every row plus one more padding.
            int legendHeight = (int)(g.MeasureString("test", _legendFont).Height + padding);
            int totalHeight = legendHeight * _lines.Count + padding;
            int totalWidth = _legendWidth;
            // The legend starts 15 pixels right of the plot's right edge, which is at Width -
            // _legendWidth - 10 - _margin.
            int xSquarePosition = (this.Width - _legendWidth - (int)_margin) + 5;

            // Default smoothing is used for the rectangles and text, and HighQuality is restored
            // at the end for the drawing that follows.
            g.SmoothingMode = SmoothingMode.Default;
            //background
            g.FillRectangle(_legendBrush, xSquarePosition, _margin, totalWidth, totalHeight);

            int curLine = 0;
            int xSquarePositionText = 0;
            int ySquarePosition = 0;
            Brush lineBrush;
            foreach (ChartLine line in _lines) 
            {
                xSquarePositionText = xSquarePosition + padding;
                ySquarePosition = curLine * legendHeight + padding + (int)_margin;
                lineBrush = new SolidBrush(line.Color);
                //Draw color square
                g.FillRectangle(lineBrush, xSquarePositionText, ySquarePosition, _legendColorWidth, legendHeight - padding);
                //Draw Text
                g.DrawString(line.Description, _legendFont, lineBrush, xSquarePositionText + _legendColorWidth + padding, ySquarePosition);
                curLine++;
            }

            g.SmoothingMode = SmoothingMode.HighQuality;
        }

        private void DrawGrid(Graphics g)
        {
            DrawValuesGrid(g);
            DrawDatesGrid(g);
            DrawMainLines(g);
        }

        private void DrawTitle(Graphics g)
        {
            SizeF sizeTitle = g.MeasureString(_title, _titleFont);
            // The title is centered over the width left of the legend strip, 2 pixels from the
            // top.
            g.DrawString(_title, _titleFont, Brushes.DarkRed, (this.Width - _legendWidth - 10) / 2 - sizeTitle.Width / 2, 2);
        }

        private void DrawMainLines(Graphics g) 
        {
            // The x axis runs along the bottom margin to the plot's right edge, and the y axis
            // runs up the left margin.
            g.DrawLine(Pens.Black, _margin, this.Height - _margin, this.Width - _legendWidth - 10 - _margin, this.Height - _margin);
            g.DrawLine(Pens.Black, _margin, this.Height - _margin, _margin, _margin);
        }

        private void DrawDatesGrid(Graphics g)
        {
            //Longer lenght
            int xLenght = this.Width - _legendWidth - 10 - (int)_margin * 2;
            
            TimeSpan days = _maxDrawDate.Subtract(_minDrawDate);

            //convert to weeks
            int datesSteps = days.Days / 7;

            // ComputeDatesAndValuesMinMax aligns both bounds to Mondays, so the day count must
            // divide into whole weeks.
            if (days.Days % 7 != 0)
            {
                throw new Exception("Check min and max draw date compution");
            }

            float xStepSize = (float)xLenght / (float)datesSteps;

            // The inclusive bound draws datesSteps + 1 ticks, so both Mondays at the ends get a
            // label centered on their tick.
            for (int i = 0; i <= datesSteps; i++)
            {

                DateTime pointDate = _minDrawDate.AddDays(i * 7);
                float xPoint = i * xStepSize + _margin;
                string date = pointDate.ToShortDateString();
                SizeF sizeStr = g.MeasureString(date, _headerFont);
                g.DrawString(date, _headerFont, Brushes.Black, xPoint - sizeStr.Width / 2, this.Height - _margin + 3);
                g.DrawLine(Pens.Black, xPoint, this.Height - _margin - _dateLineSize / 2, xPoint, this.Height - _margin + _dateLineSize / 2);
            }
        }

        private void DrawValuesGrid(Graphics g)
        {
            //Longer lenght
            int yLenght = this.Height - (int)_margin * 2;
            // Both bounds are multiples of the step, so the division is exact and gives at least
            // one interval: 0 to 440 with step 20 gives 22.
            int graphRange = _maxDrawValue - _minDrawValue;

            int valuesSteps = graphRange / _valueStep;
            float yStepSize = (float)yLenght / (float)valuesSteps;

            for (int i = 0; i <= valuesSteps; i++)
            {
                int pointValue = _minDrawValue + i * _valueStep;
                float yPoint = i * yStepSize + _margin;
                // Screen y grows downward, so the offset from the bottom is flipped.
                yPoint = this.Height - yPoint;
                g.SmoothingMode = SmoothingMode.Default;
                string valueString = pointValue.ToString();
                SizeF sizeStr = g.MeasureString(valueString, _headerFont);
                // The label ends at the left margin and is centered vertically on its grid line.
                g.DrawString(valueString, _headerFont, Brushes.Black, _margin - sizeStr.Width, yPoint - sizeStr.Height / 2);
                g.DrawLine(_gridPen, _margin, yPoint, this.Width - _legendWidth - 10 - _margin, yPoint);
                g.SmoothingMode = SmoothingMode.HighQuality;
            }
        }

        /// <summary>
        /// Points are joined in list order, not sorted by date. A line with one point gets only a
        /// dot, and its dots are drawn before its path, so the path strokes over them.
        /// </summary>
        private void DrawLine(Graphics g) 
        {
            foreach (ChartLine line in _lines)
            {
                GraphicsPath gPath = new GraphicsPath();

                PointF? prevPoint = null;
                PointF? nextPoint = null;

                foreach (ChartPoint point in line.Points) 
                {

                    PointF chartPoint = ComputePoint(point);
                    if (prevPoint == null)
                    {
                        prevPoint = chartPoint;
                    }
                    else
                    {
                        nextPoint = chartPoint;
                    }

                    DrawPoint(g, chartPoint);

                    // After the first point only prevPoint is set; each later point adds a segment
                    // from prevPoint and then becomes prevPoint.
                    if (prevPoint != null && nextPoint != null)
                    {
                        gPath.AddLine(prevPoint.Value, nextPoint.Value);
                        prevPoint = nextPoint;
                        nextPoint = null;
                    }
                }

                Pen pen = new Pen(new SolidBrush(line.Color), 1);
                g.DrawPath(pen, gPath);
            }
        }

        private void DrawPoint(Graphics g, PointF point) 
        {
            // The dot is centered on the point with diameter _pointSize and is red whatever the
            // line's color.
            g.FillEllipse(Brushes.Red, point.X - _pointSize / 2, point.Y - _pointSize / 2, _pointSize, _pointSize);
        }

        /// <summary>
        /// Maps linearly into the plot area. With height 480, yLenght is 430, so value 30 on a 0 to
        /// 40 axis gives 322.5, plus 25 is 347.5, flipped to y 132.5; x maps the date's ticks the
        /// same way across the width left of the legend.
        /// </summary>
        private PointF ComputePoint(ChartPoint chartPoint) 
        {

            int valueRange = _maxDrawValue - _minDrawValue;
            int yLenght = this.Height - (int)_margin * 2;

            float yPoint = yLenght * ((float)chartPoint.Value - (float)_minDrawValue) / valueRange ;

            yPoint += _margin;
            yPoint = this.Height - yPoint;

            long dateRange = _maxDrawDate.Ticks - _minDrawDate.Ticks;
            int xLenght = this.Width - _legendWidth - 10 - (int)_margin * 2;
            float xPoint = xLenght * ((float)chartPoint.Date.Ticks - (float)_minDrawDate.Ticks) / dateRange;
            xPoint += _margin;

            return new PointF(xPoint, yPoint);
        }
    }
}

/*
 * Pairs a date with an integer value; TemporalChart places the point horizontally by the date's
 * ticks and vertically by the value.
 */
using System;

namespace IxroRo.Controls
{
    public class ChartPoint
    {
        private DateTime _date;
        private int _value;

        public ChartPoint(DateTime date, int value)
        {
            _date = date;
            _value = value;
        }


        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}

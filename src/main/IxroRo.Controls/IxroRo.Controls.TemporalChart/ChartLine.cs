/*
 * Holds one chart series: a legend description, a drawing color and a list of dated points, which
 * TemporalChart plots and lists in its legend.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace IxroRo.Controls
{
    public class ChartLine
    {
        private string _description;
        private Color _color;
        private List<ChartPoint> _points;

        public ChartLine()
        {
            // The seed mixes this instance's hash code with the tick count, so lines created
            // within the same tick are likely to get different colors; Next(255) gives each
            // channel a value from 0 to 254.
            Random colorRandom = new Random(this.GetHashCode() + Environment.TickCount);
            _points = new List<ChartPoint>();
            _color = Color.FromArgb(colorRandom.Next(255), colorRandom.Next(255), colorRandom.Next(255));
            _description = "Alex Example";
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets the color and the empty point list before
        /// the description is replaced.
        /// </summary>
        public ChartLine(String description) 
            : this() 
        {
            _description = description;
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public List<ChartPoint> Points
        {
            get { return _points; }
            set { _points = value;  }
        }

    }
}

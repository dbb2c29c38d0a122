/*
 * Builds two sample lines of dated values, adds them to a titled chart that fills a 640x480 form,
 * and runs that form as the application's main window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxroRo.Controls.Example
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Points are added in ascending date order, and the two lines sample different dates.
            ChartLine visits = new ChartLine("Visits");
            visits.Color = Color.Blue;
            visits.Points.Add(new ChartPoint(new DateTime(2026, 11, 2), 120));
            visits.Points.Add(new ChartPoint(new DateTime(2026, 11, 6), 180));
            visits.Points.Add(new ChartPoint(new DateTime(2026, 11, 12), 150));
            visits.Points.Add(new ChartPoint(new DateTime(2026, 11, 20), 240));
            visits.Points.Add(new ChartPoint(new DateTime(2026, 11, 27), 210));

            ChartLine orders = new ChartLine("Orders");
            orders.Color = Color.Green;
            orders.Points.Add(new ChartPoint(new DateTime(2026, 11, 3), 40));
            orders.Points.Add(new ChartPoint(new DateTime(2026, 11, 10), 65));
            orders.Points.Add(new ChartPoint(new DateTime(2026, 11, 17), 55));
            orders.Points.Add(new ChartPoint(new DateTime(2026, 11, 24), 90));

            TemporalChart chart = new TemporalChart();
            chart.Title = "Visits and orders";
            chart.Lines.Add(visits);
            chart.Lines.Add(orders);
            // Fill docking makes the chart follow the form's client area as the form is resized.
            chart.Dock = DockStyle.Fill;

            Form form = new Form();
            form.Text = "TemporalChart example";
            form.ClientSize = new Size(640, 480);
            form.Controls.Add(chart);
            Application.Run(form);
        }
    }
}

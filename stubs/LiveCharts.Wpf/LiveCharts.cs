// Stand-in for the LiveCharts and LiveCharts.Wpf chart libraries, which the package registry
// here does not serve. It holds only the members Brew Logic calls: it keeps the series, values
// and axes it is given and draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts
{
    /// <summary>
    /// The line series shown by a chart
    /// </summary>
    public class SeriesCollection : List<LiveCharts.Wpf.LineSeries>
    {
    }

    /// <summary>
    /// The points of one series
    /// </summary>
    public class ChartValues<T> : List<T>
    {
    }
}

namespace LiveCharts.Wpf
{
    public class LineSeries
    {
        public IList Values { get; set; }
    }

    public class Axis
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    /// <summary>
    /// A chart control that keeps its series and axes but draws nothing
    /// </summary>
    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(SeriesCollection), typeof(CartesianChart));

        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public List<Axis> AxisY { get; } = new List<Axis>();
    }
}

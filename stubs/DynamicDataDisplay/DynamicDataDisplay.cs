// Stand-in for the DynamicDataDisplay charting library, which no package registry serves. It holds
// only what Multi_Mode uses: a plotter panel that draws each data source's points as a plain line,
// with no axes, legend, zoom or scaling.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The plot area. Its Children are the line graphs; points are drawn at their own coordinates.
    /// </summary>
    public class ChartPlotter : Canvas
    {
        public ChartPlotter()
        {
            ClipToBounds = true;
        }

        /// <summary>
        /// Adds a graph that draws the points already in the source and every point appended later.
        /// </summary>
        public LineGraph AddLineGraph(ObservableDataSource<Point> source, Color color, double thickness, string description)
        {
            LineGraph graph = new LineGraph();
            graph.Stroke = new SolidColorBrush(color);
            graph.StrokeThickness = thickness;
            foreach (Point point in source.Points)
            {
                graph.Draw(point);
            }
            source.Appended += graph.Draw;
            Children.Add(graph);
            return graph;
        }
    }

    /// <summary>
    /// One trace: a polyline through the points it has been given.
    /// </summary>
    public class LineGraph : Shape
    {
        private readonly PathFigure Figure = new PathFigure();
        private readonly PolyLineSegment Segment = new PolyLineSegment();
        private readonly PathGeometry Line = new PathGeometry();

        public LineGraph()
        {
            Figure.Segments.Add(Segment);
            Line.Figures.Add(Figure);
        }

        protected override Geometry DefiningGeometry
        {
            get { return Line; }
        }

        internal void Draw(Point point)
        {
            if (Segment.Points.Count == 0)
            {
                Figure.StartPoint = point;
            }
            Segment.Points.Add(point);
        }

        /// <summary>
        /// Takes the graph off the plotter that holds it, if any.
        /// </summary>
        public void Remove()
        {
            Panel plotter = Parent as Panel;
            if (plotter != null)
            {
                plotter.Children.Remove(this);
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// A growing list of points. Appends run on the given dispatcher and reach every graph drawn
    /// from the source.
    /// </summary>
    public class ObservableDataSource<T>
    {
        internal readonly List<T> Points = new List<T>();
        internal event Action<T> Appended;

        public void AppendAsync(Dispatcher dispatcher, T point)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                Points.Add(point);
                if (Appended != null)
                {
                    Appended(point);
                }
            }));
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// Multi_Mode imports this namespace and uses nothing from it; this type only makes it exist.
    /// </summary>
    public static class Namespace_Placeholder
    {
    }
}

/*
 * Builds a one-page point layout and turns it into grid form. It rotates the grid about the cell
 * (1,1) by an angle read from the command line, or 90 degrees if none is given. It prints the
 * rotated points row by row, their bounding rectangle and the run-line table as space-separated
 * hex bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using VelreTia;

namespace Example
{
    /// <summary>
    /// Rotates a small cabinet layout about its centre and prints the rotated points, their
    /// bounding rectangle and the scanner's run-line table.
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            // The invariant culture makes a decimal point parse the same on every machine locale;
            // a non-numeric argument throws FormatException and ends the program.
            double angle = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 90;

            // One page of three rows; (-1,-1) marks the empty cell.
            var layout = new Dictionary<int, Dictionary<int, List<Point>>>
            {
                {
                    0, new Dictionary<int, List<Point>>
                    {
                        { 0, new List<Point> { new Point(0, 0), new Point(1, 0), new Point(2, 0) } },
                        { 1, new List<Point> { new Point(0, 1), new Point(1, 1), new Point(-1, -1) } },
                        { 2, new List<Point> { new Point(0, 2), new Point(1, 2), new Point(2, 2) } }
                    }
                }
            };

            List<Vector<double>[,]> grids = ConcreteOperate.CoordinateConstructTransform(layout);
            Vector<double> origin = Vector<double>.Build.DenseOfArray(new double[] { 0, 0 });
            Vector<double> centre = Vector<double>.Build.DenseOfArray(new double[] { 1, 1 });
            // The false flag treats the grid as relative, so origin is the location and centre the
            // pivot. The tests expect Item2 to hold the coordinates rounded half away from zero,
            // so every printed point and the table are built from whole numbers.
            List<Vector<double>[,]> rotated = ConcreteOperate.CoordinateRotate(grids, false, origin, centre, angle).Item2;

            Console.WriteLine($"rotated by {angle} degrees:");
            // true rounds each coordinate back to a Point rather than truncating it; [0] selects
            // the layout's only page.
            foreach (var row in ConcreteOperate.CoordinateConstructTransform(rotated, true)[0])
            {
                Console.WriteLine($"row {row.Key}: " + string.Join(" ", row.Value.Select(p => $"({p.X},{p.Y})")));
            }

            var rectangle = ConcreteOperate.GetAreaOutterRectangleInfo(rotated[0]);
            Console.WriteLine($"rectangle: ({rectangle.Item1[0]},{rectangle.Item1[1]}) to ({rectangle.Item2[0]},{rectangle.Item2[1]})");
            // BitConverter.ToString joins the bytes with dashes, and replacing them gives one
            // space between bytes.
            Console.WriteLine("run-line table: " + BitConverter.ToString(ConcreteOperate.CalcScannerRunLineTable(rotated)).Replace('-', ' '));
        }
    }
}

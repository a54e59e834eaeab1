/*
 * Checks rotation, mirroring, relative and absolute shifting, run-line table packing, bounding
 * rectangles, layout conversion and null or failing input against values worked out by hand. The
 * delegate arrays let one loop index c choose the implementation, 0 for ConcreteOperate and 1 for
 * ConcreteOperate_old. The helpers P, Row and AssertGrid build one-row grids of two-component
 * vectors and compare them within 1e-9. A cell of (-1,-1) is the empty marker in every test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Vec = MathNet.Numerics.LinearAlgebra.Vector<double>;
using Grid = MathNet.Numerics.LinearAlgebra.Vector<double>[,];

namespace VelreTia.Tests
{
    /// <summary>
    /// Each job runs through ConcreteOperate and ConcreteOperate_old on the same input, checked
    /// against values worked out by hand.
    /// </summary>
    public class ConcreteOperateTests
    {
        /// <summary>
        /// Each method group binds to the overload that matches the delegate's signature, so the
        /// same name yields the one-grid and list versions.
        /// </summary>
        private static readonly Func<Grid, bool, Vec, Vec, double, Tuple<Grid, Grid>>[] RotateOne = { ConcreteOperate.CoordinateRotate, ConcreteOperate_old.CoordinateRotate };
        private static readonly Func<List<Grid>, bool, Vec, Vec, double, Tuple<List<Grid>, List<Grid>>>[] RotateList = { ConcreteOperate.CoordinateRotate, ConcreteOperate_old.CoordinateRotate };
        private static readonly Func<Grid, bool, Vec, Vec, double, Tuple<Grid, Grid>>[] MirrorOne = { ConcreteOperate.CoordinateMirror, ConcreteOperate_old.CoordinateMirror };
        private static readonly Func<List<Grid>, bool, Vec, Vec, double, Tuple<List<Grid>, List<Grid>>>[] MirrorList = { ConcreteOperate.CoordinateMirror, ConcreteOperate_old.CoordinateMirror };

        /// <summary>
        /// One instance is shared by every grid built in this class.
        /// </summary>
        private static readonly Vec Empty = P(-1, -1);

        private static Vec P(double x, double y)
        {
            return Vec.Build.DenseOfArray(new[] { x, y });
        }

        /// <summary>
        /// Builds a 1 by n grid, so the row index is always 0 and the cells fill the columns in the
        /// order given.
        /// </summary>
        private static Grid Row(params Vec[] cells)
        {
            Grid grid = new Vec[1, cells.Length];
            for (int j = 0; j < cells.Length; j++)
            {
                grid[0, j] = cells[j];
            }
            return grid;
        }

        /// <summary>
        /// Only components 0 and 1 of each cell are compared, after checking that both grids have
        /// the same shape.
        /// </summary>
        private static void AssertGrid(Grid expected, Grid actual)
        {
            Assert.Equal(expected.GetLength(0), actual.GetLength(0));
            Assert.Equal(expected.GetLength(1), actual.GetLength(1));
            for (int i = 0; i < expected.GetLength(0); i++)
            {
                for (int j = 0; j < expected.GetLength(1); j++)
                {
                    Assert.Equal(expected[i, j][0], actual[i, j][0], 1e-9);
                    Assert.Equal(expected[i, j][1], actual[i, j][1], 1e-9);
                }
            }
        }

        [Fact]
        public void RotateKeepsFractionsInItem1AndRoundsHalvesAwayFromZeroInItem2()
        {
            // Relative (2,0) and (1,3) about (0,0.5) by 90 degrees: (x,y) -> (-y,x) about the
            // reference; by -90 degrees about (0,0), (x,y) -> (y,-x). The absolute grid becomes
            // the relative one by subtracting the location.
            Grid relative = Row(P(2, 0), Empty, P(1, 3));
            Grid absolute = Row(P(12, 20), Empty, P(11, 23));
            Vec location = P(10, 20);
            Vec reference = P(0, 0.5);
            // (2,0) minus (0,0.5) is (2,-0.5), which becomes (0.5,2) and then (0.5,2.5) after
            // adding back. (1,3) becomes (1,2.5), then (-2.5,1), then (-2.5,1.5).
            Grid unrounded = Row(P(0.5, 2.5), Empty, P(-2.5, 1.5));
            // Halves round away from zero: 0.5 to 1, 2.5 to 3, -2.5 to -3 and 1.5 to 2.
            Grid rounded = Row(P(1, 3), Empty, P(-3, 2));
            for (int c = 0; c < 2; c++)
            {
                // Absolute input with true must give the same results as relative input with
                // false, so both items stay relative to the location.
                foreach (var result in new[] { RotateOne[c](relative, false, location, reference, 90), RotateOne[c](absolute, true, location, reference, 90) })
                {
                    AssertGrid(unrounded, result.Item1);
                    AssertGrid(rounded, result.Item2);
                }

                var one = RotateOne[c](absolute, true, location, P(0, 0), -90);
                var list = RotateList[c](new List<Grid> { absolute }, true, location, P(0, 0), -90);
                // (2,0) becomes (0,-2) and (1,3) becomes (3,-1); both are whole, so Item1 and
                // Item2 are expected to match.
                Grid back = Row(P(0, -2), Empty, P(3, -1));
                // Repacks the list result as a tuple so that one loop checks both overloads.
                foreach (var result in new[] { one, Tuple.Create(list.Item1[0], list.Item2[0]) })
                {
                    AssertGrid(back, result.Item1);
                    AssertGrid(back, result.Item2);
                }
            }
        }

        [Fact]
        public void MirrorUsesTheAbsoluteAngleForOneGridAndForAList()
        {
            // (3,5) about (1,2): at 0 degrees (x,y) -> (x,-y), and at 45 or -45 (x,y) -> (-y,-x),
            // each about the reference.
            Grid grid = Row(P(3, 5), Empty);
            Vec reference = P(1, 2);
            for (int c = 0; c < 2; c++)
            {
                // (3,5) minus (1,2) is (2,3), which mirrors at 0 degrees to (2,-3) and gives
                // (3,-1) after adding back.
                AssertGrid(Row(P(3, -1), Empty), MirrorOne[c](grid, false, P(0, 0), reference, 0).Item2);
                // (5,9) minus the location (2,4) is (3,5), the same point as before. At -45
                // degrees, (2,3) becomes (-3,-2), which gives (-2,0) after adding back. This is
                // what 45 degrees gives, so the sign of the angle is expected not to matter.
                var one = MirrorOne[c](Row(P(5, 9), Empty), true, P(2, 4), reference, -45);
                AssertGrid(Row(P(-2, 0), Empty), one.Item1);
                AssertGrid(Row(P(-2, 0), Empty), one.Item2);
                var list = MirrorList[c](new List<Grid> { grid }, false, P(0, 0), reference, -45);
                AssertGrid(Row(P(-2, 0), Empty), list.Item1[0]);
                AssertGrid(Row(P(-2, 0), Empty), list.Item2[0]);
            }
        }

        [Fact]
        public void RelativeSubtractsTheLocationAndAbsoluteAddsItExceptForEmptyCells()
        {
            Grid grid = Row(P(12, 7), Empty, P(-1, 5));
            Vec location = P(10, 5);
            // (-1,5) is shifted to (-11,0), so a cell is left unchanged only when both of its
            // components are -1.
            AssertGrid(Row(P(2, 2), Empty, P(-11, 0)), ConcreteOperate.GetRelativeCoordinate(grid, location));
            AssertGrid(Row(P(2, 2), Empty, P(-11, 0)), ConcreteOperate_old.GetRelativeCoordinate(grid, location));
            AssertGrid(Row(P(22, 12), Empty, P(9, 10)), ConcreteOperate.GetAbsoluteCoordinate(grid, location));
            AssertGrid(Row(P(22, 12), Empty, P(9, 10)), ConcreteOperate_old.GetAbsoluteCoordinate(grid, location));
        }

        /// <summary>
        /// Each index is y times the stride plus x: (1,1) gives 3, (0,2) gives 4 and (3,0) gives 3.
        /// Four-byte entries mark an empty cell with FF FF FF 50.
        /// </summary>
        [Fact]
        public void RunLineTablePacksRowMajorIndicesLittleEndianAndMarksEmptyCells()
        {
            // Cells in order row, column, grid: (1,1) (0,2) (-1,-1) (3,0).
            var grids = new List<Grid> { Row(P(1, 1), Empty), Row(P(0, 2), P(3, 0)) };
            // Row stride = the grid's width, 2.
            Assert.Equal(new byte[] { 3, 0, 0, 0, 4, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0x50, 3, 0, 0, 0 }, ConcreteOperate.CalcScannerRunLineTable(grids));
            // With false, each entry takes two bytes, and an empty cell is FF FF.
            Assert.Equal(new byte[] { 3, 0, 4, 0, 0xFF, 0xFF, 3, 0 }, ConcreteOperate.CalcScannerRunLineTable(grids, false));
            // Row stride 300: 301 = 0x012D and 600 = 0x0258.
            byte[] wide = { 0x2D, 1, 0, 0, 0x58, 2, 0, 0, 0xFF, 0xFF, 0xFF, 0x50, 3, 0, 0, 0 };
            // 1 times 300 plus 1 gives 301, and 2 times 300 plus 0 gives 600, so the stride
            // multiplies y.
            Assert.Equal(wide, ConcreteOperate.CalcScannerRunLineTable(grids, 300));
            Assert.Equal(wide, ConcreteOperate_old.CalcScannerRunLineTable(grids, 300));
            Assert.Equal(new byte[] { 0x2D, 1, 0x58, 2, 0xFF, 0xFF, 3, 0 }, ConcreteOperate.CalcScannerRunLineTable(grids, 300, false));
            Assert.Equal(new byte[] { 0x2D, 1, 0x58, 2, 0xFF, 0xFF, 3, 0 }, ConcreteOperate_old.CalcScannerRunLineTable(grids, 300, false));
        }

        [Fact]
        public void OutterRectangleSkipsCellsHoldingMinusOne()
        {
            // (-1,9) and (5,-1) are skipped because one of their components is -1, which leaves
            // (3,4) and (1,6): the minimum is (1,4) and the maximum (3,6).
            Grid grid = new Vec[,] { { P(3, 4), P(-1, 9) }, { P(1, 6), P(5, -1) } };
            Grid empty = Row(Empty, P(-1, 7));
            foreach (var rectangle in new[] { ConcreteOperate.GetAreaOutterRectangleInfo(grid), ConcreteOperate_old.GetAreaOutterRectangleInfo(grid) })
            {
                Assert.Equal(new double[] { 1, 4 }, rectangle.Item1.ToArray());
                Assert.Equal(new double[] { 3, 6 }, rectangle.Item2.ToArray());
            }
            // When every cell is skipped, the minimum stays at MaxValue and the maximum at
            // MinValue, so Item1 lies above Item2 and a caller has to check for that case.
            foreach (var rectangle in new[] { ConcreteOperate.GetAreaOutterRectangleInfo(empty), ConcreteOperate_old.GetAreaOutterRectangleInfo(empty) })
            {
                Assert.Equal(new[] { double.MaxValue, double.MaxValue }, rectangle.Item1.ToArray());
                Assert.Equal(new[] { double.MinValue, double.MinValue }, rectangle.Item2.ToArray());
            }
        }

        [Fact]
        public void PointLayoutsTurnIntoGridsAndBackTruncatingOrRounding()
        {
            var layout = new Dictionary<int, Dictionary<int, List<Point>>>
            {
                { 0, new Dictionary<int, List<Point>> { { 0, new List<Point> { new Point(0, 0), new Point(1, 0) } }, { 1, new List<Point> { new Point(-1, -1), new Point(1, 1) } } } }
            };
            var fractions = new List<Grid> { Row(P(2.7, -2.5), P(-2.7, 2.5)) };
            foreach (var grids in new[] { ConcreteOperate.CoordinateConstructTransform(layout), ConcreteOperate_old.CoordinateConstructTransform(layout) })
            {
                // The single page yields one grid, with the dictionary key as the row and the list
                // position as the column; the (-1,-1) point is kept as the empty marker.
                AssertGrid(new Vec[,] { { P(0, 0), P(1, 0) }, { Empty, P(1, 1) } }, Assert.Single(grids));
            }
            // All coordinates are whole, so truncation and rounding give the same points and the
            // two implementations can take different flags.
            foreach (var points in new[] { ConcreteOperate.CoordinateConstructTransform(ConcreteOperate.CoordinateConstructTransform(layout), false), ConcreteOperate_old.CoordinateConstructTransform(ConcreteOperate_old.CoordinateConstructTransform(layout), true) })
            {
                Assert.Equal(layout[0][0], points[0][0]);
                Assert.Equal(layout[0][1], points[0][1]);
            }
            // false truncates toward zero, turning 2.7 into 2 and -2.5 into -2.
            Assert.Equal(new[] { new Point(2, -2), new Point(-2, 2) }, ConcreteOperate.CoordinateConstructTransform(fractions, false)[0][0]);
            Assert.Equal(new[] { new Point(2, -2), new Point(-2, 2) }, ConcreteOperate_old.CoordinateConstructTransform(fractions, false)[0][0]);
            // true rounds half away from zero, turning 2.7 into 3 and -2.5 into -3.
            Assert.Equal(new[] { new Point(3, -3), new Point(-3, 3) }, ConcreteOperate.CoordinateConstructTransform(fractions, true)[0][0]);
            Assert.Equal(new[] { new Point(3, -3), new Point(-3, 3) }, ConcreteOperate_old.CoordinateConstructTransform(fractions, true)[0][0]);
        }

        [Fact]
        public void NullOrEmptyInputGivesNullAndTransformErrorsReachTheLog()
        {
            // A 3-element cell cannot be shifted by a 2-element reference, so the transform throws.
            Grid bad = Row(Vec.Build.Dense(3));
            Vec origin = P(0, 0);
            // Log.LogException writes to Console.Error, so the error stream is redirected into
            // log; the finally block restores it even when an assertion fails.
            TextWriter saved = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                for (int c = 0; c < 2; c++)
                {
                    Assert.Null(RotateOne[c](null, false, origin, origin, 90));
                    Assert.Null(RotateList[c](null, false, origin, origin, 90));
                    Assert.Null(RotateList[c](new List<Grid>(), false, origin, origin, 90));
                    Assert.Null(MirrorOne[c](null, false, origin, origin, 90));
                    Assert.Null(MirrorList[c](null, false, origin, origin, 90));
                    Assert.Null(MirrorList[c](new List<Grid>(), false, origin, origin, 90));
                    Assert.Null(RotateOne[c](bad, false, origin, origin, 90));
                    Assert.Null(RotateList[c](new List<Grid> { bad }, false, origin, origin, 90));
                    Assert.Null(MirrorOne[c](bad, false, origin, origin, 90));
                    Assert.Null(MirrorList[c](new List<Grid> { bad }, false, origin, origin, 90));
                }
            }
            finally
            {
                Console.SetError(saved);
            }
            // Four bad-grid calls for each of the two implementations give eight entries, so null
            // and empty input must return null without writing any exception.
            Assert.Equal(8, Regex.Matches(log.ToString(), "System.ArgumentException:").Count);
        }
    }
}

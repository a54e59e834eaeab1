/*
 * Rotates, mirrors and re-encodes grids of 2D points held as Vector<double>[,] arrays, where a
 * cell equal to (-1, -1) marks an empty position that every transform copies through unchanged.
 * The rotate and mirror entry points first make absolute grids relative to a position by
 * subtracting it. They then transform each point about a reference point and return a pair of
 * grids: the exact double results first and the same results rounded to whole numbers second. The
 * list overloads repeat this for each grid in order. Further static helpers flatten grids into
 * little-endian run-line byte tables, find a grid's bounding rectangle, and convert between Point
 * dictionaries and vector grids; no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using Lx.CSharp.Common.Log;
using System.Drawing;
using System.Runtime.InteropServices;

namespace VelreTia
{
    /// <summary>
    /// 双机位双面无竖缝冰屏
    /// </summary>
    public class ConcreteOperate
    {
        /// <summary>
        /// 角度到弧度的转换
        /// </summary>
        /// <param name="degree">角度</param>
        /// <returns></returns>
        public static double DegreeToRadian(double degree)
        {
            // Linear scale from degrees to radians, e.g. 90 gives π/2 and -90 gives -π/2; the sign
            // is kept so callers can read the direction from it afterwards.
            return (degree / 180) * Math.PI;
        }

        /// <summary>
        /// 二维数组坐标系的旋转
        /// </summary>
        /// <param name="inputCoordinate">转换前的坐标数据</param>
        /// <param name="isInputCoordinateAbsolute">前面输入的转换前的坐标数据是否是绝对坐标系下的坐标</param>
        /// <param name="locationCoordinate">机位的绝对位置坐标</param>
        /// <param name="rotateReferenceCoordinate">旋转的中心点的绝对坐标</param>
        /// <param name="rotateTheta">旋转角度</param>
        /// <returns>
        /// 第一项：转换后的坐标数据（矩阵形式）
        /// 第二项：转换后的坐标数据（格子形式）
        /// </returns>
        public static Tuple<Vector<double>[,],Vector<double>[,]> CoordinateRotate(Vector<double>[,] inputCoordinate, bool isInputCoordinateAbsolute,Vector<double> locationCoordinate, Vector<double> rotateReferenceCoordinate, double rotateTheta)
        {
            // A null grid returns null rather than throwing, so callers must check the tuple
            // before using either item.
            if (inputCoordinate == null)
            {
                return null;
            }

            // From here on rotateTheta holds radians; the degree value is not kept.
            rotateTheta = DegreeToRadian(rotateTheta);
            Vector<double>[,] tmpInputData = null;

            // Absolute input is first turned into relative input. GetRelativeCoordinate subtracts
            // the position vector from each point, and cells marked (-1, -1) pass through unchanged.
            tmpInputData = isInputCoordinateAbsolute ? GetRelativeCoordinate(inputCoordinate, locationCoordinate) : inputCoordinate;


            // Both grids come from the same relative input, so cell [i, j] of the exact grid and
            // of the rounded grid describe the same point.
            try
            {
                Vector<double>[,] rotateOutputCoordinate1 = GetRotateCoordinateForMatrix2(tmpInputData, rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0);
                // The angle is passed as its absolute value and the direction flag is true only
                // for negative angles, so the sign of the angle picks the matrix form used in
                // GetRotateCoordinate and -90 turns the other way from 90.
                Vector<double>[,] rotateOutputCoordinate = GetRotateCoordinateForMatrix(tmpInputData, rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0);
                // Item1 holds the unrounded points and Item2 the points rounded half away from
                // zero; any exception raised inside the rotation is logged and turns the whole
                // result into null.
                return new Tuple<Vector<double>[,], Vector<double>[,]>(rotateOutputCoordinate1, rotateOutputCoordinate);
            }
            catch (Exception e)
            {
                Log.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// 二维数组坐标系的旋转
        /// </summary>
        /// <param name="inputCoordinate">转换前的坐标数据</param>
        /// <param name="isInputCoordinateAbsolute">前面输入的转换前的坐标数据是否是绝对坐标系下的坐标</param>
        /// <param name="locationCoordinate">机位的绝对位置坐标</param>
        /// <param name="rotateReferenceCoordinate">旋转的中心点的绝对坐标</param>
        /// <param name="rotateTheta">旋转角度</param>
        /// <returns>
        /// 第一项：转换后的坐标数据（矩阵形式）
        /// 第二项：转换后的坐标数据（格子形式）
        /// </returns>
        public static Tuple<List<Vector<double>[,]>, List<Vector<double>[,]>> CoordinateRotate(List<Vector<double>[,]> inputCoordinate, bool isInputCoordinateAbsolute, Vector<double> locationCoordinate, Vector<double> rotateReferenceCoordinate, double rotateTheta)
        {
            // An empty list is treated like null and returns null instead of an empty pair of
            // lists.
            if (inputCoordinate == null || inputCoordinate.Count == 0)
            {
                return null;
            }

            rotateTheta = DegreeToRadian(rotateTheta);
            List<Vector<double>[,]> tmpInputData = null;

            // A new list is built only for absolute input, so the caller's list and grids are not
            // replaced; for relative input the caller's list is read directly.
            if (isInputCoordinateAbsolute)
            {
                tmpInputData = new List<Vector<double>[,]>();
                for (int i = 0; i < inputCoordinate.Count; i++)
                {
                    Vector<double>[,] data = GetRelativeCoordinate(inputCoordinate[i], locationCoordinate);
                    tmpInputData.Add(data);
                }
            }
            else 
            {
                tmpInputData = inputCoordinate;
            }

            try
            {
                List<Vector<double>[,]> coordinateFormMatrix = new List<Vector<double>[,]>();
                List<Vector<double>[,]> validRotateCoordinate = new List<Vector<double>[,]>();
                // Output lists keep the input order, so index i in both result lists comes from
                // input grid i; Item1 is the exact list and Item2 the rounded list, the same order
                // as the single-grid overload.
                for (int i = 0; i < tmpInputData.Count; i++)
                {
                    validRotateCoordinate.Add(GetRotateCoordinateForMatrix(tmpInputData[i], rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0));
                    coordinateFormMatrix.Add(GetRotateCoordinateForMatrix2(tmpInputData[i], rotateReferenceCoordinate,  Math.Abs(rotateTheta), rotateTheta < 0));
                }

                return new Tuple<List<Vector<double>[,]>, List<Vector<double>[,]>>(coordinateFormMatrix, validRotateCoordinate);
            }
            catch (Exception e)
            {
                Log.LogException(e);
                return null;
            }
        }
     
        /// <summary>
        /// 获取转换后的坐标
        /// </summary>
        /// <param name="coordinateForMatrix">转换前的坐标数据（矩阵形式）</param>
        /// <param name="rotateReferenceCoordinate">左边旋转的参考点</param>
        /// <param name="theta">旋转角度</param>
        /// <param name="anticlockwise">是否是逆时针旋转</param>
        /// <returns></returns>
        private static Vector<double>[,] GetRotateCoordinateForMatrix(Vector<double>[,] coordinateForMatrix, Vector<double> rotateReferenceCoordinate , double theta, bool anticlockwise = true)
        {
            // The output grid has the same two dimensions as the input, and every cell is a new
            // vector.
            Vector<double>[,] outData = new Vector<double>[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    // A cell counts as empty only when both components are exactly -1; such cells
                    // are written back as a fresh (-1, -1) and are not rotated.
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        outData[i, j] = Vector<double>.Build.DenseOfArray(new double[]{ -1,-1});
                        continue;
                    }
                    Vector<double> point = GetRotateCoordinate(coordinateForMatrix[i, j], rotateReferenceCoordinate, theta, anticlockwise);
                    // Each coordinate is rounded half away from zero and cast to int, so 2.5
                    // becomes 3, -2.5 becomes -3 and 2.4 becomes 2; this also removes tiny errors
                    // such as cos(π/2) not being exactly zero.
                    outData[i, j] = Vector<double>.Build.DenseOfArray(new double[] { ( int)Math.Round(point[0], MidpointRounding.AwayFromZero), ( int)Math.Round(point[1], MidpointRounding.AwayFromZero) });

                }
          

            }

            return outData;
        }

        /// <summary>
        /// 获取转换后的坐标
        /// </summary>
        /// <param name="coordinateForMatrix">转换前的坐标数据（矩阵形式）</param>
        /// <param name="rotateReferenceCoordinate">左边旋转的参考点</param>
        /// <param name="theta">旋转角度</param>
        /// <param name="anticlockwise">是否是逆时针旋转</param>
        /// <returns></returns>
        private static Vector<double>[,] GetRotateCoordinateForMatrix2(Vector<double>[,] coordinateForMatrix, Vector<double> rotateReferenceCoordinate, double theta, bool anticlockwise = true)
        {
            // Same walk as GetRotateCoordinateForMatrix, but the rotated point is stored as
            // computed, without rounding.
            Vector<double>[,] outData = new Vector<double>[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        outData[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                        continue;
                    }
                    Vector<double> point = GetRotateCoordinate(coordinateForMatrix[i, j], rotateReferenceCoordinate, theta, anticlockwise);
                    // The vector returned by GetRotateCoordinate is stored directly, so values
                    // like 9.999999999999998 can appear where the rounded grid has 10.
                    outData[i, j] = point;

                }


            }

            return outData;
        }

        /// <summary>
        /// 获取指定的坐标点在旋转后的坐标值
        /// </summary>
        /// <param name="inputCoordinate">指定的坐标</param>
        /// <param name="rotateReferenceCoordinate">左边旋转的参考点</param>
        /// <param name="theta">旋转角度</param>
        /// <param name="anticlockwise">是否是逆时针旋转</param>
        /// <returns></returns>
        private static Vector<double> GetRotateCoordinate(Vector<double> inputCoordinate, Vector<double> rotateReferenceCoordinate,double theta, bool anticlockwise = true)
        {
            // The flag only changes the signs of the two sine terms: true gives [[cos, -sin],
            // [sin, cos]] and false gives [[cos, sin], [-sin, cos]].
            double negativeAntiClockwiseValue = anticlockwise ? 1 : -1;
            Matrix<double> a = Matrix<double>.Build.DenseOfArray(new double[,] {
                { Math.Cos(theta), !anticlockwise ? Math.Sin(theta) : -Math.Sin(theta)},
                { negativeAntiClockwiseValue * Math.Sin(theta), Math.Cos(theta)}
            });

            // LeftMultiply computes the row vector times the matrix, so with the flag true a
            // relative point (x, y) becomes (x·cos + y·sin, −x·sin + y·cos). Example: reference
            // (10, 10), point (11, 10), 90°: flag true gives (10, 9), flag false gives (10, 11).
            return a.LeftMultiply(inputCoordinate - rotateReferenceCoordinate) + rotateReferenceCoordinate;
        }

        /// <summary>
        /// 获取转换后的坐标
        /// </summary>
        /// <param name="coordinateForMatrix">转换前的坐标数据（矩阵形式）</param>
        /// <param name="mirrorReferenceCoordinate">左边镜像的参考点，为一水平直线上的点</param>
        /// <param name="theta">镜像角度</param>
        /// <returns></returns>
        private static Vector<double>[,] GetMirrorCoordinateForMatrix(Vector<double>[,] coordinateForMatrix, Vector<double> mirrorReferenceCoordinate, double theta)
        {
            // Mirroring walks the grid like the rotate helpers: empty (-1, -1) cells are copied as
            // new (-1, -1) vectors and every other point is reflected and then rounded.
            Vector<double>[,] outData = new Vector<double>[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];

            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        outData[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                        continue;
                    }
                    Vector<double> point = GetMirrorCoordinate(coordinateForMatrix[i, j], mirrorReferenceCoordinate, theta);
                    // Rounding is half away from zero and then truncated to int, matching the
                    // rotate helper, so the rounded rotate and mirror grids share one integer
                    // convention.
                    outData[i, j] = Vector<double>.Build.DenseOfArray(new double[] { (int)Math.Round(point[0], MidpointRounding.AwayFromZero), (int)Math.Round(point[1], MidpointRounding.AwayFromZero) });

                }


            }
            return outData;
        }

        /// <summary>
        /// 获取转换后的坐标
        /// </summary>
        /// <param name="coordinateForMatrix">转换前的坐标数据（矩阵形式）</param>
        /// <param name="mirrorReferenceCoordinate">左边镜像的参考点，为一水平直线上的点</param>
        /// <param name="theta">镜像角度</param>
        /// <returns></returns>
        private static Vector<double>[,] GetMirrorCoordinateForMatrix2(Vector<double>[,] coordinateForMatrix, Vector<double> mirrorReferenceCoordinate, double theta)
        {
            // Unrounded version of GetMirrorCoordinateForMatrix; CoordinateMirror returns this
            // grid as Item1.
            Vector<double>[,] outData = new Vector<double>[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];

            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        outData[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                        continue;
                    }
                    Vector<double> point = GetMirrorCoordinate(coordinateForMatrix[i, j], mirrorReferenceCoordinate, theta);
                    outData[i, j] = point;

                }


            }
            return outData;
        }

        /// <summary>
        /// 获取指定的坐标点在镜像后的坐标值
        /// </summary>
        /// <param name="inputCoordinate">指定的坐标</param>
        /// <param name="mirrorReferenceCoordinate">左边镜像的参考点，为一水平直线上的点</param>
        /// <param name="theta">镜像角度</param>
        /// <returns></returns>
        private static Vector<double> GetMirrorCoordinate(Vector<double> inputCoordinate, Vector<double> mirrorReferenceCoordinate, double theta)
        {
            // a and b are multiplied below; only their product is used, not either matrix alone.
            Matrix<double> a = Matrix<double>.Build.DenseOfArray(new double[,] {
                { Math.Cos(theta), Math.Sin(theta)},
                { -Math.Sin(theta), Math.Cos(theta)}
            });

            Matrix<double> b = Matrix<double>.Build.DenseOfArray(new double[,] {
                { Math.Cos(theta), -Math.Sin(theta)},
                { -Math.Sin(theta), -Math.Cos(theta)}
            });


            // a·b works out to [[cos2θ, −sin2θ], [−sin2θ, −cos2θ]], which is symmetric, so
            // LeftMultiply gives the plain product. Relative to the reference, θ=0 maps (x, y) to
            // (x, −y) and θ=90° maps it to (−x, y). The determinant is −1, so mirroring twice
            // returns the original point.
            return (a * b).LeftMultiply(inputCoordinate - mirrorReferenceCoordinate) + mirrorReferenceCoordinate;
        }

        /// <summary>
        /// 将二维数组的坐标中转换的绝对坐标转换成相对于某一点的相对坐标
        /// </summary>
        /// <param name="inputCoordinate">转换前的坐标</param>
        /// <param name="locationCoordinate">当前位置的绝对坐标</param>
        /// <returns>相对的坐标值</returns>
        public static Vector<double>[,] GetRelativeCoordinate(Vector<double>[,] inputCoordinate,Vector<double> locationCoordinate)
        {
            // The output has the input's dimensions, and cells are filled one at a time; empty
            // input dimensions give an empty output.
            Vector<double>[,] outData = new Vector<double>[inputCoordinate.GetLength(0), inputCoordinate.GetLength(1)];
            for (int i = 0; i < outData.GetLength(0); i++)
            {
                for (int j = 0; j < outData.GetLength(1); j++)
                {
                    if (inputCoordinate[i, j][0].Equals(-1))
                    {
                        if (inputCoordinate[i, j][1].Equals(-1))
                        {
                            // The empty cell's vector object is placed in the output as is, so the
                            // input and output grids share that instance.
                            outData[i, j] = inputCoordinate[i, j];
                            continue;
                        }
                    }
                    // Subtracts the location vector. GetAbsoluteCoordinate adds it, so the two
                    // methods undo each other for cells that are not empty.
                    outData[i, j] = inputCoordinate[i, j] - locationCoordinate;
                }
            }

            return outData;
        }

        /// <summary>
        /// 将二维数组的坐标中转换的相对坐标转换成绝对坐标值
        /// </summary>
        /// <param name="inputCoordinate">转换前的坐标</param>
        /// <param name="locationCoordinate">当前位置的绝对坐标</param>
        /// <returns>绝对的坐标值</returns>
        public static Vector<double>[,] GetAbsoluteCoordinate(Vector<double>[,] inputCoordinate, Vector<double> locationCoordinate)
        {
            // Mirror of GetRelativeCoordinate: the same empty-cell test and the same shape, with
            // the location added instead of subtracted. Example: location (100, 50) and relative
            // (3, 4) give (103, 54).
            Vector<double>[,] outData = new Vector<double>[inputCoordinate.GetLength(0), inputCoordinate.GetLength(1)];
            for (int i = 0; i < inputCoordinate.GetLength(0); i++)
            {
                for (int j = 0; j < inputCoordinate.GetLength(1); j++)
                {
                    if (inputCoordinate[i, j][0].Equals(-1))
                    {
                        if (inputCoordinate[i, j][1].Equals(-1))
                        {
                            outData[i, j] = inputCoordinate[i, j];
                            continue;
                        }
                    }
                    // Adds the location vector, which reverses the subtraction done in
                    // GetRelativeCoordinate.
                    outData[i, j] = inputCoordinate[i, j] + locationCoordinate;
                }
            }

            return outData;
        }

        /// <summary>
        /// 坐标系镜像
        /// </summary>
        /// <param name="inputCoordinate">转换前的坐标数据</param>
        /// <param name="isInputCoordinateAbsolute">前面输入的转换前的坐标数据是否是绝对坐标系下的坐标</param>
        /// <param name="locationCoordinate">机位的绝对位置坐标</param>
        /// <param name="mirrorReferenceCoordinate">旋转的中心点的绝对坐标</param>
        /// <param name="mirrorTheta">与旋转的角度</param>
        /// <returns>
        /// 第一项：转换后的坐标数据（矩阵形式）
        /// 第二项：转换后的坐标数据（格子形式）
        /// </returns>
        public static  Tuple<Vector<double>[,], Vector<double>[,]> CoordinateMirror(Vector<double>[,] inputCoordinate, bool isInputCoordinateAbsolute, Vector<double> locationCoordinate, Vector<double> mirrorReferenceCoordinate, double mirrorTheta)
        {
            // Like CoordinateRotate, a null grid returns null, and the angle is converted to
            // radians before use.
            if (inputCoordinate == null)
            {
                return null;
            }

            mirrorTheta = DegreeToRadian(mirrorTheta);
            Vector<double>[,] tmpInputData = null;

            // The relative conversion is done before the try block, so any exception it raises is
            // not logged and returned as null here; it propagates to the caller instead.
            tmpInputData = isInputCoordinateAbsolute ? GetRelativeCoordinate(inputCoordinate, locationCoordinate) : inputCoordinate;


            try
            {
                // The single-grid overload uses the absolute value of the angle, as the list
                // overload below does, so a negative angle mirrors like a positive one.
                Vector<double>[,] mirrorOutputCoordinate1 = GetMirrorCoordinateForMatrix2(tmpInputData, mirrorReferenceCoordinate, Math.Abs(mirrorTheta));
                Vector<double>[,] mirrorOutputCoordinate = GetMirrorCoordinateForMatrix(tmpInputData, mirrorReferenceCoordinate, Math.Abs(mirrorTheta));
                return new Tuple<Vector<double>[,], Vector<double>[,]>(mirrorOutputCoordinate1, mirrorOutputCoordinate);
                
            }
            catch (Exception e)
            {
                Log.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// List version of CoordinateMirror: null or empty input returns null, and each grid is
        /// made relative if needed and then mirrored twice. The results are returned with the exact
        /// grids in Item1 and the rounded grids in Item2, in input order.
        /// </summary>
        public static Tuple<List<Vector<double>[,]>, List<Vector<double>[,]>> CoordinateMirror(List<Vector<double>[,]> inputCoordinate, bool isInputCoordinateAbsolute, Vector<double> locationCoordinate, Vector<double> mirrorReferenceCoordinate, double mirrorTheta)
        {
            if (inputCoordinate == null || inputCoordinate.Count == 0)
            {
                return null;
            }

            mirrorTheta = DegreeToRadian(mirrorTheta);
            List<Vector<double>[,]> tmpInputData = null;

            if (isInputCoordinateAbsolute)
            {
                tmpInputData = new List<Vector<double>[,]>();
                for (int i = 0; i < inputCoordinate.Count; i++)
                {
                    Vector<double>[,] data = GetRelativeCoordinate(inputCoordinate[i], locationCoordinate);
                    tmpInputData.Add(data);
                }
            }
            else
            {
                tmpInputData = inputCoordinate;
            }

            try
            {
                List<Vector<double>[,]> coordinateFormMatrix = new List<Vector<double>[,]>();
                List<Vector<double>[,]> validMirrorCoordinate = new List<Vector<double>[,]>();
                // Each grid is mirrored independently with the same reference point and angle, so
                // grid i in both result lists comes from input grid i.
                for (int i = 0; i < tmpInputData.Count; i++)
                {
                    validMirrorCoordinate.Add(GetMirrorCoordinateForMatrix(tmpInputData[i], mirrorReferenceCoordinate, Math.Abs(mirrorTheta)));
                    coordinateFormMatrix.Add(GetMirrorCoordinateForMatrix2(tmpInputData[i], mirrorReferenceCoordinate, Math.Abs(mirrorTheta)));
                }

                return new Tuple<List<Vector<double>[,]>, List<Vector<double>[,]>>(coordinateFormMatrix, validMirrorCoordinate);
            }
            catch (Exception e)
            {
                Log.LogException(e);
                return null;
            }
        }



        /// <summary>
        /// 计算扫描板的RunLine数据表
        /// </summary>
        /// <param name="scannerCoordinateInfo">扫描板格子坐标</param>
        /// <param name="isLargePayload">是否使用大负载数据。为true表示以Int32数据存储,false则为Int16数据存储</param>
        /// <returns>Byte类型的数据（RunLine表）</returns>
        public static byte[] CalcScannerRunLineTable(List<Vector<double>[,]> scannerCoordinateInfo, bool isLargePayload = true)
        {
            // Dimension sizes are read from the first grid only, so the list must be non-empty and
            // every grid must be at least as large as the first one. The first index of each grid
            // runs over GetLength(0) and the second over GetLength(1).
            int rowCount = scannerCoordinateInfo[0].GetLength(1);                             //列数
            long columnCount = scannerCoordinateInfo[0].GetLength(0);                         //行数
            int calcuRowCount = rowCount;                                                     //此行和下一行是用于计算二维转一维使用的变量的。用于兼容以后使用的一行不是36行的情况
            // Each table entry takes 4 bytes when isLargePayload is true and 2 bytes when it is
            // false.
            long oneDataLength = Marshal.SizeOf(isLargePayload ? typeof(int) : typeof(Int16));
            // Total size is GetLength(0) × GetLength(1) × grid count × entry size; for example a
            // 2×36 grid in a list of 3 with 4-byte entries gives 864 bytes.
            byte[] outputData = new byte[rowCount * scannerCoordinateInfo.Count * columnCount * oneDataLength];
            int currentDataIndex = 0;
            // Loop order puts the grid index innermost, so the entries of all grids for one cell
            // sit next to each other. Cell [i, j] of grid k starts at byte ((i·GetLength(1) +
            // j)·count + k)·entrySize.
            for (int i = 0; i < columnCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    for (int k = 0; k < scannerCoordinateInfo.Count; k++)
                    {
                        // A point becomes (int)y × GetLength(1) + (int)x, with each coordinate
                        // truncated toward zero; with 36 columns, (5, 2) gives 77. A cell is empty
                        // only when both coordinates are -1, and an empty cell writes 0x50FFFFFF.
                        int lineTableData = ((scannerCoordinateInfo[k][i, j][0] != -1 || scannerCoordinateInfo[k][i, j][1] != -1) ? (int)scannerCoordinateInfo[k][i, j][1] * calcuRowCount + (int)scannerCoordinateInfo[k][i, j][0] : 0x50FFFFFF);
                        for (int n = 0; n < oneDataLength; n++)
                        {
                            // Byte n is (value >> 8n) & 0xFF, so bytes are written low first
                            // (little-endian): 77 becomes 4D 00 00 00. With 2-byte entries only
                            // the low two bytes are kept, so 0x50FFFFFF is written as FF FF and
                            // larger values lose their upper bits.
                            outputData[currentDataIndex++] = (byte)(((0xFF << n * 8 * Marshal.SizeOf(typeof(byte))) & lineTableData) >> n * 8 * Marshal.SizeOf(typeof(byte)));
                        }

                    }
                }
            }

            return outputData;
        }

        /// <summary>
        /// 计算扫描板的RunLine数据表
        /// </summary>
        /// <param name="scannerCoordinateInfo">扫描板格子坐标</param>
        /// <param name="cabinetWidth">屏的宽度</param>
        /// <param name="isLargePayload">是否使用大负载数据。为true表示以Int32数据存储,false则为Int16数据存储</param>
        /// <returns>Byte类型的数据（RunLine表）</returns>
        public static byte[] CalcScannerRunLineTable(List<Vector<double>[,]> scannerCoordinateInfo,int cabinetWidth, bool isLargePayload = true)
        {
            // Same layout and size rules as the other overload, including reading the dimensions
            // from the first grid.
            long rowCount = scannerCoordinateInfo[0].GetLength(1);                            //列数
            long columnCount = scannerCoordinateInfo[0].GetLength(0);                         //行数
            long oneDataLength = Marshal.SizeOf(isLargePayload ? typeof(int) : typeof(Int16));
            byte[] outputData = new byte[rowCount * scannerCoordinateInfo.Count * columnCount * oneDataLength];
            int currentDataIndex = 0;
            for (int i = 0; i < columnCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    for (int k = 0; k < scannerCoordinateInfo.Count; k++)
                    {
                        // The row multiplier is cabinetWidth instead of the grid's own second
                        // dimension, so with cabinetWidth 128 the point (5, 2) gives 2·128 + 5 =
                        // 261, written as 05 01 00 00.
                        int lineTableData = ((scannerCoordinateInfo[k][i, j][0] != -1 || scannerCoordinateInfo[k][i, j][1] != -1) ? (int)scannerCoordinateInfo[k][i, j][1] * cabinetWidth + (int)scannerCoordinateInfo[k][i, j][0] : 0x50FFFFFF);
                        for (int n = 0; n < oneDataLength; n++)
                        {
                            outputData[currentDataIndex++] = (byte)(((0xFF << n * 8 * Marshal.SizeOf(typeof(byte))) & lineTableData) >> n * 8 * Marshal.SizeOf(typeof(byte)));
                        }

                    }
                }
            }

            return outputData;
        }

      

        /// <summary>
        /// 得到区域的外接矩形的两个顶点
        /// </summary>
        /// <param name="coordinateInfo">坐标数据</param>
        /// <returns>第一项：外接矩形的左上角顶点坐标；第二项：外接矩形的右下角顶点坐标</returns>
        public static Tuple<Vector<double>, Vector<double>> GetAreaOutterRectangleInfo(Vector<double>[,] coordinateInfo)
        {
            // Initial values are set so that the first point kept replaces all four bounds. If no
            // point is kept, the result is (double.MaxValue, double.MaxValue) and
            // (double.MinValue, double.MinValue).
            double left = double.MaxValue;
            double right = double.MinValue;
            double up = double.MaxValue;
            double down = double.MinValue;
            for (int i = 0; i < coordinateInfo.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateInfo.GetLength(1); j++)
                {
                    Vector<double> point =  coordinateInfo[i, j];
                    // A point is left out when either coordinate is -1, which is stricter than the
                    // both-components test the transforms use, so a point such as (-1, 7) does not
                    // count here.
                    if (point[0] != -1 && point[1] != -1)
                    {
                        if (point[0] >= right)
                        {
                            right = point[0];
                        }

                        if (point[0] <= left)
                        {
                            left = point[0];
                        }

                        if (point[1] >= down)
                        {
                            down = point[1];
                        }

                        if (point[1] <= up)
                        {
                            up = point[1];
                        }
                    }

                }
            }

            // Item1 is (smallest x, smallest y) and Item2 is (largest x, largest y); for the
            // points (2, 5), (8, 1) and (4, 9) this gives (2, 1) and (8, 9).
            return new Tuple<Vector<double>, Vector<double>>(Vector<double>.Build.DenseOfArray(new double[] { left, up}),Vector<double>.Build.DenseOfArray(new double[] { right, down }));

        }

        /// <summary>
        /// 点转换成矩阵向量形式输出
        /// </summary>
        /// <param name="point">点</param>
        /// <returns>矩阵向量</returns>
        public static Vector<double> PointToVector(Point point)
        {
            // Point holds integers, so the vector's components are always whole numbers.
            return Vector<double>.Build.DenseOfArray(new double[] { point.X, point.Y });
        }

        /// <summary>
        /// 矩阵向量形式输出点
        /// </summary>
        /// <param name="vectorPoint">矩阵向量</param>
        /// <param name="isRoundUpAndDown">是否进行四舍五入</param>
        /// <returns>点</returns>
        public static Point VectorToPoint(Vector<double> vectorPoint, bool isRoundUpAndDown)
        {
            // With rounding, 2.5 becomes 3 and -2.5 becomes -3. Without rounding the cast
            // truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            return new Point() { X = isRoundUpAndDown ? (int)Math.Round(vectorPoint[0], MidpointRounding.AwayFromZero) : (int)vectorPoint[0], Y = isRoundUpAndDown ? (int)Math.Round(vectorPoint[1], MidpointRounding.AwayFromZero) : (int)vectorPoint[1] };
        }

        /// <summary>
        /// 将构造的坐标map数据转换为坐标数组
        /// </summary>
        /// <param name="input">输入构造的坐标map数据</param>
        /// <returns>坐标数组</returns>
        public static List<Vector<double>[,]> CoordinateConstructTransform(Dictionary<int, Dictionary<int, List<Point>>> input)
        {
            // Outer keys are read as input[0] through input[Count − 1], so the dictionary must use
            // exactly those keys; other keys cause a lookup failure. Outer key i becomes list
            // index i.
            List<Vector<double>[,]> outputData = new List<Vector<double>[,]>(input.Count);
            for (int i = 0; i < input.Count; i++)
            {
                // Rows come from the inner dictionary's count, and columns from the point count of
                // whichever list the dictionary enumerates first. Every row list must hold at
                // least that many points, and an empty inner dictionary makes ElementAt fail.
                Vector<double>[,] data = new Vector<double>[input[i].Count, input[i].Values.ElementAt(0).Count];
                for (int j = 0; j < data.GetLength(0); j++)
                {
                    for (int k = 0; k < data.GetLength(1); k++)
                    {
                        // Inner keys must also run from 0 to rows − 1. Row key j and list position
                        // k become cell [j, k], which is the reverse of the mapping built by the
                        // overload below.
                        data[j, k] = ConcreteOperate.PointToVector(input[i][j][k]);
                    }
                }
                outputData.Add(data);
            }


            return outputData;
        }

        public static Dictionary<int, Dictionary<int, List<Point>>> CoordinateConstructTransform(List<Vector<double>[,]> input, bool isRoundUpAndDown)
        {
            // Grid i becomes outer key i and row j becomes inner key j, so the output always has
            // keys starting at 0 with no gaps. This is the form the other overload expects to read
            // back.
            Dictionary<int, Dictionary<int, List<Point>>> outputData = new Dictionary<int, Dictionary<int, List<Point>>>();
            for (int i = 0; i < input.Count; i++)
            {
                List<Point> pointlist = null;
                Dictionary<int, List<Point>> item = new Dictionary<int, List<Point>>();
                for (int j = 0; j < input[i].GetLength(0); j++)
                {
                    pointlist = new List<Point>(input[i].GetLength(1));
                    for (int k = 0; k < input[i].GetLength(1); k++)
                    {
                        pointlist.Add(VectorToPoint(input[i][j, k],isRoundUpAndDown));
                    }
                    // Each row list has one Point per cell of the second dimension, in column
                    // order. Empty (-1, -1) cells come out as Point(-1, -1) whether rounding is on
                    // or off.
                    item.Add(j, pointlist);
                }
                outputData.Add(i, item);
            }

            return outputData;
        }

    }
}

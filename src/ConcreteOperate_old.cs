/*
 * Rotates and mirrors 2D point grids about a reference point, converts grids between absolute and
 * location-relative form, finds their bounding rectangle, packs grids into a byte table, and
 * converts between MathNet vector grids and nested dictionaries of System.Drawing points. A cell
 * whose X and Y are both -1 marks an empty position; the transforms and the relative/absolute
 * conversions pass it through unchanged. The public rotate and mirror methods convert degrees to
 * radians, optionally subtract the location, then run each grid through both an unrounded and a
 * rounded per-cell pass, returning the unrounded result first. No state is shared, and every
 * method builds new arrays or collections for its result.
 */
using Log = Lx.CSharp.Common.Log.Log;
using MCoordinate = MathNet.Numerics.LinearAlgebra.Vector<double>;
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.Drawing;


namespace VelreTia
{
    /// <summary>
    /// All members are static and the class has no fields, so each result depends only on the
    /// arguments of that call.
    /// </summary>
    public class ConcreteOperate_old
    {
        /// <summary>
        /// 将角度转换成弧度
        /// </summary>
        public static double DegreeToRadian(double degree)
        {
            // Divides before multiplying by π, e.g. 90 gives π/2 and -45 gives -π/4. The public
            // entry points convert once at their start, because the private helpers take radians.
            return degree / 180 * Math.PI;
        }

        #region 坐标旋转

        /// <summary>
        /// 坐标旋转(单个)
        /// </summary>
        /// <param name="inputCoordinate">待旋转坐标</param>
        /// <param name="isInputCoordinateAbsolute">待旋转的坐标信息是否是绝对坐标</param>
        /// <param name="locationCoordinate">位置坐标</param>
        /// <param name="rotateReferenceCoordinate">旋转参考点</param>
        /// <param name="rotateTheta">旋转角度</param>
        /// <returns>旋转后的坐标信息(未取整, 取整)</returns>
        public static Tuple<MCoordinate[,], MCoordinate[,]> CoordinateRotate(MCoordinate[,] inputCoordinate, bool isInputCoordinateAbsolute, MCoordinate locationCoordinate, MCoordinate rotateReferenceCoordinate, double rotateTheta)
        {
            // Only a null array is rejected. An array with zero rows or columns goes through and
            // yields two empty grids.
            if (inputCoordinate == null)
                return null;
            rotateTheta = DegreeToRadian(rotateTheta);
            MCoordinate[,] inputCoordinateRelative = null;
            // For absolute input, the location is subtracted from every non-empty cell first. For
            // relative input the caller's array itself is passed on, and the helpers only read
            // from it.
            if (isInputCoordinateAbsolute)
            {
                //绝对坐标数组
                inputCoordinateRelative = GetRelativeCoordinate(inputCoordinate, locationCoordinate);
            }
            else
            {
                //相对坐标数组
                inputCoordinateRelative = inputCoordinate;
            }
            // The relative conversion above sits outside this try block, so an exception raised
            // there reaches the caller instead of being logged.
            try
            {
                // The angle is split into its magnitude and a direction flag (negative means
                // anticlockwise=true). Together these give the ordinary rotation by the signed
                // angle on offsets from the reference point: x' = x·cosθ − y·sinθ and y' = x·sinθ
                // + y·cosθ. For example, +90° takes offset (1,0) to (0,1), and −90° takes it to
                // (0,−1).
                var basicRotateCoordinateInfo = GetRotateCoordinateForMatrix2(inputCoordinateRelative, rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0);
                var basicRotateCoordinateInfo2 = GetRotateCoordinateForMatrix(inputCoordinateRelative, rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0);
                // Item1 holds the unrounded grid and Item2 the rounded one. When the input was
                // absolute, both stay relative to the location, because nothing adds the location
                // back here.
                return new Tuple<MCoordinate[,], MCoordinate[,]>(basicRotateCoordinateInfo,  basicRotateCoordinateInfo2);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                // Any exception from either pass is logged and turned into null, the same value
                // returned for null input.
                return null;
            }
        }

        /// <summary>
        /// 坐标旋转，处理多个坐标的情形
        /// </summary>
        public static Tuple<List<MCoordinate[,]>, List<MCoordinate[,]>> CoordinateRotate(List<MCoordinate[,]> inputCoordinate, bool isInputCoordinateAbsolute, MCoordinate locationCoordinate, MCoordinate rotateReferenceCoordinate, double rotateTheta)
        {
            // A null list and an empty list both return null, while a list holding grids always
            // returns two lists of the same length.
            if (inputCoordinate == null || inputCoordinate.Count == 0)
                return null;
            rotateTheta = DegreeToRadian(rotateTheta);
            
            List<MCoordinate[,]> inputCoordinateRelative = null;
            if (isInputCoordinateAbsolute)
            {
                // A new list is built so the caller's list is not altered. Each grid is shifted
                // separately by the same location.
                inputCoordinateRelative = new List<MCoordinate[,]>();
                for (int dictIndex = 0; dictIndex < inputCoordinate.Count; dictIndex++)
                {
                    var tempRlt = GetRelativeCoordinate(inputCoordinate[dictIndex], locationCoordinate);
                    inputCoordinateRelative.Add(tempRlt);
                }
            }
            else
            {
                inputCoordinateRelative = inputCoordinate;
            }
            try
            {
                List<MCoordinate[,]> basicRotateCoordinateInfo = new List<MCoordinate[,]>();
                List<MCoordinate[,]> basicRotateCoordinateInfo2 = new List<MCoordinate[,]>();
                // Each input grid adds one grid to each output list, so both lists keep the
                // input's count and order.
                for (int dictIndex = 0; dictIndex < inputCoordinateRelative.Count; dictIndex++)
                {
                    basicRotateCoordinateInfo2.Add(GetRotateCoordinateForMatrix(inputCoordinateRelative[dictIndex], rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0));
                    basicRotateCoordinateInfo.Add(GetRotateCoordinateForMatrix2(inputCoordinateRelative[dictIndex], rotateReferenceCoordinate, Math.Abs(rotateTheta), rotateTheta < 0));
                }
                // Item1 is the list of unrounded grids and Item2 the list of rounded ones. If any
                // grid throws, the partly filled lists are dropped and the catch below returns
                // null.
                return new Tuple<List<MCoordinate[,]>, List<MCoordinate[,]>>(basicRotateCoordinateInfo, basicRotateCoordinateInfo2);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                return null;
            }
        }
        
        /// <summary>
        /// 获取坐标矩阵中各点绕旋转参照点旋转后的坐标点，结果四舍五入取整；(-1,-1)的点保持不变
        /// </summary>
        /// <param name="coordinateForMatrix">输入点矩阵</param>
        /// <param name="rotateReferenceCoordinate">旋转参照点</param>
        /// <param name="theta">旋转角度，弧度</param>
        /// <param name="anticlockwise">是否逆时针</param>
        /// <returns></returns>
        private static MCoordinate[,] GetRotateCoordinateForMatrix(MCoordinate[,] coordinateForMatrix, MCoordinate rotateReferenceCoordinate, double theta, bool anticlockwise = true)
        {
            // The result has the same dimensions as the input and is a new array, so the input
            // grid is never written to.
            MCoordinate[,] rltForMatrix = new MCoordinate[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    // A cell counts as empty only when both components are exactly -1. A cell such
                    // as (-1,5) is rotated like any other point.
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        // Empty cells get a new (-1,-1) vector instead of reusing the input's
                        // instance.
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                    }
                    else
                    {
                        Vector<double> tempRltCoordinate = GetRotateCoordinate(coordinateForMatrix[i, j], rotateReferenceCoordinate, theta, anticlockwise);
                        // Each component is rounded half away from zero, e.g. 2.5 → 3, −2.5 → −3
                        // and 2.49 → 2. The values are then stored back as doubles.
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { (int)Math.Round(tempRltCoordinate[0], MidpointRounding.AwayFromZero), (int)Math.Round(tempRltCoordinate[1], MidpointRounding.AwayFromZero) });
                    }
                }
            }
            return rltForMatrix;
        }

        /// <summary>
        /// 获取坐标矩阵中各点绕旋转参照点旋转后的坐标点，结果不取整；(-1,-1)的点保持不变
        /// </summary>
        /// <param name="coordinateForMatrix">输入点矩阵</param>
        /// <param name="rotateReferenceCoordinate">旋转参照点矩阵</param>
        /// <param name="theta">旋转角度，弧度</param>
        /// <param name="anticlockwise">是否逆时针</param>

        private static MCoordinate[,] GetRotateCoordinateForMatrix2(MCoordinate[,] coordinateForMatrix, MCoordinate rotateReferenceCoordinate, double theta, bool anticlockwise = true)
        {
            MCoordinate[,] rltForMatrix = new MCoordinate[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                    }
                    else
                    {
                        Vector<double> tempRltCoordinate = GetRotateCoordinate(coordinateForMatrix[i, j], rotateReferenceCoordinate, theta, anticlockwise);
                        // The raw result is kept with its floating-point residue. For example, a
                        // 90° turn of offset (1,0) leaves an X of about 6e-17 instead of exactly
                        // 0.
                        rltForMatrix[i, j] =tempRltCoordinate;
                    }
                }
            }
            return rltForMatrix;
        }

        /// <summary>
        /// 获取坐标绕旋转参照点旋转θ后的坐标点
        /// </summary>
        /// <param name="inputCoordinate">输入矩阵</param>
        /// <param name="rotateReferenceCoordinate">旋转参照点</param>
        /// <param name="theta">旋转角度，弧度</param>
        /// <param name="anticlockwise">是否逆时针旋转</param>
        /// <returns></returns>
        private static Vector<double> GetRotateCoordinate(Vector<double> inputCoordinate, Vector<double> rotateReferenceCoordinate, double theta, bool anticlockwise = true)
        {
            // m and n are always opposite in sign, so exactly one off-diagonal sine term is
            // negated. Which one is negated decides the direction of rotation.
            double m = anticlockwise ? -1 : 1;
            double n = !anticlockwise ? -1 : 1;
            var rotateMatrix = Matrix<double>.Build.DenseOfArray(new double[,] { { Math.Cos(theta), m * Math.Sin(theta)}, { n * Math.Sin(theta), Math.Cos(theta)} });
            // LeftMultiply computes the vector times the matrix, so x' = x·cos + n·y·sin and y' =
            // m·x·sin + y·cos, on the offset from the reference point. Example: point (3,1),
            // reference (1,1), θ = π/2. With anticlockwise=true the offset (2,0) becomes (0,−2),
            // giving (1,−1). With false it becomes (0,2), giving (1,3).
            return rotateMatrix.LeftMultiply(inputCoordinate - rotateReferenceCoordinate) + rotateReferenceCoordinate;
        }

        #endregion

        #region 坐标镜像

        /// <summary>
        /// 获取坐标矩阵中各点相对镜像参考点镜像后的坐标点，结果四舍五入取整；(-1,-1)的点保持不变
        /// </summary>
        /// <param name="coordinateForMatrix">输入点矩阵</param>
        /// <param name="mirrorReferenceCoordinate">镜像参考点(坐标)</param>
        /// <param name="theta">弧度</param>
        /// <returns></returns>
        private static MCoordinate[,] GetMirrorCoordinateForMatrix(MCoordinate[,] coordinateForMatrix, MCoordinate mirrorReferenceCoordinate, double theta)
        {
            // The loop has the same shape as the rounded rotation helper. Only the per-point
            // transform differs.
            MCoordinate[,] rltForMatrix = new MCoordinate[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                    }
                    else
                    {
                        Vector<double> tempRltCoordinate = GetMirrorCoordinate(coordinateForMatrix[i, j], mirrorReferenceCoordinate, theta);
                        // The rounding matches the rotation path: half away from zero, stored as
                        // doubles.
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { (int)Math.Round(tempRltCoordinate[0], MidpointRounding.AwayFromZero), (int)Math.Round(tempRltCoordinate[1], MidpointRounding.AwayFromZero) });
                    }
                }
            }
            return rltForMatrix;
        }
        
        /// <summary>
        /// This is the unrounded counterpart of GetMirrorCoordinateForMatrix. Empty cells are
        /// handled the same way and the input is left unmodified.
        /// </summary>
        private static MCoordinate[,] GetMirrorCoordinateForMatrix2(MCoordinate[,] coordinateForMatrix, MCoordinate mirrorReferenceCoordinate, double theta)
        {
            MCoordinate[,] rltForMatrix = new MCoordinate[coordinateForMatrix.GetLength(0), coordinateForMatrix.GetLength(1)];
            for (int i = 0; i < coordinateForMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateForMatrix.GetLength(1); j++)
                {
                    if (coordinateForMatrix[i, j][0] == -1 && coordinateForMatrix[i, j][1] == -1)
                    {
                        rltForMatrix[i, j] = Vector<double>.Build.DenseOfArray(new double[] { -1, -1 });
                    }
                    else
                    {
                        Vector<double> tempRltCoordinate = GetMirrorCoordinate(coordinateForMatrix[i, j], mirrorReferenceCoordinate, theta);
                        // The raw mirrored vector is stored, so values that should be whole
                        // numbers can carry tiny floating-point errors.
                        rltForMatrix[i, j] = tempRltCoordinate;
                    }
                }
            }
            return rltForMatrix;
        }

        /// <summary>
        /// 以mirrorReferenceCoordinate为参照点，获取坐标镜像后的坐标点
        /// </summary>
        /// <param name="inputCoordinate">输入点</param>
        /// <param name="mirrorReferenceCoordinate">镜像参考点(坐标)</param>
        /// <param name="theta">弧度</param>
        /// <returns></returns>
        private static Vector<double> GetMirrorCoordinate(Vector<double> inputCoordinate, Vector<double> mirrorReferenceCoordinate, double theta)
        {
            MatrixBuilder<double> builder = Matrix<double>.Build;
            // The product of the two matrices is [[cos2θ, −sin2θ], [−sin2θ, −cos2θ]]. That matrix
            // is symmetric with determinant −1, so it is a reflection, and the order of
            // multiplication does not change the result.
            Matrix<double> matrix1 = builder.DenseOfArray(new double[,] { { Math.Cos(theta), Math.Sin(theta) }, { -Math.Sin(theta), Math.Cos(theta) } });
            Matrix<double> matrix2 = builder.DenseOfArray(new double[,] { { Math.Cos(theta), -Math.Sin(theta) }, { -Math.Sin(theta), -Math.Cos(theta) } });
            // Reflects the offset from the reference point. With θ = 0, (x,y) becomes (x,−y):
            // point (4,3) about (1,1) gives offset (3,2) → (3,−2), so the result is (4,−1). With θ
            // = π/2, (x,y) becomes (−x,y).
            return (matrix1 * matrix2).LeftMultiply(inputCoordinate - mirrorReferenceCoordinate) + mirrorReferenceCoordinate;
        }

        #endregion

        /// <summary>
        /// 绝对坐标转相对坐标
        /// </summary>
        public static MCoordinate[,] GetRelativeCoordinate(MCoordinate[,] inputCoordinate, MCoordinate locationCoordinate)
        {
            // The loops take their bounds from the output array, which was created with the
            // input's dimensions.
            MCoordinate[,] relativeRltCoordinate = new MCoordinate[inputCoordinate.GetLength(0), inputCoordinate.GetLength(1)];
            for (int dictIndex = 0; dictIndex < relativeRltCoordinate.GetLength(0); dictIndex++)
            {
                for (int placeIndex = 0; placeIndex < relativeRltCoordinate.GetLength(1); placeIndex++)
                {
                    // The test is "not both -1", so only the empty marker is skipped. A cell with
                    // a single -1 component is still shifted.
                    if (!inputCoordinate[dictIndex, placeIndex][0].Equals(-1) || !inputCoordinate[dictIndex, placeIndex][1].Equals(-1))
                    {
                        // Subtracts the location from each point, so GetAbsoluteCoordinate, which
                        // adds it, undoes this step for every non-empty cell.
                        relativeRltCoordinate[dictIndex, placeIndex] = inputCoordinate[dictIndex, placeIndex] - locationCoordinate;
                    }
                    else
                    {
                        // The empty cell is copied by reference, so the input and the result share
                        // that vector instance.
                        relativeRltCoordinate[dictIndex, placeIndex] = inputCoordinate[dictIndex, placeIndex];
                    }
                }
            }
            return relativeRltCoordinate;
        }

        /// <summary>
        /// 相对坐标转绝对坐标
        /// </summary>
        public static MCoordinate[,] GetAbsoluteCoordinate(MCoordinate[,] inputCoordinate, MCoordinate locationCoordinate)
        {
            MCoordinate[,] absoluteRltCoordinate = new MCoordinate[inputCoordinate.GetLength(0), inputCoordinate.GetLength(1)];
            for (int dictIndex = 0; dictIndex < inputCoordinate.GetLength(0); dictIndex++)
            {
                for (int placeIndex = 0; placeIndex < inputCoordinate.GetLength(1); placeIndex++)
                {
                    // The test is the exact inverse of the one in GetRelativeCoordinate. Empty
                    // cells therefore survive a round trip unshifted, and as shared instances.
                    if (inputCoordinate[dictIndex, placeIndex][0].Equals(-1) && inputCoordinate[dictIndex, placeIndex][1].Equals(-1))
                    {
                        absoluteRltCoordinate[dictIndex, placeIndex] = inputCoordinate[dictIndex, placeIndex];
                    }
                    else
                    {
                        // Example: the point (2,2) with location (10,5) becomes (12,7).
                        absoluteRltCoordinate[dictIndex, placeIndex] = inputCoordinate[dictIndex, placeIndex] + locationCoordinate;
                    }
                }
            }
            return absoluteRltCoordinate;
        }

        #region 计算CRF数据

        /// <summary>
        /// 坐标镜像
        /// </summary>
        /// <param name="inputCoordinate">输入坐标</param>
        /// <param name="isInputCoordinateAbsolute">输入坐标是否是绝对坐标</param>
        /// <param name="locationCoordinate">位置坐标</param>
        /// <param name="mirrorReferenceCoordinate">镜像参考坐标</param>
        /// <param name="mirrorTheta">镜像角度</param>
        /// <returns></returns>
        public static Tuple<MCoordinate[,], MCoordinate[,]> CoordinateMirror(MCoordinate[,] inputCoordinate, bool isInputCoordinateAbsolute, MCoordinate locationCoordinate, MCoordinate mirrorReferenceCoordinate, double mirrorTheta)
        {
            // Null input returns null. Otherwise the steps follow the single-grid rotation:
            // convert to radians, then optionally make the grid relative.
            if (inputCoordinate == null)
                return null;
            mirrorTheta = DegreeToRadian(mirrorTheta);
            MCoordinate[,] inputCoordinateRelative;
            if (isInputCoordinateAbsolute)
            {
                inputCoordinateRelative = GetRelativeCoordinate(inputCoordinate, locationCoordinate);
            }
            else
            {
                //相对坐标数组
                inputCoordinateRelative = inputCoordinate;
            }
            try
            {
                // Math.Abs makes the sign of the angle irrelevant, so −30° and 30° mirror
                // identically. This call fills Item1 with unrounded values.
                var basicMirrorCoordinateInfo = GetMirrorCoordinateForMatrix2(inputCoordinateRelative, mirrorReferenceCoordinate, Math.Abs(mirrorTheta));

                // This is the rounded pass. It becomes Item2 of the tuple.
                var basicMirrorCoordinateInfo2 = GetMirrorCoordinateForMatrix(inputCoordinateRelative, mirrorReferenceCoordinate, Math.Abs(mirrorTheta));
                return new Tuple<MCoordinate[,], MCoordinate[,]>(basicMirrorCoordinateInfo, basicMirrorCoordinateInfo2);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                // Failures in either pass are logged and reported as null. Exceptions from the
                // relative conversion above are not caught here.
                return null;
            }
        }
        /// <summary>
        /// 坐标镜像
        /// </summary>
        public static Tuple<List<MCoordinate[,]>, List<MCoordinate[,]>> CoordinateMirror(List<MCoordinate[,]> inputCoordinate, bool isInputCoordinateAbsolute, MCoordinate locationCoordinate, MCoordinate mirrorReferenceCoordinate, double mirrorTheta)
        {
            // A null or empty list returns null, as in the list overload of CoordinateRotate.
            if (inputCoordinate == null || inputCoordinate.Count == 0)
                return null;
            
            mirrorTheta = DegreeToRadian(mirrorTheta);
            List<MCoordinate[,]> inputCoordinateRelative = null;
            if (isInputCoordinateAbsolute)
            {
                // The conversion writes into a new list, leaving the caller's list untouched.
                inputCoordinateRelative = new List<MCoordinate[,]>();
                for (int dictIndex = 0; dictIndex < inputCoordinate.Count; dictIndex++)
                {
                    var tempRlt = GetRelativeCoordinate(inputCoordinate[dictIndex], locationCoordinate);
                    inputCoordinateRelative.Add(tempRlt);
                }
            }
            else
            {
                //相对坐标数组
                inputCoordinateRelative = inputCoordinate;
            }
            try
            {
                List<MCoordinate[,]> basicMirrorCoordinateInfo = new List<MCoordinate[,]>();
                List<MCoordinate[,]> basicMirrorCoordinateInfo2 = new List<MCoordinate[,]>();
                for (int dictIndex = 0; dictIndex < inputCoordinateRelative.Count; dictIndex++)
                {
                    // The absolute value of the angle is passed, as in the single-grid overload, and
                    // each result list keeps the input order.
                    basicMirrorCoordinateInfo2.Add(GetMirrorCoordinateForMatrix(inputCoordinateRelative[dictIndex], mirrorReferenceCoordinate, Math.Abs(mirrorTheta)));
                    basicMirrorCoordinateInfo.Add(GetMirrorCoordinateForMatrix2(inputCoordinateRelative[dictIndex], mirrorReferenceCoordinate, Math.Abs(mirrorTheta)));
                }
                // Item1 holds the unrounded grids and Item2 the rounded ones, both in input order.
                return new Tuple<List<MCoordinate[,]>, List<MCoordinate[,]>>(basicMirrorCoordinateInfo, basicMirrorCoordinateInfo2);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// 计算扫描器扫描时的运行线表
        /// </summary>
        /// <param name="sourceWidthForScanner">扫描器输入源的宽度</param>
        public static byte[] CalcScannerRunLineTable(List<MCoordinate[,]> scannerCoordinateInfo, int sourceWidthForScanner, bool isLargePayload = true)
        {
            // The size comes from the first grid alone, so every grid must have at least these
            // dimensions. An empty list throws at this indexer before any bytes are written.
            var horSize = scannerCoordinateInfo[0].GetLength(1);
            var verSize = scannerCoordinateInfo[0].GetLength(0);
            // Each entry takes 4 bytes when isLargePayload is true and 2 bytes otherwise.
            var payloadByteSpace = Marshal.SizeOf(isLargePayload ? typeof(Int32) : typeof(Int16));
            // For example, 2 grids of 2 rows × 3 columns with 4-byte entries need 2·3·2·4 = 48
            // bytes.
            var byteTable = new byte[horSize * scannerCoordinateInfo.Count * verSize * payloadByteSpace];

            // index advances without gaps in the order row, column, grid, so all grids are
            // interleaved per cell. With 2 grids, 3 columns and 4 bytes, row 0, column 1 of grid 1
            // starts at ((0·3+1)·2+1)·4 = 12.
            var index = 0;
            for (var dictIndex = 0; dictIndex < verSize; dictIndex++)
            {
                for (var placeIndex = 0; placeIndex < horSize; placeIndex++)
                {
                    for (var refIndex = 0; refIndex < scannerCoordinateInfo.Count; refIndex++)
                    {
                        int value;
                        if (scannerCoordinateInfo[refIndex][dictIndex, placeIndex][0] == -1
                            && scannerCoordinateInfo[refIndex][dictIndex, placeIndex][1] == -1)
                        {
                            // An empty cell writes this fixed marker value instead of a source
                            // index.
                            value = 0x50FFFFFF;
                        }
                        else
                        {
                            // Each component is truncated toward zero, then the point becomes a
                            // row-major index into a source of the given width. For example, (5,2)
                            // with width 100 gives 2·100 + 5 = 205.
                            value = (int)(scannerCoordinateInfo[refIndex][dictIndex, placeIndex][1])
                                * sourceWidthForScanner + (int)(scannerCoordinateInfo[refIndex][dictIndex, placeIndex][0]);
                        }
                        // Bytes are written lowest first. For example, 205 with 4 bytes gives CD
                        // 00 00 00. With 2-byte entries only the low 16 bits of each value are
                        // written, including the empty marker.
                        for (var byteIndex = 0; byteIndex < payloadByteSpace; byteIndex++)
                        {
                            // For the fourth byte the mask 0xff << 24 is a negative int, and the
                            // right shift sign-extends. The byte cast keeps only the low 8 bits,
                            // so the written byte is unaffected.
                            byteTable[index++] = (byte)((value & (0xff << (byteIndex * 8 * Marshal.SizeOf(typeof(byte))))) >> (byteIndex * 8 * Marshal.SizeOf(typeof(byte))));
                        }
                    }
                }
            }
            return byteTable;
        }

        /// <summary>
        /// 通过一个扫描区域信息获取这个信息的外接矩形的两个角点坐标,角点1是最小X、Y的坐标，角点2是最大X、Y的坐标
        /// </summary>
        public static Tuple<MCoordinate, MCoordinate> GetAreaOutterRectangleInfo(MCoordinate[,] coordinateInfo)
        {
            // If no cell is counted (empty grid or all cells skipped), the result is (MaxValue,
            // MaxValue) and (MinValue, MinValue), so corner 1 lies above corner 2.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (int i = 0; i < coordinateInfo.GetLength(0); i++)
            {
                for (int j = 0; j < coordinateInfo.GetLength(1); j++)
                {
                    MCoordinate curPointCoordinate = coordinateInfo[i, j];
                    // A cell is skipped when either component is -1. This is broader than the
                    // both-components test used by the transforms.
                    if (curPointCoordinate[0] == -1 || curPointCoordinate[1] == -1)
                    {
                        continue;
                    }
                    if (curPointCoordinate[0] >= maxX) maxX = curPointCoordinate[0];
                    if (curPointCoordinate[0] <= minX) minX = curPointCoordinate[0];
                    if (curPointCoordinate[1] >= maxY) maxY = curPointCoordinate[1];
                    if (curPointCoordinate[1] <= minY) minY = curPointCoordinate[1];
                }
            }
            // For example, the points (3,4), (1,7) and (2,5) give corners (1,4) and (3,7).
            return new Tuple<MCoordinate, MCoordinate>(Vector<double>.Build.DenseOfArray(new double[] { minX, minY }), Vector<double>.Build.DenseOfArray(new double[] { maxX, maxY }));
        }
        #endregion

        #region 辅助转换函数

        /// <summary>
        /// Point转Vector
        /// </summary>
        public static MCoordinate PointToVector(Point point)
        {
            // The int coordinates widen to double exactly.
            return Vector<double>.Build.DenseOfArray(new double[] { point.X, point.Y });
        }

        /// <summary>
        /// Vector转Point
        /// </summary>
        public static Point VectorToPoint(Vector<double> vectorPoint, bool isRoundUpAndDown)
        {
            // When rounding is on, the value is rounded half away from zero; otherwise the cast
            // truncates toward zero. For example, 2.5 gives 3 versus 2, and −2.7 gives −3 versus
            // −2.
            return new Point()
            {
                X = isRoundUpAndDown ? (int)Math.Round(vectorPoint[0], MidpointRounding.AwayFromZero) : (int)vectorPoint[0],
                Y = isRoundUpAndDown ? (int)Math.Round(vectorPoint[1], MidpointRounding.AwayFromZero) : (int)vectorPoint[1]
            };
        }

        /// <summary>
        /// 以'Point类'构造的坐标系转换为'Vector类'构造的坐标系
        /// </summary>
        public static List<MCoordinate[,]> CoordinateConstructTransform(Dictionary<int, Dictionary<int, List<Point>>> input)
        {
            List<MCoordinate[,]> output = new List<MCoordinate[,]>(input.Count);
            // Pages are looked up by key using the loop index, so page keys must be 0 to Count−1.
            // A missing key makes the dictionary indexer throw.
            for (int pageIndex = 0; pageIndex < input.Count; pageIndex++)
            {
                // The row count is the page's dictionary count. The column count is taken from
                // whichever row list the dictionary enumerates first.
                MCoordinate[,] curPageCoordinateInfo = new MCoordinate[input[pageIndex].Count, input[pageIndex].Values.ElementAt(0).Count];
                for (int first = 0; first < curPageCoordinateInfo.GetLength(0); first++)
                {
                    for (int second = 0; second < curPageCoordinateInfo.GetLength(1); second++)
                    {
                        // Row keys must also be 0 to rows−1. A row list shorter than the chosen
                        // column count throws at the list indexer.
                        curPageCoordinateInfo[first, second] = PointToVector(input[pageIndex][first][second]);
                    }
                }
                output.Add(curPageCoordinateInfo);
            }
            return output;
        }

        /// <summary>
        /// 以'Vector类'构造的坐标系转换为'Point类'构造的坐标系
        /// </summary>
        public static Dictionary<int, Dictionary<int, List<Point>>> CoordinateConstructTransform(List<MCoordinate[,]> input, bool isRoundUpAndDown)
        {
            // Pages, rows and columns are numbered from 0 in array order. Passing the result back
            // to the other overload restores the same grid shape.
            Dictionary<int, Dictionary<int, List<Point>>> output = new Dictionary<int, Dictionary<int, List<Point>>>();
            for (int pageIndex = 0; pageIndex < input.Count; pageIndex++)
            {
                Dictionary<int, List<Point>> curPageCoordinateInfo = new Dictionary<int, List<Point>>();
                for (int first = 0; first < input[pageIndex].GetLength(0); first++)
                {
                    List<Point> curRowCoordinateInfo = new List<Point>(input[pageIndex].GetLength(1));
                    for (int second = 0; second < input[pageIndex].GetLength(1); second++)
                    {
                        // Each vector is converted with the shared rounding flag, so empty (-1,-1)
                        // cells become Point(-1,-1) either way.
                        curRowCoordinateInfo.Add(VectorToPoint(input[pageIndex][first, second], isRoundUpAndDown));
                    }
                    curPageCoordinateInfo.Add(first, curRowCoordinateInfo);
                }
                // Page keys match list positions, so the i-th grid is stored under key i.
                output.Add(pageIndex, curPageCoordinateInfo);
            }
            return output;
        }

        #endregion
    }

    /// <summary>
    /// 操作的类型
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        Unknown,
        /// <summary>
        /// 机柜坐标
        /// </summary>
        Cabinet,
        /// <summary>
        /// 模块坐标
        /// </summary>
        Module
    }
}

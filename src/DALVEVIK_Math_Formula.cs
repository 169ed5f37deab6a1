/*
 * Interpolates evenly spaced grid values between four corner values, which places every well of a
 * plate from its four calibrated corners. The one-dimensional helpers split a segment into div
 * points that include both ends. The grid methods first split the left and right edges into rows,
 * then split each row between its left and right point into columns. DivFourLine does this for
 * integers and DivQuadrilateral for Points, so a skewed or rotated plate still gets a consistent
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BelriZa
{
    class Math_Formula
    {
        /// <summary>
        /// Returns div values, the first at start and the last at end; a div of 1 gives only start,
        /// and a div of 0 or less gives an empty list. Each value is rounded with Math.Round, which
        /// rounds halves to even: DivLine(0, 10, 4) gives 0, 3, 7, 10 and DivLine(0, 5, 3) gives 0,
        /// 2, 5.
        /// </summary>
        static List<int> DivLine(int start, int end, int div)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < div; i++)
            {
                int Pos = (div > 1) ? start + (int)Math.Round(i * (end - start) / (div - 1.0)) : start;
                list.Add(Pos);
            }
            return list;
        }

        /// <summary>
        /// Result is indexed [row, col]; the left edge runs from topLeft to bottomLeft, so row 0 is
        /// the top row, col 0 is the left column, and the four corner cells equal the four corner
        /// values.
        /// </summary>
        public static int[,] DivFourLine(int topLeft, int topRight, int bottomLeft, int bottomRight, int rowDiv, int colDiv)
        {
            int[,] arrayZ = new int[rowDiv, colDiv];
            List<int> listLeftZ = DivLine(topLeft, bottomLeft, rowDiv);
            List<int> listRightZ = DivLine(topRight, bottomRight, rowDiv);
            for (int row = 0; row < rowDiv; row++)
            {
                List<int> listZ = DivLine(listLeftZ[row], listRightZ[row], colDiv);
                for (int col = 0; col < colDiv; col++)
                {
                    arrayZ[row, col] = listZ[col];
                }
            }
            return arrayZ;
        }

        /// <summary>
        /// Same spacing and rounding as DivLine, applied separately to X and Y.
        /// </summary>
        static List<Point> DivSegment(Point start, Point end, int div)
        {
            List<Point> list = new List<Point>();
            for (int i = 0; i < div; i++)
            {
                Point p = new Point();
                p.X = (div > 1) ? start.X + (int)Math.Round(i * (end.X - start.X) / (div - 1.0)) : start.X;
                p.Y = (div > 1) ? start.Y + (int)Math.Round(i * (end.Y - start.Y) / (div - 1.0)) : start.Y;
                list.Add(p);
            }
            return list;
        }

        public static Point[,] DivQuadrilateral(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, int rowDiv, int colDiv)
        {
            Point[,] array = new Point[rowDiv, colDiv];
            List<Point> listLeft = DivSegment(topLeft, bottomLeft, rowDiv);
            List<Point> listRight = DivSegment(topRight, bottomRight, rowDiv);
            for (int row = 0; row < rowDiv; row++)
            {
                List<Point> list = DivSegment(listLeft[row], listRight[row], colDiv);
                for (int col = 0; col < colDiv; col++)
                {
                    array[row, col] = list[col];
                }
            }
            return array;
        }
    }
    internal struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

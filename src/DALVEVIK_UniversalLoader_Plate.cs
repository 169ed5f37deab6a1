/*
 * Computes a motor position and a probe depth for every well of a plate on a loader with a rotary
 * Y axis and a linear X axis. At construction, each calibrated corner, given as a rotary step and
 * a linear step, is turned into plane coordinates around the configured centre. The quadrilateral
 * the corners span is divided evenly into a row-by-column grid, and every grid point is turned
 * back into rotary and linear steps; the four corner probe depths are divided the same way. Both
 * grids are built once, so later setting changes do not reach them. MoveToPosition records the
 * chosen well, and MoveZToSamplePosition reads that well's depth.
 */
using System;
using System.Collections.Generic;

using CTG_Cytometer_RDC.HardWare;
using BelriZa.Command;
using System.Drawing;

namespace BelriZa
{
    internal class CTG_UniversalLoader_Plate : CTG_UniversalLoader
    {
        #region Filed
        /// <summary>
        /// Plate geometry, the CircleStep used in the angle conversions and the carousel positions
        /// are read from this object, while base-class moves read UniversalLoaderSetting.
        /// </summary>
        private CTG_UniversalLoaderPlateSetting m_setting = new CTG_UniversalLoaderPlateSetting();
        /// <summary>
        /// Replaced in the constructor by 16×24 or 8×12, depending on the carrier type.
        /// </summary>
        private int m_row = 8;
        private int m_col = 12;
        //坐标信息
        private PointD[,] m_plate_array;
        //液面探测
        private double[,] m_probe_array;
        //当前样本坐标
        private Point m_currentWell = new Point();

        
        #endregion

        // 定义微孔板类型
        public CTG_UniversalLoader_Plate(CTG_Cytometer_RDC.HardWare.CTG_UniversalLoaderPlateSetting setting)
        {
            // UniversalLoaderSetting keeps the caller's object, so base-class moves see later
            // edits to it.
            this.UniversalLoaderSetting = setting;
            this.m_SampleCarrierSetting.SampleCarrierType = ((CTG_UniversalLoaderSetting)setting).SampleCarrierType;
            //深拷贝构造区分（配合前者）
            m_setting.Copy(setting);
            // A 384-well plate carrier selects a 16×24 grid and every other type 8×12; both arrays use
            // this size, and the even division needs at least two rows and two columns.
            if (CTG_Cytometer_RDC.EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE == ((CTG_UniversalLoaderSetting)m_setting).SampleCarrierType)
            {
                m_row = 16;
                m_col = 24;
            }
            else
            {
                m_row = 8;
                m_col = 12;
            }
            //pos_array动态创建
            m_plate_array = new PointD[m_row, m_col];
            m_probe_array = new double[m_row, m_col];
            InitializePlateSetting(setting);
        }

        #region InitializePlateSetting

        private void InitializePlateSetting(CTG_UniversalLoaderPlateSetting setting)
        {
            //提取四角坐标
            // Corner X values are rotary steps and Y values linear steps; Center.Y is the linear
            // reference that the corner offsets are measured from.
            PointD center = new PointD(setting.Center.X, setting.Center.Y);
            PointD topLeft = new PointD(setting.TopLeft.X, setting.TopLeft.Y);
            PointD topRight = new PointD(setting.TopRight.X, setting.TopRight.Y);
            PointD bottomLeft = new PointD(setting.BottomLeft.X, setting.BottomLeft.Y);
            PointD bottomRight = new PointD(setting.BottomRight.X, setting.BottomRight.Y);
            // 反解算所有圆心与每个轴的距离和角度
           
            PointD center_topleft = ConvertStepToAxis(center, topLeft);
            PointD center_topright = ConvertStepToAxis(center, topRight);
            PointD center_bottomleft = ConvertStepToAxis(center, bottomLeft);
            PointD center_bottomright = ConvertStepToAxis(center, bottomRight);

            // 距离划分
            PointD[,] AxisDivideArray = DivQuadrilateral(center_topleft, center_topright, center_bottomleft, center_bottomright, m_row, m_col);
            
            // 反解
            m_plate_array = CalculatePointStep(AxisDivideArray, center);

            // 液面探测划分 自动生成平板样本盘的液面探测坐标，依次排列（和划分坐标方法和顺序一致，重用）
            m_probe_array = DivFourLine(setting.TopLeft.SamplingPosition_Z, setting.TopRight.SamplingPosition_Z, setting.BottomLeft.SamplingPosition_Z, setting.BottomRight.SamplingPosition_Z, m_row, m_col);
        }
        #endregion 先反解后划分
        /// <summary>
        /// For each grid point: take its bearing and distance from the centre, and correct the
        /// bearing by asin(center.X / distance), subtracting at 180° or more and adding otherwise.
        /// The corrected bearing becomes a rotary step, and the linear step is center.Y −
        /// distance·cos of the correction. The distance must be at least center.X, or Math.Asin
        /// returns NaN. Result X is the rotary step and Y the linear step, which is why
        /// MoveToPosition swaps them.
        /// </summary>
        private PointD[,] CalculatePointStep(PointD[,] point_axis, PointD center)
        {
            PointD point_vector;
            PointD[,] result = new PointD[m_row, m_col];
            for (int i = 0; i < m_row; i++)
            {
                for (int j = 0; j < m_col; j++)
                {
                    point_vector = ConvertAxisToVector(center, point_axis[i, j]);
                    double x = center.X / point_vector.Y; //center.X孔盘圆心到机械臂转轴的距离，point_vector.Y=每个点到圆心的距离
                    double radians = Math.Asin(x);
                    double angle = ConvertRadiansToAngle(radians);
                    if (point_vector.X >= 180)
                    {
                        angle = point_vector.X - angle;
                    }
                    else
                    {
                        angle = point_vector.X + angle;
                    }
                    //圆心到机械臂转轴的距离  center.X  point_vector.Y圆盘上点到机械臂转轴的距离 point_vector.X 角度
                    result[i, j] = new PointD(ConvertAngleToStep(angle), center.Y - point_vector.Y * Math.Cos(radians) );
                }
            }
            return result;
        }

        #region 坐标系转换方法
        private PointD ConvertStepToAxis(PointD center, PointD point)
        {
            PointD result = new PointD();
                      
            // The linear offset center.Y − point.Y and center.X give an atan correction. It is
            // subtracted from the step's angle for positive steps and added otherwise, the offset
            // divided by the correction's cosine gives the distance, and that bearing and distance
            // are then placed around the centre.
            double x = center.X / (center.Y - point.Y);
            double radians = Math.Atan(x);
            double angle = ConvertStepToAngle(point.X);
            if (point.X > 0)
            {
                angle -= ConvertRadiansToAngle(radians);
            }
            else
            {
                angle += ConvertRadiansToAngle(radians);
            }
            double distance = (center.Y - point.Y) / Math.Cos(radians);
            PointD vector_pointD = new PointD(angle, distance);
            result = ConvertVectorToAxis(center, vector_pointD);
            return result;
        }

        private PointD ConvertAxisToStep(PointD center, PointD point)
        {
            PointD result = new PointD();
            PointD point_vector = ConvertAxisToVector(center, point);

            double x = center.X / point.Y;
            double radians = Math.Asin(x);
            double angle = ConvertRadiansToAngle(radians);
            if (point.X >= 180)
            {
                angle = point.X - angle;
            }
            else
            {
                angle = point.X + angle;
            }
            result.X = ConvertAngleToStep(angle);
            result.Y = center.Y - point.Y * Math.Cos(radians);

            return result;
        }

        private PointD ConvertVectorToAxis(PointD center, PointD vector)
        {
            PointD result = new PointD();
            double radians = ConvertAngleToRadians(vector.X);
            // Places a point at a bearing (0° along +Y, 90° along +X) and distance from the
            // centre; ConvertAxisToVector is its inverse.
            result.X = vector.Y * Math.Sin(radians) + center.X;
            result.Y = vector.Y * Math.Cos(radians) + center.Y;
            return result;
        }

        private PointD ConvertAxisToVector(PointD center, PointD axis)
        {
            // X holds the bearing in degrees and Y the distance, the same layout
            // ConvertVectorToAxis reads.
            PointD result = new PointD
            {
                X = Angle_Axis_Origin(axis, center),
                Y = Distance_Axis(axis, center)
            };
            return result;
        }

        //弧度转角度
        private double ConvertRadiansToAngle(double radians)
        {
            return radians * 180 / Math.PI;
        }

        //角度转弧度
        private double ConvertAngleToRadians(double angle)
        {
            return angle * Math.PI / 180;
        }

        //轴方向转角度
        private double ConvertStepToAngle(double step)
        {
            // Step 0 maps to 180° and a half turn to 0°. With CircleStep 3200, step 0 gives 1600 %
            // 3200 → 180°, and step 2000 gives −400 → −45°, since % keeps the sign; angles can
            // therefore be negative.
            return 360 * ((((CTG_UniversalLoaderSetting)m_setting).CircleStep / 2.0 - step) % ((CTG_UniversalLoaderSetting)m_setting).CircleStep) / ((CTG_UniversalLoaderSetting)m_setting).CircleStep;
        }

        //角度转轴方向
        private double ConvertAngleToStep(double angle)
        {
            // Inverse mapping: with CircleStep 3200, −45° gives 225·3200/360 = 2000 and 180° gives
            // 0. Results stay fractional until MoveToPosition rounds them.
            return (180 - angle) * ((CTG_UniversalLoaderSetting)m_setting).CircleStep / 360 % ((CTG_UniversalLoaderSetting)m_setting).CircleStep;
        }

        //两点之间距离
        private double Distance_Axis(PointD start, PointD end)
        {
            return Math.Sqrt(((start.X - end.X) * (start.X - end.X) + (start.Y - end.Y) * (start.Y - end.Y)));
        }

        //坐标相对原点角度
        private double Angle_Axis_Origin(PointD point, PointD origin)
        {
            double x = point.X - origin.X;
            double y = point.Y - origin.Y;
            return Angle_Axis_Zero(x, y);
        }

        //坐标响应坐标原点的角度
        private static double Angle_Axis_Zero(double x, double y)
        {
            // Returns a bearing in [0, 360), measured clockwise from +y, e.g. (1,1) → 45, (1,−1) →
            // 135, (−1,−1) → 225, (−1,1) → 315; the origin returns 0.
            if (x == 0 && y == 0)
            {
                return 0;
            }

            if (y == 0 && x > 0)
            {
                return 90;
            }

            if (y == 0 && x < 0)
            {
                return 270;
            }

            if (x == 0 && y > 0)
            {
                return 0;
            }

            if (x == 0 && y < 0)
            {
                return 180;
            }
            if (x > 0 && y > 0)
            {
                return 90 - Math.Atan(y / x) * (180 / Math.PI);
            }

            if (x < 0 && y > 0)
            {
                return 270 + Math.Atan(y / -x) * (180 / Math.PI);
            }
            if (x < 0 && y < 0)
            {
                return 270 - Math.Atan(-y / -x) * (180 / Math.PI);
            }

            if (x > 0 && y < 0)
            {
                return 90 + Math.Atan(-y / x) * (180 / Math.PI);
            }

            return 0;
        }

        #endregion

        #region 划分方法
        //四边形划分
        private PointD[,] DivQuadrilateral(PointD topLeft, PointD topRight, PointD bottomLeft, PointD bottomRight, int rowDiv, int colDiv)
        {
            // Bilinear grid: each side edge is split into rowDiv points, and each matching
            // left/right pair is split into colDiv points. So result[0,0] is topLeft and
            // result[rowDiv−1, colDiv−1] is bottomRight.
            PointD[,] result = new PointD[rowDiv, colDiv];
            List<PointD> pointlist1 = DivSegment(topLeft, bottomLeft, rowDiv);
            List<PointD> pointlist2 = DivSegment(topRight, bottomRight, rowDiv);

            for (int j = 0; j < rowDiv; j++)
            {
                List<PointD> pointlist = DivSegment(pointlist1[j], pointlist2[j], colDiv);
                for (int k = 0; k < colDiv; k++)
                {
                    result[j, k] = pointlist[k];
                }
            }

            return result;
        }

        //根据起止点划分方法
        private List<PointD> DivSegment(PointD start, PointD end, int div)
        {
            List<PointD> result = new List<PointD>();

            for (int i = 0; i < div; i++)
            {
                PointD point = new PointD();
                // Produces div points including both ends, spaced (end − start)/(div − 1); for
                // example, 0 to 110 with 12 points gives 0, 10, …, 110. With div 1 the single
                // point is 0/0, which is NaN.
                point.X = start.X + i * (end.X - start.X) / (div - 1.0);
                point.Y = start.Y + i * (end.Y - start.Y) / (div - 1.0);
                result.Add(point);
            }
            return result;
        }

        //根据起止点划分方法
        private List<double> DivLine(double start, double end, int div)
        {
            List<double> result = new List<double>();

            for (int i = 0; i < div; i++)
            {
                double point;
                // Scalar counterpart of DivSegment, with the same endpoints and spacing.
                point = start + i * (end - start) / (div - 1.0);
                result.Add(point);
            }
            return result;
        }

        //四线划分
        private double[,] DivFourLine(double topLeft, double topRight, double bottomLeft, double bottomRight, int rowDiv, int colDiv)
        {
            // Each depth is a bilinear blend of the corner depths. For example, top corners 100
            // and 120 on a 12-column row give about 1.82 more per column, from [0,0] = 100 to
            // [0,11] = 120.
            double[,] result = new double[rowDiv, colDiv];

            List<double> pointlist1 = DivLine(topLeft, bottomLeft, rowDiv);
            List<double> pointlist2 = DivLine(topRight, bottomRight, rowDiv);

            for (int j = 0; j < rowDiv; j++)
            {
                List<double> pointlist = DivLine(pointlist1[j], pointlist2[j], colDiv);
                for (int k = 0; k < colDiv; k++)
                {
                    result[j, k] = pointlist[k];
                }
            }

            return result;
        }
        #endregion

        #region Override
        protected override void AddCommandList_MoveToPosition(CTG_CommandList cmdList, int row, int column)
        {
            // Stores the row and column in the point's X and Y for MoveZToSamplePosition, then
            // queues absolute moves rounded to whole steps: the linear step (.Y) goes to the X
            // axis and the rotary step (.X) to the Y axis. Both offsets use the cached X and Y,
            // and an index outside the grid throws IndexOutOfRangeException.
            m_currentWell.X = row;
            m_currentWell.Y = column;
            //YX反解转化
            AddCommandList_MoveXTo(cmdList, (int)Math.Round(m_plate_array[row, column].Y));
            AddCommandList_MoveYTo(cmdList, (int)Math.Round(m_plate_array[row, column].X)); 
        }
        
        protected override void AddCommandList_MoveZToSamplePosition(CTG_CommandList cmdList, bool mix)
        {
            // Reads the depth of the well stored by the last MoveToPosition, or [0,0] if no well
            // has been chosen yet.
            int iCurrentZStep = (int)Math.Round(m_probe_array[m_currentWell.X, m_currentWell.Y]);
            AddCommandList_MoveZTo(cmdList, iCurrentZStep);
        }

        //Mix
        protected override void AddCommandList_Mix(CTG_CommandList cmdList, int mixMilliSeconds, int intensity = 4)
        {

            // The start command carries mixMilliSeconds as its CmdDelay and parameters (1,
            // intensity), and a (0, 0) command of the same type follows, like the on/off pair
            // around round-moving barcode reads.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_WellPlate96_Mix);
            cmd.CmdDelay = mixMilliSeconds;
            cmd.ListPara.Add(1);
            cmd.ListPara.Add(intensity);

            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_WellPlate96_Mix);
            cmd.ListPara.Add(0);
            cmd.ListPara.Add(0);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_ResetAll(CTG_CommandList cmdList)
        {
            // Z is homed before Y and X, the same order MoveTo uses, and the plate mixer is reset
            // last.
            AddCommandList_ResetZ(cmdList);
            AddCommandList_ResetY(cmdList);
            AddCommandList_ResetX(cmdList);
            AddCommandList_ResetPlateMix(cmdList);
        }

        protected override void AddCommandList_ResetPlateMix(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_WellPlate96_Reset_Mix);
            // This reset uses a fixed 2000 ms delay instead of MaxExecuteMilliSeconds.
            cmd.CmdDelay = 2000;
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_MoveToCarousel(CTG_CommandList cmdList)
        {
            // Targets come from m_setting; the offsets come from the cached X and Y.
            AddCommandList_MoveXTo(cmdList, m_setting.CarouselXPos);
            AddCommandList_MoveYTo(cmdList, m_setting.CarouselBarcodePos);
        }

        protected override void AddCommandList_Clean(CTG_CommandList cmdList, int cleanMilliSeconds)
        {
            CTG_Operate  clean = m_operateManage.GetOperate(ECommand.Cmd_SoftClean_Automation);
            if (null != clean)
            {
                cmdList.Append(clean.CmdList);

                // The first Cmd_SamplePP with first parameter 2 anywhere in cmdList gets
                // cleanMilliSeconds as its delay, and that includes commands queued before this
                // call.
                foreach (CTG_Command cmd in cmdList.ListCommand)
                {
                    if (ECommand.Cmd_SamplePP == cmd.CmdType.CmdID &&
                        2 == cmd.ListPara[0])
                    {
                        cmd.CmdDelay = cleanMilliSeconds;
                        break;
                    }
                }

                // Walks backwards so that removals do not shift entries not yet visited. Every
                // lifter reset and lifter status command is stripped from the whole list, not only
                // from the appended operation.
                for(int i = (cmdList.ListCommand.Count - 1); i >= 0; --i)
                {
                    CTG_Command cmd = cmdList.ListCommand[i];
                    if (ECommand.Cmd_Automation_ResetE == cmd.CmdType.CmdID ||
                        ECommand.Cmd_Automation_MoveStatusE == cmd.CmdType.CmdID)
                    {
                        cmdList.ListCommand.Remove(cmd);
                    }
                }
                
            }
        }

        protected override void AddCommandList_MoveTo(CTG_CommandList cmdList, int x, int y, int z)
        {
            // When X and Y already match the cache, only Z moves, to an absolute target.
            if (x == X && y == Y)
            {
                AddCommandList_MoveZTo(cmdList, z);
                return;
            }

            // Z is homed first, and because the cached Z still holds the value from before the
            // reset, z is then passed as a relative step from home; a z of 0 adds no Z move.
            AddCommandList_ResetZ(cmdList);
            AddCommandList_MoveXTo(cmdList, x);
            AddCommandList_MoveYTo(cmdList, y);
            AddCommandList_MoveZ(cmdList, z);
        }
        #endregion

    }
}

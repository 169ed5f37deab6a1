/*
 * Holds four autoloader axis positions as a value type with value equality. Default, with every
 * axis at int.MinValue, stands for a status with no positions set. Equals, both operators and the
 * object override all come down to comparing the four axes.
 */
using System;
using System.Text;
using BelriZa.Command;

namespace BelriZa.Command
{
    public struct CTG_AutoLoaderAxisStatus : IEquatable<CTG_AutoLoaderAxisStatus>
    {
        /// <summary>
        /// Gets 缺省逻辑状态
        /// </summary>
        public static CTG_AutoLoaderAxisStatus Default
        {
            // Returns a copy, since this is a struct, so changing the result never alters the
            // stored Default.
            get { return _Default; }
        }
        /// <summary>
        /// 缺省逻辑状态
        /// </summary>
        private static readonly CTG_AutoLoaderAxisStatus _Default =
            new CTG_AutoLoaderAxisStatus(
                int.MinValue, int.MinValue, int.MinValue, int.MinValue);

        /// <summary>
        /// 运动轴  x
        /// </summary>
        public int X_Axis { get; set; }

        /// <summary>
        /// 运动轴 Revolve
        /// </summary>
        public int Revolve_Axis { get; set; }

        /// <summary>
        /// 运动轴 Probe
        /// </summary>
        public int Probe_Axis { get; set; }

        /// <summary>
        /// 运动轴 Lift
        /// </summary>
        public int Lift_Axis { get; set; }

        /// <summary>
        /// 逻辑状态（构造）
        /// </summary>
        /// <param name="xAxis">运动轴 x </param>
        /// <param name="revolveAxis">运动轴 X 当前所选位置对应的运动轴 Revolve </param>
        /// <param name="probeAxis">运动轴 X 当前所选位置对应的运动轴 Probe </param>
        /// <param name="liftAxis">运动轴 X 当前所选位置对应的运动轴 Lift </param> 
        public CTG_AutoLoaderAxisStatus(int xAxis, int revolveAxis,
            int probeAxis, int liftAxis)
            : this()
        {
            // The : this() call zeroes every field first, which C# requires before auto-property
            // setters run in a struct constructor.
            X_Axis = xAxis;
            Revolve_Axis = revolveAxis;
            Probe_Axis = probeAxis;
            Lift_Axis = liftAxis;
        }

        /// <summary>
        /// 逻辑状态（拷贝构造）
        /// </summary>
        /// <param name="other">逻辑状态</param>
        public CTG_AutoLoaderAxisStatus(CTG_AutoLoaderAxisStatus other)
            : this()
        {
            // Gives the same result as plain assignment, because all four fields are ints.
            X_Axis = other.X_Axis;
            Revolve_Axis = other.Revolve_Axis;
            Probe_Axis = other.Probe_Axis;
            Lift_Axis = other.Lift_Axis;
        }

        /// <summary>
        /// 逻辑状态比较
        /// </summary>
        /// <param name="other">逻辑状态</param>
        /// <returns>是否相等</returns>
        public bool Equals(CTG_AutoLoaderAxisStatus other)
        {
            // All four axes must match; Default equals only another status whose axes are all
            // int.MinValue.
            return X_Axis == other.X_Axis &&
                   Revolve_Axis == other.Revolve_Axis &&
                   Probe_Axis == other.Probe_Axis &&
                   Lift_Axis == other.Lift_Axis;
        }

        /// <summary>
        /// The Object.Equals() override.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true/false</returns>
        public override bool Equals(object obj)
        {
            // Boxed statuses of this type compare by value; null or any other type gives false.
            return (obj is CTG_AutoLoaderAxisStatus && Equals((CTG_AutoLoaderAxisStatus)obj));
        }

        /// <summary>
        /// The Object.GetHashCode() override.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // ValueType.GetHashCode builds the hash from the field values, so statuses that are
            // Equals share a hash.
            return base.GetHashCode();
        }

        /// <summary>
        /// 逻辑状态 
        /// </summary>
        /// <returns>逻辑状态</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The label reads X,Y,Z,T, but the values follow in X, Revolve, Probe, Lift order:
            // axes 1, 2, 3, 4 print as "X,Y,Z,T:1, 2, 3, 4".
            builder.Append("X,Y,Z,T:");
            builder.Append(X_Axis);
            builder.Append(", ");
            builder.Append(Revolve_Axis);
            builder.Append(", ");
            builder.Append(Probe_Axis);
            builder.Append(", ");
            builder.Append(Lift_Axis);
            return builder.ToString();
        }

        /// <summary>
        /// 不等于
        /// </summary>
        /// <param name="left">逻辑状态</param>
        /// <param name="right">逻辑状态</param>
        /// <returns>True 不等; False 相等</returns>
        public static bool operator !=(CTG_AutoLoaderAxisStatus left, CTG_AutoLoaderAxisStatus right)
        {
            // Defined through ==, so the two operators cannot disagree.
            return !(left == right);
        }

        /// <summary>
        /// 等于
        /// </summary>
        /// <param name="left">逻辑状态</param>
        /// <param name="right">逻辑状态</param>
        /// <returns></returns>
        public static bool operator ==(CTG_AutoLoaderAxisStatus left, CTG_AutoLoaderAxisStatus right)
        {
            // Calls the typed Equals overload, so no boxing occurs.
            return left.Equals(right);
        }
    }
}

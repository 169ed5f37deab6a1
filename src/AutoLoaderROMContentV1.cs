/*
 * Defines the calibration record that is stored as JSON in the autoloader EEPROM; the DataMember
 * orders fix the order of the fields in that JSON.
 */
using System;
using System.Runtime.Serialization;

namespace BelriZa
{
    [DataContract]
    public class AutoLoaderROMContentV1
    {
        [DataMember(Order = 0)]
        public Int32 X_Center { set; get; }

        [DataMember(Order = 1)]
        public Int32 X_C { set; get; }

        [DataMember(Order = 2)]
        public Int32 Y_CB { set; get; }

        [DataMember(Order = 3)]
        public Int32 Y_T1 { set; get; }

        [DataMember(Order = 4)]
        public Int32 T_RB { set; get; }

        [DataMember(Order = 5)]
        public Int32 T_A { set; get; }

        [DataMember(Order = 6)]
        public Int32 Z { set; get; }

        /// <summary>
        /// Static, so it is not serialized; Save writes it into the header and Restore rejects any
        /// other stored version.
        /// </summary>
        public static readonly UInt16 Version = 1;
    }
}

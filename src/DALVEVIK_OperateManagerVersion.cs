/*
 * Holds the operation set's three-part version, printed as zero-padded dotted parts and compared
 * part by part.
 */
using System;

namespace BelriZa
{
    [Serializable]
    public class CTG_OperateManagerVersion
    {
        public UInt32 OperateVersion { get; set; }
        public UInt32 CommandVersion { get; set; }
        public UInt32 CommandParameterVersion { get; set; }

        public override string ToString()
        {
            // Each part is padded to three digits: 1, 2, 15 gives "001.002.015", and a part above
            // 999 prints in full.
            return String.Format("{0:000}.{1:000}.{2:000}", OperateVersion, CommandVersion, CommandParameterVersion);
        }

        public override bool Equals(object obj)
        {
            // Using as lets subclasses match and turns null or other types into false.
            CTG_OperateManagerVersion opV = obj as CTG_OperateManagerVersion;
            if (opV == null)
            {
                return false;
            }
            return (OperateVersion == opV.OperateVersion &&
                    CommandVersion == opV.CommandVersion &&
                    CommandParameterVersion == opV.CommandParameterVersion);
        }
    }
}

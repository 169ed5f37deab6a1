/*
 * Holds one named instrument operation: an ID, a name and the command list sent for it, plus
 * sampler, laser, description and a default command list that live only in memory. Binary
 * serialization keeps just the ID, name and command list. The other fields come back at their type
 * defaults, and OnDeserialized rebuilds an empty default list.
 */
using System;
using System.Runtime.Serialization;

namespace BelriZa.Command
{
    [Serializable]
    public class CTG_Operate
    {
        /// <summary>
        /// Binary serialization skips fields marked NonSerialized, and field initializers do not
        /// run on deserialization, so these fields come back as zero or null.
        /// </summary>
        [NonSerialized]
        private EnumOperateLaser m_operateLaser;
        [NonSerialized]
        private EnumOperateSampler m_operateSampler;

        private ECommand m_OperateID;
        [NonSerialized]
        private String m_description = string.Empty;

        /// <summary>
        /// Together with m_OperateID and m_OperateName, this is the only state that survives
        /// serialization.
        /// </summary>
        private CTG_CommandList m_CmdList = new CTG_CommandList();
        [NonSerialized]
        private CTG_CommandList m_CmdListDefault = new CTG_CommandList();

        private String m_OperateName = string.Empty;

        #region Construction and destruction

        public CTG_Operate()
        {
        }

        /// <summary>
        /// Sets every field except the two command lists, which keep their fresh empty instances.
        /// </summary>
        public CTG_Operate(ECommand id, EnumOperateSampler operateSampler, EnumOperateLaser operateLaser, string name, string description)
        {
            m_OperateID = id;
            m_operateSampler = operateSampler;
            m_operateLaser = operateLaser;
            m_OperateName = name;
            m_description = description;
        }

        public CTG_Operate(String strOperateName)
        {
            m_OperateName = strOperateName;
        }

        ~CTG_Operate()
        {
        }

        /// <summary>
        /// Makes CmdListDefault non-null again after deserialization; m_description is not restored
        /// and stays null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Create defalut command list.
            m_CmdListDefault = new CTG_CommandList();
        }

        /// <summary>
        /// Release the resources of the class.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion

        /// <summary>
        /// CtypCmdECHO Send command List.
        /// </summary>
        public CTG_CommandList CmdList
        {
            get { return m_CmdList; }
            set { m_CmdList = value; }
        }

        /// <summary>
        /// CtypCmdECHO Send command List.
        /// </summary>
        public CTG_CommandList CmdListDefault
        {
            get { return m_CmdListDefault; }
            set { m_CmdListDefault = value; }
        }

        /// <summary>
        /// Operation name.
        /// </summary>
        public String OperateName
        {
            get { return m_OperateName; }
            set { m_OperateName = value; }
        }

        /// <summary>
        /// Gets or sets the operate ID.
        /// </summary>
        /// <value>The operate ID.</value>
        public ECommand OperateID
        {
            get { return m_OperateID; }
            set { m_OperateID = value; }
        }

        public EnumOperateSampler OperateSampler
        {
            get { return m_operateSampler; }
            set { m_operateSampler = value; }
        }

        public EnumOperateLaser OperateLaser
        {
            get { return m_operateLaser; }
            set { m_operateLaser = value; }
        }

        /// <summary>
        /// Describe.
        /// </summary>
        public String Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }
}

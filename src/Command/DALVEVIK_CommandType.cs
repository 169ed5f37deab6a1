/*
 * Describes one instrument command as a mutable record: its ECommand identifier, name, note,
 * declared parameter count, hardware flag, category and parameter list. The five-argument
 * constructor fills the scalar fields. The category and the parameter list are set afterwards
 * through their properties.
 */
using System.Collections.Generic;

namespace BelriZa.Command
{
    /// <summary>
    /// 命令类型
    /// </summary>
    public class CTG_CommandType
    {

        /// <summary>
        /// Neither constructor assigns this, so it keeps the enum's default value until CommandType
        /// is set.
        /// </summary>
        private EnumCommandType m_commandType;
        

        private ECommand m_CmdID;
        private int m_CmdParaNum;
        private string m_CmdName = string.Empty;
        private string m_CmdNote = string.Empty;
        /// <summary>
        /// 是否硬件指令
        /// </summary>
        private bool m_bHardCommand;
        /// <summary>
        /// Created per instance, so ListPara starts as an empty list rather than null; it becomes
        /// null only if a caller assigns null.
        /// </summary>
        List<CTG_CommandPara> m_listPara = new List<CTG_CommandPara>();


        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public CTG_CommandType()
        {
        }

       /// <summary>
        /// 构造函数
       /// </summary>
       /// <param name="cmdID">指令ID</param>
       /// <param name="cmdName">指令名称</param>
       /// <param name="cmdNote">指令注释</param>
       /// <param name="cmdParaNum">指令参数个数</param>
       /// <param name="bHardCmd">是否硬指令</param>
        public CTG_CommandType(ECommand cmdID, string cmdName, string cmdNote, int cmdParaNum,bool bHardCmd)
        {
            m_CmdID = cmdID;
            m_CmdName = cmdName;
            m_CmdNote = cmdNote;
            // Stored as given and never compared with how many entries ListPara actually holds, so
            // the two can differ.
            m_CmdParaNum = cmdParaNum;
            m_bHardCommand = bHardCmd;
        }

        ~CTG_CommandType()
        {

        }

        public virtual void Dispose()
        {
        }
        
        /// <summary>
        /// 是否为硬件指令
        /// </summary>
        public bool HardCommand
        {
            get
            {
                return m_bHardCommand;
            }
            set
            {
                m_bHardCommand = value;
            }
        }
        /// <summary>
        /// 指令注释
        /// </summary>
        public string CmdNote
        {
            get { return m_CmdNote; }
            set { m_CmdNote = value; }
        }
        /// <summary>
        /// 指令ID
        /// </summary>
        public ECommand CmdID
        {
            get { return m_CmdID; }
            set { m_CmdID = value; }
        }
        /// <summary>
        /// 指令名称
        /// </summary>
        public string CmdName
        {
            get { return m_CmdName; }
            set { m_CmdName = value; }
        }
        /// <summary>
        /// 指令参数个数
        /// </summary>
        public int CmdParaNum
        {
            get { return m_CmdParaNum; }
            set { m_CmdParaNum = value; }
        }

        /// <summary>
        /// 指令的所有参数
        /// </summary>
        public List<CTG_CommandPara> ListPara
        {
            get { return m_listPara; }
            // Replaces the list reference itself. The getter returns that same list, so callers
            // adding or removing entries change this command's parameters directly.
            set { m_listPara = value; }
        }


        public EnumCommandType CommandType
        {
            get
            {
                return m_commandType;
            }
            set { m_commandType = value; }
        }

    }
}

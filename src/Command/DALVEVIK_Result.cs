/*
 * Holds the outcome of one command: which command answered, an integer result code, and a list of
 * extra integer parameters whose meaning depends on the command. IsSuccess reads only the result
 * code.
 */
using System.Collections.Generic;

namespace BelriZa.Command
{
    /// <summary>
    /// 命令响应结果类
    /// </summary>
    public class CTG_Result
    {
        private ECommand m_CmdID;
        /// <summary>
        /// 响应的命令ID
        /// </summary>
        public ECommand CmdID
        {
            get { return m_CmdID; }
            set { m_CmdID = value; }
        }

        private int m_iResult;
        /// <summary>
        /// 结果，CMD_Define.CTG_CmdReturn
        /// </summary>
        public int Result
        {
            get { return m_iResult; }
            set { m_iResult = value; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add parameters without a null check unless the
        /// setter replaces it.
        /// </summary>
        private List<int> m_listResultPara = new List<int>();
        /// <summary>
        /// 用于扩展额外携带的参数，可根据不同的命令会定义不同意义的参数。
        /// </summary>
        public List<int> ListResultPara
        {
            get { return m_listResultPara; }
            set { m_listResultPara = value; }
        }

        /// <summary>
        /// 用于判断命令是否执行结果
        /// </summary>
        /// <returns>执行成功，返回真；否则，返回假。</returns>
        public bool IsSuccess()
        {
            // Only a code of exactly 0 counts as success; any other value, negative ones included,
            // returns false.
            if (m_iResult == 0)//0,operation successed
            {
                return true;
            }
        
            return false;
        }
    }
}

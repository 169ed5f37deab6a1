/*
 * Hands out the layer's shared services through static properties: error codes, data receiving,
 * command sending, status, operation records, command types, command rules and wave-data handling.
 * Each service is created on first access and then reused for the life of the process.
 * NewCommandSend is the only way to get a fresh instance, and it replaces the shared sender. The
 * CreateCommand overloads build command objects from a type looked up in the shared
 * CommandTypeManage.
 */
using CMN_Command;
using CMN_Checker;

namespace BelriZa.Command
{
	public class CTG_Command_Factory
	{
        #region 成员变量
        /// <summary>
        /// These caches start as null and are filled lazily by the matching properties below. They
        /// are never reset, so each one lives until the process ends.
        /// </summary>
        private static ICommandRuleManage m_CommandRuleManage = null;       //命令规则管理类
        private static ICommandTypeManage m_CommandTypeManage = null;       //命令类型列表管理类
        private static IOperateManage m_OperateManage = null;               //命令操作记录管理类
        private static IStatus m_Status = null;                             //系统状态类
        private static ICommandSend m_CommandSend = null;                   //命令发送类
        private static IDataReceive m_DataReceive = null;                   //数据接收类
        private static IErrorCode m_ErrorCode = null;						//错误代码类
        private static IWaveDataRecevice m_WaveDataRecevice = null;			//波形后处理类 
        #endregion

        //返回错误对象
        public static IErrorCode ErrorCode
        {
            get
            {
                if (m_ErrorCode == null)
                {
                    m_ErrorCode = new CTG_ErrorCode();
                }
                return m_ErrorCode;
            }
        }

        //返回数据处理类
        public static IDataReceive DataReceive
        {
            get
            {
                if (m_DataReceive == null)
                {
                    m_DataReceive = new CTG_DataReceive();
                }
                return m_DataReceive;
            }
        }

        public static ICommandSend NewCommandSend
        {
            get
            {
                // This always builds a new sender and also overwrites the cached one. Every later
                // CommandSend call therefore returns this newest instance, not the sender handed
                // out earlier.
                m_CommandSend = new CTG_CommandSend();
                return m_CommandSend;
            }
        }

		//返回命令发送类
		public static ICommandSend CommandSend
		{
            get
            {
                if (m_CommandSend == null)
                {
                    m_CommandSend = new CTG_CommandSend();
                }
                return m_CommandSend;
            }
		}
		
		//返回设备状态类
        public static IStatus Status
        {
            get
            {
                if (m_Status == null)
                {
                    m_Status = new CTG_Status();
                }
                return m_Status;
            }
        }

		//返回命令操作记录管理类
		public static IOperateManage OperateManage
		{
            get
            {
                if (m_OperateManage == null)
                {
                    m_OperateManage = new CTG_OperateManage();
                }
                return m_OperateManage;
            }
		}

		//返回命令类型列表管理类
		public static ICommandTypeManage CommandTypeManage
		{
            get
            {
                if (m_CommandTypeManage == null)
                {
                    m_CommandTypeManage = new CTG_CommandTypeManage();
                }
                return m_CommandTypeManage;
            }
		}

		//返回命令规则管理类
		public static ICommandRuleManage CommandRuleManage
		{
            get
            {
                if (m_CommandRuleManage == null)
                {
                    m_CommandRuleManage = new CTG_CommandRuleManage();
                }
                return m_CommandRuleManage;
            }
		}

		//创建命令实体类(根据命令类型CmdID)
		public static CTG_Command CreateCommand(ECommand cmdID)
		{
			// The ID is resolved through the shared type manager. An ID that the manager does not
			// know gives null rather than a command with no type, so callers must check the
			// result.
			CTG_CommandType cmdType = CommandTypeManage.GetCommandType(cmdID);
			if(cmdType != null)
			{
				CTG_Command cmd = new CTG_Command(cmdType);
				return cmd;
			}
			else
			{
				return null;
			}
		}

		//创建命令实体类(根据命令类型CmdType)
		public static CTG_Command CreateCommand( CTG_CommandType cmdType )
		{
			// A null type gives null here, matching the ID overload above.
			if(cmdType != null)
			{
				CTG_Command cmd = new CTG_Command(cmdType);
				return cmd;
			}
			else
			{
				return null;
			}
		}

		//创建命令实体类(无命令类型)
		public static CTG_Command CreateCommandNoType()
		{
			// The result has no command type attached. Only the CTG_Command constructor decides
			// what that means.
			CTG_Command cmd = new CTG_Command();
			return cmd;
		}


		//创建全局命令配置控制变量
		public static ICytometerCommandConfigManage CreateCytometerCommandConfigManage()
		{
			// Unlike the services above, this is not cached, so each call returns a separate
			// config manager.
			CTG_CytometerCommandConfigManage cccm = new CTG_CytometerCommandConfigManage();
			return cccm;
		}

        //返回波形后处理类
        public static IWaveDataRecevice WaveDataRecevice
        {
            get
            {
                if (m_WaveDataRecevice == null)
                {
                    m_WaveDataRecevice = new CTG_WaveDataRecevice();
                }
                return m_WaveDataRecevice;
            }
        }
	}
}

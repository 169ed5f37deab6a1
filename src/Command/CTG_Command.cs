/*
 * Holds one device command, made up of its type definition, integer parameters, delay after
 * running, wait flag, note and outcome, alongside runtime-only state that is kept out of
 * serialization. Only the enum ID stands in for the type when saved. OnSerializing copies the ID
 * from the type just before writing, and OnDeserialized rebuilds the type from it through the
 * factory lookup. Copying always gives the copy its own parameter list but shares the type object.
 * The comparison, validity and display methods all read the type definition, so they assume it has
 * been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace BelriZa.Command
{
    [Serializable]
    public class CTG_Command
    {
        /// <summary>
        /// The only link to the command type that gets serialized; the constructors, Copy, the
        /// CmdType setter and OnSerializing keep it in step with m_CmdType.
        /// </summary>
        private ECommand m_CmdID;             //Command ID Enum
        [NonSerialized]
        private CTG_CommandType m_CmdType;    //Command Class (정의된 Command 값)
        private List<int> m_listPara;         //Command Detail (실제 입력된 Command 값)
        private int m_CmdDelay;               //Command 실행 후 다음 Command 실행 Delay 값
        private bool m_bCmdWait;              //Command 실행 하고 장비 신호 올때까지 Wait하고 장비에서 값이 Return되요.
        private string m_CmdNote;             //Command 설명

        [NonSerialized]
        private CommandResult m_CmdResult;    //Command 실행 후 결과값
        [NonSerialized]
        private CTG_Result m_Result;          //Command 실행 후 Return 받은 결과 값.
        [NonSerialized]
        private EventWaitHandle m_EventCommandReturn; //Wait Signal 용 event handle                   
        [NonSerialized]
        private bool m_IsDisconnect = false;   //Device에 연결 되어 있는지 flag 
        #region Property
        public EventWaitHandle EventCommandReturn
        {
            get { return m_EventCommandReturn; }
            set { m_EventCommandReturn = value; }
        }

        public bool IsDisconnect
        {
            get { return m_IsDisconnect; }
            set { m_IsDisconnect = value; }
        }

        public CTG_Result Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

        public CommandResult CmdResult
        {
            get { return m_CmdResult; }
            set { m_CmdResult = value; }
        }

        public string CmdNote
        {
            get { return m_CmdNote; }
            set { m_CmdNote = value; }
        }
        #endregion

        #region Serializable Function

        /// <summary>
        /// Non-serialized fields come back as defaults, so the type is looked up again by the saved
        /// ID and the result is reset to Cmd_None; the factory's type table must know that ID.
        /// </summary>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            //SerializeField Only. Others set field is null
            m_CmdType = CTG_Command_Factory.CommandTypeManage.GetCommandType(m_CmdID);
            m_CmdResult = CommandResult.Cmd_None;
        }

        /// <summary>
        /// Requires m_CmdType to be set, because its ID is read here just before the fields are
        /// written.
        /// </summary>
        [OnSerializing()]
        void OnSerializing(StreamingContext context)
        {
            //SerializeField Only. 
            m_CmdID = m_CmdType.CmdID;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves m_CmdType null, so IsType returns false until CmdType is assigned.
        /// </summary>
        public CTG_Command()
        {
            m_listPara = new List<int>();
            m_CmdDelay = 0;
            m_bCmdWait = false;
            m_CmdNote = String.Empty;
            m_CmdResult = CommandResult.Cmd_None;
        }

        public CTG_Command(CTG_Command command)
        {
            m_CmdType = command.m_CmdType;
            m_CmdID = command.m_CmdID;
            m_CmdDelay = command.m_CmdDelay;
            m_bCmdWait = command.m_bCmdWait;
            m_CmdNote = command.m_CmdNote;

            // A new list, so editing the copy's parameters leaves the source's unchanged.
            m_listPara = new List<int>(command.m_listPara);

            m_CmdResult = command.m_CmdResult;
        }

        public CTG_Command(CTG_CommandType cmdType)
        {
            m_CmdType = cmdType;
            m_CmdID = cmdType.CmdID;
            m_CmdDelay = 0;
            m_bCmdWait = false;
            m_CmdNote = String.Empty;
            // Only the capacity comes from CmdParaNum; the list starts empty, so IsValidPara is
            // false until the parameters are added.
            m_listPara = new List<int>(cmdType.CmdParaNum);
            m_CmdResult = CommandResult.Cmd_None;
        }
        #endregion

        #region Method
        /// <summary>
        /// Overwrites this instance in place the same way the copy constructor fills a new one,
        /// replacing the parameter list rather than clearing it.
        /// </summary>
        public void Copy(CTG_Command command)
        {
            this.m_CmdType = command.m_CmdType;
            this.m_CmdID = command.m_CmdID;
            this.m_CmdDelay = command.m_CmdDelay;
            this.m_bCmdWait = command.m_bCmdWait;
            this.m_CmdNote = command.m_CmdNote;

            this.m_listPara = new List<int>(command.m_listPara);
            this.m_CmdResult = command.m_CmdResult;
        }

        /// <summary>
        /// Two commands match only when the type IDs are equal and the parameters are equal in
        /// count and order; for example [1,2] against [1,2,3] fails on count, and [1,2] against
        /// [2,1] fails at index 0.
        /// </summary>
        public bool IsSameCommand(CTG_Command command)
        {
            if(m_CmdType.CmdID == command.m_CmdType.CmdID)
            {
                if (m_listPara.Count != command.m_listPara.Count)
                {
                    return false;
                }

                //Command 가 같으면 Parameter 값 검사
                for (int i = 0; i < m_listPara.Count; i++)
                {
                    if(m_listPara[i] != command.m_listPara[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public bool IsValidPara()
        {
            // Checks the count only; the parameter values themselves are not checked against the
            // definition.
            if (m_listPara.Count == m_CmdType.CmdParaNum)
            {
                return true;
            }

            return false;
        }

        #endregion

        ~CTG_Command()
        {
        }

        public virtual void Dispose()
        {
        }

        #region public property
        public List<int> ListPara
        {
            get { return m_listPara; }
            set { m_listPara = value; }
        }

        public int CmdDelay
        {
            get { return m_CmdDelay; }
            set { m_CmdDelay = value; }
        }

        public CTG_CommandType CmdType
        {
            get { return m_CmdType; }
            set
            {
                m_CmdType = value;
                // Assigning null leaves the previously stored ID in place.
                if (m_CmdType != null)
                {
                    m_CmdID = m_CmdType.CmdID;
                }
            }
        }

        public bool CmdWait
        {
            get { return m_bCmdWait; }
            set { m_bCmdWait = value; }
        }
        #endregion

        #region Public Function
        public bool IsType()
        {
            if (m_CmdType == null) return false;
            else return true;
        }

        public bool IsSuccess()
        {
            return (m_CmdResult == CommandResult.Cmd_Success) ? true : false;
        }

        /// <summary>
        /// Builds the type name followed by up to three parameters, each preceded by a space, and
        /// stops at the first position where the type defines fewer parameters or the list holds
        /// fewer values. For example, a one-parameter type with values [5] gives the name, a space
        /// and GetName(5).
        /// </summary>
        public string GetCmdDetail()
        {
            string text = String.Empty;
            string text_blank = " ";

            text += CmdType.CmdName;
            text += text_blank;

            CTG_CommandType cmdType = CmdType;

            if (cmdType.CmdParaNum >= 1 && ListPara.Count >= 1)
            {
                CTG_CommandPara para = CmdType.ListPara[0];
                // A plain parameter is shown through its own name lookup; an input-list parameter
                // instead prints every value that follows it.
                if (para.Type != EParaType.Type_InputList)
                {
                    text += para.GetName(ListPara[0]);
                }
                else
                {
                    text += GetInputListValue(0);
                }
            }
            else
            {
                //Command Type이 정의 되어 있지 않으면 cmd 명칭만 return
                return text;
            }

            text += text_blank;

            if (cmdType.CmdParaNum >= 2 && ListPara.Count >= 2)
            {
                CTG_CommandPara para = CmdType.ListPara[1];
                if (para.Type != EParaType.Type_InputList)
                {
                    text += para.GetName(ListPara[1]);
                }
                else
                {
                    text += GetInputListValue(1);
                }
            }
            else
            {
                return text;
            }

            text += text_blank;

            if (cmdType.CmdParaNum >= 3 && ListPara.Count >= 3)
            {
                CTG_CommandPara para = CmdType.ListPara[2];
                if (para.Type != EParaType.Type_InputList)
                {
                    text += para.GetName(ListPara[2]);
                }
                else
                {
                    text += GetInputListValue(2);
                }
            }
            else
            {
                return text;
            }

            return text;
        }

        public int CmdID
        {
            get
            {
                return (int)m_CmdID;
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Joins every value after idx, each followed by a space; values [2,7,9] with idx 0 give "7
        /// 9 ", and nothing after idx gives an empty string.
        /// </summary>
        private string GetInputListValue(int idx)
        {
            string text = String.Empty;

            for (int i = idx + 1; i < ListPara.Count; i++)
            {
                text += ListPara[i].ToString();
                text += " ";
            }

            return text;
        }


        #endregion
    }
}

/*
 * Builds, orders and queues the command lists that drive the cytometer, and defines the named
 * values each control parameter may take. A CTG_CommandList holds an ordered set of commands
 * plus per-run flags; CTG_CommandListQueue hands those lists from producers to a consumer
 * under one lock. Each CTG_CommandPara subclass fills two parallel lists that map display
 * names to device values. CTG_CommandRuleManage keeps, for some commands, the statuses and
 * prerequisite commands they need, and answers lookups in both directions: from a command to its
 * rule and from a prerequisite to the commands that depend on it.
 */
using CTG_Cytometer_RDC;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Collections;
using System.Threading;

namespace BelriZa.Command
{
    /// <summary>
    /// Holds one static setting shared by every caller in the process; it starts as Hidden until
    /// someone assigns WindowStyle.
    /// </summary>
    public class CTG_CommandDebugInfo
    {
        static ProcessWindowStyle m_WindowStyle = ProcessWindowStyle.Hidden;
        public static ProcessWindowStyle WindowStyle
        {
            get { return m_WindowStyle; }
            set { m_WindowStyle = value; }
        }
    }

    /// <summary>
    /// Ordered list of commands plus run-time flags for one execution. Only the success flag, the
    /// wait flag, the command list and its name are written by field-based serialization; every
    /// field marked NonSerialized below is runtime-only state.
    /// </summary>
    [Serializable]
    public class CTG_CommandList
    {
        public string BeginInfo
        {
            get { return m_BeginInfo; }
            set { m_BeginInfo = value; }
        }

        public string EndInfo
        {
            get { return m_EndInfo; }
            set { m_EndInfo = value; }
        }

        public ECytometerStatus CytometerStatus
        {
            get { return m_CytometerStatus; }
            set { m_CytometerStatus = value; }
        }

        public System.Threading.EventWaitHandle EventCommandReturn
        {
            get { return m_EventCommandReturn; }
            set { m_EventCommandReturn = value; }
        }

        public CTG_Cytometer_RDC.EnumOperateType OperateType
        {
            get { return m_OperateType; }
            set { m_OperateType = value; }
        }

        public bool NeedAlertFailedMessage
        {
            get { return m_NeedAlertFailedMessage; }
            set { m_NeedAlertFailedMessage = value; }
        }

        /// <summary>
        /// Is Sampler error,means "Sampler remove" 
        /// </summary>
        public bool IsSamplerError
        {
            get { return m_IsSamplerError; }
            set { m_IsSamplerError = value; }
        }

        public bool IsDisconnect
        {
            get { return m_IsDisconnect; }
            set { m_IsDisconnect = value; }
        }

        public bool IsLoaderDisconnect
        {
            get { return m_isLoaderDisconnect; }
            set { m_isLoaderDisconnect = value; }
        }

        public bool IsCapOpen
        {
            get { return m_isCapOpen; }
            set { m_isCapOpen = value; }
        }

        public bool IsTubeSeizedUp
        {
            get { return m_isTubeSeizedUp; }
            set { m_isTubeSeizedUp = value; }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        public bool CmdListSuccess
        {
            get { return m_bCmdListSuccess; }
            set { m_bCmdListSuccess = value; }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool CmdListWait
        {
            get { return m_bCmdListWait; }
            set { m_bCmdListWait = value; }
        }

        /// <summary>
        /// Queue lookups in CTG_CommandListQueue compare this name with a command's
        /// CmdType.CmdName, so a list built by AddCommand carries its single command's type name
        /// here.
        /// </summary>
        public string CmdListName
        {
            get { return m_CmdListName; }
            set { m_CmdListName = value; }
        }

        /// <summary>
        /// The setter swaps in the caller's list object, so later Add, Up and Down calls change
        /// that same list.
        /// </summary>
        public List<CTG_Command> ListCommand
        {
            get { return m_listCommand; }
            set { m_listCommand = value; }
        }

        /// <summary>
        /// Runs just before field-based serialization writes this object.
        /// </summary>
        [OnSerializing()]
        void OnSerializing(StreamingContext context)
        {
            // Shrinks the list's backing array to its element count, so no unused slots are
            // written with it.
            m_listCommand.TrimExcess();
        }

        bool m_bCmdListSuccess = true;
        bool m_bCmdListWait = false;
        List<CTG_Command> m_listCommand = new List<CTG_Command>();
        string m_CmdListName = string.Empty;
        [NonSerialized]
        string m_BeginInfo = string.Empty;
        [NonSerialized]
        string m_EndInfo = string.Empty;
        [NonSerialized]
        ECytometerStatus m_CytometerStatus;
        /// <summary>
        /// if all command in the command list executed successfully, event Signal, else stop the command List and signal
        /// </summary>
        [NonSerialized]
        System.Threading.EventWaitHandle m_EventCommandReturn;
        /// <summary>
        /// Is Manual or Auto
        /// </summary>
        [NonSerialized]
        CTG_Cytometer_RDC.EnumOperateType m_OperateType;
        /// <summary>
        /// TO SAVE TIME,IF m_bNeedAlertFailedMessage IS FALSE BYPASS ALERT MESSAG WHEN EXECUTE  COMMAND FAILED IN CMDLIST!
        /// </summary>
        [NonSerialized]
        bool m_NeedAlertFailedMessage = true;

        /// <summary>
        /// Is Sampler error,means "Sampler remove" 
        /// </summary>
        [NonSerialized]
        bool m_IsSamplerError = false;
        [NonSerialized]
        bool m_IsDisconnect = false;
        [NonSerialized]
        bool m_isLoaderDisconnect = false;
        [NonSerialized]
        bool m_isCapOpen = false;
        [NonSerialized]
        bool m_isTubeSeizedUp = false;

        public CTG_CommandList()
        {
        }

        ~CTG_CommandList()
        {
        }
        virtual public void Dispose()
        {
        }

        /// <summary>
        /// Appends at the end with no duplicate check, so the same command can appear more than
        /// once.
        /// </summary>
        public void Add(CTG_Command command)
        {
            m_listCommand.Add(command);
        }

        /// <summary>
        /// List.Remove matches by Equals rather than IsSameCommand and removes only the first
        /// match; it does nothing when the command is absent.
        /// </summary>
        public void Delete(CTG_Command command)
        {
            m_listCommand.Remove(command);
        }

        /// <summary>
        /// Moves the command one place toward the front by reversing it with its predecessor. With
        /// [A,B,C], Up(C) finds i = 2, reverses the range starting at 1 of length 2, and gives
        /// [A,C,B]; Up(A) leaves the list unchanged because i is 0.
        /// </summary>
        public void Up(CTG_Command command)
        {
            int i = m_listCommand.IndexOf(command);
            if (i != 0 && m_listCommand.Count >= 2)
            {
                m_listCommand.Reverse(i - 1, 2);
            }
        }

        /// <summary>
        /// Moves the command one place toward the end by reversing it with its successor. With
        /// [A,B,C], Down(A) finds i = 0 and gives [B,A,C]; Down(C) does nothing because it is
        /// already last.
        /// </summary>
        public void Down(CTG_Command command)
        {
            int i = m_listCommand.IndexOf(command);
            if (i != m_listCommand.Count - 1 && m_listCommand.Count >= 2)
            {
                m_listCommand.Reverse(i, 2);
            }
        }

        /// <summary>
        /// Unlike Delete, Up and Down, this matches with IsSameCommand, so it can find an
        /// equivalent command that is a different object; it returns on the first match.
        /// </summary>
        public bool IsExist(CTG_Command cmd)
        {
            foreach (CTG_Command cmdTemp in m_listCommand)
            {
                if (cmdTemp.IsSameCommand(cmd))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copy a new CommandList to this class, it will clear this class
        /// </summary>
        /// <param name="cmdList"></param>
        public void Copy(CTG_CommandList cmdList)
        {
            // Clears this list first, so the old commands are gone even when the source is empty.
            // Each entry added is a new CTG_Command built from the source entry, so the two
            // lists hold different command objects.
            m_listCommand.Clear();
            CTG_Command newCmd;
            foreach (CTG_Command cmd in cmdList.m_listCommand)
            {
                newCmd = new CTG_Command(cmd);
                m_listCommand.Add(newCmd);
            }
        }

        /// <summary>
        /// Returns a neighbour of cmd, not always the following one. With [A,B,C], GetNextCmd(A)
        /// returns B, and GetNextCmd(C) returns B because C is last and the one before it is used.
        /// With a single command the result is null.
        /// </summary>
        public CTG_Command GetNextCmd(CTG_Command cmd)
        {
            int nIndex = m_listCommand.IndexOf(cmd);
            int nCount = m_listCommand.Count;
            if (nCount != 1)
            {
                if (nIndex == m_listCommand.Count - 1)
                {
                    return m_listCommand[nIndex - 1];
                }
                else
                {
                    return m_listCommand[nIndex + 1];
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the existing commands and adds new CTG_Command objects built from each
        /// command of cmdList, in order, at the end.
        /// </summary>
        public void Append(CTG_CommandList cmdList)
        {
            CTG_Command newCmd;
            foreach (CTG_Command cmd in cmdList.m_listCommand)
            {
                newCmd = new CTG_Command(cmd);
                m_listCommand.Add(newCmd);
            }
        }
    }

    /// <summary>
    /// Table of selectable values for one command parameter. Names and values sit in two parallel
    /// lists tied by index, so AddItem must always be used to keep them the same length.
    /// </summary>
    public class CTG_CommandPara
    {
        /// <summary>
        /// Entry i of this list names entry i of m_listParaValue.
        /// </summary>
        List<string> m_listParaName = new List<string>();
        List<int> m_listParaValue = new List<int>();
        /// <summary>
        /// Scaling and ParaCount both default to 1; only the Input and InputList subclasses set
        /// them here.
        /// </summary>
        float m_fScaling = 1;
        int m_nParaCount = 1;
        EParaType m_Type;

        public int ParaCount
        {
            get { return m_nParaCount; }
            set { m_nParaCount = value; }
        }

        public float Scaling
        {
            get { return m_fScaling; }
            set { m_fScaling = value; }
        }

        public EParaType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public List<string> ListParaName
        {
            get { return m_listParaName; }
            set { m_listParaName = value; }
        }

        public List<int> ListParaValue
        {
            get { return m_listParaValue; }
            set { m_listParaValue = value; }
        }

        public void AddItem(string strName, int nValue)
        {
            m_listParaName.Add(strName);
            m_listParaValue.Add(nValue);
        }

        /// <summary>
        /// Maps a device value to its display name through the first index that holds that value.
        /// For Type_Input the lists hold Min and Max bounds rather than choices, so the lookup is
        /// skipped. With the Switch table, GetName(1) returns "ON", while GetName(5) finds no entry
        /// and returns "5".
        /// </summary>
        public string GetName(int nValue)
        {
            if (m_Type != EParaType.Type_Input)
            {
                int nIndex = m_listParaValue.IndexOf(nValue);
                if (nIndex != -1)
                {
                    return m_listParaName[nIndex];
                }
            }
            return nValue.ToString();
        }

        /// <summary>
        /// Reverse of GetName. It returns 0 both for a name whose value is 0 and for an unknown
        /// name, so the two cases can't be told apart. The search is case-sensitive: on the Switch
        /// table, GetValue("on") returns 0.
        /// </summary>
        public int GetValue(string strName)
        {
            if (m_Type != EParaType.Type_Input)
            {
                int nIndex = m_listParaName.IndexOf(strName);
                if (nIndex != -1)
                {
                    return m_listParaValue[nIndex];
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// On/Off Controller
    /// </summary>
    public class CTG_CommandPara_Switch : CTG_CommandPara
    {
        /// <summary>
        /// OFF is 0 and ON is 1, so a parameter of 1 means on.
        /// </summary>
        public CTG_CommandPara_Switch()
        {
            Type = EParaType.Type_Switch;
            AddItem("OFF", 0);
            AddItem("ON", 1);
        }
    }

    /// <summary>
    /// Run/Stop, Pump Controller
    /// </summary>
    public class CTG_CommandPara_Run : CTG_CommandPara
    {
        /// <summary>
        /// Same values as the Switch table but typed as a list: Stop is 0 and Run is 1.
        /// </summary>
        public CTG_CommandPara_Run()
        {
            Type = EParaType.Type_List;
            AddItem("Stop", 0);
            AddItem("Run", 1);
        }
    }

    /// <summary>
    /// Run/Stop, Pump Controller
    /// </summary>
    public class CTG_CommandPara_RunEx : CTG_CommandPara
    {
        /// <summary>
        /// Extends the Run table with Reverse as 2.
        /// </summary>
        public CTG_CommandPara_RunEx()
        {
            Type = EParaType.Type_List;
            AddItem("Stop", 0);
            AddItem("Run", 1);
            AddItem("Reverse", 2);
        }
    }

    /// <summary>
    /// AD Channel
    /// </summary>
    public class CTG_CommandPara_Channel_AD : CTG_CommandPara
    {
        /// <summary>
        /// Builds one entry per configured channel, pairing the channel name with its AD_ID. If two
        /// channels share a name, GetValue returns the first one's ID.
        /// </summary>
        public CTG_CommandPara_Channel_AD(CytometerInfo info)
        {
            Type = EParaType.Type_List;
            foreach (CytometerChannel channel in info.ListChannels)
            {
                AddItem(channel.Channel.ChannelName, channel.AD_ID);
            }
        }
    }

    /// <summary>
    /// DA Channel
    /// </summary>
    public class CTG_CommandPara_Channel_DA : CTG_CommandPara
    {
        /// <summary>
        /// Same as the AD table but maps each channel name to its DA_ID.
        /// </summary>
        public CTG_CommandPara_Channel_DA(CytometerInfo info)
        {
            Type = EParaType.Type_List;
            foreach (CytometerChannel channel in info.ListChannels)
            {
                AddItem(channel.Channel.ChannelName, channel.DA_ID);
            }
        }
    }

    /// <summary>
    /// Input Controller
    /// </summary>
    public class CTG_CommandPara_Input : CTG_CommandPara
    {
        /// <summary>
        /// Stores the allowed range as the entries Min at index 0 and Max at index 1. Type_Input
        /// makes GetName and GetValue skip these entries.
        /// </summary>
        public CTG_CommandPara_Input(int nMin, int nMax, float fScaling)
        {
            Type = EParaType.Type_Input;
            AddItem("Min", nMin);
            AddItem("Max", nMax);
            Scaling = fScaling;
        }
    }

    /// <summary>
    /// InputList Controller
    /// </summary>
    public class CTG_CommandPara_InputList : CTG_CommandPara
    {
        /// <summary>
        /// Only records how many values the parameter takes; no named entries are added.
        /// </summary>
        public CTG_CommandPara_InputList(int nParaCount)
        {
            ParaCount = nParaCount;
            Type = EParaType.Type_InputList;
        }
    }

    /// <summary>
    /// InputBit Controller
    /// </summary>
    public class CTG_CommandPara_InputBit : CTG_CommandPara
    {
        /// <summary>
        /// No named entries are added; the parameter is marked Type_InputBit.
        /// </summary>
        public CTG_CommandPara_InputBit()
        {
            Type = EParaType.Type_InputBit;
        }
    }

    /// <summary>
    /// Color Controller
    /// </summary>
    public class CTG_CommandPara_Color : CTG_CommandPara
    {
        /// <summary>
        /// Values are bit sets: red is 1, green 2 and blue 4, and a mix is their OR, so red and
        /// green is 1|2 = 3 and all three is 7. The entries are not stored in value order, so a
        /// list index is not the value.
        /// </summary>
        public CTG_CommandPara_Color()
        {
            Type = EParaType.Type_List;
            AddItem("black", 0);
            AddItem("red", 1);
            AddItem("green", 2);
            AddItem("blue", 4);
            AddItem("red and green", 3);
            AddItem("blue and green", 6);
            AddItem("red and blue", 5);
            AddItem("red green and blue", 7);
        }
    }

    /// <summary>
    /// Values are the millivolt figures in the names, 4096 and 2048.
    /// </summary>
    public class CTG_CommandPara_TIAMode : CTG_CommandPara
    {
        public CTG_CommandPara_TIAMode()
        {
            Type = EParaType.Type_List;
            AddItem("4096 mv", 4096);
            AddItem("2048 mv", 2048);
        }
    }

    /// <summary>
    /// Index 0 holds an entry with value 0, ahead of And (1) and Or (2).
    /// </summary>
    public class CTG_CommandPara_Logic : CTG_CommandPara
    {
        public CTG_CommandPara_Logic()
        {
            Type = EParaType.Type_List;
            AddItem("", 0);
            AddItem("And", 1);
            AddItem("Or", 2);
        }
    }

    public class CTG_CommandPara_Channel : CTG_CommandPara
    {
        public CTG_CommandPara_Channel()
        {
            Type = EParaType.Type_List;
            AddItem("8 Channel", 8);
            AddItem("16 Channel", 16);
        }
    }

    /// <summary>
    /// Values are not contiguous: the fixed moves use 1 to 5, and the any-status moves use 6, 16
    /// and 17.
    /// </summary>
    public class CTG_CommandPara_SamplerControl : CTG_CommandPara
    {
        public CTG_CommandPara_SamplerControl()
        {
            Type = EParaType.Type_List;
            AddItem("P0 -> P2", 1);
            AddItem("P2 -> P4", 2);
            AddItem("P4 -> P6", 3);
            AddItem("P6 -> P2", 4);
            AddItem("P2 -> P0", 5);
            AddItem("Any status -> P2", 6);
            AddItem("Any status -> P6", 16);
            AddItem("Any status -> P0", 17);
        }
    }

    /// <summary>
    /// Any is -1, so GetName(-1) returns "Any". The other values match the position numbers in
    /// their names.
    /// </summary>
    public class CTG_CommandPara_SamplerStatus : CTG_CommandPara
    {
        public CTG_CommandPara_SamplerStatus()
        {
            Type = EParaType.Type_List;
            AddItem("Any", -1);
            AddItem("P0", 0);
            AddItem("P2", 2);
            AddItem("P4", 4);
            AddItem("P6", 6);
        }
    }

    public class CTG_CommandPara_FullAuto_Mode : CTG_CommandPara
    {
        public CTG_CommandPara_FullAuto_Mode()
        {
            Type = EParaType.Type_List;
            AddItem("Hole Plate 96", 0);
            AddItem("Tube Rack", 1);
        }
    }

    public class CTG_CommandPara_FullAuto_InAndOut : CTG_CommandPara
    {
        public CTG_CommandPara_FullAuto_InAndOut()
        {
            Type = EParaType.Type_List;
            AddItem("In", 0);
            AddItem("Out", 1);
        }
    }

    /// <summary>
    /// Values are one higher than the position numbers in the names, so value 1 shows as P0 and
    /// value 3 as P2.
    /// </summary>
    public class CTG_CommandPara_TubePlate_NeedlePosition : CTG_CommandPara
    {
        public CTG_CommandPara_TubePlate_NeedlePosition()
        {
            Type = EParaType.Type_List;
            AddItem("P0 (retracted position)", 1);
            AddItem("P1 (outer track)", 2);
            AddItem("P2 (inner track)", 3);
        }
    }

    public class CTG_CommandPara_Sampler_Type : CTG_CommandPara
    {
        public CTG_CommandPara_Sampler_Type()
        {
            Type = EParaType.Type_List;
            AddItem("96 Well Plate", 1);
            AddItem("Tube Plate", 2);
            AddItem("Single", 3);
            AddItem("Semi Automatic", 4);
        }
    }

    public class CTG_CommandPara_FSAVibrationFrequence : CTG_CommandPara
    {
        public CTG_CommandPara_FSAVibrationFrequence()
        {
            Type = EParaType.Type_List;
            AddItem("700rpm", 1);
            AddItem("800rpm", 2);
            AddItem("900rpm", 3);
            AddItem("1100rpm", 4);
            AddItem("1300rpm", 5);
            AddItem("1500rpm", 6);
        }
    }

    public class CTG_CommandPara_Laser_Type : CTG_CommandPara
    {
        public CTG_CommandPara_Laser_Type()
        {
            Type = EParaType.Type_List;
            AddItem("Normal", 0);
            AddItem("355nm Laser", 1);
        }
    }

    public class CTG_CommandPara_PD_Gain : CTG_CommandPara
    {
        public CTG_CommandPara_PD_Gain()
        {
            Type = EParaType.Type_List;
            AddItem("1", 1);
            AddItem("2", 2);
            AddItem("4", 4);
            AddItem("5", 5);
            AddItem("8", 8);
            AddItem("10", 10);
            AddItem("16", 16);
            AddItem("32", 32);
        }
    }

    public class CTG_CommandPara_Device_Type : CTG_CommandPara
    {
        public CTG_CommandPara_Device_Type()
        {
            Type = EParaType.Type_List;
            AddItem("4 Laser", 1);
            AddItem("6 Laser", 2);
        }
    }

    public class CTG_CommandPara_Automation_Mode : CTG_CommandPara
    {
        public CTG_CommandPara_Automation_Mode()
        {
            Type = EParaType.Type_List;
            AddItem("Tube", 0);
            AddItem("Plate", 1);
        }
    }

    public class CTG_CommandPara_Automation_UserMode : CTG_CommandPara
    {
        public CTG_CommandPara_Automation_UserMode()
        {
            Type = EParaType.Type_List;
            AddItem("Engineer", 0);
            AddItem("Customer", 1);
        }
    }

    /// <summary>
    /// Here On is 0 and Off is 1, the reverse of the Switch table, so the two tables must not be
    /// swapped.
    /// </summary>
    public class CTG_CommandPara_Automation_Light_Status : CTG_CommandPara
    {
        public CTG_CommandPara_Automation_Light_Status()
        {
            Type = EParaType.Type_List;
            AddItem("On", 0);
            AddItem("Off", 1);
            AddItem("Twinkle", 2);
        }
    }

    /// <summary>
    /// Uses the same inverted coding as the light table: On is 0 and Off is 1.
    /// </summary>
    public class CTG_CommandPara_Automation_Beep_Status : CTG_CommandPara
    {
        public CTG_CommandPara_Automation_Beep_Status()
        {
            Type = EParaType.Type_List;
            AddItem("On", 0);
            AddItem("Off", 1);
        }
    }

    /// <summary>
    /// Disable is 0 and Enable is 1.
    /// </summary>
    public class CTG_CommandPara_Enabel : CTG_CommandPara
    {
        public CTG_CommandPara_Enabel()
        {
            Type = EParaType.Type_List;
            AddItem("Disable", 0);
            AddItem("Enable", 1);
        }
    }

    /// <summary>
    /// 命令队列类，该类的所有方法均是线程安全的
    /// </summary>
    class CTG_CommandListQueue
    {
        /// <summary>
        /// Every member takes a lock on m_CommandListQueue itself, so access from different threads
        /// is serialized on that one object.
        /// </summary>
        public CTG_CommandListQueue()
        {
        }

        /// <summary>
        /// Holds lists first in, first out; 100 is only the starting capacity, and the queue grows
        /// past it.
        /// </summary>
        Queue<CTG_CommandList> m_CommandListQueue = new Queue<CTG_CommandList>(100);
        /// <summary>
        /// Reports whether a queued list's name equals the command's type name, stopping at the
        /// first match.
        /// </summary>
        public bool IsExistCommand(CTG_Command cmd)
        {
            bool bReturn = false;
            lock (m_CommandListQueue)
            {
                foreach (CTG_CommandList cmdTemp in m_CommandListQueue)
                {
                    if (string.Equals(cmdTemp.CmdListName, cmd.CmdType.CmdName))
                    {
                        bReturn = true;
                        break;
                    }
                }
                // When exactly one list is queued, a match is reported as false. With one queued
                // list named X, asking about an X command returns false; with [X, Y] it returns
                // true.
                if (m_CommandListQueue.Count == 1)
                {
                    if (bReturn)
                    {
                        bReturn = false;
                    }
                }
            }
            return bReturn;
        }
        //列队中查找命令名称一致的命令
        public CTG_Command FindCommandType(CTG_Command cmd)
        {
            // Returns the first command of the first list, in queue order, whose name matches; the
            // result is null when none matches. The queue is left unchanged.
            CTG_Command FindCmd = null;
            lock (m_CommandListQueue)
            {
                foreach (CTG_CommandList cmdTemp in m_CommandListQueue)
                {
                    if (string.Equals(cmdTemp.CmdListName, cmd.CmdType.CmdName))
                    {
                        FindCmd = cmdTemp.ListCommand[0];
                        break;
                    }
                }
            }
            return FindCmd;
        }

        /// <summary>
        /// Collects the first command of every matching list in queue order; the result is an empty
        /// list, never null, when nothing matches.
        /// </summary>
        public List<CTG_Command> FindCommandListType(CTG_Command cmd)
        {
            List<CTG_Command> FindCmd = new List<CTG_Command>();
            lock (m_CommandListQueue)
            {
                foreach (CTG_CommandList cmdTemp in m_CommandListQueue)
                {
                    if (string.Equals(cmdTemp.CmdListName, cmd.CmdType.CmdName))
                    {
                        FindCmd.Add(cmdTemp.ListCommand[0]);
                    }
                }
            }
            return FindCmd;
        }

        /// <summary>
        /// Wraps a single command in a new list named after its type, so the name-based lookups
        /// above can find it. The list is built outside the lock to keep the locked section short.
        /// </summary>
        public void AddCommand(CTG_Command cmd)
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = cmd.CmdType.CmdName;
            cmdList.Add(cmd);
            lock (m_CommandListQueue)
            {
                m_CommandListQueue.Enqueue(cmdList);
            }
        }

        /// <summary>
        /// Enqueues the caller's list object as it is; its name is not set here.
        /// </summary>
        public void AddCommandList(CTG_CommandList cmdList)
        {
            lock (m_CommandListQueue)
            {
                m_CommandListQueue.Enqueue(cmdList);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the queue is empty.
        /// </summary>
        public CTG_CommandList GetCommandList()
        {
            CTG_CommandList cmdList = null;
            lock (m_CommandListQueue)
            {
                // The count check and the Dequeue run under the same lock, so two consumers can't
                // both pass the check and then race for one remaining list.
                if (m_CommandListQueue.Count != 0)
                {
                    cmdList = m_CommandListQueue.Dequeue();
                }
            }
            return cmdList;
        }

        /// <summary>
        /// The count is read under the lock, but the answer can be stale as soon as the lock is
        /// released.
        /// </summary>
        public bool IsEmpty()
        {
            int nCount = 0;
            lock (m_CommandListQueue)
            {
                nCount = m_CommandListQueue.Count;
            }
            if (nCount == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Snapshot of the queued list count; another thread may change it right after this
        /// returns.
        /// </summary>
        public int Count
        {
            get
            {
                int nCount;
                lock (m_CommandListQueue)
                {
                    nCount = m_CommandListQueue.Count;
                }
                return nCount;
            }
        }
    }

    /// <summary>
    /// 命令执行规则类
    /// </summary>
    public class CTG_CommandRule
    {
        /// <summary>
        /// 命令规则的目标命令（即该规则针对的命令类型）
        /// </summary>
        CTG_Command m_Cmd;
        /// <summary>
        /// 目标命令执行的前提条件
        /// </summary>
        List<EStatus> m_listPreStatus;
        /// <summary>
        /// Commands that are the rule's prerequisites; GetDependCommand searches these lists in
        /// reverse.
        /// </summary>
        List<CTG_Command> m_listPreCmd;

        /// <summary>
        /// Both lists are created in the constructor, so a rule never starts with null lists; a
        /// setter can still replace them.
        /// </summary>
        public List<CTG_Command> ListPreCmd
        {
            get { return m_listPreCmd; }
            set { m_listPreCmd = value; }
        }

        public CTG_Command Cmd
        {
            get { return m_Cmd; }
            set { m_Cmd = value; }
        }

        public List<EStatus> ListPreStatus
        {
            get { return m_listPreStatus; }
            set { m_listPreStatus = value; }
        }
        public CTG_CommandRule()
        {
            m_listPreStatus = new List<EStatus>();
            m_listPreCmd = new List<CTG_Command>();
        }

        ~CTG_CommandRule()
        {
        }
        virtual public void Dispose()
        {
        }
    }

    /// <summary>
    /// 命令执行规则管理类
    /// </summary>
    public class CTG_CommandRuleManage : ICommandRuleManage
    {
        /// <summary>
        /// 系统命令类型管理器
        /// </summary>
        CTG_CommandTypeManage m_CommandTypeManage;
        /// <summary>
        /// 命令执行规则列表
        /// </summary>
        List<CTG_CommandRule> m_listCommandRule = new List<CTG_CommandRule>();

        /// <summary>
        /// InitRule builds rules only when this is non-null at the time InitRule is called.
        /// </summary>
        public CTG_CommandTypeManage CommandTypeManage
        {
            get { return m_CommandTypeManage; }
            set { m_CommandTypeManage = value; }
        }

        /// <summary>
        /// GetCommandRule returns the first matching rule, so the order of this list decides which
        /// rule wins.
        /// </summary>
        public List<CTG_CommandRule> ListCommandRule
        {
            get { return m_listCommandRule; }
            set { m_listCommandRule = value; }
        }


        /// <summary>
        /// Builds the rule table at construction, subject to the null check at the top of InitRule.
        /// </summary>
        public CTG_CommandRuleManage()
        {
            InitRule();
        }
        ~CTG_CommandRuleManage()
        {
        }

        virtual public void Dispose()
        {
        }

        /// <summary>
        /// 初始化命令执行的详则列表，
        /// 前提条件：m_CommandTypeManage != null
        /// </summary>
        public void InitRule()
        {
            // Returns with the rule list unchanged when no type manager has been set; any rules
            // added earlier stay in place.
            if (m_CommandTypeManage == null)
            {
                return;
            }

            // Rules form a chain: the valves feed SheathDP, SheathDP feeds LiquidDischargePP,
            // LiquidDischargePP feeds both lasers, and SamplePP needs all of them plus a
            // connection. Each target command gets one parameter of 1, which is the ON or Run
            // entry in the Switch and Run value tables.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathDP);
            cmd.ListPara.Add(1);
            CTG_CommandRule c = new CTG_CommandRule();
            c.Cmd = cmd;
            c.ListPreStatus.Add(EStatus.Status_SheathPV_ON);
            c.ListPreStatus.Add(EStatus.Status_WastePV_ON);
            c.ListPreStatus.Add(EStatus.Status_BypassPV_ON);
            CTG_Command sheathpv = null;
            sheathpv = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathPV);
            sheathpv.ListPara.Add(1);
            c.ListPreCmd.Add(sheathpv);
            CTG_Command bypasspv = CTG_Command_Factory.CreateCommand(ECommand.Cmd_BypassPV);
            bypasspv.ListPara.Add(1);
            c.ListPreCmd.Add(bypasspv);
            CTG_Command WastePV = CTG_Command_Factory.CreateCommand(ECommand.Cmd_WastePV);
            WastePV.ListPara.Add(1);
            c.ListPreCmd.Add(WastePV);

            // Rules are appended in the order built, which is the order GetCommandRule and
            // GetDependCommand scan them.
            m_listCommandRule.Add(c);

            // LiquidDischargePP requires SheathDP to be running and lists SheathDP as its one
            // prerequisite command.
            CTG_Command c1cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_LiquidDischargePP);
            c1cmd.ListPara.Add(1);
            CTG_CommandRule c1 = new CTG_CommandRule();
            c1.Cmd = c1cmd;
            c1.ListPreStatus.Add(EStatus.Status_SheathDP_Run);
            CTG_Command SheathDP = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathDP);
            SheathDP.ListPara.Add(1);
            c1.ListPreCmd.Add(SheathDP);
            m_listCommandRule.Add(c1);

            // The red laser rule requires LiquidDischargePP to be running before the laser is
            // switched on.
            CTG_Command c2cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_RedLaser);
            c2cmd.ListPara.Add(1);
            CTG_CommandRule c2 = new CTG_CommandRule();
            c2.Cmd = c2cmd;
            c2.ListPreStatus.Add(EStatus.Status_LiquidDischargePP_Run);
            CTG_Command c21 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_LiquidDischargePP);
            c21.ListPara.Add(1);
            c2.ListPreCmd.Add(c21);
            m_listCommandRule.Add(c2);

            CTG_Command c3Cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_BlueLaser);
            c3Cmd.ListPara.Add(1);
            CTG_CommandRule c3 = new CTG_CommandRule();
            c3.Cmd = c3Cmd;
            c3.ListPreStatus.Add(EStatus.Status_LiquidDischargePP_Run);
            CTG_Command c31 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_LiquidDischargePP);
            c31.ListPara.Add(1);
            c3.ListPreCmd.Add(c31);
            m_listCommandRule.Add(c3);

            // SamplePP has the longest rule: eight statuses, starting with Status_Connect, and
            // seven prerequisite commands covering every earlier step in the chain.
            CTG_Command spCmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplePP);
            spCmd.ListPara.Add(1);
            CTG_CommandRule sp = new CTG_CommandRule();
            sp.Cmd = spCmd;
            sp.ListPreStatus.Add(EStatus.Status_Connect);
            sp.ListPreStatus.Add(EStatus.Status_LiquidDischargePP_Run);
            sp.ListPreStatus.Add(EStatus.Status_RedLaser_ON);
            sp.ListPreStatus.Add(EStatus.Status_BlueLaser_ON);
            sp.ListPreStatus.Add(EStatus.Status_BypassPV_ON);
            sp.ListPreStatus.Add(EStatus.Status_SheathPV_ON);
            sp.ListPreStatus.Add(EStatus.Status_WastePV_ON);
            sp.ListPreStatus.Add(EStatus.Status_SheathDP_Run);

            // One variable is reassigned before each Add, so each list entry is whatever
            // CreateCommand returned for that call.
            CTG_Command sp2 = null;
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathPV);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_BypassPV);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_WastePV);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathDP);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_LiquidDischargePP);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_RedLaser);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            sp2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_BlueLaser);
            sp2.ListPara.Add(1);
            sp.ListPreCmd.Add(sp2);
            // SamplePP is added last, so it is the last rule in the list.
            m_listCommandRule.Add(sp);
        }

        /// <summary>
        /// 获取命令的执行规则（根据指定的命令）
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public CTG_CommandRule GetCommandRule(CTG_Command cmd)
        {
            // Compares with IsSameCommand, so parameters count as far as that method compares
            // them; the result is null when no rule matches.
            foreach (CTG_CommandRule r in m_listCommandRule)
            {
                if (r.Cmd.IsSameCommand(cmd))
                    return r;
            }

            return null;
        }
        /// <summary>
        /// 获取命令的依赖命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public List<CTG_Command> GetDependCommand(CTG_Command cmd)
        {
            // Reverse lookup: returns the target command of every rule that lists cmd as a
            // prerequisite, in rule order. In the rules InitRule builds, SheathDP is a
            // prerequisite of both the LiquidDischargePP rule and the SamplePP rule, so a SheathDP
            // query can return both targets in that order.
            List<CTG_Command> listDependCommand = new List<CTG_Command>();
            foreach (CTG_CommandRule r in m_listCommandRule)
            {
                foreach (CTG_Command c in r.ListPreCmd)
                {
                    if (c.IsSameCommand(cmd))
                    {
                        listDependCommand.Add(r.Cmd);
                        // Stops scanning this rule's prerequisites after the first match, so each
                        // rule adds its target at most once even if cmd matches several of its
                        // prerequisites.
                        break;
                    }
                }
            }

            return listDependCommand;
        }
    }
}

/*
 * Keeps an in-memory picture of the instrument's state as a list of status values, one per part,
 * with the part's EPartment value as the index, plus a list of error and warning codes. After each
 * command finishes, CommandStatus reads the command's parameters and the device's reply, writes
 * new states through UpdateCommandStatus and returns only the statuses that actually changed. It
 * also fills the shared CTG_CytometerBaseInfo with instrument type, dongle, version, model and
 * serial data, and keeps the autoloader barcode, bay, tube, swab and axis readings in private
 * fields. DependStatus predicts the states a command list would leave, CheckPreStatus tests that
 * required states are present, and CheckStatus compares a given state list against the stored one,
 * recording problems through CheckErrorCode. The constructor must build the status list before any
 * of these index it.
 */
using CMN_Command;
using CTG_Cytometer_RDC;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;


namespace BelriZa.Command
{
    /// <summary>
    /// デバイスステータス
    /// </summary>
    public class CTG_Status:IStatus
    {
        /// <summary>
        /// デバイスステータスリスト
        /// </summary>
        List<EStatus> m_ListStatus;

        /// <summary>
        /// エラーコードリスト
        /// </summary>
        List<ErrorCode> m_ListErrCode;

        /// <summary>
        /// バーコード
        /// </summary>
        string m_barcode = string.Empty;

        /// <summary>
        /// バーコード
        /// </summary>
        public string Barcode
        {
            // Holds the characters from the last barcode command. CommandStatus clears it at the
            // start of every such command, so after a failed read it holds nothing from an earlier
            // read.
            get
            {
                return m_barcode;
            }
        }

        /// <summary>
        /// ベイ状態
        /// </summary>
        EUniversalLoaderBayStatus m_bayStatus;

        /// <summary>
        /// ベイ状態
        /// </summary>
        public EUniversalLoaderBayStatus BayStatus
        {
             // Set only by the bay command. It is reset to None first and then becomes Carousel
             // for a reported type 1 or Plate for type 2, so a failed command or any other type
             // leaves None.
             get
             {
                 return m_bayStatus;
             }
        }

        /// <summary>
        /// スワブ位置確認
        /// </summary>
        bool m_swabPhotoCovered = true;

        /// <summary>
        /// スワブ位置確認
        /// </summary>
        public bool SwabPhotoCovered
        {
            // Starts true and changes only on a successful photo-status reading, where a sixth
            // reply value of zero means covered. A failed reading keeps whatever value was there
            // before.
            get
            {
                return m_swabPhotoCovered;
            }
        }


        /// <summary>
        /// オートローダー軸状態
        /// </summary>
        CTG_AutoLoaderAxisStatus m_autoloaderAxisStatus = CTG_AutoLoaderAxisStatus.Default;

        /// <summary>
        /// オートローダー軸状態
        /// </summary>
        public CTG_AutoLoaderAxisStatus AutoloaderAxisStatus
        {
            // Replaced as a whole by the step-all axis command: built from the first four reply
            // values on success, and reset to the Default instance on failure.
            get
            {
                return m_autoloaderAxisStatus;
            }
        }

        /// <summary>
        /// チューブ有無
        /// </summary>
        bool m_isHaveTube = true;

        /// <summary>
        /// チューブ有無
        /// </summary>
        public bool IsHaveTube
        {
            // Starts true. The tube-status command clears it before looking at the result, so it
            // becomes true again only when a successful reply's first value is nonzero.
            get
            {
                return m_isHaveTube;
            }
        }

        /// <summary>
        /// エラーコードリスト
        /// </summary>
        public List<ErrorCode> ListErrCode
        {
            // Codes pile up across calls: CheckErrorCode only appends and nothing in this class
            // removes entries. A caller that wants the codes of one check alone must clear the
            // list or replace it through the setter first.
            get
            {
                return m_ListErrCode;
            }
            // Replacing the list hands ownership to the caller's object; later calls to
            // CheckErrorCode append to that new list.
            set
            {
                m_ListErrCode = value;
            }
        }

        /// <summary>
        /// デバイスステータスリスト
        /// </summary>
        public List<EStatus> ListStatus
        {
            // Each slot holds the state of the part whose EPartment value equals its index. A list
            // set from outside must keep that layout and have enough slots, because every update
            // and check indexes it by part number.
            get
            {
                return m_ListStatus;
            }
            // CheckStatus walks every slot of this list, so a replacement with more slots than the
            // expected lists passed to CheckStatus would make that method read past their end.
            set
            {
                m_ListStatus=value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CTG_Status()
        {
            // Both lists must exist before InitStatus runs, since InitStatus fills the status list
            // and other methods append to the error list.
            m_ListStatus = new List<EStatus>();
            m_ListErrCode = new List<ErrorCode>();

            // After this call every part has its idle, off, normal or unknown state, and the
            // device counts as disconnected until a connect command succeeds.
            InitStatus();
        }

        /// <summary>
        /// デコンストラクタ
        /// </summary>
        ~CTG_Status()
        {

        }

        /// <summary>
        /// 初期値設定
        /// </summary>
        private void InitStatus()
        {
            // One slot per part is added first so that the assignments below can index by part
            // number.
            for (int i = 0; i < (int)EPartment.Part_End; i++)
            {
                m_ListStatus.Add(EStatus.Status_None);
            }
            // Parts not assigned below keep Status_None, for example the hatch cover and the
            // autoloader connection, which only the cap-status and autoloader connect commands set
            // later.
            m_ListStatus[(int)EPartment.Part_Connect] = EStatus.Status_Disconnect;
            m_ListStatus[(int)EPartment.Part_LiquidDischargePP] = EStatus.Status_LiquidDischargePP_Stop;
            m_ListStatus[(int)EPartment.Part_RedLaser] = EStatus.Status_RedLaser_OFF;
            m_ListStatus[(int)EPartment.Part_BlueLaser] = EStatus.Status_BlueLaser_OFF;

            m_ListStatus[(int)EPartment.Part_VioletLaser] = EStatus.Status_VioletLaser_OFF;
            m_ListStatus[(int)EPartment.Part_UVLaser] = EStatus.Status_UVLaser_OFF;
            m_ListStatus[(int)EPartment.Part_BlueLaser] = EStatus.Status_BlueLaser_OFF;
            m_ListStatus[(int)EPartment.Part_UltravioletLaser] = EStatus.Status_UltravioletLaser_OFF;
            m_ListStatus[(int)EPartment.Part_InfraredLaser] = EStatus.Status_InfraredLaser_OFF;

            m_ListStatus[(int)EPartment.Part_SamplePP] = EStatus.Status_SamplePP_Stop;
            m_ListStatus[(int)EPartment.Part_SheathDP] = EStatus.Status_SheathDP_Stop;
            m_ListStatus[(int)EPartment.Part_SheathPV] = EStatus.Status_SheathPV_OFF;
            m_ListStatus[(int)EPartment.Part_ThrottlePV] = EStatus.Status_ThrottlePV_OFF;
            m_ListStatus[(int)EPartment.Part_WastePV] = EStatus.Status_WastePV_OFF;
            m_ListStatus[(int)EPartment.Part_WashPP] = EStatus.Status_WashPP_Stop;
            m_ListStatus[(int)EPartment.Part_BubblePV] = EStatus.Status_BubblePV_OFF;
            m_ListStatus[(int)EPartment.Part_BypassPV] = EStatus.Status_BypassPV_OFF;
            m_ListStatus[(int)EPartment.Part_Alarm] = EStatus.Status_Alarm_OFF;
            m_ListStatus[(int)EPartment.Part_Indicator] = EStatus.Status_Indicator_OFF;
            m_ListStatus[(int)EPartment.Part_FacePlateSwitch] = EStatus.Status_FacePlateSwitch_OFF;
            m_ListStatus[(int)EPartment.Part_LED] = EStatus.Status_LED_OFF;
            m_ListStatus[(int)EPartment.Part_Collect] = EStatus.Status_Collect_Stop;
            // The fluid levels start as normal, so CheckErrorCode reports nothing for them until a
            // warning or error value arrives.
            m_ListStatus[(int)EPartment.Part_Waste] = EStatus.Status_Waste_Normal;
            m_ListStatus[(int)EPartment.Part_Sheath] = EStatus.Status_Sheath_Normal;
            m_ListStatus[(int)EPartment.Part_Wash] = EStatus.Status_Wash_Normal;
            // The sampler position starts at P2. The status-get command never writes this slot;
            // only the sampler status query with parameter -1 does.
            m_ListStatus[(int)EPartment.Part_SAS_Position] = EStatus.Status_SAS_Pos_P2;
            m_ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_Normal;
            m_ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_Unknown;
            m_ListStatus[(int)EPartment.Part_Power] = EStatus.Status_Power_Unknown;
            // After initialization the list has exactly thirty entries, and only UpdateStatus,
            // UpdateCommandStatus or the ListStatus setter change it afterwards.
            m_ListStatus[(int)EPartment.Part_AutomationConnect] = EStatus.Status_Automation_Unknown;
        }

        /// <summary>
        /// 前提条件をチェック
        /// </summary>
        /// <param name="listPreStatus">前提条件リスト</param>
        /// <returns>true:前提条件OK／false:前提条件NG</returns>
        public bool CheckPreStatus(List<EStatus> listPreStatus)
        {
            // Starts true, so an empty requirement list passes. The loop stops at the first
            // required status that is missing and returns false.
            bool preState = true;
            foreach (EStatus estatus in listPreStatus)
            {
                // The stored list is searched as a whole rather than at a particular part's slot,
                // so a required status counts as met if any slot holds it. For example, a
                // requirement of SheathDP_Run and WastePV_ON fails as soon as SheathDP_Run is
                // absent, without looking at the valve.
                preState = m_ListStatus.Contains(estatus);
                if (preState == false)
                {
                    break;
                }
            }
            return preState;
        }

        /// <summary>
        /// ステータスチェック
        /// </summary>
        /// <param name="listStatus">ステータスリスト</param>
        /// <returns></returns>
        public bool CheckStatus(List<EStatus> listStatus)
        {
            // Returns true if any checked slot reported a problem. The given list must have at
            // least as many entries as the stored list, because it is indexed with the same i and
            // a shorter list makes the indexer throw.
            bool bRet = false;
            for (int i = 0; i < m_ListStatus.Count; i++)
            {
                // A slot is checked when the stored and given values differ. The Waste, Sheath and
                // Wash slots are checked even when they match, so fluid warnings and errors are
                // always evaluated. For example, stored SamplePP
                // Stop against a given Run adds Err_SamplePP, while Stop against Stop is skipped.
                if (m_ListStatus[i] != listStatus[i] || (i >= (int)EPartment.Part_Waste && i <= (int)EPartment.Part_Wash))  //Waste/Sheath/Wash必須チェック
                {
                    // The value handed on is the one from the given list, not the stored one, so
                    // the warning and error tests for Waste, Sheath and Wash look at the caller's
                    // values.
                    bool bComm = CheckErrorCode((EPartment)i, listStatus[i]);
                    if (bComm)
                    {
                        // bRet only ever moves from false to true. One problem anywhere makes the
                        // whole check fail, while later slots still get their codes added.
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// エラーコードチェック
        /// </summary>
        /// <param name="part">部品</param>
        /// <param name="status">デバイスステータス</param>
        /// <returns></returns>
        public bool CheckErrorCode(EPartment part, EStatus status)
        {
            // Starts true, so every part reports a problem unless one of the Waste, Sheath or Wash
            // cases sets it false. Pump, valve, laser, alarm and indicator parts add their code
            // without looking at the status, because CheckStatus only reaches them when the stored
            // and given values differ. Codes are appended, so checking the same part twice adds
            // its code twice.
            bool bComm = true;
            switch(part)
            {
                case EPartment.Part_LiquidDischargePP:
                    m_ListErrCode.Add(ErrorCode.Err_LaserPower);
                    break;
                case EPartment.Part_RedLaser:
                    m_ListErrCode.Add(ErrorCode.Err_RedLaser);
                    break;
                case EPartment.Part_BlueLaser:
                    m_ListErrCode.Add(ErrorCode.Err_BlueLaser);
                    break;
                case EPartment.Part_VioletLaser:
                    m_ListErrCode.Add(ErrorCode.Err_VioletLaser);
                    break;
                case EPartment.Part_UVLaser:
                    m_ListErrCode.Add(ErrorCode.Err_UVLaser);
                    break;
                case EPartment.Part_UltravioletLaser:
                    m_ListErrCode.Add(ErrorCode.Err_UltravioletLaser);
                    break;
                case EPartment.Part_InfraredLaser:
                    m_ListErrCode.Add(ErrorCode.Err_InfraredLaser);
                    break;
                case EPartment.Part_SamplePP:
                    m_ListErrCode.Add(ErrorCode.Err_SamplePP);
                    break;
                case EPartment.Part_SheathDP:
                    m_ListErrCode.Add(ErrorCode.Err_SheathDP);
                    break;
                case EPartment.Part_SheathPV:
                    m_ListErrCode.Add(ErrorCode.Err_SheathPV);
                    break;
                case EPartment.Part_ThrottlePV:
                    m_ListErrCode.Add(ErrorCode.Err_SheathVM);
                    break;
                case EPartment.Part_WastePV:
                    m_ListErrCode.Add(ErrorCode.Err_WastePV);
                    break;
                case EPartment.Part_BubblePV:
                    m_ListErrCode.Add(ErrorCode.Err_BubblePV);
                    break;
                case EPartment.Part_BypassPV:
                    m_ListErrCode.Add(ErrorCode.Err_BypassPV);
                    break;
                case EPartment.Part_Alarm:
                    m_ListErrCode.Add(ErrorCode.Err_Alarm);
                    break;
                case EPartment.Part_Indicator:
                    m_ListErrCode.Add(ErrorCode.Err_Indicator);
                    break;
                case EPartment.Part_FacePlateSwitch:
                    m_ListErrCode.Add(ErrorCode.Err_FacePlateSwitch);
                    break;
                case EPartment.Part_LED:
                    m_ListErrCode.Add(ErrorCode.Err_LED);
                    break;
                case EPartment.Part_WashPP:
                    m_ListErrCode.Add(ErrorCode.Err_WashPP);
                    break;
                case EPartment.Part_Collect:
                    m_ListErrCode.Add(ErrorCode.Err_Collect);
                    break;
                case EPartment.Part_Waste:
                    // Example: Status_Waste_Warning adds Warn_Waste and returns true;
                    // Status_Waste_Error adds Err_Waste and returns true; Status_Waste_Normal adds
                    // nothing and returns false. This lets CheckStatus check this slot on every
                    // call without raising anything while levels are normal.
                    if (status == EStatus.Status_Waste_Warning)
                    {
                        m_ListErrCode.Add(ErrorCode.Warn_Waste);
                    }
                    else if (status == EStatus.Status_Waste_Error)
                    {
                        m_ListErrCode.Add(ErrorCode.Err_Waste);
                    }
                    else
                    {
                        bComm = false;
                    }
                    break;
                case EPartment.Part_Sheath:
                    // Same three-way rule as Waste: the sheath warning adds Warn_Sheath, the
                    // sheath error adds Err_Sheath, and any other value returns false without a
                    // code.
                    if (status == EStatus.Status_Sheath_Warning)
                    {
                        m_ListErrCode.Add(ErrorCode.Warn_Sheath);
                    }
                    else if (status == EStatus.Status_Sheath_Error)
                    {
                        m_ListErrCode.Add(ErrorCode.Err_Sheath);
                    }
                    else
                    {
                        bComm = false;
                    }
                    break;
                case EPartment.Part_Wash:
                    // Same three-way rule for the wash fluid, giving Warn_Wash, Err_Wash or a
                    // false return.
                    if (status == EStatus.Status_Wash_Warning)
                    {
                        m_ListErrCode.Add(ErrorCode.Warn_Wash);
                    }
                    else if (status == EStatus.Status_Wash_Error)
                    {
                        m_ListErrCode.Add(ErrorCode.Err_Wash);
                    }
                    else
                    {
                        bComm = false;
                    }
                    break;
                // A part with no case here adds no code, yet still returns true, because bComm
                // keeps its initial value.
                default:
                    break;
            }
            return bComm;
        }

        /// <summary>
        /// デバイスステータス更新
        /// </summary>
        /// <param name="part">部品</param>
        /// <param name="status">デバイスステータス</param>
        /// <param name="listStatusChange">変更リスト</param>
        private void UpdateCommandStatus(EPartment part, EStatus status, List<EStatus> listStatusChange)
        {
            // The slot is written, and the status added to the change list, only when the value is
            // new. Setting a part to the state it already has adds nothing, so CommandStatus
            // returns real transitions only.
            if (m_ListStatus[(int)part] != status)
            {
                m_ListStatus[(int)part] = status;
                // The caller's list is shared by every update made for one command, so one command
                // that changes two parts, such as a successful connect, reports both.
                listStatusChange.Add(status);
            }
        }

        /// <summary>
        /// デバイスステータス更新
        /// </summary>
        /// <param name="part">部品</param>
        /// <param name="status">デバイスステータス</param>
        /// <returns>変更リスト</returns>
        public List<EStatus> UpdateStatus(EPartment part, EStatus status)
        {
            // Follows the same change-only rule as UpdateCommandStatus but for a single part set
            // from outside. It returns a one-item list when the state changes and an empty list
            // otherwise; the part's value must be a valid index into the stored list.
            List<EStatus> listStatusChange = new List<EStatus>();
            if (m_ListStatus[(int)part] != status)
            {
                m_ListStatus[(int)part] = status;
                listStatusChange.Add(status);
            }
            return listStatusChange;
        }

        /// <summary>
        /// デバイスステータス更新
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="result">結果</param>
        /// <returns>変更リスト</returns>
        public List<EStatus> CommandStatus(CTG_Command cmd,CTG_Result result)
        {
            // Receives every status that changes while this command's result is applied. Commands
            // that only fill fields or CTG_CytometerBaseInfo leave it empty.
            List<EStatus> listStatusChange = new List<EStatus>();


            // Dispatches on the command id. Ids without a case, and the autoloader query commands
            // near the end, return an empty list and change nothing.
            switch (cmd.CmdType.CmdID)
            {
                case ECommand.Cmd_LiquidDischargePP: //ドレンポンプの制御コマンド
                    // State changes only when the command succeeded, so a failed pump command
                    // leaves the last state the device accepted. The first command parameter picks
                    // the new state: EPPStatus.Off stops the pump and any other value is recorded
                    // as running.
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_LiquidDischargePP, EStatus.Status_LiquidDischargePP_Stop, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_LiquidDischargePP, EStatus.Status_LiquidDischargePP_Run, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_RedLaser: //レッドレーザの駆動状態制御コマンド
                    if (result.IsSuccess())
                    {
                        // For the lasers the first parameter is compared with zero: zero records
                        // off and any other value records on.
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_RedLaser, EStatus.Status_RedLaser_OFF, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_RedLaser, EStatus.Status_RedLaser_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_BlueLaser: //ブルーレーザの駆動状態制御コマンド
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_BlueLaser, EStatus.Status_BlueLaser_OFF, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_BlueLaser, EStatus.Status_BlueLaser_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_SamplePP: //サンプリングポンプの制御コマンド
                    if (result.IsSuccess())
                    {
                        // The sample pump has three outcomes: Off records Stop, DefaultOn records
                        // Run, and any other parameter value is recorded as Reserve.
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_SamplePP, EStatus.Status_SamplePP_Stop, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_SamplePP, EStatus.Status_SamplePP_Run, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_SamplePP, EStatus.Status_SamplePP_Reserve, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_SheathDP: //シースポンプの制御コマンド
                    if (result.IsSuccess())
                    {
                        // Only Off and DefaultOn change the sheath pump. Any other parameter value
                        // leaves the stored state as it was, even when the command succeeded.
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_SheathDP, EStatus.Status_SheathDP_Stop, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_SheathDP, EStatus.Status_SheathDP_Run, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_SheathPV: //シースバルブの制御コマンド
                    if (result.IsSuccess())
                    {
                        // The valves follow the same two-value rule as the sheath pump: Off and
                        // DefaultOn map to OFF and ON, and other values change nothing.
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_SheathPV, EStatus.Status_SheathPV_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_SheathPV, EStatus.Status_SheathPV_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_ThrottlePV: //スロットルバルブの制御コマンド
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_ThrottlePV, EStatus.Status_ThrottlePV_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_ThrottlePV, EStatus.Status_ThrottlePV_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_WastePV: //ウェストバルブの制御コマンド
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_WastePV, EStatus.Status_WastePV_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_WastePV, EStatus.Status_WastePV_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_WashPP: //ウォッシュポンプの制御コマンド
                    if (result.IsSuccess())
                    {
                        // The wash pump follows the sample pump's three-way rule: Off is Stop,
                        // DefaultOn is Run and every other value is Reserve.
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_WashPP, EStatus.Status_WashPP_Stop, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_WashPP, EStatus.Status_WashPP_Run, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_WashPP, EStatus.Status_WashPP_Reserve, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_BubblePV: //バブルトラップバルブの制御コマンド
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_BubblePV, EStatus.Status_BubblePV_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_BubblePV, EStatus.Status_BubblePV_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_BypassPV: //バイパスバルブの制御コマンド
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPPStatus.Off)
                        {
                            UpdateCommandStatus(EPartment.Part_BypassPV, EStatus.Status_BypassPV_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                        {
                            UpdateCommandStatus(EPartment.Part_BypassPV, EStatus.Status_BypassPV_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_Alarm:
                    if (result.IsSuccess())
                    {
                        // The alarm accepts only 0 and 1 as the first parameter; any other value
                        // leaves the alarm state unchanged.
                        if (cmd.ListPara[0] == (int)SwitchStatus.OFF)
                        {
                            UpdateCommandStatus(EPartment.Part_Alarm, EStatus.Status_Alarm_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)SwitchStatus.ON)
                        {
                            UpdateCommandStatus(EPartment.Part_Alarm, EStatus.Status_Alarm_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_Indicator:
                    if (result.IsSuccess())
                    {
                        // The indicator uses the same 0 and 1 rule as the alarm.
                        if (cmd.ListPara[0] == (int)SwitchStatus.OFF)
                        {
                            UpdateCommandStatus(EPartment.Part_Indicator, EStatus.Status_Indicator_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == (int)SwitchStatus.ON)
                        {
                            UpdateCommandStatus(EPartment.Part_Indicator, EStatus.Status_Indicator_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_VioletLaser:
                    if (result.IsSuccess())
                    {
                        // Unlike the red, blue and UV lasers, the violet laser changes only for
                        // exactly 0 or 1; other values keep its previous state.
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_VioletLaser, EStatus.Status_VioletLaser_OFF, listStatusChange);
                        }
                        else if (cmd.ListPara[0] == 1)
                        {
                            UpdateCommandStatus(EPartment.Part_VioletLaser, EStatus.Status_VioletLaser_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_UVLaser:
                    if (result.IsSuccess())
                    {
                        // The UV laser records off for zero and on for every other parameter
                        // value.
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_UVLaser, EStatus.Status_UVLaser_OFF, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_UVLaser, EStatus.Status_UVLaser_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_Sampler_Status:
                    // Only a query, marked by a first parameter of -1, updates the stored
                    // position. A successful sampler status command with any other parameter
                    // changes nothing here.
                    if (cmd.ListPara[0] == (int)EnumSamplerCmd.SAMPLER_ALL_STATUS_SEND && result.IsSuccess())
                    {
                        // The first reply value is the reported position. A value matching none of
                        // the SAS_Pos cases falls to the default branch and keeps the previous
                        // position.
                        int iStatus = result.ListResultPara[0];
                        switch (iStatus)
                        {
                            case (int)SAS_Pos.P0:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P0, listStatusChange);
                                break;
                            case (int)SAS_Pos.P1:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P1, listStatusChange);
                                break;
                            case (int)SAS_Pos.P2:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P2, listStatusChange);
                                break;
                            case (int)SAS_Pos.P3:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P3, listStatusChange);
                                break;
                            case (int)SAS_Pos.P4:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P4, listStatusChange);
                                break;
                            case (int)SAS_Pos.P5:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P5, listStatusChange);
                                break;
                            case (int)SAS_Pos.P6:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P6, listStatusChange);
                                break;
                            case (int)SAS_Pos.P7:
                                UpdateCommandStatus(EPartment.Part_SAS_Position, EStatus.Status_SAS_Pos_P7, listStatusChange);
                                break;
                            default:
                                break;
                        }                        
                    }
                    break;
                case ECommand.Cmd_Status: //ステータスの取得コマンドの取得
                    if (result.IsSuccess())
                    {
                        // The reply is a flat list of part and status pairs read two at a time.
                        // For example, the values [a, b, c, d] set part a to status b and part c
                        // to status d. The count must be even, because each part's status is read
                        // from the next index.
                        for (int i = 0; i < result.ListResultPara.Count; i = i+2)
                        {
                            // The sampler position pair is skipped, so only the sampler status
                            // query decides that slot. Every other part value in the reply must be
                            // a valid index into the stored list.
                            if (result.ListResultPara[i] != (int)EPartment.Part_SAS_Position)
                            {
                                int iStatus = result.ListResultPara[i + 1];
                                UpdateCommandStatus((EPartment)result.ListResultPara[i], (EStatus)iStatus, listStatusChange);
                            }                            
                        }
                    }
                    break;
                case ECommand.Cmd_SoftConnect: //ソフト接続
                    if (result.IsSuccess())
                    {
                        // A successful connect marks the device connected and then reads two reply
                        // values: the first gives the instrument type and the second gives the
                        // power state. These are read from cmd.Result, not from the result
                        // argument, so cmd.Result must already carry the reply.
                        UpdateCommandStatus(EPartment.Part_Connect, EStatus.Status_Connect, listStatusChange);
                        int iCytometerType = cmd.Result.ListResultPara[0];
                        // Any type value other than FlowVision is recorded as a plain cytometer.
                        // The type goes into the shared CTG_CytometerBaseInfo, not into this
                        // object's status list, so it is not reported as a change.
                        if(iCytometerType == (int)CytometerType.FlowVision)
                        {
                            CTG_CytometerBaseInfo.CytometerType = CytometerType.FlowVision;
                        }
                        else
                        {
                            CTG_CytometerBaseInfo.CytometerType = CytometerType.Cytometer;
                        }
                        int iPower = cmd.Result.ListResultPara[1];
                        // A power value of zero records power off; any other value records power
                        // on.
                        if (iPower == 0)
                        {
                            UpdateCommandStatus(EPartment.Part_Power, EStatus.Status_Power_Off, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_Power, EStatus.Status_Power_On, listStatusChange);
                        }
                    }
                    else
                    {
                        // A failed connect marks the device disconnected. The power state and
                        // instrument type keep their previous values.
                        UpdateCommandStatus(EPartment.Part_Connect, EStatus.Status_Disconnect, listStatusChange);
                    }
                    break;
                case ECommand.Cmd_Dongle_Get: //ドングル情報取得
                    if (result.IsSuccess())
                    {
                        // A first reply value of 1 means a dongle is present. The second value is
                        // the key length and the key characters follow from index 2, one per
                        // value, so a key of n characters needs a reply of at least n plus 2
                        // values.
                        int iExist = cmd.Result.ListResultPara[0];
                        if (iExist == 1)
                        {
                            CTG_CytometerBaseInfo.IsDongleExist = true;
                            int iDongleKeyLen = cmd.Result.ListResultPara[1];
                            string sDongleKey = string.Empty;
                            for(int j = 0; j < iDongleKeyLen; j++)
                            {
                                // Each value is cast straight to a char, so the key is built one
                                // character per reply value in reply order.
                                sDongleKey += (char)cmd.Result.ListResultPara[j + 2];
                            }
                            CTG_CytometerBaseInfo.DongleKey = sDongleKey;
                        }
                        else
                        {
                            // Any first value other than 1 clears both the presence flag and the
                            // stored key, so a later check cannot see a key from an earlier
                            // reading.
                            CTG_CytometerBaseInfo.IsDongleExist = false;
                            CTG_CytometerBaseInfo.DongleKey = string.Empty;
                        }

                    }
                    break;
                case ECommand.Cmd_GetDeviceInfo: //デバイス情報取得
                    if (result.IsSuccess())
                    {
                        // The reply is read in a fixed order by advancing one index: five DAQ
                        // values, three SPI values, three ints of serial number, seven ints of
                        // model, one type value and one minor board B value, twenty values in all.
                        // The reply must hold at least that many, and moving a field shifts every
                        // one after it.
                        int iIndex = 0;

                        CTG_CytometerBaseInfo.DAQ_MajorVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.DAQ_MinorVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.DAQ_InnerVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.DAQ_CompileVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.DAQ_MinorBoardVer = cmd.Result.ListResultPara[iIndex++];

                        CTG_CytometerBaseInfo.SPI_MajorVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.SPI_MinorVer = cmd.Result.ListResultPara[iIndex++];
                        CTG_CytometerBaseInfo.SPI_ThirdVer = cmd.Result.ListResultPara[iIndex++];

                        // The serial number arrives packed four characters per int.
                        // GetStringFromIntArray unpacks the three ints into at most twelve
                        // characters, stopping at the first zero byte.
                        int[] intArray = new int[3];
                        for (int i = 0; i < 3; i++)
                        {
                            intArray[i] = cmd.Result.ListResultPara[iIndex++];

                        }
                        CTG_CytometerBaseInfo.SerialNo = GetStringFromIntArray(intArray, 3);

                        // The model uses seven ints, so it can hold at most twenty-eight
                        // characters.
                        intArray = new int[7];
                        for (int i = 0; i < 7; i++)
                        {
                            intArray[i] = cmd.Result.ListResultPara[iIndex++];

                        }
                        CTG_CytometerBaseInfo.Model = GetStringFromIntArray(intArray, 7);

                        int iFlow = cmd.Result.ListResultPara[iIndex++];
                        // Uses the same type rule as the connect command: FlowVision or else a
                        // plain cytometer. The value read here overwrites whatever the connect
                        // command stored.
                        if(iFlow == (int)CytometerType.FlowVision)
                        {
                            CTG_CytometerBaseInfo.CytometerType = CytometerType.FlowVision;
                        }
                        else
                        {
                            CTG_CytometerBaseInfo.CytometerType = CytometerType.Cytometer;
                        }

                        // The last field read; it sits after the type value, so it is the
                        // twentieth reply value.
                        CTG_CytometerBaseInfo.DAQ_MinorBoardBVer = cmd.Result.ListResultPara[iIndex++];

                        // The report is built only when debug logging is on, so the string
                        // concatenation costs nothing otherwise. Model and SerialNo were just set
                        // from GetStringFromIntArray, which always returns a string, so their
                        // ToString calls have a value to work on.
                        if (m_log.IsDebugEnabled)
                        {
                            string userLog = string.Empty;
                            userLog += "\r\n";
                            userLog += "DAQ Major Version:";
                            userLog += CTG_CytometerBaseInfo.DAQ_MajorVer.ToString();
                            userLog += "\r\n";
                            userLog += "DAQ Minor Version:";
                            userLog += CTG_CytometerBaseInfo.DAQ_MinorVer.ToString();
                            userLog += "\r\n";
                            userLog += "DAQ Inner Version:";
                            userLog += CTG_CytometerBaseInfo.DAQ_InnerVer.ToString();
                            userLog += "\r\n";
                            userLog += "DAQ Compile Version:";
                            userLog += CTG_CytometerBaseInfo.DAQ_CompileVer.ToString();
                            userLog += "\r\n";
                            userLog += "DAQ Minor Board Version:";
                            userLog += CTG_CytometerBaseInfo.DAQ_MinorBoardVer.ToString();
                            userLog += "\r\n";
                            userLog += "SPI Major Version:";
                            userLog += CTG_CytometerBaseInfo.SPI_MajorVer.ToString();
                            userLog += "\r\n";
                            userLog += "SPI Minor Version:";
                            userLog += CTG_CytometerBaseInfo.SPI_MinorVer.ToString();
                            userLog += "\r\n";
                            userLog += "Model:";
                            userLog += CTG_CytometerBaseInfo.Model.ToString();
                            userLog += "\r\n";
                            userLog += "Serial Number:";
                            userLog += CTG_CytometerBaseInfo.SerialNo.ToString();
                            userLog += "\r\n";

                            // Writes the whole report as one multi-line debug entry, with each
                            // field on its own line.
                            m_log.Debug(userLog);
                        }
                    }
                    break;
                case ECommand.Cmd_SamplerType_Set:
                    if (result.IsSuccess())
                    {
                        // The first command parameter, not the reply, selects the sampler mode.
                        // EAutomationMode.None maps to Unknown, and values with no case keep the
                        // previous mode.
                        int iMode = cmd.ListPara[0];
                        switch (iMode)
                        {
                            case (int)EAutomationMode.None:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_Unknown, listStatusChange);
                                break;
                            case (int)EAutomationMode.Manual:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_Manual, listStatusChange);
                                break;
                            case (int)EAutomationMode.SemiAutomatic:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_SemiAutomatic, listStatusChange);
                                break;
                            case (int)EAutomationMode.WellPlate96:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_WellPlate_96, listStatusChange);
                                break;
                            case (int)EAutomationMode.TubeRack36:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_TubePlate_36, listStatusChange);
                                break;
                            default:
                                break;
                        } 
                    }
                    break;
                case ECommand.Cmd_Cytometer_PowerControl:
                    if (result.IsSuccess())
                    {
                        // Power control records off for a parameter of zero and on for any other
                        // value, the same mapping the connect reply uses.
                        if (cmd.ListPara[0] == (int)ECytometerDevicePara.DevicePara_Off)
                        {
                            UpdateCommandStatus(EPartment.Part_Power, EStatus.Status_Power_Off, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_Power, EStatus.Status_Power_On, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_UltravioletLaser://紫外レーザーの制御
                    if (result.IsSuccess())
                    {
                        // The ultraviolet and infrared lasers use the zero-is-off rule of the red
                        // laser.
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_UltravioletLaser, EStatus.Status_UltravioletLaser_OFF, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_UltravioletLaser, EStatus.Status_UltravioletLaser_ON, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_InfraredLaser://赤外レーザーの制御
                    if (result.IsSuccess())
                    {
                        if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                        {
                            UpdateCommandStatus(EPartment.Part_InfraredLaser, EStatus.Status_InfraredLaser_OFF, listStatusChange);
                        }
                        else
                        {
                            UpdateCommandStatus(EPartment.Part_InfraredLaser, EStatus.Status_InfraredLaser_ON, listStatusChange);
                        }
                    }
                    break;
                #region オートローダー関連
                case ECommand.Cmd_Automation_SetMode://オートローダーモードの設定
                    if (result.IsSuccess())
                    {
                        // This command and the sampler type command both write Part_SamplerMode,
                        // so the one that succeeded last decides the stored mode. Only the
                        // carousel and plate values change it here.
                        int iMode = cmd.ListPara[0];
                        switch(iMode)
                        {
                            case (int)EUniversalLoaderModeLightType.carousel:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_UniversalLoader_Carousel, listStatusChange);
                                break;

                            case (int)EUniversalLoaderModeLightType.plate:
                                UpdateCommandStatus(EPartment.Part_SamplerMode, EStatus.Status_Sampler_UniversalLoader_Plate, listStatusChange);
                                break;

                            default:
                                break;
                        }
                    }
                    break;
                case ECommand.Cmd_Automation_Barcode:
                    // Cleared before the success test, so a failed read never leaves an old
                    // barcode. On success every reply value becomes one character, in reply order.
                    m_barcode = string.Empty;
                    if (result.IsSuccess())
                    {
                        for (int i = 0; i < result.ListResultPara.Count; i++)
                        {
                            m_barcode += (char)result.ListResultPara[i];
                        }
                    }
                    break;
                case ECommand.Cmd_Automation_Bay:
                    // Reset before the success test, so a failure or an unrecognized bay type
                    // reports None. The bay type comes from the first value of cmd.Result.
                    m_bayStatus = EUniversalLoaderBayStatus.None;
                    if (result.IsSuccess())
                    {
                        int iBayType = cmd.Result.ListResultPara[0];

                        if (iBayType == (int)EUniversalLoaderBayStatus.Carousel)
                        {
                            m_bayStatus = EUniversalLoaderBayStatus.Carousel;
                        }
                        else if (iBayType == (int)EUniversalLoaderBayStatus.Plate)
                        {
                            m_bayStatus = EUniversalLoaderBayStatus.Plate;
                        }
                    }

                    break;
                case ECommand.Cmd_Automation_PhotoStatus:
                    if (result.IsSuccess())
                    {
                        // Only the sixth reply value, at index 5, is used, so the reply must have
                        // at least six values. Zero means the swab position sensor is covered.
                        m_swabPhotoCovered = (cmd.Result.ListResultPara[5] == 0);                        
                    }
                    break;
                case ECommand.Cmd_Automation_TubeStatus:
                    //Tube Status
                    m_isHaveTube = false;
                    // The flag was cleared just above, so a failed query reports no tube. A
                    // successful one reports a tube for any nonzero first value.
                    if (result.IsSuccess())
                    {
                        m_isHaveTube = !(result.ListResultPara[0] == 0);
                    }
                    break;
                case ECommand.Cmd_Automation_CapStatus:
                    //cap
                    if (result.IsSuccess())
                    {
                        // The cover state is compared with the Close and Open values of the bay
                        // status enum. Any other value leaves the hatch cover slot unchanged.
                        int iShutterStatus = result.ListResultPara[0];
                        switch (iShutterStatus)
                        {
                            case (int)EUniversalLoaderBayStatus.Close:
                                UpdateCommandStatus(EPartment.Part_HatchCover, EStatus.Status_HatchCover_Close, listStatusChange);
                                break;

                            case (int)EUniversalLoaderBayStatus.Open:
                                UpdateCommandStatus(EPartment.Part_HatchCover, EStatus.Status_HatchCover_Open, listStatusChange);
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // A failure is acted on only when its result code is the autoloader
                        // disconnect error, which marks the autoloader connection as lost. Other
                        // failures change nothing.
                        if (result.Result == (int)ResultStatus.ERR_AUTOMATION_DISCONNECT)
                        {
                            UpdateCommandStatus(EPartment.Part_AutomationConnect, EStatus.Status_Automation_Disconnect, listStatusChange);
                        }
                    }
                    break;
                case ECommand.Cmd_Automation_Connect:
                    // Success marks the autoloader connected, and any failure marks it
                    // disconnected, so this slot always reflects the last connect attempt.
                    if (result.IsSuccess())
                    {
                        UpdateCommandStatus(EPartment.Part_AutomationConnect, EStatus.Status_Automation_Connect, listStatusChange);
                    }
                    else
                    {
                        UpdateCommandStatus(EPartment.Part_AutomationConnect, EStatus.Status_Automation_Disconnect, listStatusChange);
                    }
                    break;
                case ECommand.Cmd_Automation_Version:
                    //バージョン設定
                    if (result.IsSuccess())
                    {
                        // The three autoloader version numbers are the first three reply values,
                        // stored in the shared CTG_CytometerBaseInfo rather than in this object.
                        CTG_CytometerBaseInfo.AutoLoader_MajorVer = cmd.Result.ListResultPara[0];
                        CTG_CytometerBaseInfo.AutoLoader_MinorVer = cmd.Result.ListResultPara[1];
                        CTG_CytometerBaseInfo.AutoLoader_InnerVer = cmd.Result.ListResultPara[2];
                    }
                    break;

                case ECommand.Cmd_Automation_StepAll:
                    if (result.IsSuccess())
                    {
                        // The first four reply values become the axis status, in the order they
                        // are passed to its constructor.
                        m_autoloaderAxisStatus = new CTG_AutoLoaderAxisStatus(  cmd.Result.ListResultPara[0],
                                                                                cmd.Result.ListResultPara[1],
                                                                                cmd.Result.ListResultPara[2],
                                                                                cmd.Result.ListResultPara[3]);
                    }
                    else
                    {
                        // Failure falls back to the shared Default instance, the same value the
                        // field starts with.
                        m_autoloaderAxisStatus = CTG_AutoLoaderAxisStatus.Default;
                    }
                    break;

                // These autoloader commands are recognized, but they leave every stored state and
                // field unchanged.
                case ECommand.Cmd_Automation_IsConnect:
                    break;

                case ECommand.Cmd_Automation_Check:
                    break;

                case ECommand.Cmd_Automation_GetMode:
                    break;

                case ECommand.Cmd_Automation_Power: //Automation Power Control
                    break;
                #endregion

                default:
                    break;
            }

        // Returns the changed statuses in the order they were applied; the list is empty when
        // nothing changed.
        return listStatusChange;
        }

        /// <summary>
        /// Unpacks characters stored four per int. BitConverter gives each int's bytes in the
        /// machine's byte order, least significant byte first on little-endian machines, and each
        /// byte becomes one char. For example, an int whose bytes are 'A', 'B', 0, 0 yields "AB",
        /// and the zero byte ends the whole string, so later ints are never read.
        /// </summary>
        private string GetStringFromIntArray(int[] intArray,int len)
        {
            string result = string.Empty;
            bool isEnd = false;
            for(int i = 0; i < len; i++)
            {
                byte[] charByte = new byte[4];
                charByte = BitConverter.GetBytes(intArray[i]);
                for(int j = 0; j < 4; j++)
                {
                    // A zero byte sets isEnd so that the outer loop stops as well. A string that
                    // fills all len times four bytes has no zero byte and simply ends after len
                    // ints.
                    if(charByte[j] == 0)
                    {
                        isEnd = true;
                        break;
                    }
                    result += (char)charByte[j];
                }
                if(isEnd == true)
                {
                    break;
                }
            }
            // Returns only the characters before the first zero byte, or all of them when there is
            // none.
            return result;
        }

        private string GetCharListFromInt(int value)
        {
            byte[] charByte = new byte[4];
            charByte = BitConverter.GetBytes(value);
            string result = string.Empty;
            char c = (char)charByte[0];
            result += c;
            c = (char)charByte[1];
            result += c;
            c = (char)charByte[2];
            result += c;
            c = (char)charByte[3];
            result += c;
            return result;
        }

        /// <summary>
        /// デバイスステータス依存性を調べる
        /// </summary>
        /// <param name="cmdList">コマンドリスト</param>
        /// <returns>ステータスリスト</returns>
        public List<EStatus> DependStatus(CTG_CommandList cmdList)
        {
            // Predicts the part states a command list would set, without touching the stored list.
            // Two parallel lists are kept, with listStatusType holding the part and listStatus the
            // predicted status at the same index, so every add and remove must happen on both at
            // once.
            List<EStatus> listStatus = new List<EStatus>();
            List<EPartment> listStatusType = new List<EPartment>();

            // Commands are taken in list order. A part's first command adds its predicted state, a
            // second command for the same part removes that entry, and a third adds it again. For
            // example, red laser on followed by red laser off leaves no entry for the red laser.
            foreach (CTG_Command cmd in cmdList.ListCommand)
            {
                switch (cmd.CmdType.CmdID)
                {
                    case ECommand.Cmd_LiquidDischargePP:
                        #region Liquid Discharge Pump Switch
                        if (!listStatusType.Contains(EPartment.Part_LiquidDischargePP))
                        {
                            listStatusType.Add(EPartment.Part_LiquidDischargePP);
                            // Off predicts Stop, and any other parameter predicts Run.
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_LiquidDischargePP_Stop);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_LiquidDischargePP_Run);
                            }
                        }
                        else
                        {
                            // Removing at the same index from both lists keeps them aligned; later
                            // entries shift down one place in both.
                            int index = listStatusType.IndexOf(EPartment.Part_LiquidDischargePP);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_RedLaser:
                        #region Respective Laser Toggle
                        if (!listStatusType.Contains(EPartment.Part_RedLaser))
                        {
                            listStatusType.Add(EPartment.Part_RedLaser);
                            // A laser is predicted off when the first parameter equals
                            // EPowerStatus.LOW and on for any other value.
                            if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                            {
                                listStatus.Add(EStatus.Status_RedLaser_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_RedLaser_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_RedLaser);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_BlueLaser:
                        #region Respective Laser Toggle
                        if (!listStatusType.Contains(EPartment.Part_BlueLaser))
                        {
                            listStatusType.Add(EPartment.Part_BlueLaser);
                            if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                            {
                                listStatus.Add(EStatus.Status_BlueLaser_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_BlueLaser_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_BlueLaser);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_SamplePP:
                        #region Sample Pump Switch
                        if (!listStatusType.Contains(EPartment.Part_SamplePP))
                        {
                            listStatusType.Add(EPartment.Part_SamplePP);
                            // The sample pump prediction uses the same three outcomes as
                            // CommandStatus: Stop, Run, or Reserve for any other value.
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_SamplePP_Stop);
                            }
                            else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                            {
                                listStatus.Add(EStatus.Status_SamplePP_Run);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_SamplePP_Reserve);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_SamplePP);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_SheathDP:
                        #region Sheath Pump Switch
                        if (!listStatusType.Contains(EPartment.Part_SheathDP))
                        {
                            listStatusType.Add(EPartment.Part_SheathDP);

                            // Off predicts Stop and DefaultOn predicts Run for the sheath pump; any
                            // other value predicts nothing, as CommandStatus then leaves the pump
                            // as it was.
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_SheathDP_Stop);
                            }
                            else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                            {
                                listStatus.Add(EStatus.Status_SheathDP_Run);
                            }
                            else
                            {
                                listStatusType.RemoveAt(listStatusType.Count - 1);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_SheathDP);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_SheathPV:
                        #region Sheath Valve Switch
                        if (!listStatusType.Contains(EPartment.Part_SheathPV))
                        {
                            listStatusType.Add(EPartment.Part_SheathPV);
                            // Any value other than Off predicts the sheath valve as on.
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_SheathPV_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_SheathPV_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_SheathPV);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_ThrottlePV:
                        #region Throttle Valve Switch
                        if (!listStatusType.Contains(EPartment.Part_ThrottlePV))
                        {
                            listStatusType.Add(EPartment.Part_ThrottlePV);
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_ThrottlePV_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_ThrottlePV_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_ThrottlePV);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_WastePV:
                        #region Waste Valve Switch
                        if (!listStatusType.Contains(EPartment.Part_WastePV))
                        {
                            listStatusType.Add(EPartment.Part_WastePV);
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_WastePV_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_WastePV_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_WastePV);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_WashPP:
                        #region Wash Pump Switch
                        if (!listStatusType.Contains(EPartment.Part_WashPP))
                        {
                            listStatusType.Add(EPartment.Part_WashPP);


                            // The wash pump prediction follows the sample pump: Stop, Run, or
                            // Reserve for any other value.
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_WashPP_Stop);
                            }
                            else if (cmd.ListPara[0] == (int)EPPStatus.DefaultOn)
                            {
                                listStatus.Add(EStatus.Status_WashPP_Run);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_WashPP_Reserve);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_WashPP);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_BubblePV:
                        #region Bubble Trap Valve Switch
                        if (!listStatusType.Contains(EPartment.Part_BubblePV))
                        {
                            listStatusType.Add(EPartment.Part_BubblePV);

                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_BubblePV_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_BubblePV_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_BubblePV);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_BypassPV:
                        #region Bypass Valve Switch
                        if (!listStatusType.Contains(EPartment.Part_BypassPV))
                        {
                            listStatusType.Add(EPartment.Part_BypassPV);
                            if (cmd.ListPara[0] == (int)EPPStatus.Off)
                            {
                                listStatus.Add(EStatus.Status_BypassPV_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_BypassPV_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_BypassPV);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_Alarm:
                        #region Alarm Switch
                        if (!listStatusType.Contains(EPartment.Part_Alarm))
                        {
                            listStatusType.Add(EPartment.Part_Alarm);

                            // SwitchStatus.OFF predicts the alarm off; any other value predicts it
                            // on.
                            if (cmd.ListPara[0] == (int)SwitchStatus.OFF)
                            {
                                listStatus.Add(EStatus.Status_Alarm_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_Alarm_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_Alarm);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_Indicator:
                        #region Indicator Switch
                        if (!listStatusType.Contains(EPartment.Part_Indicator))
                        {
                            listStatusType.Add(EPartment.Part_Indicator);

                            // The indicator uses the same SwitchStatus rule as the alarm.
                            if (cmd.ListPara[0] == (int)SwitchStatus.OFF)
                            {
                                listStatus.Add(EStatus.Status_Indicator_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_Indicator_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_Indicator);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;

                    case ECommand.Cmd_VioletLaser:
                        #region Respective Laser Toggle
                        if (!listStatusType.Contains(EPartment.Part_VioletLaser))
                        {
                            listStatusType.Add(EPartment.Part_VioletLaser);
                            if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                            {
                                listStatus.Add(EStatus.Status_VioletLaser_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_VioletLaser_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_VioletLaser);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;

                    case ECommand.Cmd_UltravioletLaser:
                        #region Respective Laser Toggle
                        if (!listStatusType.Contains(EPartment.Part_UltravioletLaser))
                        {
                            listStatusType.Add(EPartment.Part_UltravioletLaser);
                            if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                            {
                                listStatus.Add(EStatus.Status_UltravioletLaser_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_UltravioletLaser_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_UltravioletLaser);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    case ECommand.Cmd_InfraredLaser:
                        #region Respective Laser Toggle
                        if (!listStatusType.Contains(EPartment.Part_InfraredLaser))
                        {
                            listStatusType.Add(EPartment.Part_InfraredLaser);
                            if (cmd.ListPara[0] == (int)EPowerStatus.LOW)
                            {
                                listStatus.Add(EStatus.Status_InfraredLaser_OFF);
                            }
                            else
                            {
                                listStatus.Add(EStatus.Status_InfraredLaser_ON);
                            }
                        }
                        else
                        {
                            int index = listStatusType.IndexOf(EPartment.Part_InfraredLaser);
                            listStatusType.RemoveAt(index);
                            listStatus.RemoveAt(index);
                        }
                        #endregion
                        break;
                    // DC motor power commands are listed but predict no state, like every other
                    // command id without a case.
                    case ECommand.Cmd_DCMotorPower:
                        break;
                    default:
                        break;

                }
            }


            // Holds at most one predicted status per part, ordered by when each part was last
            // added.
            return listStatus;
        }

        /// <summary>
        /// A logger named after this class. CommandStatus uses it only for the debug report of
        /// device information.
        /// </summary>
        private static log4net.ILog m_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}

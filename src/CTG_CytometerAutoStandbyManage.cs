/*
 * Decides once a second whether the instrument should go to standby and, if so, calls the
 * OnAutoStandBy handler. Three tests run in order: sheath warning, waste warning, and idle time in
 * Ready. Each test keeps its own start time, where DateTime.MinValue means no countdown is
 * running. A fluid warning triggers standby at once when the instrument is Ready. During
 * collection, startup, daily clean or flow speed check it triggers standby only after its timeout.
 * The idle countdown starts only when other code sets IdleStartTime.
 */
using System;
using System.Threading;
using BelriZa.Command;

namespace BelriZa
{
    internal class CTG_CytometerAutoStandbyManage
    {
        /// <summary>
        /// Positions of the sheath flag and the waste flag inside the cytometer's ListStatus.
        /// </summary>
        private const int SheathStatusIndex = (int)EPartment.Part_Sheath;
        private const int WasteStatusIndex = (int)EPartment.Part_Waste;

        /// <summary>
        /// Skips a tick while the previous one is still running, because the timer fires on pool
        /// threads however long a tick takes.
        /// </summary>
        bool m_TimerFuncExecing = false;
        private OnAutoStandByHandle m_OnAutoStandBy = null;
        private CTG_Cytometer m_Cytometer = null;

        private Timer m_AutoStandByTimer = null;

        //空闲超时时间，单位：秒。当仪器在Ready状态设定时间后将自动进入StandBy状态。
        private int m_IdleTimeOut = 600;
        //sheath Warning超时时间，单位：秒。当检测到Sheath溶液过低后仪器将自动进入StandBy状态。  
        private int m_SheathWarningTimeOut = 900;
        //Waste Warning超时时间，单位：秒。当检测到Waste溶液过高后仪器将自动进入StandBy状态。
        private int m_WasteWarningTimeOut = 600;

        private ECytometerStatus m_CytometerStatus = ECytometerStatus.StandBy;
        private DateTime m_IdleStartTime = DateTime.MinValue;

        private DateTime m_SheathWarningStartTime = DateTime.MinValue;
        private DateTime m_WasteWarningStartTime = DateTime.MinValue;

        private EStatus m_SheathStatus = EStatus.Status_Sheath_Normal;
        private EStatus m_WasteStatus = EStatus.Status_Waste_Normal;

        /// <summary>
        /// Set when standby is requested; cleared once the instrument reports StandBy.
        /// </summary>
        private bool m_AutoStandbying = false;
        private DateTime m_AutoStandbyStartTime = DateTime.MinValue;

        public OnAutoStandByHandle OnAutoStandBy
        {
            get { return m_OnAutoStandBy; }
            set { m_OnAutoStandBy = value; }
        }

        public int IdleTimeOut
        {
            get { return m_IdleTimeOut; }
            set { m_IdleTimeOut = value; }
        }

        public int SheathWarningTimeOut
        {
            get { return m_SheathWarningTimeOut; }
            set { m_SheathWarningTimeOut = value; }
        }

        public int WasteWarningTimeOut
        {
            get { return m_WasteWarningTimeOut; }
            set { m_WasteWarningTimeOut = value; }
        }

        public DateTime IdleStartTime
        {
            get { return m_IdleStartTime; }
            set { m_IdleStartTime = value; }
        }

        public CTG_CytometerAutoStandbyManage(CTG_Cytometer cytometer)
        {
            this.m_Cytometer = cytometer;
            this.m_CytometerStatus = m_Cytometer.CytometerStatus;
            this.m_SheathStatus = m_Cytometer.ListStatus[SheathStatusIndex];
            this.m_WasteStatus = m_Cytometer.ListStatus[WasteStatusIndex];


            TimerCallback timerStart = new TimerCallback(TimerAutoStandBy);
            m_AutoStandByTimer = new Timer(timerStart);
            // First tick after 1 s, then one tick every 1 s.
            m_AutoStandByTimer.Change(1000, 1000);
        }

        private void TimerAutoStandBy(Object state)
        {
            if (m_TimerFuncExecing)
            {
                return;
            }
            m_TimerFuncExecing = true;
            TimerAutoStandByFunc();
            m_TimerFuncExecing = false;
        }

        private void TimerAutoStandByFunc()
        {
            //this must check first,because current status will before than collection when <StandBy>
            if (m_AutoStandbying)
            {
                // This check comes before the status gate below, which returns early in StandBy
                // and would otherwise leave the flag set.
                if (m_Cytometer.CytometerStatus == ECytometerStatus.StandBy)
                {
                    m_AutoStandbying = false;
                    m_AutoStandbyStartTime = DateTime.MinValue;
                }
            }

            // Only these states are watched. In any other state, such as StandBy, the tick records
            // the status and skips every countdown update, so the start times keep their old
            // values until a watched state returns.
            if (m_Cytometer.CytometerStatus != ECytometerStatus.Ready &&
                m_Cytometer.CytometerStatus != ECytometerStatus.Collecting &&
                m_Cytometer.CytometerStatus != ECytometerStatus.DailyClean && 
                m_Cytometer.CytometerStatus != ECytometerStatus.FlowSpeedCheck &&
                m_Cytometer.CytometerStatus != ECytometerStatus.SystemStartup &&
                !m_Cytometer.IsDoingSystemStartup)
            {                
                m_CytometerStatus = m_Cytometer.CytometerStatus;
                return;
            }

            // Short-circuit: once the sheath test returns true, the waste and idle tests do not
            // run on that tick.
            if (IsAutoStandbyBySheathStatus() ||
                IsAutoStandbyByWasteStatus() ||
                IsAutoStandbyByIdleTimeOut())
            {
                //do standby                
                if (m_OnAutoStandBy != null)
                {
                    // Without a handler, no standby is requested and m_AutoStandbying stays false.
                    // With one, the handler is called on every tick where a test returns true.
                    m_AutoStandbying = true;
                    m_AutoStandbyStartTime = DateTime.Now;
                    m_OnAutoStandBy();
                }
            }
        }

        private bool IsAutoStandbyBySheathStatus()
        {
            bool StandbyBySheath = false;
            // A normal sheath flag clears the countdown, so a warning that clears and comes back
            // starts over.
            if (m_Cytometer.ListStatus[SheathStatusIndex] == EStatus.Status_Sheath_Normal)
            { //sheath ok
                m_SheathWarningStartTime = DateTime.MinValue;
            }
            else
            {
                // Given the status gate, this is true only in Ready with no system startup
                // running. In that case standby is requested at once, and the start time is left
                // unchanged.
                if (IsStandbyImmediately_WhenFluidWarning)
                {
                    //standby now 
                    StandbyBySheath = true;
                }
                else
                {
                    
                    // The first tick that sees the warning only records its start. With the 900 s
                    // default, a warning first seen at t returns true on the first tick at t+900 s
                    // or later.
                    if (m_SheathWarningStartTime == DateTime.MinValue)
                    {
                        m_SheathWarningStartTime = DateTime.Now;
                    }
                    else
                    {
                        DateTime now = DateTime.Now;
                        if ((now - m_SheathWarningStartTime).TotalSeconds >= m_SheathWarningTimeOut)
                        {
                            StandbyBySheath = true;
                        }
                    }
                        
                }
            }
            return StandbyBySheath;
        }

        private bool IsAutoStandbyByWasteStatus()
        {
            bool standbyByWaste = false;
            // Same rules as the sheath test, using the waste flag and m_WasteWarningTimeOut (600 s
            // by default).
            if (m_Cytometer.ListStatus[WasteStatusIndex] == EStatus.Status_Waste_Normal)
            {
                m_WasteWarningStartTime = DateTime.MinValue;
            }
            else
            {
                if (IsStandbyImmediately_WhenFluidWarning)
                {
                    //standby now 
                    standbyByWaste = true;
                }
                else
                {
                    
                    if (m_WasteWarningStartTime == DateTime.MinValue)
                    {
                        m_WasteWarningStartTime = DateTime.Now;
                    }
                    else
                    {
                        DateTime now = DateTime.Now;
                        if ((now - m_WasteWarningStartTime).TotalSeconds >= m_WasteWarningTimeOut)
                        {
                            standbyByWaste = true;
                        }
                    }
                        
                }
            }
            return standbyByWaste;
        }

        private bool IsAutoStandbyByIdleTimeOut()
        {
            bool standbyByIdle = false;

            // No idle standby during flow speed check, daily clean or startup.
            if (m_Cytometer.CytometerStatus == ECytometerStatus.FlowSpeedCheck ||
                m_Cytometer.CytometerStatus == ECytometerStatus.DailyClean ||
                m_Cytometer.CytometerStatus == ECytometerStatus.SystemStartup)
            {
                return standbyByIdle;
            }

            //over sample time out become ready
            if (m_Cytometer.CytometerStatus == ECytometerStatus.Ready && m_Cytometer.PrepareOperate != ECytometerStatus.Collecting)
            {
                // Counts only in Ready with no collection being prepared, and only after
                // IdleStartTime has been set; MinValue turns the idle test off. With the 600 s
                // default and a start at t, the test returns true on the first tick at t+600 s or
                // later while still Ready.
                if (m_IdleStartTime != DateTime.MinValue)
                {
                    DateTime now = DateTime.Now;
                    if ((now - m_IdleStartTime).TotalSeconds >= m_IdleTimeOut)
                    {
                        standbyByIdle = true;
                    }
                }
            }
            return standbyByIdle;
        }
                       
        private bool IsStandbyImmediately_WhenFluidWarning
        {
            get
            {
                // False whenever one of these operations is running, which makes the fluid tests
                // wait for their timeouts.
                if (m_Cytometer.CytometerStatus == ECytometerStatus.Collecting ||
                    m_Cytometer.CytometerStatus == ECytometerStatus.SystemStartup ||
                    m_Cytometer.CytometerStatus == ECytometerStatus.DailyClean || 
                    m_Cytometer.CytometerStatus == ECytometerStatus.FlowSpeedCheck ||
                    m_Cytometer.IsDoingSystemStartup)
                {
                    return false;
                }

                return true;
            }
        }
    }
}

/*
 * Watches the cytometer on a background loop and turns fluid warnings into ring and mute events
 * and alarm-enable commands to the instrument. Setting Cytometer, which the constructor does,
 * takes a snapshot of the connection and fluid state and starts the polling thread. Every 500 ms
 * that thread compares the live state with the snapshot and reacts to connection changes, fluid
 * status changes, elapsed auto-mute time and the step out of collection. m_FluidWarningTime marks
 * a pending alarm: DateTime.MinValue means none, and any other value is when the current countdown
 * began. MuteAlerter and the loop change this state only under m_Lock.
 */
using System;
using System.Reflection;
using System.Threading;
using log4net;
using BelriZa.Command;


namespace BelriZa
{
    //语音警报提醒
    internal class CTG_CytometerAlerterManager : ICytometerAlerter
    {
        /// <summary>
        /// Guards m_FluidWarningTime, m_FluidStatus and alarm commands between MuteAlerter on a
        /// caller's thread and the polling thread in OnTimer.
        /// </summary>
        private object m_Lock = new object();
        /// <summary>
        /// Poll period of the background loop, in milliseconds.
        /// </summary>
        private int m_SleepTime = 500;
        /// <summary>
        /// Seconds a warning may sound before it is muted automatically. CalcAlerterMuteTimeout
        /// overwrites this on every poll, so a value set through AutoMuteAfterAlarm holds only
        /// while the instrument is not collecting or has no sheath or waste flag.
        /// </summary>
        private int m_AutoMuteAfterAlarm = 30;
        /// <summary>
        /// Fallback timeout that CalcAlerterMuteTimeout restores outside collection or when neither
        /// the sheath flag nor the waste flag is present.
        /// </summary>
        private int m_DefaultAutoMuteAfterAlarm = 30;
        private AlerterRingDelegate m_AlerterRingEvent = null;
        private AlerterRingDelegate m_AlerterMuteEvent = null;
        private ECytometerConnect m_CytometerConnect = ECytometerConnect.None;
        private Thread m_AutoMuteTimer = null;
        private ICytometer m_Cytometer;
        private EFluidStatus m_FluidStatus;
        /// <summary>
        /// MinValue means no alarm is pending; otherwise this is the start of the current warning
        /// countdown.
        /// </summary>
        private DateTime m_FluidWarningTime = DateTime.MinValue;
        /// <summary>
        /// Collecting state seen on the last poll, used to detect the step out of collection.
        /// </summary>
        private bool m_IsCollecting = false;

        /// <summary>
        /// This default and the waste default below are replaced once with the instrument's own
        /// timeouts when the polling thread starts.
        /// </summary>
        private int m_SheathWarningSeconds = 900;
        private int m_WasteWarningSeconds = 600;
        private static readonly ILog m_log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public AlerterRingDelegate AlerterRingEvent
        {
            get
            { return m_AlerterRingEvent; }
            set
            { m_AlerterRingEvent = value; }
        }

        public AlerterRingDelegate AlerterMuteEvent
        {
            get
            { return m_AlerterMuteEvent; }
            set
            { m_AlerterMuteEvent = value; }
        }

        //after alarm, mute is auto
        public int AutoMuteAfterAlarm
        {
            get
            { return m_AutoMuteAfterAlarm; }
            set
            {
                // Negative values become 0. With 0, any warning is muted on the first poll after
                // it starts, because any elapsed time is more than 0 seconds. Both the default and
                // the live value are set.
                m_DefaultAutoMuteAfterAlarm = value > 0 ? value : 0;
                m_AutoMuteAfterAlarm = m_DefaultAutoMuteAfterAlarm;
            }
        }

        public ICytometer Cytometer
        {
            set
            {
                // Reads the connection and fluid state once, so the loop reacts only to later
                // changes. A warning already present starts its mute countdown now. Every
                // assignment runs StartTimer, which starts a polling thread.
                m_Cytometer = value;
                m_CytometerConnect = m_Cytometer.CytometerConnect;                
                m_FluidStatus = m_Cytometer.FluidStatus;
                m_FluidWarningTime = (m_FluidStatus == EFluidStatus.FluidWarning ? DateTime.Now : DateTime.MinValue);
                StartTimer();
            }
        }

        public CTG_CytometerAlerterManager(ICytometer cytometer)
        {
            this.Cytometer = cytometer;            
            // Seeds m_IsCollecting from the current status; the polling thread is already running
            // at this point.
            m_IsCollecting = cytometer.CytometerStatus == ECytometerStatus.Collecting;            
        }

        //Mute current alarm.
        public void MuteAlerter()
        {
            // Runs under m_Lock so it cannot interleave with a poll that is ringing or
            // auto-muting.
            lock (m_Lock)
            {
                // With no alarm pending, no command is sent and no mute event is raised.
                if (m_FluidWarningTime == DateTime.MinValue)
                { return; }

                // Clearing the marker also stops the loop's auto-mute branch from muting this
                // warning a second time.
                m_FluidWarningTime = DateTime.MinValue;

                //stop ring at once.
                SetAlerterEnable(false);
                if (AlerterMuteEvent != null)
                {
                    AlerterMuteEvent();
                }
            }
        }

        #region private

        private void StartTimer()
        {
            ThreadStart doTimer = new ThreadStart(OnTimer);
            m_AutoMuteTimer = new Thread(doTimer);
            // Gives the polling thread the caller's UI culture.
            m_AutoMuteTimer.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Runs in the background so it does not keep the process alive; the loop itself never
            // exits.
            m_AutoMuteTimer.IsBackground = true;
            m_AutoMuteTimer.Start();
        }

        private void OnTimer()
        {
            // The timeouts are read only here, so later changes on the instrument do not reach
            // this thread.
            m_SheathWarningSeconds = m_Cytometer.SheathWarningTimeOut;
            m_WasteWarningSeconds = m_Cytometer.WasteWarningTimeOut;
            while (true)
            {
                // In PowerOff or PowerOn, any remembered warning is dropped and one mute event is
                // raised. After that the loop only sleeps, and no alarm command is sent in these
                // states.
                if (m_Cytometer.CytometerStatus == ECytometerStatus.PowerOff ||
                    m_Cytometer.CytometerStatus == ECytometerStatus.PowerOn)
                {
                    lock (m_Lock)
                    {
                        if (m_FluidStatus != EFluidStatus.FluidNormal)
                        {
                            m_FluidWarningTime = DateTime.MinValue;
                            m_FluidStatus = EFluidStatus.FluidNormal;
                            if (AlerterMuteEvent != null)
                            {
                                AlerterMuteEvent();
                            }
                        }
                    }
                    Thread.Sleep(m_SleepTime);
                    continue;
                }
                // True when IsAutoSampleMode is false. Most ring, mute and alarm-enable actions
                // below run only in that case.
                bool isNotAutoSampleMode = !m_Cytometer.IsAutoSampleMode;

                // Refreshes m_AutoMuteAfterAlarm for this poll before the auto-mute check uses it.
                CalcAlerterMuteTimeout();

                lock (m_Lock)
                {
                    // A connection change takes priority. Fluid status is compared only on polls
                    // where the connection is unchanged and connected.
                    ECytometerConnect connect = m_Cytometer.CytometerConnect;
                    //connect event    
                    if (connect != m_CytometerConnect)
                    {
                        m_CytometerConnect = connect;
                        //disconnect                       
                        if (connect != ECytometerConnect.Connect || m_Cytometer.CytometerStatus == ECytometerStatus.PowerOff)
                        {
                            // On disconnect, a pending warning is dropped and the fluid state is
                            // forced back to normal, so a warning seen after reconnection counts
                            // as new.
                            if (m_FluidWarningTime != DateTime.MinValue)
                            {
                                m_FluidWarningTime = DateTime.MinValue;
                                m_FluidStatus = EFluidStatus.FluidNormal;
                                if (isNotAutoSampleMode && AlerterMuteEvent != null)
                                {
                                    AlerterMuteEvent();
                                }
                            }
                        }
                        //connect
                        else
                        {
                            // On connect, the instrument alarm is re-enabled. A warning already
                            // present starts a fresh countdown and rings at once.
                            if (isNotAutoSampleMode)
                            { SetAlerterEnable(true); }
                            if (m_Cytometer.FluidStatus == EFluidStatus.FluidWarning)
                            {
                                m_FluidWarningTime = DateTime.Now;
                                m_FluidStatus = EFluidStatus.FluidWarning;
                                if (isNotAutoSampleMode && AlerterRingEvent != null)
                                {
                                    AlerterRingEvent();
                                }
                            }
                        }
                    }
                    //fluid status
                    else if (connect == ECytometerConnect.Connect)
                    {
                        EFluidStatus status = m_Cytometer.FluidStatus;
                        //fluid status change event                        
                        if (status != m_FluidStatus)
                        {
                            // A new warning starts the countdown even when no ring handler is
                            // attached; the alarm command and the ring happen only inside the
                            // inner branch.
                            m_FluidStatus = status;
                            if (status == EFluidStatus.FluidWarning)
                            {
                                m_FluidWarningTime = DateTime.Now;
                                if (isNotAutoSampleMode && AlerterRingEvent != null)
                                {
                                    SetAlerterEnable(true);
                                    AlerterRingEvent();
                                }
                            }
                            else
                            {
                                //stop ring at once.
                                m_FluidWarningTime = DateTime.MinValue;
                                // Any status other than warning clears the marker. It also
                                // re-enables the instrument alarm, which undoes an earlier
                                // auto-mute disable, before the mute event is raised.
                                if (isNotAutoSampleMode)
                                {
                                    SetAlerterEnable(true);
                                    if (AlerterMuteEvent != null)
                                    {
                                        AlerterMuteEvent();
                                    }
                                }
                            }
                        }
                        //auto mute                        
                        else if (isNotAutoSampleMode && m_FluidWarningTime != DateTime.MinValue)
                        {
                            // Example: with the 30 s default and a warning at time t, polls come
                            // 0.5 s apart. The first poll with more than 30 s elapsed, about
                            // t+30.5 s, disables the alarm and raises the mute event. This happens
                            // once, because the marker is then cleared.
                            TimeSpan ts = DateTime.Now - m_FluidWarningTime;
                            if (ts.TotalSeconds > m_AutoMuteAfterAlarm)
                            {
                                m_FluidWarningTime = DateTime.MinValue;
                                SetAlerterEnable(false);
                                if (AlerterMuteEvent != null)
                                {
                                    AlerterMuteEvent();
                                }                                
                            }
                        }
                        //ume mute time when change status to collect                        
                        bool isCollecting = m_Cytometer.CytometerStatus == ECytometerStatus.Collecting;
                        // When the instrument leaves collection with a warning pending, the
                        // countdown restarts from now. The timeout that applies outside collection
                        // is then measured from this point, not from the original warning.
                        if (m_IsCollecting != isCollecting)
                        {
                            if (m_IsCollecting && m_FluidWarningTime != DateTime.MinValue)
                            {
                                m_FluidWarningTime = DateTime.Now;
                            }
                            m_IsCollecting = isCollecting;
                        }
                    }
                }
                Thread.Sleep(m_SleepTime);
            }
        }

        private void SetAlerterEnable(bool enable)
        {
            // Sends nothing while disconnected. The command carries one parameter: 1 to enable, 0
            // to disable.
            if (m_Cytometer.CytometerConnect == ECytometerConnect.Connect)
            {
                CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_AlarmEnable);
                cmd.ListPara.Add(enable ? 1 : 0);
                m_Cytometer.SendCommand(cmd);
            }
        }

        //5.2.Sheath latter than Waste       
        //If Sheath-Empty occurs after the Waste-Warning has been signaled, the sound will be muted immediately but will “wake” to signal following Sheath–Empty”.
        //5.2	Sheath earlier than Waste
        //If Waste-Full Warning occurs after the Sheath-Low Warning has been signaled, the sound will be muted immediately and, regardless of what happens with Waste-Full does not wake to acknowledge the condition.
        private void CalcAlerterMuteTimeout()
        {
            // Outside collection the default applies. During collection the ListStatus flags
            // choose the timeout. With both sheath and waste warnings the smaller one wins, e.g.
            // sheath 900 s and waste 600 s give 600 s. With one flag, that flag's own timeout
            // applies; with neither, the default.
            if (m_Cytometer.CytometerStatus != ECytometerStatus.Collecting)
            {
                m_AutoMuteAfterAlarm = m_DefaultAutoMuteAfterAlarm;
                return;
            }
            //sheath and waste status.
            if (m_Cytometer.ListStatus.Contains(EStatus.Status_Sheath_Warning) &&
                    m_Cytometer.ListStatus.Contains(EStatus.Status_Waste_Warning))
            {
                //larger first second alarm later
                m_AutoMuteAfterAlarm = m_SheathWarningSeconds > m_WasteWarningSeconds ? m_WasteWarningSeconds : m_SheathWarningSeconds;
            }
            else if (m_Cytometer.ListStatus.Contains(EStatus.Status_Sheath_Warning))
            {
                m_AutoMuteAfterAlarm = m_SheathWarningSeconds;
            }
            else if (m_Cytometer.ListStatus.Contains(EStatus.Status_Waste_Warning))
            {
                m_AutoMuteAfterAlarm = m_WasteWarningSeconds;
            }
            else
            {
                m_AutoMuteAfterAlarm = m_DefaultAutoMuteAfterAlarm;
            }          
        }
        #endregion
    }
}

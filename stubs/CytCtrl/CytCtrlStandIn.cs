/*
 * STAND-IN for the control process CytCtrl and the instrument behind it, for the tests and the example.
 * It is NOT the real control process and NOT the real instrument: it keeps a little state, answers
 * the driver library's commands from that state and from what it was sent, and produces made-up
 * event and wave data while collecting.
 *
 * Mono shares named kernel objects only inside one process, so this runs inside the library's
 * process on background threads and opens the same named objects (same names, sizes and reset
 * modes as the library). Command ids are plain ints (this assembly must not reference the library).
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;

namespace CytCtrl_StandIn
{
    /// <summary>One command as the stand-in received it.</summary>
    public sealed class ReceivedCommand
    {
        public ReceivedCommand(int id, int[] parameters) { Id = id; Params = parameters; }
        public int Id { get; }
        public int[] Params { get; }
        public override string ToString() => Id + "[" + string.Join(",", Params) + "]";
    }

    public sealed class CytCtrlStandIn
    {
        // Kernel-object names and sizes, byte for byte as the library uses them.
        const string CmdMapName = "DALVEVIK_CytometerCommand", CmdMutexName = "MutexCommandFile";
        const string CmdSendName = "EventCommandSend", CmdRecvName = "EventCommandRecv";
        const string DataMapName = "DALVEVIK_CytometerData", DataSendName = "EventDataSend", DataRecvName = "EventDataRecv";
        const string WaveMapName = "CTG_CytometerWaveData", WaveSendName = "EventWaveDataSend", WaveRecvName = "EventWaveDataRecv";
        const int CmdMapSize = 16384, DataMapSize = 1048576, WaveMapSize = 131072;
        const int MaxParams = (CmdMapSize - 16) / 4, MaxPayloadInts = (DataMapSize - 256) / 4;
        const int DirectionReply = 0x00FFFF00;
        const int ResultOk = 0, ResultArgError = 1;   // 0 = success (library tests Result == 0)
        const int CommandOK = 0, NotOK = 1;           // first result value of the *IsConnect/Connect queries
        const int WaveChannels = 32, WaveSamples = 2048;

        // Switch commands [0|1] and the (part, off status, on status) they drive in the Status reply.
        static readonly int[][] SwitchParts =
        {
            new[] {100, 1, 3, 4},   new[] {101, 2, 5, 8},   new[] {102, 3, 9, 12},  new[] {103, 4, 21, 22},
            new[] {104, 5, 24, 25}, new[] {105, 6, 26, 27}, new[] {106, 7, 28, 29}, new[] {107, 8, 30, 31},
            new[] {108, 9, 32, 33}, new[] {109, 10, 35, 36}, new[] {110, 11, 37, 38}, new[] {111, 12, 39, 40},
            new[] {112, 13, 41, 42}, new[] {113, 16, 13, 16}, new[] {123, 17, 17, 20}, new[] {365, 25, 77, 80},
            new[] {366, 26, 81, 84},
        };
        // Plain set/get pairs: the get answers what the set stored.
        static readonly int[][] SetGetPairs =
        {
            new[] {350, 351}, new[] {388, 389}, new[] {395, 396}, new[] {397, 398}, new[] {400, 401}, new[] {402, 403},
            new[] {426, 427}, new[] {428, 429}, new[] {430, 431}, new[] {436, 439}, new[] {437, 440}, new[] {438, 441},
            new[] {463, 465}, new[] {464, 466},
        };

        static readonly object s_sync = new object();
        static CytCtrlStandIn s_instance;

        // ---- knobs for tests ----
        /// <summary>Cytometer type code returned by SoftConnect r0 and GetDeviceInfo r18.</summary>
        public int CytometerTypeCode { get; set; } = 0;
        /// <summary>Instrument power; also changed by Cytometer_PowerControl.</summary>
        public bool PowerOn { get; set; } = true;
        /// <summary>Loader cap: 0 closed, 1 open (open makes Automation_MoveStatus* answer 3).</summary>
        public int CapStatus { get; set; } = 0;
        /// <summary>What sits in the loader bay: 1 carousel, 2 plate, 0 none.</summary>
        public int BayMode { get; set; } = 1;
        /// <summary>Barcode answered by Automation_Barcode, one char per value.</summary>
        public string Barcode { get; set; } = "BC000001";
        /// <summary>Dongle key (null = no dongle); also set by Dongle_Set.</summary>
        public string DongleKey { get; set; }
        /// <summary>Tube present at the loader (Automation_TubeStatus, TubePlate_ExistTube).</summary>
        public bool TubePresent { get; set; } = true;
        /// <summary>Non-zero: every reply fails with this result code and no params (5 = disconnect).</summary>
        public int FailResult { get; set; } = 0;
        /// <summary>Laser_Input power = round(stored low output * LaserPowerScale), 0 while the output is 0.</summary>
        public double LaserPowerScale { get; set; } = 1.0;
        /// <summary>Laser_Input answers [low,high,power] (GCOM order) instead of [power,high,low].</summary>
        public bool LaserInputGcomOrder { get; set; }
        /// <summary>Face-plate switch reported in Status part 14 (flip it to simulate a button press).</summary>
        public bool FacePlateSwitchOn { get; set; }
        /// <summary>Sheath tank low: Status part 20 reports Sheath_Warning instead of Sheath_Normal.</summary>
        public bool SheathLow { get; set; }
        /// <summary>Waste tank full: Status part 19 reports Waste_Warning instead of Waste_Normal.</summary>
        public bool WasteFull { get; set; }
        /// <summary>Sampler type (EnumSamplerMode 1..4); setting it sets both configured and in-use type.</summary>
        public int SamplerType { get { lock (m_state) return m_samplerType; } set { lock (m_state) m_samplerType = m_samplerTypeUsing = value; } }
        /// <summary>Event rate while collecting, events per second.</summary>
        public int EventsPerSecond { get; set; } = 2000;
        /// <summary>How long a sampler/loader move keeps its status poll busy, ms.</summary>
        public int MotionMs { get; set; } = 0;
        /// <summary>A tube stuck on the probe: PhotoStatus reports the swab sensor covered and the lifter's move status answers 5.</summary>
        public bool TubeSeized { get; set; }

        // ---- state (guarded by m_state) ----
        readonly object m_state = new object();
        readonly List<ReceivedCommand> m_received = new List<ReceivedCommand>();
        bool m_connected, m_automationConnected;
        volatile bool m_paused;
        volatile int m_dataRun, m_waveRun, m_runSerial;   // 0 = off, else the run being produced
        int m_samplerType = 4, m_samplerTypeUsing = 4;
        int m_samplerPos, m_samplerTarget;
        DateTime m_samplerBusyUntil, m_zBusyUntil, m_loaderBusyUntil;
        int m_x, m_y, m_z, m_t;
        readonly Dictionary<int, int> m_switches = new Dictionary<int, int>();
        readonly Dictionary<(int, int), (int high, int low)> m_laserOut = new Dictionary<(int, int), (int, int)>();
        readonly Dictionary<(int, int), int> m_pdGain = new Dictionary<(int, int), int>();
        readonly Dictionary<int, int> m_gains = new Dictionary<int, int>();        // DA -> value (SetTIA/SetTIAs)
        readonly Dictionary<int, int> m_thresholds = new Dictionary<int, int>();   // AD -> threshold
        readonly Dictionary<int, int> m_delays = new Dictionary<int, int>();       // AD -> delay
        readonly Dictionary<int, int> m_deltas = new Dictionary<int, int>();
        readonly Dictionary<int, int[]> m_stored = new Dictionary<int, int[]>();   // get id -> params of its set
        readonly byte[] m_rom = Enumerable.Repeat((byte)0xFF, 4096).ToArray();
        int m_packageId, m_total, m_lost;
        DateTime m_lastPacket;

        // ---- shared objects ----
        volatile bool m_stop;
        readonly List<Thread> m_threads = new List<Thread>();
        MemoryMappedFile m_cmdMap, m_dataMap, m_waveMap;
        Mutex m_cmdMutex;
        EventWaitHandle m_cmdSend, m_cmdRecv, m_dataSend, m_dataRecv, m_waveSend, m_waveRecv;

        CytCtrlStandIn() { }

        /// <summary>Starts the stand-in (once); later calls return the running instance.</summary>
        public static CytCtrlStandIn Start()
        {
            lock (s_sync)
            {
                if (s_instance != null) return s_instance;
                var s = new CytCtrlStandIn();
                s.m_cmdMap = MemoryMappedFile.CreateOrOpen(CmdMapName, CmdMapSize);
                s.m_dataMap = MemoryMappedFile.CreateOrOpen(DataMapName, DataMapSize);
                s.m_waveMap = MemoryMappedFile.CreateOrOpen(WaveMapName, WaveMapSize);
                s.m_cmdMutex = new Mutex(false, CmdMutexName);
                s.m_cmdSend = new EventWaitHandle(false, EventResetMode.AutoReset, CmdSendName);
                s.m_cmdRecv = new EventWaitHandle(false, EventResetMode.AutoReset, CmdRecvName);
                s.m_dataSend = new EventWaitHandle(false, EventResetMode.ManualReset, DataSendName);
                s.m_dataRecv = new EventWaitHandle(false, EventResetMode.ManualReset, DataRecvName);
                s.m_waveSend = new EventWaitHandle(false, EventResetMode.ManualReset, WaveSendName);
                s.m_waveRecv = new EventWaitHandle(false, EventResetMode.ManualReset, WaveRecvName);
                s.StartThread(s.CommandLoop, "CytCtrlStandIn.Command");
                s.StartThread(() => s.Produce(() => s.m_dataRun, s.FillEventPacket, s.m_dataMap, DataMapSize, s.m_dataSend, s.m_dataRecv, 50), "CytCtrlStandIn.Data");
                s.StartThread(() => s.Produce(() => s.m_waveRun, s.FillWaveFrame, s.m_waveMap, WaveMapSize, s.m_waveSend, s.m_waveRecv, 100), "CytCtrlStandIn.Wave");
                return s_instance = s;
            }
        }

        /// <summary>Stops the threads and closes the handles; Start() afterwards makes a fresh instance.</summary>
        public void Stop()
        {
            lock (s_sync)
            {
                if (m_stop) return;
                m_stop = true;
                foreach (var t in m_threads) t.Join(2000);
                foreach (IDisposable d in new IDisposable[] { m_cmdMap, m_dataMap, m_waveMap, m_cmdMutex, m_cmdSend, m_cmdRecv, m_dataSend, m_dataRecv, m_waveSend, m_waveRecv })
                    try { d.Dispose(); } catch (Exception) { }
                if (s_instance == this) s_instance = null;
            }
        }

        /// <summary>Snapshot of the commands received so far, in order.</summary>
        public IList<ReceivedCommand> GetReceivedCommands() { lock (m_received) return m_received.ToList(); }

        public void ClearReceivedCommands() { lock (m_received) m_received.Clear(); }

        void StartThread(ThreadStart body, string name)
        {
            var t = new Thread(body) { IsBackground = true, Name = name };
            m_threads.Add(t);
            t.Start();
        }

        // ================= command exchange =================

        void CommandLoop()
        {
            while (!m_stop)
            {
                try
                {
                    if (!m_cmdSend.WaitOne(100)) continue;
                }
                catch (Exception) { if (m_stop) return; Thread.Sleep(50); continue; }

                int id = 0, result;
                var reply = new List<int>();
                try
                {
                    int[] p;
                    m_cmdMutex.WaitOne();
                    try
                    {
                        using (var acc = m_cmdMap.CreateViewAccessor(0, CmdMapSize))
                        {
                            id = acc.ReadInt32(0);
                            int n = Math.Max(0, Math.Min(acc.ReadInt32(12), MaxParams));
                            p = new int[n];
                            acc.ReadArray(16, p, 0, n);
                        }
                    }
                    finally { m_cmdMutex.ReleaseMutex(); }

                    lock (m_received) m_received.Add(new ReceivedCommand(id, p));
                    result = FailResult;
                    if (result == ResultOk)
                        lock (m_state) result = Handle(id, p, reply);
                }
                catch (Exception) { result = ResultArgError; }

                if (result != ResultOk || reply.Count > MaxParams) reply.Clear();
                try
                {
                    m_cmdMutex.WaitOne();
                    try
                    {
                        using (var acc = m_cmdMap.CreateViewAccessor(0, CmdMapSize))
                        {
                            acc.Write(0, id);
                            acc.Write(4, DirectionReply);
                            acc.Write(8, result);
                            acc.Write(12, reply.Count);
                            acc.WriteArray(16, reply.ToArray(), 0, reply.Count);
                        }
                    }
                    finally { m_cmdMutex.ReleaseMutex(); }
                }
                catch (Exception) { }
                try { m_cmdRecv.Set(); } catch (Exception) { }   // exactly one reply per EventCommandSend
            }
        }

        /// <summary>Applies one command to the state and fills its result params; returns the result code.</summary>
        int Handle(int id, int[] p, List<int> r)
        {
            DateTime now = DateTime.UtcNow;
            int P(int i) => p[i];   // throws on missing params -> caller answers ResultArgError
            foreach (var sw in SwitchParts)
                if (sw[0] == id) { m_switches[id] = P(0); return ResultOk; }
            foreach (var sg in SetGetPairs)
            {
                if (sg[0] == id) { m_stored[sg[1]] = p; return ResultOk; }
                if (sg[1] == id) { if (m_stored.TryGetValue(id, out var v)) r.AddRange(v); return ResultOk; }
            }

            switch (id)
            {
                // ---- channel settings ----
                case 20: case 21: // SetThreshold(s): [5n,] AD,thr,rUse,dthr,dUse ...
                {
                    int end = id == 21 ? Math.Min(p.Length, 1 + Math.Max(0, P(0))) : p.Length;
                    for (int i = id == 21 ? 1 : 0; i + 1 < end; i += 5) m_thresholds[p[i]] = p[i + 1];
                    return ResultOk;
                }
                case 22: case 23: StorePairs(m_delays, p, id == 23); return ResultOk;   // SetDelay(s)
                case 24: case 25: StorePairs(m_deltas, p, id == 25); return ResultOk;   // SetDelta(s)
                case 26: case 27: StorePairs(m_gains, p, id == 27); return ResultOk;    // SetTIA(s)
                case 56: // GetActualDelay: (channel, delay) pairs
                    foreach (var kv in m_delays.OrderBy(k => k.Key)) { r.Add(kv.Key); r.Add(kv.Value); }
                    return ResultOk;
                case 53: m_waveRun = ++m_runSerial; return ResultOk;    // WaveCollectStart
                case 54: m_waveRun = 0; return ResultOk;   // WaveCollectStop

                // ---- sampler ----
                case 116: // Sampler_Status [target]: [pos, zBusy]
                    if (P(0) != -1 && P(0) != m_samplerTarget) { m_samplerTarget = P(0); m_samplerBusyUntil = now.AddMilliseconds(MotionMs); }
                    r.Add(SamplerPos(now)); r.Add(now < m_zBusyUntil ? 1 : 0);
                    return ResultOk;
                case 117: case 292: // Sampler_Reset, Reset_P0_SAS
                    m_samplerTarget = 0; m_samplerBusyUntil = now.AddMilliseconds(MotionMs); return ResultOk;
                case 293: m_samplerTarget = 2; m_samplerBusyUntil = now.AddMilliseconds(MotionMs); return ResultOk; // Reset_P2_SAS
                case 357: m_zBusyUntil = now.AddMilliseconds(MotionMs); return ResultOk;                          // Sampler_MoveZ
                case 331: m_samplerType = P(0); return ResultOk;                     // SamplerType_Set
                case 332: r.Add(m_samplerType); return ResultOk;                     // SamplerType_Get
                case 349: r.Add(m_samplerTypeUsing); return ResultOk;                // SamplerTypeUsing_Get

                // ---- connection / power ----
                case 272: // SoftConnect [connType]: [type, power]
                    m_connected = true; r.Add(CytometerTypeCode); r.Add(PowerOn ? 1 : 0); return ResultOk;
                case 273: m_connected = false; m_dataRun = 0; return ResultOk; // SoftDisconnect
                case 306: r.Add(m_connected ? CommandOK : NotOK); return ResultOk;   // SoftIsConnect
                case 275: m_samplerTypeUsing = m_samplerType; return ResultOk;       // SoftRestart
                case 262: m_dataRun = m_waveRun = 0; return ResultOk;   // SoftExit
                case 359: // Cytometer_PowerControl [0|1]
                    if (P(0) != 0 && !PowerOn) m_samplerTypeUsing = m_samplerType;
                    PowerOn = P(0) != 0;
                    if (!PowerOn) m_dataRun = m_waveRun = 0;
                    return ResultOk;
                case 360: r.Add(PowerOn ? 1 : 0); return ResultOk;                  // PowerStatus
                case 314: // GetDeviceInfo: DAQ 5, SPI 3, serial 3 ints, model 7 ints, type, DAQ minor board B
                    r.AddRange(new[] { 1, 0, 0, 0, 0, 1, 0, 0 });
                    r.AddRange(PackAscii("STANDIN01", 3));
                    r.AddRange(PackAscii("CytCtrl stand-in", 7));
                    r.Add(CytometerTypeCode); r.Add(0);
                    return ResultOk;
                case 344: // Dongle_Get: [1, len, chars] or [0]
                    if (string.IsNullOrEmpty(DongleKey)) { r.Add(0); return ResultOk; }
                    r.Add(1); r.Add(DongleKey.Length); r.AddRange(DongleKey.Select(c => (int)c));
                    return ResultOk;
                case 345: // Dongle_Set [len+1, len, bytes]
                    if (P(1) < 0 || p.Length < 2 + P(1)) return ResultArgError;
                    DongleKey = new string(p.Skip(2).Take(P(1)).Select(b => (char)b).ToArray());
                    return ResultOk;

                // ---- acquisition ----
                case 257: // SoftRun
                    m_dataRun = ++m_runSerial; m_paused = false; m_packageId = 0; m_total = 0; m_lost = 0; m_lastPacket = now;
                    return ResultOk;
                case 258: m_dataRun = 0; return ResultOk;   // SoftStop
                case 259: m_paused = true; return ResultOk;        // SoftPause
                case 260: m_paused = false; m_lastPacket = now; return ResultOk; // SoftContinue

                // ---- lasers ----
                case 149: m_laserOut[(P(0), P(1))] = (P(2), P(3)); return ResultOk; // Laser_Output [b,s,high,low]
                case 150: // Laser_Input [b,s]: [power,high,low] (GCOM: [low,high,power])
                {
                    m_laserOut.TryGetValue((P(0), P(1)), out var o);
                    int power = LaserPower(o.low);
                    if (LaserInputGcomOrder) r.AddRange(new[] { o.low, o.high, power });
                    else r.AddRange(new[] { power, o.high, o.low });
                    return ResultOk;
                }
                case 362: // Laser_Temperature [b,s]: warms with the output
                    m_laserOut.TryGetValue((P(0), P(1)), out var lo);
                    r.Add(25 + LaserPower(lo.low) / 100);
                    return ResultOk;
                case 363: m_pdGain[(P(0), P(1))] = P(2); return ResultOk;   // Laser_PD_Gain_Set
                case 364: r.Add(m_pdGain.TryGetValue((P(0), P(1)), out var g) ? g : 1); return ResultOk;

                // ---- status ----
                case 180: AddStatus(r); return ResultOk;

                // ---- well plate (FullAuto) and tube plate ----
                case 294: case 319: m_x = m_y = m_z = 0; return LoaderMoved(now);           // ResetAll
                case 301: m_y = 0; return LoaderMoved(now);
                case 302: case 321: m_x = 0; return LoaderMoved(now);
                case 303: case 320: case 322: m_z = 0; return LoaderMoved(now);
                case 296: m_y += P(0); return LoaderMoved(now);
                case 297: case 324: m_x += P(0); return LoaderMoved(now);
                case 298: case 323: case 326: m_z += P(0); return LoaderMoved(now);
                case 325: m_x = P(0); return LoaderMoved(now);
                case 300: m_y = P(0) != 0 ? -20000 : 0; return LoaderMoved(now);      // FullAuto_InAndOut [1 out to the eject Y | 0 in]
                case 304: r.AddRange(new[] { now < m_loaderBusyUntil ? 1 : 0, m_y, m_x, m_z }); return ResultOk; // FullAuto_Status
                case 305: case 327: r.Add(now < m_loaderBusyUntil ? 1 : 0); r.Add(0); return ResultOk;          // *_Status_Exec [busy, fault]
                case 328: r.Add(TubePresent ? 1 : 0); return ResultOk;                                           // TubePlate_ExistTube
                case 329: r.Add(CapStatus == 0 ? 1 : 0); return ResultOk;                                        // TubePlate_Covered
                case 330: r.AddRange(new[] { now < m_loaderBusyUntil ? 1 : 0, m_x, m_z }); return ResultOk;      // TubePlate_Status

                // ---- universal loader (Automation) ----
                case 384: m_automationConnected = true; r.Add(CommandOK); return ResultOk;
                case 385: r.Add(m_automationConnected ? CommandOK : NotOK); return ResultOk;
                case 387: r.AddRange(new[] { 1, 0, 0 }); return ResultOk;                       // Version
                case 391: r.Add(CapStatus); return ResultOk;                                     // CapStatus
                case 392: r.Add(BayMode); return ResultOk;                                       // Bay
                case 393: r.AddRange((Barcode ?? "").Select(c => (int)c)); return ResultOk;      // Barcode
                case 394: r.AddRange(new[] { m_x, m_y, m_z, m_t }); return ResultOk;            // StepAll
                case 406: m_x = 0; return LoaderMoved(now);
                case 410: m_y = 0; return LoaderMoved(now);
                case 414: m_z = 0; return LoaderMoved(now);
                case 418: m_t = 0; return LoaderMoved(now);
                case 458: m_x = m_y = m_z = m_t = 0; return LoaderMoved(now);                  // AutomationLoader_Reset
                case 407: m_x += P(0); return LoaderMoved(now);
                case 411: m_y += P(0); return LoaderMoved(now);
                case 415: m_z += P(0); return LoaderMoved(now);
                case 419: m_t += P(0); return LoaderMoved(now);
                case 408: case 412: case 416: case 420: // MoveStatus: 0 done, 1 busy, 3 cap open, 5 lifter blocked by a seized tube
                    r.Add(CapStatus != 0 ? 3 : now < m_loaderBusyUntil ? 1 : id == 420 && TubeSeized ? 5 : 0); return ResultOk;
                case 409: r.Add(m_x); return ResultOk;
                case 413: r.Add(m_y); return ResultOk;
                case 417: r.Add(m_z); return ResultOk;
                case 421: r.Add(m_t); return ResultOk;
                case 424: // PhotoStatus: home sensors X,Y,Z,T, tube, swab (0 = nothing seized)
                    r.AddRange(new[] { m_x == 0 ? 1 : 0, m_y == 0 ? 1 : 0, m_z == 0 ? 1 : 0, m_t == 0 ? 1 : 0, TubePresent ? 1 : 0, TubeSeized ? 1 : 0 });
                    return ResultOk;
                case 425: r.Add(TubePresent ? 1 : 0); return ResultOk;                          // TubeStatus
                case 422: // Write_EEPROM [addr, len, bytes]
                    if (P(0) < 0 || P(1) < 0 || P(0) + P(1) > m_rom.Length || p.Length < 2 + P(1)) return ResultArgError;
                    for (int i = 0; i < P(1); i++) m_rom[P(0) + i] = (byte)p[2 + i];
                    return ResultOk;
                case 423: // Read_EEPROM [addr, len]: len byte values
                    if (P(0) < 0 || P(1) < 0 || P(0) + P(1) > m_rom.Length || P(1) > MaxParams) return ResultArgError;
                    for (int i = 0; i < P(1); i++) r.Add(m_rom[P(0) + i]);
                    return ResultOk;

                default: return ResultOk; // unknown or state-free: success, no params
            }
        }

        static void StorePairs(Dictionary<int, int> into, int[] p, bool counted)
        {
            int end = counted ? Math.Min(p.Length, 1 + Math.Max(0, p[0])) : p.Length;
            for (int i = counted ? 1 : 0; i + 1 < end; i += 2) into[p[i]] = p[i + 1];
        }

        int LaserPower(int low) => (int)Math.Round(Math.Max(0, low) * LaserPowerScale);

        int SamplerPos(DateTime now)
        {
            if (now >= m_samplerBusyUntil) m_samplerPos = m_samplerTarget;
            return m_samplerPos;
        }

        int LoaderMoved(DateTime now) { m_loaderBusyUntil = now.AddMilliseconds(MotionMs); return ResultOk; }

        void AddStatus(List<int> r)
        {
            void Pair(int part, int status) { r.Add(part); r.Add(status); }
            Pair(0, m_connected ? 1 : 2);
            foreach (var sw in SwitchParts)
                Pair(sw[1], m_switches.TryGetValue(sw[0], out var v) && v != 0 ? sw[3] : sw[2]);
            Pair(14, FacePlateSwitchOn ? 46 : 45);
            Pair(18, m_dataRun != 0 ? 48 : 47);
            Pair(19, WasteFull ? 50 : 49); Pair(20, SheathLow ? 53 : 52); Pair(21, 55);   // waste, sheath, wash
            Pair(23, 66);                               // sampler: normal
            Pair(27, PowerOn ? 86 : 87);
            if (m_automationConnected) { Pair(28, CapStatus != 0 ? 88 : 89); Pair(29, 91); }
        }

        static IEnumerable<int> PackAscii(string s, int ints)
        {
            var b = new byte[ints * 4];
            Encoding.ASCII.GetBytes(s, 0, Math.Min(s.Length, b.Length), b, 0);
            for (int i = 0; i < ints; i++) yield return BitConverter.ToInt32(b, i * 4);
        }

        // ================= event and wave data =================

        /// <summary>Writes one packet/frame, signals Send, waits for the library's Recv; never overwrites unread data.</summary>
        void Produce(Func<int> run, Action<MemoryMappedViewAccessor> fill, MemoryMappedFile map, int size,
                     EventWaitHandle send, EventWaitHandle recv, int intervalMs)
        {
            while (!m_stop)
            {
                try
                {
                    int current = run();
                    if (current == 0) { Thread.Sleep(20); continue; }
                    Thread.Sleep(intervalMs);
                    if (run() != current) continue;
                    recv.Reset();
                    using (var acc = map.CreateViewAccessor(0, size)) fill(acc);
                    send.Set();
                    // a new run (the library resets both events before it) or a stop ends the wait
                    while (!m_stop && run() == current && !recv.WaitOne(50)) { }
                }
                catch (Exception) { if (!m_stop) Thread.Sleep(50); }
            }
        }

        /// <summary>Channel table: (threshold, gain) per channel, AD ids ascending; gains matched by DA order.</summary>
        (int thr, int gain)[] Channels()
        {
            var ads = m_thresholds.Count > 0 ? m_thresholds.Keys.OrderBy(k => k).ToArray()
                    : m_gains.Count > 0 ? m_gains.Keys.OrderBy(k => k).ToArray() : Enumerable.Range(0, 8).ToArray();
            var gains = m_gains.OrderBy(k => k.Key).Select(k => k.Value).ToArray();
            return ads.Select((ad, i) => (m_thresholds.TryGetValue(ad, out var t) ? t : 0, i < gains.Length ? Math.Max(1, gains[i]) : 1)).ToArray();
        }

        readonly Random m_eventRandom = new Random(1);
        void FillEventPacket(MemoryMappedViewAccessor acc)
        {
            (int thr, int gain)[] ch; int events, lost, id, total, allLost; double dt;
            lock (m_state)
            {
                // paused: the last packet goes out again unchanged (before the first one: an empty packet, id 0)
                if (m_paused && m_packageId > 0) return;
                DateTime now = DateTime.UtcNow;
                dt = Math.Max(0.001, (now - m_lastPacket).TotalSeconds);
                m_lastPacket = now;
                ch = Channels();
                int due = m_paused ? 0 : (int)Math.Min(int.MaxValue, Math.Round(EventsPerSecond * dt));
                events = Math.Min(due, MaxPayloadInts / ch.Length);
                lost = due - events;
                id = m_paused ? m_packageId : ++m_packageId; total = m_total += events; allLost = m_lost += lost;
            }
            var data = new int[events * ch.Length];
            for (int e = 0, k = 0; e < events; e++)
                foreach (var c in ch)
                    data[k++] = (int)Math.Min(int.MaxValue, (long)Math.Max(0, c.thr) + 1 + (long)c.gain * m_eventRandom.Next(16, 80));
            acc.Write(0, 0);                  // Type: data/rate packet (Type_Data == Type_Rateinfo == 0)
            acc.Write(4, data.Length);        // Size (ints of payload)
            acc.Write(8, total);
            acc.Write(12, 0);                 // AbortTotal
            acc.Write(16, allLost);           // LostTotal
            acc.Write(20, (float)(events / dt)); // Speed, events/s
            acc.Write(24, 0f);                // AbortScale
            acc.Write(28, 0);                 // Error
            acc.Write(32, 0);                 // DeviceStatus
            acc.Write(36, 0);                 // DeviceLogic normal
            acc.Write(40, 1);                 // CollectStatus run
            acc.Write(44, 0);                 // DelayTime
            acc.Write(48, id);                // PackageID, from 1
            acc.Write(52, 0);                 // K = 0 status ints
            acc.Write(56, 0);                 // AbortPackage
            acc.Write(60, lost);              // LostPackage
            acc.WriteArray(256, data, 0, data.Length);
        }

        readonly Random m_waveRandom = new Random(2);
        void FillWaveFrame(MemoryMappedViewAccessor acc)
        {
            (int thr, int gain)[] ch;
            lock (m_state) ch = Channels();
            var wave = new short[WaveChannels * WaveSamples];   // channel-major: 2048 samples per channel
            for (int c = 0; c < WaveChannels; c++)
            {
                var (thr, gain) = c < ch.Length ? ch[c] : (0, 1);
                double baseline = Math.Min(Math.Max(thr, 0), 4000), amp = Math.Min(100.0 + gain * 4.0, 28000);
                for (int i = 0; i < WaveSamples; i++)
                {
                    double x = (i - WaveSamples / 2) / 64.0;
                    wave[c * WaveSamples + i] = (short)Math.Min(short.MaxValue, baseline + amp * Math.Exp(-x * x) + m_waveRandom.Next(0, 8));
                }
            }
            acc.WriteArray(0, wave, 0, wave.Length);
        }
    }
}

/*
 * Waits for another process to signal that a packet is ready, reads the packet's header and
 * optional int payload from a named shared memory mapping, then signals back that the packet has
 * been read. The constructor opens or creates the two named manual-reset events and the mapping
 * that both processes share, so it must run before ReceiveData. When the wait times out,
 * ReceiveData returns a status-only result instead, using CheckDataSendOpen to look for a process
 * named CytCtrl and cache it between calls. ResetEvent clears both signals.
 */
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Threading;

namespace BelriZa.Command
{
    internal class CTG_DataReceive : IDataReceive
    {
        private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Byte offset where the int payload begins; the header, including its variable-length
        /// status list, must end before this offset or ReceiveData rejects the packet.
        /// </summary>
        private const int nDataStartPosition = 256;

        /// <summary>
        /// Size in bytes of both the shared mapping and the view read from it; the local buffer
        /// holds a quarter as many ints, 1048576 / 4 = 262144.
        /// </summary>
        private int m_nDataFileSize = 1048576;
        /// <summary>
        /// The mapping and both events are found by name alone, so these names must match the ones
        /// the other process uses.
        /// </summary>
        private string m_strDataFileName = "DALVEVIK_CytometerData";
        private string m_strEventDataSend = "EventDataSend";
        private string m_strEventDataRecv = "EventDataRecv";

        private EventWaitHandle m_EventDataSend;
        private EventWaitHandle m_EventDataRecv;
        private MemoryMappedFile m_DataMemoryMapperFile;
        private int[] m_ArrDataBuffer;
        /// <summary>
        /// When false, a timeout with no running CytCtrl leaves CollectStatus unassigned instead of
        /// reporting CollectNoExist.
        /// </summary>
        private bool m_ReceiveFlag = true;
        /// <summary>
        /// Cached CytCtrl process; it is cleared when the process exits or can no longer be
        /// queried, so the next check searches by name again.
        /// </summary>
        private Process m_ProcessCytCtrl = null;

        public bool ReceiveFlag
        {
            get { return m_ReceiveFlag; }
            set { m_ReceiveFlag = value; }
        }
        public EventWaitHandle EventDataSend
        {
            get { return m_EventDataSend; }
            set { m_EventDataSend = value; }
        }
        public EventWaitHandle EventDataRecv
        {
            get { return m_EventDataRecv; }
            set { m_EventDataRecv = value; }
        }

        /// <summary>
        /// A named handle opens the existing kernel object if the other process created it first,
        /// so the unsignaled initial state applies only to whichever side creates it.
        /// </summary>
        public CTG_DataReceive()
        {
            // Initializes the specified control event for the CtypCmdEcho 
            // which can be accessed by the client program.
            m_EventDataSend = new EventWaitHandle(false, EventResetMode.ManualReset, m_strEventDataSend);
            m_EventDataRecv = new EventWaitHandle(false, EventResetMode.ManualReset, m_strEventDataRecv);

            // Create or open a memory-mapped file to facilitate transmission with 
            // the CtypCmdEcho program.
            m_DataMemoryMapperFile = MemoryMappedFile.CreateOrOpen(m_strDataFileName, m_nDataFileSize);

            // Create a data receive buffer.
            m_ArrDataBuffer = new int[m_nDataFileSize / sizeof(int)];
        }

        /// <summary>
        /// Manual-reset events stay signaled until reset, so this clears a leftover signal that
        /// would otherwise let the next ReceiveData return at once.
        /// </summary>
        public void ResetEvent()
        {
            if (m_EventDataSend != null)
            {
                m_EventDataSend.Reset();
            }
            if (m_EventDataRecv != null)
            {
                m_EventDataRecv.Reset();
            }
        }

        /// <summary>
        /// Treats CytCtrl as alive only if it exists, has not exited and has at least four threads;
        /// any query failure on the cached process drops the cache and yields false.
        /// </summary>
        private bool CheckDataSendOpen()
        {
            if (m_ProcessCytCtrl != null)
            {
                try
                {
                    m_ProcessCytCtrl.Refresh();
                    if (m_ProcessCytCtrl.HasExited)
                    {
                        m_ProcessCytCtrl.Dispose();
                        m_ProcessCytCtrl = null;
                        return false;
                    }
                    if(m_ProcessCytCtrl.Threads.Count >= 4)
                    {
                        return true;
                    }
                    return false;
                }
                catch (InvalidOperationException)
                {
                    //PID information not obtained。
                    //process is not open
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    //handle information not obtained
                    //process is closing
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
                catch (NotSupportedException)
                {
                    //Not a local process
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
            }
            else if (m_ProcessCytCtrl == null)
            {
                try
                {
                    string curProcessName = "CytCtrl";
                    Process[] processs = Process.GetProcessesByName(curProcessName);
                    if (processs == null || processs.GetLength(0) == 0)
                        // process is not open
                        return false;
                    m_ProcessCytCtrl = processs[0];
                    for (int i = 1; i < processs.Length; i++)
                        processs[i].Dispose();
                    if (m_ProcessCytCtrl.Threads.Count >= 4)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    if (m_log.IsFatalEnabled) m_log.Fatal(ex);
                }
            }
            return false;
        }
        public CTG_DataType ReceiveData(ref int[] arrData)
        {
            // declare
            CTG_DataType dataReceive = new CTG_DataType();

            // Process timeout
            bool blEventSetFlag = m_EventDataSend.WaitOne(CTG_CommandTime.WaitTimeData);
            // On timeout nothing is read and EventDataRecv is not set; the result carries only
            // Type_Status and, when it is decided, CollectStatus.
            if (!blEventSetFlag)
            {
                dataReceive.Type = EDataType.Type_Status;
                if (CheckDataSendOpen())
                {
                    dataReceive.CollectStatus = ECollectStatus.CollectRun;
                    if (m_log.IsWarnEnabled) m_log.Warn("Receive data timeout.\nThe process \"CytCtrl\" running normally and the number of threads is greater than 4.");
                }
                else
                {
                    if (m_ReceiveFlag)
                    {
                        dataReceive.CollectStatus = ECollectStatus.CollectNoExist;
                        if (m_log.IsErrorEnabled) m_log.Error("Receive data timeout.\nThe process \"CytCtrl\" does not running normally and the number of threads is less than 4, the process \"CytCtrl\" may be closed.");
                    }
                }

                return dataReceive;
            }

            // Process complete. Prepare for next commmand.
            m_EventDataSend.Reset();

            // Contruct a read object.
            try
            {
                // EventDataSend was reset just before this read, so the next WaitOne blocks until
                // the other process signals a new packet.
                using (MemoryMappedViewAccessor readDataManager = m_DataMemoryMapperFile.CreateViewAccessor(0, m_nDataFileSize, MemoryMappedFileAccess.ReadWrite))
                {
                    //Convert bytes to format in file prior to reading(Type[4],Size[4],Data[?]).
                    dataReceive.Type = (EDataType)readDataManager.ReadInt32(0);
                    // The fixed header fields sit at 4-byte steps from offset 0 to 48, and the
                    // status-list count sits at 52.
                    dataReceive.Size = readDataManager.ReadInt32(4);
                    dataReceive.Total = readDataManager.ReadInt32(8);
                    dataReceive.AbortTotal = readDataManager.ReadInt32(12);
                    dataReceive.LostTotal = readDataManager.ReadInt32(16);
                    dataReceive.Speed = readDataManager.ReadSingle(20);
                    dataReceive.AbortScale = readDataManager.ReadSingle(24);
                    dataReceive.Error = readDataManager.ReadInt32(28);
                    dataReceive.DeviceStatus = readDataManager.ReadInt32(32);
                    dataReceive.DeviceLogic = (EDeviceLogic)readDataManager.ReadInt32(36);
                    dataReceive.CollectStatus = (ECollectStatus)readDataManager.ReadInt32(40);
                    dataReceive.DelayTime = readDataManager.ReadInt32(44);
                    dataReceive.PackageID = readDataManager.ReadInt32(48);
                    int nListStatusParaCount = readDataManager.ReadInt32(52);

                    // nDataLoc always points at the last field read, and each step adds 4 before
                    // reading: with a count of 3, list entries come from 56, 60 and 64,
                    // AbortPackage from 68 and LostPackage from 72.
                    int nDataLoc = 52;
                    // Get ListStatusPara
                    for (int index = 0; index < nListStatusParaCount; index++)
                    {
                        nDataLoc += 4;
                        dataReceive.ListStatusPara.Add(readDataManager.ReadInt32(nDataLoc));
                    }
                    nDataLoc += 4;
                    dataReceive.AbortPackage = readDataManager.ReadInt32(nDataLoc);
                    nDataLoc += 4;
                    dataReceive.LostPackage = readDataManager.ReadInt32(nDataLoc);

                    // Data transmission protocol overflow.
                    if (nDataLoc >= nDataStartPosition)
                    {
                        // The check runs after the reads, on LostPackage's offset: 52 + 4 × count
                        // + 8 must stay below 256, so at most 48 entries are accepted, and 49
                        // reaches 256 and throws.
                        throw new Exception("data transport protocol overflow.");
                    }

                    //Read data array.
                    if (dataReceive.Type == EDataType.Type_Data)//Data
                    {
                        // Size counts ints read from byte 256 into the start of the reused buffer,
                        // and entries past Size keep values from earlier packets; arrData then
                        // refers to that same buffer, so the next data packet overwrites what the
                        // caller holds.
                        readDataManager.ReadArray(nDataStartPosition, m_ArrDataBuffer, 0, dataReceive.Size);
                        //Copy the array to a public variable.
                        arrData = m_ArrDataBuffer;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read failure, including the overflow above, zeroes Size but still falls
                // through to set EventDataRecv, so the other process is released either way.
                dataReceive.Size = 0;
                if (m_log.IsFatalEnabled) m_log.Fatal(ex);
            }

            // Set the signal for the event which indicates that data has been read.
            m_EventDataRecv.Set();

            if (m_log.IsInfoEnabled) m_log.InfoFormat("Received Data Count: {0}:", dataReceive.Size.ToString());

            return dataReceive;
        }
    }
}

/*
 * Receives waveform samples from another process through a named memory-mapped file and two named
 * manual-reset events. The sender signals that data is ready, this side copies it out, and then
 * signals back that it has been taken.
 */
using System;

using System.IO.MemoryMappedFiles;
using System.Threading;

namespace BelriZa.Command {
    internal class CTG_WaveDataRecevice : IWaveDataRecevice {
        public CTG_WaveDataRecevice() {
            m_SendEvent = new EventWaitHandle(false, EventResetMode.ManualReset, m_strEventDataSend);
            m_RecvEvent = new EventWaitHandle(false, EventResetMode.ManualReset, m_strEventDataRecv);
            m_MemoryMapperFile = MemoryMappedFile.CreateOrOpen(m_strDataFileName, m_nDataFileSize);
            m_ArrDataBuffer = new int[m_nDataFileSize / 4];
        }

        public bool ReceiveData(int waveChannelCount, ref short[] arrData) {
            bool bSucceed = false;
            // Waits up to TimeOut milliseconds; on timeout neither event is touched and false is
            // returned. The send event is reset by hand because a manual-reset event stays
            // signaled otherwise.
            if (m_SendEvent.WaitOne(TimeOut)) {
                m_SendEvent.Reset();
                try {
                    using (MemoryMappedViewAccessor accessor = m_MemoryMapperFile.CreateViewAccessor(0, m_nDataFileSize, MemoryMappedFileAccess.ReadWrite)) {
                        // Reads 2048 shorts per channel from offset 0, so 4 channels take 8192
                        // shorts, or 16384 bytes. The 131072-byte view fits at most 32 channels,
                        // and arrData must hold 2048 times waveChannelCount items.
                        accessor.ReadArray<short>(0, arrData, 0, 2048 * waveChannelCount);
                    }
                    bSucceed = true;
                } catch (Exception err) {
                    if (m_log.IsFatalEnabled) {
                        m_log.Fatal(err);
                    }
                }
                // Set even after a failed read, so the sender is released whether or not the data
                // was copied.
                m_RecvEvent.Set();
            }
            return bSucceed;
        }

        public void ResetEvent() {
            m_SendEvent.Reset();
            m_RecvEvent.Reset();
        }

        private EventWaitHandle m_SendEvent;
        private EventWaitHandle m_RecvEvent;
        private MemoryMappedFile m_MemoryMapperFile;
        private int[] m_ArrDataBuffer;

        private int m_nDataFileSize = 2048 * 64;//128k

        private int TimeOut = 200;

        private string m_strDataFileName = "CTG_CytometerWaveData";
        private string m_strEventDataSend = "EventWaveDataSend";
        private string m_strEventDataRecv = "EventWaveDataRecv";

        private static readonly log4net.ILog m_log =
                                    log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    } // The End Of Class
} // The End Of Namespace BelriZa.Command

/*
 * Answers which lasers and detection channels the instrument model permits. It decodes a
 * bit-packed status block into per-laser and per-channel flags, under a lock shared with the
 * readers. Until Construct succeeds, or while the static Enabled switch is off, every query
 * answers available. WDM and hardware channel queries are turned into laser and channel-sequence
 * queries through the device configuration. CheckUnavailableChannelOfCytometerInfo collects the
 * channels of a generated info that fail these checks.
 */
using System;
using System.Collections.Generic;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;


namespace BelriZa
{
    /// <summary>
    /// 仪器硬件限制的接口实现，该类管理仪器能选择的硬件 ---- 当该仪器存在多个型号时，可以实现该接口管理相关能使用的部分
    /// 目前使用该接口的原因是由于该仪器类型为ALPS1，并且有ALPS1_MU_1 和 ALPS1_MU_2两种配置型号
    /// </summary>
    class CTG_CytometerRestriction : ICytometerRestriction
    {
        #region 成员属性

        /// <summary>
        /// Guards both dictionaries and m_IsConstructed between Construct and the readers.
        /// </summary>
        private object m_SyncObj = new object();//同步对象
        /// <summary>
        /// Keyed by laser; NullLaser is always stored as true after a successful decode.
        /// </summary>
        private Dictionary<EnumLaser_ID, bool> m_DicLaserAvailable = new Dictionary<EnumLaser_ID, bool>();//激光是否可用状态集合

        /// <summary>
        /// Per laser, maps channel sequence 0 to 5 to an availability bit.
        /// </summary>
        private Dictionary<EnumLaser_ID, Dictionary<int, bool>> m_DicLaserChannelAvailable =
            new Dictionary<EnumLaser_ID, Dictionary<int, bool>>();//激光通道是否可用状态集合
        /// <summary>
        /// 仪器硬件设备配置信息类的实例化对象
        /// </summary>
        public CTG_CytometerDeviceConfiguration CytometerDeviceConfiguration { get; set; }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CTG_CytometerRestriction()
        {
        }

        #region ICytometerRestriction 成员 实现接口的相关操作

        /// <summary>
        /// 解码仪器返回的激光及通道可用状态信息
        /// </summary>
        /// <param name="data">仪器该设备信息字节段数据</param>
        public void Construct(byte[] data)
        {
            lock(m_SyncObj)
            {
                // Both tables are cleared first, so a rejected block also drops any earlier
                // decode.
                m_DicLaserAvailable.Clear();
                m_DicLaserChannelAvailable.Clear();
                // Null or fewer than 6*6+6 = 42 bytes leaves the object unconstructed, so every
                // query answers available.
                if (data == null || data.GetLength(0) < ((CONST_ChannelCount_PerWDM * CONST_ChannelCount_PerWDM) + 6))
                {
                    m_IsConstructed = false;
                    return;
                }
                bool[] bools = new bool[CONST_Info_Length];

                for (int i = 0; i < CONST_Info_Length; i++)
                {
                    // Bits are read most significant first. Example: i = 0 reads byte 0 with mask
                    // 0x80, and i = 9 reads byte 1 with mask 0x40.
                    int byteIndex = i / (8);
                    int bitIndex = 7 - (i % 8);
                    //byteIndex为数组索引，bitIndex位为该字节中具体bit位
                    bools[i] = (((byte)(Math.Pow(2, bitIndex)) & data[byteIndex])) == 0 ? false : true;
                }

                // Each laser takes 7 consecutive bits: its own flag, then 6 channel flags. So
                // laser k's flag is bit 7k and its channel j is bit 7k+1+j.
                int nIndex = 0;
                for (int i = 0; i <= ((int)EnumLaser_ID.EnumLaser_ID_6); i++)
                {
                    m_DicLaserAvailable[(EnumLaser_ID) i] = bools[nIndex];
                    nIndex++;
                    m_DicLaserChannelAvailable[(EnumLaser_ID) i] = new Dictionary<int, bool>();
                    for (int j = 0; j < CONST_ChannelCount_PerWDM; j++)
                    {
                        m_DicLaserChannelAvailable[(EnumLaser_ID) i][j] = bools[nIndex];
                        nIndex++;
                    }
                }

                // Assigned after the loop, so NullLaser ends up true whatever the loop wrote.
                m_DicLaserAvailable[EnumLaser_ID.NullLaser] = true;

                m_IsConstructed = true;
            } 
        }

        //确保构造函数是否已经运行，(即仪器返回解析完成)，如果没有构造成功代表设备中不存在老的激光器状态信息数据，返回所有激光可用
        public bool IsConstructed
        {
            get
            {
                lock (m_SyncObj)
                {
                    return m_IsConstructed;
                }
            }
        }

        /// <summary>
        /// Maps the WDM to its laser through the device configuration, so
        /// CytometerDeviceConfiguration must be set.
        /// </summary>
        public bool CheckWDMAvailable(EnumWDM_ID id)
        {
            //配置模块控制是否启用该功能
            if (Enabled == false)
                return true;

            return CheckLaserAvailable(this.CytometerDeviceConfiguration.WDMIDToLaserID(id));
        }

        public bool CheckLaserAvailable(EnumLaser_ID id)
        {
            //配置模块控制是否启用该功能
            if (Enabled == false)
                return true;
            lock (m_SyncObj)
            {
                if (m_IsConstructed)
                {
                    // A laser missing from the table throws KeyNotFoundException.
                    return m_DicLaserAvailable[id];
                }
                else//如果仪器的硬件状态信息解析未能成功，默认为该激光是可用的
                {
                    return true;
                }
            }
        }

        //NULL激光始终返回true
        public bool CheckChannelAvailable(EnumLaser_ID id, int channel_Seq)
        {
            //配置模块控制是否启用该功能
            if (Enabled == false)
                return true;
            lock (m_SyncObj)
            {
                if (id == EnumLaser_ID.NullLaser)
                    return true;
                if (m_IsConstructed)
                {
                    // The nested lock is taken by the same thread, and C# monitors allow that. A
                    // disabled laser makes all its channels unavailable.
                    if (CheckLaserAvailable(id))
                    {
                        return m_DicLaserChannelAvailable[id][channel_Seq];
                    }
                    return false;
                }
                else
                    return true;
            }
        }
        //NULL WDM始终返回true
        /// <summary>
        /// 微型化流式仪器特别调用函数,其它仪器使用不可用
        /// </summary>
        public bool CheckChannelAvailable(EnumWDM_ID id, int hid)
        {
            //配置模块控制是否启用该功能
            if (Enabled == false)
                return true;

            if (m_IsConstructed == false)
                return true;
            if (id == EnumWDM_ID.NullWDM)
                return true;
            // The channel's sequence is its index within its WDM's channel list. If hid is not in
            // the list, sequence 0 is checked.
            var channelList = CytometerDeviceConfiguration.ControlBoard.GetChannelListByWDM_ID(id);
            int channelSeq = 0;
            for (int i = 0; i < channelList.Count; i++)
            {
                if (channelList[i].ID == hid)
                {
                    channelSeq = i;
                    break;
                }
            }
            return CheckChannelAvailable( this.CytometerDeviceConfiguration.WDMIDToLaserID(id), channelSeq);
        }

        private bool CheckChannelAvailable(CytometerChannel channel)
        {
            //配置模块控制是否启用该功能
            if (Enabled == false)
                return true;

            if (m_IsConstructed == false)
                return true;

            //NULL 通道始终返回 true --- ADID= -1 经过工厂方法产生的标志
            var hwchannel = CytometerDeviceConfiguration.ControlBoard.GetWDMChannelByADID(channel.AD_ID);
            if (hwchannel == null)
                return true;
            return CheckChannelAvailable(hwchannel.WDM_ID,hwchannel.ID);
        }

        //2013-04-12 光切换后非法的Channel将被保存在该结果中
        public List<CytometerChannel> CheckUnavailableChannelOfCytometerInfo(CytometerInfo info)
        {
            // Non-fluorescence channels are always checked; fluorescence channels are checked only
            // when fluorescence is in use.
            List<CytometerChannel> ret = new List<CytometerChannel>();
            List<CytometerChannel> channels = info.ListChannels;
            foreach (CytometerChannel channel in channels)
            {
                //如果是荧光通道则併需启用的状态下才检查是否能用，否者始终返回可用
                if (channel.IsFluorescence() == false)
                {
                    if (CheckChannelAvailable(channel) == false)
                        ret.Add(channel);
                }
                else
                {
                    if ((channel.UseFluorescence == true)&&(CheckChannelAvailable(channel) == false))
                        ret.Add(channel);
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// 构造函数是否成功
        /// </summary>
        private bool m_IsConstructed;
        private const int CONST_Info_Length = 42;//所有WDM激光器加通道的信息bit长度为 6*(1+6)
        private const int CONST_ChannelCount_PerWDM = 6;//一个WDM中最大包含激光通道数
        #region 静态注入变量
        /// <summary>
        /// Static backing field, so setting Enabled on any instance switches the checks for all
        /// instances.
        /// </summary>
        static bool m_enabled = true;
        public bool Enabled { private get { return m_enabled; } set { m_enabled = value; } } 	
        #endregion

    }
}

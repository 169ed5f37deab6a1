/*
 * Holds availability rules for lasers, channels and WDMs. The rules are built from raw device
 * configuration bytes by Construct, and IsConstructed reports whether that has happened.
 */
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using System.Collections.Generic;

namespace BelriZa
{
    /// <summary>
    /// 流式仪的限制
    /// </summary>
    public interface ICytometerRestriction
    {
        /// <summary>
        /// 通过流式仪CytometerDeviceConfiguration来创建
        /// </summary>
        /// <param name="data"></param>
        void Construct(byte[] data);

        /// <summary>
        /// A channel is checked either by laser ID plus channel sequence, or by WDM ID plus hid.
        /// </summary>
        bool CheckLaserAvailable(EnumLaser_ID id);
        bool CheckChannelAvailable(EnumLaser_ID id, int channel_Seq);
        bool CheckChannelAvailable(EnumWDM_ID id, int hid);
        bool CheckWDMAvailable(EnumWDM_ID id);


        /// <summary>
        /// 检测是否已经构造了
        /// </summary>
        bool IsConstructed { get; }

        CTG_CytometerDeviceConfiguration CytometerDeviceConfiguration { get; set; }

        /// <summary>
        /// Returns the channels in the given CytometerInfo that the restrictions rule out.
        /// </summary>
        List<CytometerChannel> CheckUnavailableChannelOfCytometerInfo(CytometerInfo info);
        /// <summary>
        /// 是否启用,若启用则允许和不允许才有效
        /// </summary>
        bool Enabled { set; }
    }
}

/*
 * Numbers each error and warning in bands: 0 for no error, 1 to 4 for communication, 100 to 118
 * for individual parts and 200 to 206 for sensor levels. Values are explicit, so the gaps between
 * bands are unused.
 */
namespace BelriZa.Command
{
    public enum ErrorCode
    {
        NoError = 0,		// 无错误

        Err_Open = 1,		// 通讯串口打开错误
        Err_Send = 2,        // 发送数据错误
        Err_Recv = 3,		// 接收数据错误
        Err_Close = 4,       // 关闭连接错误

        Err_LaserPower = 100,   // Laser供电故障
        Err_RedLaser = 101,    // 红激光器故障
        Err_BlueLaser = 102,   // 蓝激光器故障
        Err_VioletLaser = 103,	// 紫激光器故障
        Err_UVLaser = 104,	// UV激光器故障
        Err_UltravioletLaser = 105,	// UV激光器故障
        Err_InfraredLaser = 106,   // 红外激光器故障
        Err_SamplePP = 107,    // 样本泵故障
        Err_SheathDP = 108,    // 鞘液泵故障
        Err_SheathPV = 109,    // 鞘液阀故障
        Err_SheathVM = 110,    // 鞘液模块故障
        Err_WastePV = 111,    // 废液阀故障
        Err_WashPP = 112,    // 清洗池故障
        Err_BubblePV = 113,   // 气泡阀故障
        Err_BypassPV = 114,   // Bypass阀故障
        Err_Alarm = 115,    // 报警器故障
        Err_Indicator = 116,    // 指示灯故障 
        Err_FacePlateSwitch = 117,    // 面板开关故障 
        Err_LED = 118,   // LED灯条故障


        /// <summary>
        /// Warn_ codes 202, 204 and 206 share this numbering with errors, so a plain nonzero test
        /// also catches warnings.
        /// </summary>
        Err_Collect = 200,   // Collect传感器故障
        Err_Waste = 201,     // Waste传感器错误
        Warn_Waste = 202,     // Waste传感器警告
        Err_Sheath = 203,    // Sheath传感器错误
        Warn_Sheath = 204,   // Sheath传感器警告
        Err_Wash = 205,      // Wash传感器错误
        Warn_Wash = 206,     // Wash传感器警告
    }
}

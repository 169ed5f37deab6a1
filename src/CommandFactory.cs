/*
 * Static creators for the autoloader threshold command and the laser power auto-adapt and read
 * commands. Each call returns a new object typed as its interface, so callers never share one
 * instance.
 */
namespace BelriZa
{
    public class CommandFactory
    {
        /// <summary>
        /// 创建自动加样机激光反射探头、传感器阈值设置命令
        /// </summary>
        /// <returns></returns>
        public static ICommand_SetThresholdlogic CreateSetThresholdlogic()
        {
            return new CTG_Command_SetThresholdlogic();
        }

        /// <summary>
        /// 创建自动配置功率 命令
        /// </summary>
        /// <returns></returns>
        public static ICommand_AdaptLaserPower CreateAdaptLaserPower()
        {
            return new CTG_Command_AdaptLaserPower();
        }

        /// <summary>
        /// 创建读取功率 命令
        /// </summary>
        /// <returns></returns>
        public static ICommand_ReadLaserPower CreateReadLaserPower()
        {
            return new CTG_Command_ReadLaserPower();
        }
    }
}

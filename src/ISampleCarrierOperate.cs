/*
 * Declares the command set of a sample loader. It covers axis moves and resets, gate eject and
 * load, mixing, boosting and cleaning, and barcode, bay, lifter and carousel operations for USB
 * loaders. Each action returns an int code, and GateStatus and IsTubeSeizedUp expose read-only
 * state. ICytometer hands out the active instance through CurrentSampleCarrier.
 */
using BelriZa.Command;

namespace BelriZa
{
    public interface ISampleCarrierOperate
    {
        /// <summary>
        /// Read-only, with only EJECT (0) and LOAD (1) possible.
        /// </summary>
        EnumGateStatus GateStatus
        {
            get;
        }
        /// <summary>
        /// Returns void, so this call gives no version value back to the caller.
        /// </summary>
        void LoaderVersion();

        /// <summary>
        /// 获取吸液针抱死状态
        /// </summary>
        bool IsTubeSeizedUp { get; }

        /// <summary>
        /// Each axis has a plain form and a To form, both taking an int step count; MoveTo covers
        /// all three axes in one call.
        /// </summary>
        int MoveX(int step);

        int MoveY(int step);

        int MoveZ(int step);

        int MoveXTo(int step);

        int MoveYTo(int step);

        int MoveZTo(int step);

        int MoveTo(int x, int y, int z);

        /// <summary>
        /// Addresses a position by row and column instead of by motor steps.
        /// </summary>
        int MoveToPosition(int row, int column);

        /// <summary>
        /// ResetAll covers every axis in one call, unlike ResetX, ResetY and ResetZ.
        /// </summary>
        int ResetAll();

        int ResetX();

        int ResetY();

        int ResetZ();

        /// <summary>
        /// 弹出
        /// </summary>
        /// <returns></returns>
        int Eject();

        /// <summary>
        /// 载入
        /// </summary>
        /// <returns></returns>
        int Load();

        /// <summary>
        /// 混匀
        /// </summary>
        /// <param name="mixMilliSeconds"></param>
        /// <param name="intensity"></param>
        /// <returns></returns>
        int Mix(int mixMilliSeconds, int intensity = 4);

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <returns></returns>
        int Status();

        /// <summary>
        /// 到达采血位置
        /// </summary>
        /// <param name="mix">到达采血位置之前是否进行混匀操作</param>
        /// <returns></returns>
        int MoveZToSamplePosition(bool mix);

        /// <summary>
        /// Z轴到达混匀位置
        /// </summary>
        /// <returns></returns>
        int MoveZToMixPosition();

        /// <summary>
        /// 助推
        /// </summary>
        /// <returns></returns>
        int Boost();

        /// <summary>
        /// The duration is in milliseconds, as in Mix, and Clean_AfterResetLifter takes the same
        /// argument.
        /// </summary>
        int Clean(int cleanMilliSeconds);

        #region USB载卡台指令

        /// <summary>
        /// round is true when omitted.
        /// </summary>
        int ReadBarcode(bool round = true);

        int ReadBayStatus();

        int MoveToReadBayStatusPosition();

        //移动到回收位
        int MoveToCarousel();

        //取指定位置的样本管
        int MoveToHole(int index);

        /// <summary>
        /// Takes a hole index, like MoveToHole and MoveToExistPosition.
        /// </summary>
        int MoveToTubeBarcode(int index);

        //判定吸液针位置是否有样本管
        //返回0则无样本管，返回1则存在样本管
        int IsTubeExist();

        /// <summary>
        /// 从存放位置移动到采样位
        /// </summary>
        /// <returns></returns>
        int MoveTubeToSamplePosition();

        /// <summary>
        /// ignoreSeizedStatus defaults to false. The flag relates to IsTubeSeizedUp and to the
        /// ResetLifterIgnoreSeizedStatus operation code.
        /// </summary>
        int ResetLifter(bool ignoreSeizedStatus = false);

        int MoveLifter(int step);

        int MoveLifterTo(int step);

        int MoveToExistPosition(int index);

        /// <summary>
        /// Takes a hole number plus a Z step count.
        /// </summary>
        int MoveCarouselToCalibratingPosition(int holeNum, int zSteps);

        int CheckAutoLoaderHubPlate();

        int ReadUniversalLoaderBayStatus();

        int CheckAutoLoaderHubCarousel();

        int DetectTubeExisting(int holeNum);

        int SelfInspection();

        /// <summary>
        /// USB Universal Loader专用指令
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        int SetUserMode(int mode);

        int ResetPlateMix();

        /// <summary>
        /// Returns void and writes into the caller's CTG_CommandList, which can then be sent
        /// with ICytometer.SendCommandList.
        /// </summary>
        void GetResetAllCommands(CTG_CommandList cmdList);

        /// <summary>
        /// 开关废液泵
        /// </summary>
        int OperateWastePump(bool isTurnOn);

        /// <summary>
        /// Takes four ints: mix intensity, mix duration, and left and right move amounts.
        /// </summary>
        int RestoreSwabForCarousel(int mixIntensity, int mixDuration, int leftMove, int rightMove);

        int ReadSwabPhotoStatus();

        /// <summary>
        /// Pairs with Clean_AfterResetLifter, and only the After step takes a clean duration.
        /// </summary>
        int Clean_BeforeResetLifter();

        int Clean_AfterResetLifter(int cleanMilliSeconds);

        int GetAutoLoaderAxisStatus();

        /// <summary>
        /// 放松步进电机线圈
        /// CAN的电机无此功能
        /// </summary>
        /// <returns></returns>
        int RelaxMotor();

        /// <summary>
        /// 移动到读轮盘条码的位置
        /// </summary>
        /// <returns></returns>
        int ReadCarouselBarcode();

        /// <summary>
        /// 读取样本管条码
        /// </summary>
        /// <returns></returns>
        int ReadTubeBarcode();


        #endregion
    }
}

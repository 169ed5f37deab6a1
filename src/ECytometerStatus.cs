/*
 * Overall instrument states. Steady states such as Ready sit beside in-progress forms such as
 * PowerOning and StandBying, and None is 0, the default.
 */
namespace BelriZa
{
    public enum ECytometerStatus
    {
        None,
        Disconnect,
        PowerOff,
        PowerOn,
        StandBy,
        Ready,
        Collecting,
        Cleaning,
        Priming,
        Loading,
        DeepClean,
        FluidicModuleSelfChecking,
        PowerOffing,
        PowerOning,
        StandBying,
        Initializing,
        DeepCleaning,
        DailyClean,
        SystemStartup,
        FlowSpeedCheck,
        SelfInspection //正在进行系统自检
    }
}

/*
 * Lists pump states (stopped, running, reversed) and on/off switch states; stopped and off are
 * zero, the default value.
 */
using CTG_Signal_RDC;
using BelriZa.Command;

namespace BelriZa.Command
{
    /// <summary>
    /// 泵状态
    /// </summary>
    public enum PumpStatus
    {
        Stop = 0,
        Run,
        Reverse
    }

    public enum SwitchStatus
    {
        OFF = 0,
        ON,
    }

}

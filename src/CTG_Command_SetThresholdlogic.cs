/*
 * Command object that tells the instrument to apply its trigger-logic configuration. It also
 * exposes the primary and secondary trigger channels, looked up by name in
 * Cytometer.CytometerInfo.
 */
using CTG_Cytometer_RDC;
using BelriZa.Command;

namespace BelriZa
{
    //设置阈值／触发逻辑
    internal class CTG_Command_SetThresholdlogic : CMN_Command.CMN_Command, ICommand_SetThresholdlogic
    {
        #region private

        /// <summary>
        /// Must be set before any other member is used, since every member reads through it.
        /// </summary>
        public ICytometer Cytometer { get; set; }

        public CytometerChannel PrimaryChannel
        {
            get
            {
                return Cytometer.CytometerInfo.FindChannel(Cytometer.CytometerInfo.CytometerTriggerLogic.PrimaryChannelName);
            }
        }

        public CytometerChannel SecondaryChannel
        {
            get
            {
                // Returns null when TriggerLogic holds the enum's default value or no second
                // channel name is set.
                if (Cytometer.CytometerInfo.CytometerTriggerLogic.TriggerLogic != default(EnumTriggerLogicDefine))
                {
                    if (!string.IsNullOrEmpty(Cytometer.CytometerInfo.CytometerTriggerLogic.SecondChannelName))
                    {
                        return Cytometer.CytometerInfo.FindChannel(Cytometer.CytometerInfo.CytometerTriggerLogic.SecondChannelName);
                    }
                }
                return null;
            }
        }

        #endregion
        #region CTG_Command override
        public override void Do()
        {
            // The command is sent with no parameters added here.
            CTG_Command command = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTriggerLogicConfig);
            Cytometer.SendCommand(command);
        }

        #endregion
    }
}

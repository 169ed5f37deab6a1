/*
 * Wraps laser power calls on an ICytometer in two commands. One asks the instrument to reach a
 * target power and keeps the power it reports; the other reads the laser's present output. Inputs
 * are set as properties before Do, which fills RealPower.
 */
using System;
using CMN_Command;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa {
    [Serializable]
    public class CTG_Command_AdaptLaserPower : CMN_Command.CMN_Command, ICommand_AdaptLaserPower {
        //IN
        public ICytometer Cytometer { get; set; }
        public CTG_Laser TargetLaser { get; set; }
        public float TargetPower { get; set; }

        //OUT
        public float RealPower { get; private set; }

        public override void Do() {
            RealPower = this.Cytometer.AdaptLaserPower(this.TargetLaser, this.TargetPower);
        }
    }

    public class CTG_Command_ReadLaserPower : CMN_Command.CMN_Command, ICommand_ReadLaserPower {
        //IN
        public ICytometer Cytometer { get; set; }
        public CTG_Laser TargetLaser { get; set; }


        //OUT
        public float RealPower { get; private set; }

        public override void Do() {
            int voltage, digit, gear;
            // Only the voltage output is converted to power. A failed read leaves RealPower as
            // NaN, so callers must test it with float.IsNaN rather than compare it.
            if (this.Cytometer.ReadLaserPower(this.TargetLaser.ID, out voltage, out digit, out gear, this.TargetLaser.StabilizationMilliseconds)) {
                this.RealPower = this.TargetLaser.GetRealPower(voltage);
            } else {
                this.RealPower = float.NaN;
            }
        }
    }


}

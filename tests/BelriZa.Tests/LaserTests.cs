using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelriZa.Command;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CytCtrl_StandIn;
using Xunit;

namespace BelriZa.Tests
{
    /// <summary>Lasers: read and adapt power, PD gain, switching, laser lists, command objects, power alerts.</summary>
    public class LaserTests
    {
        const int Output = 149, Input = 150, RedSw = 101, BlueSw = 102, VioletSw = 113, UVSw = 123;

        // ---- D1 ----
        [Fact]
        public void ReadLaserPowerSwitchesReadsAndRestores()
        {
            // Laser 1 is board 1, serial 0, the same pair the output and input commands carry as
            // their first two parameters.
            Guarded((cyt, l1) =>
            {
                Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 0, 3, 90);
                int p = 0, h = 0, lo = 0;
                bool ok = false;
                // The trailing 0 is the delay argument, which keeps this read fast; the call on
                // 183 omits it and is timed.
                var sent = Instrument.Sent(() => ok = cyt.ReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, out p, out h, out lo, 0));
                Assert.True(ok);
                Assert.Equal((90, 3, 90), (p, h, lo));
                // The input command splits the capture: switch commands before it prepare the
                // read, and those after it restore the other lasers.
                int read = sent.FindIndex(c => c.Id == Input);
                Assert.Equal(new[] { 1, 0 }, sent[read].Params);
                Assert.Equal("102[1]", sent[0].ToString());                      // reading laser on first
                Assert.Contains(sent.Take(read), c => c.Id == RedSw && c.Params[0] == 0);   // the others off
                Assert.Contains(sent.Skip(read), c => c.Id == RedSw && c.Params[0] == 1);   // and on again

                // Without a delay argument the read waits a default time, and the elapsed-time
                // bound of 1900 ms fails if that default becomes shorter.
                var watch = Stopwatch.StartNew();
                Assert.True(cyt.ReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, out p, out h, out lo));
                Assert.True(watch.ElapsedMilliseconds >= 1900, "default delay " + watch.ElapsedMilliseconds);
                Assert.Equal(90, p);
            });
        }

        [Fact]
        public void SharedPhotodiodeIsReadThroughItsHostLaserWithTheHostOutputZeroed()
        {
            Guarded((cyt, l1) =>
            {
                // Giving laser 2 photodiode 1 and serial 1 makes laser 1 its host, so its power
                // has to be read through laser 1's input.
                CTG_Laser l2 = Laser(cyt, 2);
                l2.PD = EnumPD_ID.EnumPD_ID_1;
                l2.SerialNo = 1;
                // These are laser 2's own outputs (board 1, serial 1), which come back later as
                // its high 5 and low 100.
                Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 1, 5, 100);
                bool disc = true;
                // The same disc variable is passed by ref to Begin, Direct and End; it starts true
                // so the assert shows Begin clearing it.
                var sent = Instrument.Sent(() => Assert.True(cyt.BeginReadLaserPower(EnumLaser_ID.EnumLaser_ID_2, ref disc)));
                Assert.False(disc);
                // The expected order is the host's output zeroed first, and only then the two
                // laser switches turned on.
                Assert.Equal(new[] { "149[1,0,0,0]", "102[1]", "101[1]" }, sent.Take(3).Select(c => c.ToString()));
                int p = -1, h = 0, lo = 0;
                sent = Instrument.Sent(() => Assert.True(cyt.ReadLaserPowerDirect(EnumLaser_ID.EnumLaser_ID_2, out p, out h, out lo, ref disc)));
                Assert.Equal(new[] { "150[1,0]", "150[1,1]" }, sent.Select(c => c.ToString()));
                // power from the host's input (the stand-in has no photodiode wiring: the zeroed host
                // answers 0), high and low from the laser's own input
                Assert.Equal((0, 5, 100), (p, h, lo));
                // End puts the host's own output back, so the expected text is built from l1's
                // HighValue and LowValue rather than from constants.
                sent = Instrument.Sent(() => Assert.True(cyt.EndReadLaserPower(EnumLaser_ID.EnumLaser_ID_2, ref disc)));
                Assert.Equal("149[1,0," + l1.HighValue + "," + l1.LowValue + "]", sent[0].ToString());
                Assert.Contains(sent, c => c.Id == BlueSw && c.Params[0] == 1);
                Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 1, 0, 0);
            });
        }

        [Fact]
        public void ReadBranchesForUnreadableGcomAndFailingLasers()
        {
            Guarded((cyt, l1) =>
            {
                bool disc = false;
                int p, h, lo;
                // A laser without photodiode cannot be read: the code checks it and sends nothing.
                l1.PD = EnumPD_ID.EnumPD_ID_NONE;
                Assert.Empty(Instrument.Sent(() => Assert.False(cyt.ReadLaserPowerDirect(EnumLaser_ID.EnumLaser_ID_1, out p, out h, out lo, ref disc))));
                l1.PD = EnumPD_ID.EnumPD_ID_1;

                // A GCOM laser is switched on alone, answers low, high, power and stays on unless closed.
                l1.LaserType = EnumLaserType.GCOM;
                Instrument.StandIn.LaserInputGcomOrder = true;
                // Here high is 7 and low is 60; the assert on 233 shows the read still returns
                // power, high, low in that order.
                Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 0, 7, 60);
                Assert.Equal(new[] { "102[1]" }, Instrument.Sent(() => Assert.True(cyt.BeginReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, ref disc))).Select(c => c.ToString()));
                Assert.True(cyt.ReadLaserPowerDirect(EnumLaser_ID.EnumLaser_ID_1, out p, out h, out lo, ref disc));
                Assert.Equal((60, 7, 60), (p, h, lo));
                Assert.Empty(Instrument.Sent(() => Assert.True(cyt.EndReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, ref disc))));
                Assert.Equal(new[] { "102[0]" }, Instrument.Sent(() => Assert.True(cyt.EndReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, ref disc, true))).Select(c => c.ToString()));
                l1.LaserType = EnumLaserType.LT_PD;

                // A refused command ends the read with false and zeros.
                Instrument.StandIn.FailResult = 1;
                try
                {
                    Assert.False(cyt.ReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, out p, out h, out lo, 0));
                    Assert.Equal((0, 0, 0), (p, h, lo));
                }
                finally { Instrument.StandIn.FailResult = 0; }
            });
        }

        // ---- D2 ----
        [Fact]
        public void AdaptLaserPowerSearchesOrStepsToTheNearestValue()
        {
            Guarded((cyt, l1) =>
            {
                // Zero stabilization lets the search set values and read them back without waiting
                // between steps.
                l1.StabilizationMilliseconds = 0;
                int start = l1.LowValue;   // 128 on the 16-rank table; the stand-in's power is the low output
                // far from the target: binary search over the digital values
                var sent = Instrument.Sent(() => Assert.Equal(48f, cyt.AdaptLaserPower(l1, 50f)));
                Assert.Equal(48, l1.LowValue);
                Assert.Equal("149[1,0," + l1.HighValue + ",48]", sent.Last(c => c.Id == Output).ToString());
                Assert.Contains(sent, c => c.Id == Output && c.Params[3] == 64);

                // near the target (|delta| < 5): one step, keeping the closer of the two settings
                foreach (float target in new[] { start - 3f, start + 3f })
                {
                    l1.LowValue = start;
                    Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 0, l1.HighValue, start);
                    sent = Instrument.Sent(() => Assert.Equal((float)start, cyt.AdaptLaserPower(l1, target)));
                    // For example, with start 128 and target 125 the single step goes to 112,
                    // which is 13 away against 3, so the call returns to 128; target 131 steps to
                    // 144 in the same way.
                    Assert.Contains(sent, c => c.Id == Output && c.Params[3] == (target < start ? start - 16 : start + 16));
                    Assert.Equal(start, l1.LowValue);
                    Assert.Equal(start, sent.Last(c => c.Id == Output).Params[3]);
                }
            });
        }

        [Fact]
        public void AdaptLaserPowerGivesNaNWhenReadingFailsAndMinusOneWhenTheSearchBreaks()
        {
            Guarded((cyt, l1) =>
            {
                l1.StabilizationMilliseconds = 0;
                int start = l1.LowValue;
                // A refused read before the search starts makes the result NaN.
                Instrument.StandIn.FailResult = 1;
                try { Assert.True(float.IsNaN(cyt.AdaptLaserPower(l1, 50f))); }
                finally { Instrument.StandIn.FailResult = 0; }
                // A laser without photodiode cannot be read, which also gives NaN.
                l1.PD = EnumPD_ID.EnumPD_ID_NONE;
                Assert.True(float.IsNaN(cyt.AdaptLaserPower(l1, 50f)));
                l1.PD = EnumPD_ID.EnumPD_ID_1;

                // the instrument stops answering once the search has set its first value
                l1.StabilizationMilliseconds = 100;
                // The flag is shared with the breaker thread through Volatile reads and writes, so
                // the thread ends once the call returns even if it never saw an output command.
                bool done = false;
                var breaker = new Thread(() =>
                {
                    while (!Volatile.Read(ref done) && !Instrument.StandIn.GetReceivedCommands().Any(c => c.Id == Output)) Thread.Sleep(1);
                    if (!Volatile.Read(ref done)) Instrument.StandIn.FailResult = 1;
                });
                try
                {
                    // Clearing first keeps output commands from earlier steps from triggering the
                    // breaker immediately.
                    Instrument.StandIn.ClearReceivedCommands();
                    breaker.Start();
                    Assert.Equal(-1f, cyt.AdaptLaserPower(l1, 50f));
                    // A broken search leaves LowValue at the value it had before the call.
                    Assert.Equal(start, l1.LowValue);
                }
                finally
                {
                    // Setting the flag and joining before the reset keeps the thread from setting
                    // FailResult to 1 again after it has been cleared.
                    Volatile.Write(ref done, true);
                    breaker.Join();
                    Instrument.StandIn.FailResult = 0;
                }
            });
        }

        // ---- D3 ----
        [Fact]
        public void PDGainAndTemperatureAreReadAndWritten()
        {
            Guarded((cyt, l1) =>
            {
                // The gain read here is written back in the outer finally, whatever the assertions
                // do.
                Assert.True(cyt.ReadLaserPDGain(l1, out int before));
                try
                {
                    // The write command carries board, serial and gain; the read on 324 carries
                    // only board and serial.
                    Assert.Equal(new[] { "363[1,0,7]" }, Instrument.Sent(() => Assert.True(cyt.WriteLaserPDGain(l1, 7))).Select(c => c.ToString()));
                    Assert.Equal(new[] { "364[1,0]" }, Instrument.Sent(() => Assert.True(cyt.ReadLaserPDGain(l1, out int gain))).Select(c => c.ToString()));
                    Assert.True(cyt.ReadLaserPDGain(l1, out int after));
                    Assert.Equal(7, after);
                    Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, 0, 0, 250);
                    Assert.True(cyt.ReadLaserTemperature(l1, out int t));
                    Assert.Equal(27, t);   // the stand-in warms 1 degree per 100 of output
                    // With refusals, both reads return false with their outputs zeroed, and the
                    // write returns false.
                    Instrument.StandIn.FailResult = 1;
                    try
                    {
                        Assert.False(cyt.ReadLaserPDGain(l1, out int g));
                        Assert.False(cyt.ReadLaserTemperature(l1, out t));
                        Assert.Equal((0, 0), (g, t));
                        Assert.False(cyt.WriteLaserPDGain(l1, 8));
                    }
                    finally { Instrument.StandIn.FailResult = 0; }
                }
                finally { cyt.WriteLaserPDGain(l1, before); }
            });
        }

        // ---- D4 ----
        [Fact]
        public void PowerOffLaserAndSwitchCommandsByDeployment()
        {
            Guarded((cyt, l1) =>
            {
                bool disc = true;
                CTG_Laser l2 = Laser(cyt, 2);
                // Success sends a single switch-off for laser 2 and clears disc, while the refused
                // call on 355 sets it again.
                Assert.Equal(new[] { "101[0]" }, Instrument.Sent(() => Assert.True(cyt.PowerOffLaser(l2, ref disc))).Select(c => c.ToString()));
                Assert.False(disc);
                Instrument.StandIn.FailResult = 5;
                try { Assert.False(cyt.PowerOffLaser(l2, ref disc)); }
                finally { Instrument.StandIn.FailResult = 0; }
                Assert.True(disc);

                // Laser ids 0 to 5 are mapped to switch commands under the board's current
                // deployment type.
                var ids = Enumerable.Range(0, 6).Select(i => (EnumLaser_ID)i).ToArray();
                Assert.Equal(new[] { ECommand.Cmd_BlueLaser, ECommand.Cmd_RedLaser, ECommand.Cmd_VioletLaser, ECommand.Cmd_UVLaser, ECommand.Cmd_BlueLaser, ECommand.Cmd_BlueLaser },
                             ids.Select(cyt.GetLaserSwitchCmd).ToArray());
                var board = cyt.CytometerDevice.ControlBoard;
                var deployment = board.LaserDeploymentType;
                // The deployment type lives on the shared board, so the dual mapping is checked
                // inside try and the previous type restored in finally.
                board.LaserDeploymentType = EnumLaser_DeploymentType.LDT_Dual;
                try
                {
                    Assert.Equal(new[] { ECommand.Cmd_UltravioletLaser, ECommand.Cmd_BlueLaser, ECommand.Cmd_RedLaser, ECommand.Cmd_UVLaser, ECommand.Cmd_VioletLaser, ECommand.Cmd_InfraredLaser },
                                 ids.Select(cyt.GetLaserSwitchCmd).ToArray());
                }
                finally { board.LaserDeploymentType = deployment; }
            });
        }

        // ---- D5 ----
        [Fact]
        public void LaserListsFollowConfigurationWdmRelationAndRestriction()
        {
            // This test does not use Guarded; it saves and restores the laser, WDM and restriction
            // state it changes itself.
            ICytometer cyt = Instrument.Ready();
            var board = cyt.CytometerDevice.ControlBoard;
            // The false argument includes lasers not in use, which the default call on 394 filters
            // out.
            var all = board.GetListLasers(false);
            CTG_Laser l1 = all[0], l3 = all[2];
            var wdms = board.GetListWDMs();
            var required = cyt.CytometerParameter.DefaultWDMChannelRelationManage.GetRequiredWDMs();
            Assert.Contains(EnumWDM_ID.EnumWDM_ID_1, required);
            Assert.DoesNotContain(EnumWDM_ID.EnumWDM_ID_3, required);
            // Needed builds the expected list in the order of all: lasers passed as extra, plus
            // every laser that feeds a WDM in the required list.
            CTG_Laser[] Needed(params CTG_Laser[] extra) =>
                all.Where(l => extra.Contains(l) || wdms.Any(w => w.Laser == l.ID && required.Contains(w.ID))).ToArray();
            CTG_WDM w3 = wdms.First(w => w.ID == EnumWDM_ID.EnumWDM_ID_3);
            var restriction = BelriZa_Factory.CreateCytometerRestriction();
            // These states are put back in finally because the board objects are shared with later
            // tests.
            bool on1 = l1.On, on3 = l3.On, ref3 = w3.ReferenceFSC;
            var device = restriction.CytometerDeviceConfiguration;
            try
            {
                Assert.Equal(all.Where(l => l.Use), cyt.GetListLasers());
                Assert.Empty(cyt.GetTurnOffLaser());
                Assert.Empty(cyt.GetDongleLimtedLaser());
                Assert.Equal(Needed(), cyt.GetLaserRequiredByWDM());
                Assert.Empty(cyt.GetOffedLaserRequiredByWDM());
                Assert.True(cyt.LaserWDMCompatible());

                l3.On = false;                    // off, but its WDM is not needed
                Assert.Equal(new[] { l3 }, cyt.GetTurnOffLaser());
                Assert.Empty(cyt.GetOffedLaserRequiredByWDM());
                Assert.True(cyt.LaserWDMCompatible());
                w3.ReferenceFSC = true;           // now needed as FSC reference
                Assert.Equal(Needed(l3), cyt.GetLaserRequiredByWDM());
                Assert.Equal(new[] { l3 }, cyt.GetOffedLaserRequiredByWDM());
                l1.On = false;                    // the laser of a WDM in use is off
                Assert.False(cyt.LaserWDMCompatible());

                restriction.CytometerDeviceConfiguration = cyt.CytometerDevice;   // the host hands it over
                byte[] data = Enumerable.Repeat((byte)0xFF, 42).ToArray();
                data[1] = 0xFF ^ 0x02;            // bit 14: laser 3 not licensed
                // Once the restriction holds data, l3 is reported as dongle-limited and the
                // default-argument lists leave it out.
                restriction.Construct(data);
                Assert.Equal(new[] { l3 }, cyt.GetDongleLimtedLaser());
                Assert.DoesNotContain(l3, cyt.GetListLasers());
                Assert.Contains(l3, cyt.GetListLasers(false));
                // The default call omits l3 even though it is off, because it is limited; passing
                // false lists it after l1.
                Assert.Equal(new[] { l1 }, cyt.GetTurnOffLaser());
                Assert.Equal(new[] { l1, l3 }, cyt.GetTurnOffLaser(false));
                Assert.DoesNotContain(l3, cyt.GetLaserRequiredByWDM());
                Assert.Equal(new[] { l1 }, cyt.GetOffedLaserRequiredByWDM());
            }
            finally
            {
                // The restriction data is replaced before its previous device configuration is
                // handed back.
                restriction.Construct(null);
                restriction.CytometerDeviceConfiguration = device;
                l1.On = on1; l3.On = on3; w3.ReferenceFSC = ref3;
            }
        }

        // ---- K1 ----
        [Fact]
        public void CommandFactoryCommandsSendTriggerLogicAndAdaptOrReadTheLaser()
        {
            Guarded((cyt, l1) =>
            {
                ICommand_SetThresholdlogic trigger = CommandFactory.CreateSetThresholdlogic();
                Assert.Equal("CTG_Command_SetThresholdlogic", trigger.GetType().Name);
                trigger.Cytometer = cyt;
                var logic = cyt.CytometerInfo.CytometerTriggerLogic;
                Assert.Equal(logic.PrimaryChannelName, trigger.PrimaryChannel.Channel.ChannelName);
                var sent = Instrument.Sent(() =>
                {
                    trigger.Do();
                    Instrument.WaitFor(47);
                });
                var cmd = sent.First(c => c.Id == (int)ECommand.Cmd_SetTriggerLogic);
                // Without a secondary channel, -1 is expected in its place.
                Assert.Equal(new[] { trigger.PrimaryChannel.AD_ID, trigger.SecondaryChannel?.AD_ID ?? -1, (int)logic.TriggerLogic }, cmd.Params);

                // This is the same adaptation as in D2, so the command object reports 48.
                l1.StabilizationMilliseconds = 0;
                ICommand_AdaptLaserPower adapt = CommandFactory.CreateAdaptLaserPower();
                Assert.IsType<CTG_Command_AdaptLaserPower>(adapt);
                adapt.Cytometer = cyt;
                adapt.TargetLaser = l1;
                adapt.TargetPower = 50f;
                adapt.Do();
                Assert.Equal(48f, adapt.RealPower);

                ICommand_ReadLaserPower read = CommandFactory.CreateReadLaserPower();
                Assert.IsType<CTG_Command_ReadLaserPower>(read);
                read.Cytometer = cyt;
                read.TargetLaser = l1;
                // The coefficient scales the reading: the low output of 48 becomes 24.
                l1.PowerCoefficient = 0.5f;
                read.Do();
                Assert.Equal(24f, read.RealPower);
                // With no photodiode the command reports NaN instead of keeping 24.
                l1.PD = EnumPD_ID.EnumPD_ID_NONE;
                read.Do();
                Assert.True(float.IsNaN(read.RealPower));
            });
        }

        // ---- E5 ----
        [Fact]
        public void LaserPowerOutOfRangeRaisesWarningAndErrorForTheFirstThreeLasers()
        {
            Guarded((cyt, l1) =>
            {
                var lasers = cyt.CytometerDevice.ControlBoard.GetListLasers(false);
                for (int i = 0; i < 4; i++)
                {
                    // Each laser gets output 128 on board 1, so a scale of 0.5 reads 64 and 0.2
                    // reads 26 against a rated 100.
                    lasers[i].SerialNo = i;          // tell the lasers apart by board and serial
                    lasers[i].RatedPower = 100f;     // below 80 % warns, below 50 % is an error
                    Instrument.SendWaited(ECommand.Cmd_Laser_Output, 1, i, 0, 128);
                }
                // The observer is detached in finally so it stops recording once the test ends.
                var seen = new Notifications();
                cyt.Attach(seen);
                // code and first six characters of the 2405 and 2408 texts heard since the last call, those starting 0000
                string[] Take() => seen.Take().Where(h => h.code == 2405 || h.code == 2408)
                    .Select(h => (h.code, text: h.text ?? ""))
                    .Select(h => h.code + " " + (h.text.Length >= 6 ? h.text.Substring(0, 6) : h.text))
                    .Where(s => s.Contains(" 0000")).ToArray();
                bool flag = cyt.CheckLaserPowerFlag;
                try
                {
                    cyt.CheckLaserPowerFlag = true;
                    void Read(int n, double scale)
                    {
                        Instrument.StandIn.LaserPowerScale = scale;
                        Assert.True(cyt.ReadLaserPower((EnumLaser_ID)(n - 1), out int p, out int h, out int lo, 0));
                    }
                    // Full-scale reads first set a baseline, and Clear drops what they raised, so
                    // later notices come only from changes.
                    for (int n = 1; n <= 4; n++) Read(n, 1.0);
                    seen.Clear();
                    Read(1, 0.5);                    // 64 of 100: warning
                    Read(4, 0.2);                    // not among the first three: nothing
                    Read(2, 0.2);                    // 26 of 100: error
                    // The warning for laser 1 is heard before the error for laser 2; laser 4
                    // contributes nothing.
                    Assert.Equal(new[] { "2408 00002 ", "2405 00005 " }, Take());
                    Assert.Equal(64, lasers[0].Power);
                    Read(2, 0.2);                    // unchanged: nothing
                    // With the flag off, laser 3 falling to 26 raises nothing.
                    cyt.CheckLaserPowerFlag = false;
                    Read(3, 0.2);
                    Assert.Empty(Take());
                }
                finally
                {
                    // The flag, the scale and the observer are shared instrument state, so all
                    // three are restored.
                    cyt.CheckLaserPowerFlag = flag;
                    Instrument.StandIn.LaserPowerScale = 1.0;
                    cyt.Detach(seen);
                }
            });
        }

        // ---- helpers ----
        private static CTG_Laser Laser(ICytometer cyt, int n) => cyt.CytometerDevice.ControlBoard.FindLaser((EnumLaser_ID)(n - 1));

        /// <summary>
        /// Runs the body on the Ready instrument, then puts back every laser property of the shared
        /// device configuration and the stand-in's outputs and switches.
        /// </summary>
        private static void Guarded(Action<ICytometer, CTG_Laser> body)
        {
            // Guarded calls Ready first, so the body always runs on a powered, initialised
            // instrument.
            ICytometer cyt = Instrument.Ready();
            var lasers = cyt.CytometerDevice.ControlBoard.GetListLasers(false);
            // Only public writable instance properties are captured; values are stored per laser
            // in list order and set back in the same order.
            var props = typeof(CTG_Laser).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToArray();
            var saved = lasers.Select(l => props.Select(p => p.GetValue(l)).ToArray()).ToList();
            try { body(cyt, lasers[0]); }
            finally
            {
                Instrument.StandIn.FailResult = 0;
                Instrument.StandIn.LaserInputGcomOrder = false;
                for (int i = 0; i < lasers.Count; i++)
                    for (int j = 0; j < props.Length; j++) props[j].SetValue(lasers[i], saved[i][j]);
                // Used lasers are sent their restored outputs in reverse list order, with each
                // command waited and checked.
                foreach (CTG_Laser l in lasers.Where(l => l.Use).Reverse())
                    Instrument.SendWaited(ECommand.Cmd_Laser_Output, l.BoardNo, l.SerialNo, l.HighValue, l.LowValue);
                // Sending 1 to each of the four switches turns those lasers back on, whatever the
                // body left them at.
                foreach (int sw in new[] { RedSw, BlueSw, VioletSw, UVSw })
                    Instrument.SendWaited((ECommand)sw, 1);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using BelriZa.Command;
using BelriZa.Example;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// Exit ends the shared instrument's worker, so the collection that runs Exit(true) goes last.
[assembly: TestCollectionOrderer("BelriZa.Tests.ConnectionPowerStatusLastOrderer", "BelriZa.Tests")]

namespace BelriZa.Tests
{
    /// <summary>Connection, power, status, callbacks and the USB dongle (jobs A1-A6, A8, A9, E1-E3, H2).</summary>
    public class ConnectionPowerStatusTests
    {
        private const int SoftConnect = 272, SoftIsConnect = 306, GetDeviceInfo = 314, DongleGet = 344, DongleSet = 345;
        private const int LaserOutput = 149, LaserPDGainSet = 363, Indicator = 112, PowerControl = 359;
        private const int SetDelays = 23, SetDeltas = 25, SetTIAs = 27, SetTriggerLogic = 47;
        private const int SetDeviceType = 367, SetLaserType = 361, SamplerTypeSet = 331, SoftDisconnect = 273;
        private const int AutomationConnect = 384, AutomationIsConnect = 385;

        /// <summary>
        /// Keeps only the listed ids, in send order and with repeats, so the tests can assert order
        /// and count.
        /// </summary>
        internal static int[] Ids(IEnumerable<CytCtrl_StandIn.ReceivedCommand> sent, params int[] only)
            => sent.Where(c => only.Contains(c.Id)).Select(c => c.Id).ToArray();

        [Fact]
        public void CreateInstrumentGivesTheInstrumentOnlyForCytometer()
        {
            Assert.NotNull(Instrument.Cytometer);
            Assert.Null(BelriZa_Factory.CreateInstrument(CytometerType.FlowVision));
            Assert.Null(BelriZa_Factory.CreateInstrument(CytometerType.Unknown));
        }

        [Fact]
        public void ConnectCarriesTheCollectBoardChoiceAndIsConnectReadsTheReply()
        {
            // The choice follows the second collect board's Use flag: parameter 2 when it is used,
            // 1 when it is not.
            ICytometer cytometer = Instrument.Ready();
            CTG_CollectBoard second = cytometer.CytometerDevice.CollectBoardManage.ListData[1];
            bool use = second.Use;
            try
            {
                second.Use = true;
                var sent = Instrument.Sent(() => Assert.True(cytometer.Connect()));
                Assert.Equal(new[] { 2 }, sent.Single(c => c.Id == SoftConnect).Params);
                second.Use = false;
                sent = Instrument.Sent(() => Assert.True(cytometer.Connect()));
                Assert.Equal(new[] { 1 }, sent.Single(c => c.Id == SoftConnect).Params);
                sent = Instrument.Sent(() => Assert.True(cytometer.IsConnect()));
                Assert.Equal(new[] { SoftIsConnect }, Ids(sent, SoftIsConnect));
                Assert.Equal(ECytometerConnect.Connect, cytometer.CytometerConnect);
            }
            finally
            {
                second.Use = use;
            }
        }

        /// <summary>
        /// PowerOff and PowerOn reach their states and are heard; the power-on status then runs
        /// Connected(), whose replies fill the base info and which sends the channel settings.
        /// </summary>
        [Fact]
        public void PowerCycleIsHeardAndPowerOnRunsConnected()
        {
            ICytometer cytometer = Instrument.Ready();
            var recorder = new Notifications();
            string standInKey = Instrument.StandIn.DongleKey;
            bool dongleExist = CTG_CytometerBaseInfo.IsDongleExist;
            string dongleKey = CTG_CytometerBaseInfo.DongleKey, serial = CTG_CytometerBaseInfo.SerialNo, model = CTG_CytometerBaseInfo.Model;
            cytometer.Attach(recorder);
            try
            {
                // PowerOff returns 0 before the state is reached, hence the wait. Code 2402 is
                // filtered out of the comparison, leaving 2406, 2410 and the status-change message
                // in that order.
                Assert.Equal(0, cytometer.PowerOff());
                Assert.Equal(ECytometerStatus.PowerOff, Program.Wait(cytometer, ECytometerStatus.PowerOff));
                cytometer.IsConnect();
                Assert.Equal(EStatus.Status_Power_Off, cytometer.ListStatus[27]);
                Assert.Equal(new[] { 2406, 2410, (int)ECytometerMessage.Send_CytometerStatusChange }, recorder.Codes.Where(c => c != 2402));
                Assert.Equal("Power off completed.", recorder.Heard.Single(h => h.code == 2410).text);

                Instrument.StandIn.DongleKey = "XY9";
                CTG_CytometerBaseInfo.SerialNo = CTG_CytometerBaseInfo.Model = "";
                recorder.Clear();
                var sent = Instrument.Sent(() =>
                {
                    Assert.Equal(0, cytometer.PowerOn());
                    Assert.Equal(ECytometerStatus.PowerOn, Program.Wait(cytometer, ECytometerStatus.PowerOn));
                    cytometer.IsConnect();
                });
                // PowerControl carries 1 for power on. Connected()'s device-info and dongle reads
                // come before the delay, delta, TIA and trigger-logic settings.
                Assert.Equal(new[] { 1 }, sent.Single(c => c.Id == PowerControl).Params);
                Assert.Equal(new[] { 2406, 2410, (int)ECytometerMessage.Send_CytometerStatusChange }, recorder.Codes.Where(c => c != 2402));
                Assert.Equal(new[] { GetDeviceInfo, DongleGet, SetDelays, SetDeltas, SetTIAs, SetTriggerLogic },
                    Ids(sent, GetDeviceInfo, DongleGet, SetDelays, SetDeltas, SetTIAs, SetTriggerLogic));
                Assert.Equal("STANDIN01", CTG_CytometerBaseInfo.SerialNo);
                Assert.Equal("CytCtrl stand-in", CTG_CytometerBaseInfo.Model);
                Assert.Equal(1, CTG_CytometerBaseInfo.DAQ_MajorVer);
                Assert.Equal(CytometerType.Cytometer, cytometer.CytometerType);
                Assert.True(CTG_CytometerBaseInfo.IsDongleExist);
                Assert.Equal("XY9", CTG_CytometerBaseInfo.DongleKey);
            }
            finally
            {
                cytometer.Detach(recorder);
                Instrument.StandIn.DongleKey = standInKey;
                CTG_CytometerBaseInfo.IsDongleExist = dongleExist;
                CTG_CytometerBaseInfo.DongleKey = dongleKey;
                CTG_CytometerBaseInfo.SerialNo = serial;
                CTG_CytometerBaseInfo.Model = model;
                Instrument.Ready();
            }
        }

        [Fact]
        public void LoaderLinkConnects()
        {
            ICytometer cytometer = Instrument.Ready();
            var sent = Instrument.Sent(() =>
            {
                Assert.True(cytometer.ConnectAutomation());
                Assert.True(cytometer.IsAutomationConnected());
            });
            Assert.Equal(new[] { AutomationConnect, AutomationIsConnect }, Ids(sent, AutomationConnect, AutomationIsConnect));
            Assert.Equal(ECytometerConnect.Connect, cytometer.AutomationConnect);
        }

        /// <summary>
        /// Initialize sends Laser_Output and Laser_PD_Gain_Set per usable laser, then the manual
        /// initialise operate with switched-off lasers' switches forced to 0, then the indicator,
        /// and reaches Ready; StopSystemStartupInitialize sends the operate alone.
        /// </summary>
        [Fact]
        public void InitializeExpandsLaserSettingsAndSendsTheModesOperate()
        {
            ICytometer cytometer = Instrument.Ready();
            // The two switch-on commands are added to the shared initialize operate and removed
            // again in finally.
            CTG_Operate operate = CTG_Command_Factory.OperateManage.GetOperate(ECommand.Cmd_SoftInitialize);
            List<CTG_Laser> lasers = cytometer.CytometerDevice.ControlBoard.GetListLasers(false);
            CTG_Laser unused = lasers[2], off = lasers[1];
            ECommand switch1 = cytometer.GetLaserSwitchCmd(lasers[0].ID), switch2 = cytometer.GetLaserSwitchCmd(off.ID);
            CTG_Command on1 = Instrument.Command(switch1, 1), on2 = Instrument.Command(switch2, 1);
            bool unusedUse = unused.Use, offOn = off.On;
            try
            {
                operate.CmdList.Add(on1);
                operate.CmdList.Add(on2);
                // lasers[2] is taken out of use and lasers[1] switched off, so only used lasers
                // get output settings and only the off laser's switch is forced to 0.
                unused.Use = false;
                off.On = false;
                cytometer.CytometerStatus = ECytometerStatus.PowerOn;
                var sent = Instrument.Sent(() => Assert.Equal(0, cytometer.Initialize()));
                Assert.Equal(ECytometerStatus.Ready, Program.Wait(cytometer, ECytometerStatus.Ready));
                // Each used laser gets one Laser_Output with its board, serial, high and low
                // values, and every output comes before the PD gain sets for LT_PD lasers.
                var used = lasers.Where(l => l.Use).ToList();
                Assert.Equal(used.Select(l => new[] { l.BoardNo, l.SerialNo, l.HighValue, l.LowValue }),
                    sent.Where(c => c.Id == LaserOutput).Select(c => c.Params));
                int pd = used.Count(l => l.LaserType == EnumLaserType.LT_PD);
                Assert.Equal(Enumerable.Repeat(LaserOutput, used.Count).Concat(Enumerable.Repeat(LaserPDGainSet, pd)),
                    Ids(sent, LaserOutput, LaserPDGainSet));
                // Ids 180 and 121 are left out of the comparison.
                var rest = sent.Where(c => c.Id != LaserOutput && c.Id != LaserPDGainSet && c.Id != 180 && c.Id != 121).ToList();
                Assert.Equal(new[] { (int)switch1 + "[1]", (int)switch2 + "[0]", Indicator + "[0]" }, rest.Select(c => c.ToString()));
                // The forced 0 appears only in what was sent; the command stored in the operate
                // still holds 1.
                Assert.Equal(1, on2.ListPara[0]);

                // StopSystemStartupInitialize sends the operate's commands unchanged: both
                // switches 1, with no laser settings and no indicator.
                sent = Instrument.Sent(() => Assert.Equal(0, cytometer.StopSystemStartupInitialize()));
                Assert.Equal(new[] { (int)switch1 + "[1]", (int)switch2 + "[1]" },
                    sent.Where(c => c.Id != 180 && c.Id != 121).Select(c => c.ToString()));
            }
            finally
            {
                operate.CmdList.ListCommand.Remove(on1);
                operate.CmdList.ListCommand.Remove(on2);
                unused.Use = unusedUse;
                off.On = offOn;
                cytometer.SendCommand(Instrument.Waited(switch1, 0));
                cytometer.SendCommand(Instrument.Waited(switch2, 0));
            }
        }

        /// <summary>
        /// Daily start-up and warm-up move the status; OperateFinished hands on every finished
        /// list and, chained, keeps the library's own status handling.
        /// </summary>
        [Fact]
        public void StartupAndWarmUpMoveTheStatusAndOperateFinishedHearsTheLists()
        {
            ICytometer cytometer = Instrument.Ready();
            FeedbackOperate original = cytometer.OperateFinished;
            var finished = new List<CTG_CommandList>();
            try
            {
                // The wrapper records each finished list and then calls the original handler, so
                // the library's own status changes still happen.
                cytometer.OperateFinished = list => { lock (finished) finished.Add(list); original(list); };
                var sent = Instrument.Sent(() => Assert.Equal(0, cytometer.StartSystemStartupProgram()));
                Assert.Equal(ECytometerStatus.SystemStartup, Program.Wait(cytometer, ECytometerStatus.SystemStartup));
                Assert.Equal(new[] { 1 }, sent.Single(c => c.Id == Indicator).Params);
                sent = Instrument.Sent(() => Assert.Equal(0, cytometer.StopSystemStartupProgram()));
                Assert.Equal(ECytometerStatus.Ready, Program.Wait(cytometer, ECytometerStatus.Ready));
                Assert.Equal(new[] { 0 }, sent.Single(c => c.Id == Indicator).Params);
                // Both lists reach OperateFinished in order and report success.
                Assert.Equal(new[] { EnumOperateType.SystemStartup, EnumOperateType.CancelSystemStartup }, finished.Select(l => l.OperateType).ToArray());
                Assert.All(finished, l => Assert.True(l.CmdListSuccess));

                sent = Instrument.Sent(() =>
                {
                    // Warm-up changes the status straight away, with no indicator or power command
                    // sent.
                    Assert.Equal(0, cytometer.StartWarmUp());
                    Assert.Equal(ECytometerStatus.SystemStartup, cytometer.CytometerStatus);
                    Assert.Equal(0, cytometer.StopWarmUp());
                });
                Assert.Equal(ECytometerStatus.Ready, cytometer.CytometerStatus);
                Assert.Empty(Ids(sent, Indicator, PowerControl));
            }
            finally
            {
                cytometer.OperateFinished = original;
            }
        }

        [Fact]
        public void ConfigurationChangedPrecedesTheNextListWithDeviceAndLaserTypes()
        {
            ICytometer cytometer = Instrument.Ready();
            List<CTG_Laser> lasers = cytometer.CytometerDevice.ControlBoard.GetListLasers(false);
            CTG_Laser unused = lasers[0];
            bool use = unused.Use;
            try
            {
                // Reassigning the device to itself after changing a laser's Use.
                unused.Use = false;
                cytometer.CytometerDevice = cytometer.CytometerDevice;
                var sent = Instrument.Sent(() =>
                {
                    // CytometerConfigurationChanged sends nothing itself. The device type and one
                    // laser type per used laser go out just before the next list, here IsConnect,
                    // with 1 for LT_Analog and 0 otherwise.
                    cytometer.CytometerConfigurationChanged();
                    cytometer.IsConnect();
                });
                var expected = new[] { SetDeviceType + "[1]" }
                    .Concat(lasers.Where(l => l.Use).Select(l => SetLaserType + "[" + l.BoardNo + "," + l.SerialNo + "," + (l.LaserType == EnumLaserType.LT_Analog ? 1 : 0) + "]"))
                    .Concat(new[] { SoftIsConnect + "[]" });
                Assert.Equal(expected, sent.Where(c => c.Id != 180 && c.Id != 121).Select(c => c.ToString()));
                // The extra commands go out once; the following IsConnect carries no
                // SetDeviceType.
                Assert.Empty(Ids(Instrument.Sent(() => cytometer.IsConnect()), SetDeviceType));
            }
            finally
            {
                unused.Use = use;
                cytometer.CytometerDevice = cytometer.CytometerDevice;
            }
        }

        /// <summary>
        /// A failing reply stops the list (1, heard as 2405 with its text); result 5 marks the
        /// command and the list disconnected (2), and IsConnect fails.
        /// </summary>
        [Fact]
        public void FailedAndDisconnectedRepliesAreReportedAndMarked()
        {
            ICytometer cytometer = Instrument.Ready();
            var recorder = new Notifications();
            cytometer.Attach(recorder);
            try
            {
                Instrument.StandIn.FailResult = 1;
                Assert.Equal(1, cytometer.StartSystemStartupProgram());
                Assert.Equal(ECytometerStatus.Ready, cytometer.CytometerStatus);
                string text = recorder.Heard.Single(h => h.code == 2405).text;
                Assert.Contains("Indicator", text);
                Assert.Equal(text, cytometer.GetCommandFeedback());

                // Result 5 makes the list return 2 and marks a later command as disconnected,
                // after which IsConnect fails.
                Instrument.StandIn.FailResult = 5;
                Assert.Equal(2, cytometer.StartSystemStartupProgram());
                CTG_Command indicator = Instrument.Waited(ECommand.Cmd_Indicator, 0);
                cytometer.SendCommand(indicator);
                Assert.True(indicator.IsDisconnect);
                Assert.False(cytometer.IsConnect());
            }
            finally
            {
                Instrument.StandIn.FailResult = 0;
                cytometer.Detach(recorder);
            }
        }

        /// <summary>The instrument's own list with normal fluids passes; a sheath warning gives Warn_Sheath alone.</summary>
        [Fact]
        public void CheckStatusRaisesOnlyTheFluidWarningOnTheInstrumentsOwnList()
        {
            ICytometer cytometer = Instrument.Ready();
            List<ErrorCode> codes = cytometer.ListErrCode;
            try
            {
                // An empty list shows that the warning is added by this call and not carried over.
                cytometer.ListErrCode = new List<ErrorCode>();
                // A copy of the instrument's status list, so setting the sheath warning does not
                // change the live status.
                List<EStatus> own = cytometer.ListStatus.ToList();
                Assert.Equal(EStatus.Status_Sheath_Normal, own[(int)EPartment.Part_Sheath]);
                Assert.False(CTG_Command_Factory.Status.CheckStatus(own));
                Assert.Empty(cytometer.ListErrCode);
                own[(int)EPartment.Part_Sheath] = EStatus.Status_Sheath_Warning;
                Assert.True(CTG_Command_Factory.Status.CheckStatus(own));
                Assert.Equal("Warn_Sheath", string.Join(",", cytometer.ListErrCode));
            }
            finally { cytometer.ListErrCode = codes; }
        }

        /// <summary>
        /// A lost link shows in IsConnect and the status (2407), and counts as a configuration
        /// match. Reconnecting runs Connected() when the instrument's type matches the
        /// configuration and skips it when it does not.
        /// </summary>
        [Fact]
        public void LostLinkAndReconnectRunConnectedOnlyForTheMatchingType()
        {
            ICytometer cytometer = Instrument.Ready();
            var recorder = new Notifications();
            cytometer.Attach(recorder);
            try
            {
                foreach (CytometerType type in new[] { CytometerType.Cytometer, CytometerType.FlowVision })
                {
                    recorder.Clear();
                    cytometer.SendCommand(Instrument.Waited(ECommand.Cmd_SoftDisconnect));
                    Assert.False(cytometer.IsConnect());
                    Assert.Equal(ECytometerStatus.Disconnect, Program.Wait(cytometer, ECytometerStatus.Disconnect));
                    Assert.Equal(ECytometerConnect.Disconnect, cytometer.CytometerConnect);
                    Assert.Contains(2407, recorder.Codes);
                    // While disconnected, the configuration counts as matching for either type.
                    Assert.True(cytometer.IsCytometerConfigurationMatchWithCytometer());

                    Instrument.StandIn.CytometerTypeCode = (int)type;
                    var sent = Instrument.Sent(() =>
                    {
                        Assert.True(cytometer.Connect());
                        cytometer.IsConnect();
                    });
                    Assert.Equal(ECytometerConnect.Connect, cytometer.CytometerConnect);
                    Assert.Equal(ECytometerStatus.StandBy, cytometer.CytometerStatus);
                    Assert.Equal(type, cytometer.CytometerType);
                    Assert.Equal(CytometerType.Cytometer, cytometer.CytometerConfigurationType);
                    bool match = type == CytometerType.Cytometer;
                    Assert.Equal(match, cytometer.IsCytometerConfigurationMatchWithCytometer());
                    // Connected()'s info, dongle and delay commands go out only when the reported
                    // type matches the configuration.
                    Assert.Equal(match ? new[] { GetDeviceInfo, DongleGet, SetDelays } : new int[0], Ids(sent, GetDeviceInfo, DongleGet, SetDelays));
                }
            }
            finally
            {
                Instrument.StandIn.CytometerTypeCode = 0;
                cytometer.Detach(recorder);
                cytometer.Connect();
                Instrument.Ready();
            }
        }

        [Fact]
        public void RestartIsRequiredWhileTheSamplerTypesDiffer()
        {
            ICytometer cytometer = Instrument.Ready();
            int samplerType = Instrument.StandIn.SamplerType;
            try
            {
                Assert.False(cytometer.IsRestartRequired);
                cytometer.SendCommand(Instrument.Waited(ECommand.Cmd_SamplerType_Set, samplerType == 3 ? 4 : 3));
                cytometer.ResetIsRestartRequired();
                Assert.True(cytometer.IsRestartRequired);
            }
            finally
            {
                Instrument.StandIn.SamplerType = samplerType;
                cytometer.ResetIsRestartRequired();
            }
            Assert.False(cytometer.IsRestartRequired);
        }

        /// <summary>
        /// The dongle stand-in refuses: invalid-dongle message, nothing sent, every time.
        /// SetDongleInfo sends the key and reads it back; an empty key sends nothing.
        /// </summary>
        [Fact]
        public void DongleCheckRefusesAndSetDongleInfoSendsTheKey()
        {
            ICytometer cytometer = Instrument.Ready();
            string standInKey = Instrument.StandIn.DongleKey;
            bool dongleExist = CTG_CytometerBaseInfo.IsDongleExist;
            string dongleKey = CTG_CytometerBaseInfo.DongleKey;
            try
            {
                var sent = Instrument.Sent(() =>
                {
                    // Two rounds show that the refusal happens every time and sends no dongle
                    // command.
                    for (int i = 0; i < 2; i++)
                    {
                        ResultMessage message = null;
                        Assert.False(cytometer.CheckDeviceDongle(ref message));
                        Assert.Equal("Invalid dongle.", message.Message);
                    }
                    cytometer.IsConnect();
                });
                Assert.Empty(Ids(sent, DongleGet, DongleSet));

                sent = Instrument.Sent(() => Assert.True(cytometer.SetDongleInfo("AB12")));
                // The key is sent with DongleSet and read back with DongleGet; the last four
                // parameters are the ASCII codes of "AB12".
                Assert.Equal(new[] { DongleSet + "[5,4,65,66,49,50]", DongleGet + "[]" },
                    sent.Where(c => c.Id == DongleSet || c.Id == DongleGet).Select(c => c.ToString()));
                Assert.Equal("AB12", CTG_CytometerBaseInfo.DongleKey);

                sent = Instrument.Sent(() =>
                {
                    // An empty key returns false and sends nothing.
                    Assert.False(cytometer.SetDongleInfo(""));
                    cytometer.IsConnect();
                });
                Assert.Empty(Ids(sent, DongleGet, DongleSet));
            }
            finally
            {
                Instrument.StandIn.DongleKey = standInKey;
                CTG_CytometerBaseInfo.IsDongleExist = dongleExist;
                CTG_CytometerBaseInfo.DongleKey = dongleKey;
            }
        }
    }

    /// <summary>Exit(true) on the shared instrument; its collection runs last (see the orderer).</summary>
    [Collection(ConnectionPowerStatusLastOrderer.LastCollection)]
    public class ConnectionPowerStatusExitTests
    {
        [Fact]
        public void ExitWithPowerOffSendsPowerOffThenSoftExitAndClosesTheSender()
        {
            ICytometer cytometer = Instrument.Ready();
            var sent = Instrument.Sent(() => Assert.Equal(0, cytometer.Exit(true)));
            // Exit(true) sends indicator 0, then power control 0, then 262 with no parameters, in
            // that order.
            Assert.Equal(new[] { "112[0]", "359[0]", "262[]" },
                sent.Where(c => c.Id == 112 || c.Id == 359 || c.Id == 262).Select(c => c.ToString()));
            // After Exit, a status command sent and given 300 ms does not show up as id 180, which
            // shows the sender is closed.
            sent = Instrument.Sent(() =>
            {
                cytometer.SendCommand(CTG_Command_Factory.CreateCommand(ECommand.Cmd_Status));
                System.Threading.Thread.Sleep(300);
            });
            Assert.Empty(ConnectionPowerStatusTests.Ids(sent, 180));
        }
    }

    /// <summary>Keeps xunit's own collection order and moves the Exit collection to the end.</summary>
    public sealed class ConnectionPowerStatusLastOrderer : ITestCollectionOrderer
    {
        /// <summary>
        /// Must equal the name in the Collection attribute on ConnectionPowerStatusExitTests, since
        /// the orderer matches on the collection's display name.
        /// </summary>
        public const string LastCollection = "ConnectionPowerStatusExit";

        /// <summary>
        /// OrderBy is stable, so xunit's default order is kept and only the Exit collection, keyed
        /// 1, moves to the end.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
            => new DefaultTestCollectionOrderer().OrderTestCollections(testCollections)
                .OrderBy(c => c.DisplayName == LastCollection ? 1 : 0);
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using BelriZa.Command;
using CTG_Cytometer_RDC;
using Xunit;
using static BelriZa.Command.ECommand;

namespace BelriZa.Tests;

// Fluidic operations, stored operates, auto standby, fluid alarm; operates filled through the library's operate manager.
public class FluidicsOperatesTests
{
    private static IOperateManage OperateManage => CTG_Command_Factory.OperateManage;
    private static CTG_Command Delayed(ECommand id, int delay, params int[] parameters)
    {
        CTG_Command cmd = Instrument.Command(id, parameters);
        cmd.CmdDelay = delay;
        return cmd;
    }
    private static string Show(CTG_Command c) => (int)c.CmdType.CmdID + "[" + string.Join(",", c.ListPara) + "]";
    private static string[] Shown(params CTG_Command[] cmds) => cmds.Select(Show).ToArray();
    private static string[] Shown(ECommand id) => Shown(OperateManage.GetOperate(id).CmdList.ListCommand.ToArray());
    private static CTG_CommandList ListOf(params CTG_Command[] cmds) { var l = new CTG_CommandList(); foreach (var c in cmds) l.Add(c); return l; }
    private static CTG_CommandList Copy(CTG_CommandList from) { var l = new CTG_CommandList(); l.Copy(from); return l; }
    private static CTG_Command[] WashSteps => new[] { Instrument.Command(Cmd_SheathPV, 1), Instrument.Command(Cmd_WashPP, 1), Instrument.Command(Cmd_WashPP, 2) };
    private static CTG_Command[] BypassSteps => new[] { Instrument.Command(Cmd_BypassPV, 1), Instrument.Command(Cmd_BypassPV, 0) };

    private static void Poll(ICytometer cyt) => cyt.SendCommand(Instrument.Waited(Cmd_Status));

    private static List<string> Run(ICytometer cyt, Func<int> operation, out int result, Notifications ear = null)
    {
        int r = 0;
        if (ear != null) { ear.Clear(); cyt.Attach(ear); }
        try
        {
            var got = Instrument.Sent(() => { r = operation(); Instrument.Drain(cyt); });
            result = r;
            return got.Where(c => c.Id != (int)Cmd_SoftIsConnect && c.Id != (int)Cmd_Status).Select(c => c.ToString()).ToList();
        }
        finally { if (ear != null) cyt.Detach(ear); }
    }

    private static List<string> Run(ICytometer cyt, Func<int> operation, Notifications ear = null)
    {
        var got = Run(cyt, operation, out int result, ear);
        Assert.Equal(0, result);
        return got;
    }

    private static void InMode(ICytometer cyt, EnumSamplingMode mode, Action body)
    {
        EnumSamplingMode old = cyt.UsedSamplingMode;
        try { cyt.UsedSamplingMode = mode; Instrument.Drain(cyt); body(); }
        finally { cyt.UsedSamplingMode = old; Instrument.Drain(cyt); }
    }

    private static bool Until(Func<bool> condition, int ms)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < ms) Thread.Sleep(50);
        return condition();
    }

    private static void StatusIs(ICytometer cyt, ECytometerStatus status) => Assert.Equal(status, cyt.CytometerStatus);

    private const int StatusChange = (int)ECytometerMessage.Send_CytometerStatusChange, OperateEnd = 2410;

    // ---------------- B1-B10 fluidic operations ----------------

    [Fact]
    public void PrimeSendsThePrimeOperateKeepsReadyAndTellsTheEnd()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() =>
        {
            Assert.Equal(Shown(WashSteps), Run(cyt, cyt.Prime, ear));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Equal("Priming completed.", ear.Heard.First(h => h.code == OperateEnd).text);
            Assert.Contains(StatusChange, ear.Codes);
        }, (Cmd_SoftPrime, WashSteps));
    }

    [Fact]
    public void SelfCheckSendsItsOperateWithThePrimeWashDelays()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        CTG_Command[] check = { Instrument.Command(Cmd_WashPP, 1), Instrument.Command(Cmd_WashPP, 2) }, prime = { Delayed(Cmd_WashPP, 700, 1), Delayed(Cmd_WashPP, 700, 2) };
        Instrument.WithOperates(() =>
        {
            var watch = Stopwatch.StartNew();
            Assert.Equal(Shown(check), Run(cyt, cyt.DoFluidicModuleSelfChecking, ear));
            Assert.True(watch.ElapsedMilliseconds >= 1300, "prime delays not used: " + watch.ElapsedMilliseconds);
            Assert.All(OperateManage.GetOperate(Cmd_FluidicModuleSelfChecking).CmdList.ListCommand, c => Assert.Equal(0, c.CmdDelay));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Contains(OperateEnd, ear.Codes);
        }, (Cmd_FluidicModuleSelfChecking, check), (Cmd_SoftPrime, prime));
    }

    [Fact]
    public void DualLaserDeploymentPicksTheLxSelfCheckAndStandby()
    {
        ICytometer cyt = Instrument.Ready();
        EnumLaser_DeploymentType old = cyt.CytometerDevice.ControlBoard.LaserDeploymentType;
        Instrument.WithOperates(() =>
        {
            try
            {
                cyt.CytometerDevice.ControlBoard.LaserDeploymentType = EnumLaser_DeploymentType.LDT_Dual;
                Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.DoFluidicModuleSelfChecking));
                Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.StandBy));
                StatusIs(cyt, ECytometerStatus.StandBy);
            }
            finally { cyt.CytometerDevice.ControlBoard.LaserDeploymentType = old; }
        }, (Cmd_FluidicModuleSelfChecking, WashSteps), (Cmd_FluidicModuleSelfChecking_LX, BypassSteps), (Cmd_SoftStandBy, WashSteps), (Cmd_SoftStandby_LX, BypassSteps));
    }

    [Fact]
    public void CleanAndLoadSendTheirOperatesAndKeepTheStatus()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() =>
        {
            Assert.Equal(Shown(WashSteps), Run(cyt, cyt.Clean));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.Load, ear));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Contains(OperateEnd, ear.Codes);
        }, (Cmd_SoftClean, WashSteps), (Cmd_SoftLoad, BypassSteps));
    }

    [Fact]
    public void StandByGoesToStandByOrDeepCleanAndVirtualStandbySendsNothing()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() =>
        {
            try
            {
                Assert.Equal(Shown(WashSteps), Run(cyt, cyt.StandBy));
                StatusIs(cyt, ECytometerStatus.StandBy);
                cyt.DeepCleanFlag = true;
                Assert.Equal(Shown(BypassSteps), Run(cyt, () => cyt.StandBy(EnumSamplingMode.SemiAutomatic)));
                StatusIs(cyt, ECytometerStatus.DeepClean);
                cyt.DeepCleanFlag = false;
                Assert.Empty(Run(cyt, cyt.VirtualStandby, ear));
                StatusIs(cyt, ECytometerStatus.StandBy);
                Assert.Contains(StatusChange, ear.Codes);
            }
            finally { cyt.DeepCleanFlag = false; }
        }, (Cmd_SoftStandBy, WashSteps), (Cmd_SoftStandBy_SAS, BypassSteps));
    }

    [Fact]
    public void WashInGoesToDeepCleanAndPrimeFromThereToStandBy()
    {
        ICytometer cyt = Instrument.Ready();
        Instrument.WithOperates(() =>
        {
            Assert.Equal(Shown(WashSteps), Run(cyt, cyt.WashIn));
            StatusIs(cyt, ECytometerStatus.DeepClean);
            Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.Prime));
            StatusIs(cyt, ECytometerStatus.StandBy);
        }, (Cmd_SoftWashIn, WashSteps), (Cmd_SoftPrime, BypassSteps));
    }

    [Fact]
    public void DailyCleanStartsAndStopsWithTheIndicatorAndReportsFailures()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() =>
        {
            Assert.Equal(Shown(WashSteps).Concat(new[] { "112[1]" }), Run(cyt, cyt.StartDailyClean));
            StatusIs(cyt, ECytometerStatus.DailyClean);
            Assert.Equal(Shown(BypassSteps).Concat(new[] { "112[0]" }), Run(cyt, cyt.StopDailyClean, ear));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Contains(StatusChange, ear.Codes);
            try
            {
                Instrument.StandIn.FailResult = 3;
                Run(cyt, cyt.StartDailyClean, out int failed);
                Assert.Equal(1, failed);
                StatusIs(cyt, ECytometerStatus.Ready);
                Instrument.StandIn.FailResult = 5;
                Run(cyt, cyt.StartDailyClean, out int disconnected);
                Assert.Equal(2, disconnected);
            }
            finally { Instrument.StandIn.FailResult = 0; }
        }, (Cmd_DailyCleanStart, WashSteps), (Cmd_DailyCleanStop, BypassSteps));
    }

    [Fact]
    public void UserOperatesSendTheirOwnOperateOnly()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() =>
        {
            var operates = new Func<int>[] { cyt.Operate1, cyt.Operate2, cyt.Operate3, cyt.Operate4 };
            for (int i = 0; i < 4; i++) Assert.Equal(new[] { "111[" + (i + 1) + "]" }, Run(cyt, operates[i], ear));
            StatusIs(cyt, ECytometerStatus.Ready);
            Assert.Empty(ear.Codes);
        }, (Cmd_SoftOperate1, new[] { Instrument.Command(Cmd_Alarm, 1) }), (Cmd_SoftOperate2, new[] { Instrument.Command(Cmd_Alarm, 2) }),
           (Cmd_SoftOperate3, new[] { Instrument.Command(Cmd_Alarm, 3) }), (Cmd_SoftOperate4, new[] { Instrument.Command(Cmd_Alarm, 4) }));
    }

    [Fact]
    public void SemiAutomaticModePicksTheSasOperatesAndResetStation()
    {
        ICytometer cyt = Instrument.Ready();
        Instrument.WithOperates(() =>
        {
            Assert.Empty(Run(cyt, cyt.ResetSampler)); // manual mode: nothing to reset
            Assert.Empty(Run(cyt, cyt.CleanSwab_Start));
            InMode(cyt, EnumSamplingMode.SemiAutomatic, () =>
            {
                Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.Clean));
                Assert.Equal(Shown(WashSteps), Run(cyt, cyt.Load));
                Assert.Equal(new[] { "117[]" }, Run(cyt, cyt.ResetSampler));
                StatusIs(cyt, ECytometerStatus.Ready);
                Run(cyt, cyt.StandBy);
                Assert.Equal(new[] { "116[2]" }, Run(cyt, cyt.ResetSampler));
                StatusIs(cyt, ECytometerStatus.StandBy);
            });
        }, (Cmd_SoftClean, WashSteps), (Cmd_SoftClean_SAS, BypassSteps), (Cmd_SoftLoad, BypassSteps), (Cmd_SoftLoad_SAS, WashSteps),
           (Cmd_Reset_P0_SAS, new[] { Instrument.Command(Cmd_Sampler_Reset) }), (Cmd_Reset_P2_SAS, new[] { Instrument.Command(Cmd_Sampler_Status, 2) }));
    }

    [Fact]
    public void PlateLoaderModePicksTheFasOperatesSwabCleanAndPlateReset()
    {
        ICytometer cyt = Instrument.Ready();
        var ear = new Notifications();
        Instrument.WithOperates(() => InMode(cyt, EnumSamplingMode.SIPPER_CARRIER_TUBES, () =>
        {
            Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.Clean, ear));
            Assert.Contains((int)ECytometerMessage.Send_SampleCarrierOperateNotify, ear.Codes);
            Assert.Empty(Run(cyt, cyt.Load));
            Assert.Equal(Shown(WashSteps), Run(cyt, cyt.CleanSwab_Start));
            Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.CleanSwab_Stop));
            Assert.Equal(Shown(WashSteps), Run(cyt, cyt.StartDailyClean));
            StatusIs(cyt, ECytometerStatus.DailyClean);
            Assert.Equal(Shown(BypassSteps), Run(cyt, cyt.StopDailyClean));
            Assert.Equal(new[] { "319[]", "327[]" }, Run(cyt, cyt.ResetSampler));
            StatusIs(cyt, ECytometerStatus.Ready);
        }), (Cmd_SoftClean, WashSteps), (Cmd_SoftClean_FAS, BypassSteps), (Cmd_SoftLoad, WashSteps), (Cmd_Operate_CleanSwab_Start_FAS, WashSteps),
            (Cmd_Operate_CleanSwab_Stop_FAS, BypassSteps), (Cmd_DailyCleanStart_FAS, WashSteps), (Cmd_DailyCleanStop_FAS, BypassSteps));
    }

    // ---------------- G11 stored operates ----------------

    private static string WorkFile(string name) => Path.Combine(Directory.GetCurrentDirectory(), name);

    private static void WriteFile(string path, params object[] parts)
    {
        using (var stream = File.Create(path))
            foreach (object part in parts) new BinaryFormatter().Serialize(stream, part);
    }

    // keeps the whole operate manager and the working directory's operate files as they were
    private static void Guarded(Action body)
    {
        Instrument.Cytometer.ToString();
        List<CTG_Operate> list = OperateManage.ListOperate;
        var saved = list.Select(o => Copy(o.CmdList)).ToList();
        CTG_OperateManagerVersion v = OperateManage.Version;
        var version = (v.OperateVersion, v.CommandVersion, v.CommandParameterVersion);
        var flags = (OperateManage.IsFluidicModuleSelfCheckingEnabled, OperateManage.FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms, OperateManage.FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms);
        var files = new[] { "OperCmdList.ocl", "OperCmdList.tmp" }.ToDictionary(WorkFile, f => File.Exists(WorkFile(f)) ? File.ReadAllBytes(WorkFile(f)) : null);
        try { body(); }
        finally
        {
            OperateManage.UseTempCfgFile = false;
            OperateManage.ListOperate = list;
            for (int i = 0; i < list.Count; i++) list[i].CmdList.Copy(saved[i]);
            (OperateManage.Version.OperateVersion, OperateManage.Version.CommandVersion, OperateManage.Version.CommandParameterVersion) = version;
            (OperateManage.IsFluidicModuleSelfCheckingEnabled, OperateManage.FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms, OperateManage.FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms) = flags;
            foreach (var f in files)
                if (f.Value != null) File.WriteAllBytes(f.Key, f.Value);
                else if (File.Exists(f.Key)) File.Delete(f.Key);
        }
    }

    [Fact]
    public void OperatesSaveToTheWorkingDirectoryAndLoadBack()
    {
        Guarded(() =>
        {
            string file = WorkFile("OperCmdList.ocl");
            var a = ListOf(Instrument.Command(Cmd_SheathPV, 1), Delayed(Cmd_WashPP, 250, 2));
            OperateManage.GetOperate(Cmd_SoftOperate1).CmdList.Copy(a);
            OperateManage.IsFluidicModuleSelfCheckingEnabled = true;
            OperateManage.Save();
            using (var stream = File.OpenRead(file)) Assert.Equal(4, new BinaryFormatter().Deserialize(stream));
            OperateManage.GetOperate(Cmd_SoftOperate1).CmdList.ListCommand.Clear();
            OperateManage.IsFluidicModuleSelfCheckingEnabled = false;
            OperateManage.Load();
            Assert.Equal(new[] { "105[1]", "108[2]" }, Shown(Cmd_SoftOperate1));
            Assert.Equal(250, OperateManage.GetOperate(Cmd_SoftOperate1).CmdList.ListCommand[1].CmdDelay);
            Assert.True(OperateManage.IsFluidicModuleSelfCheckingEnabled);

            // older files: version 1 (ids by name, every other operate emptied) and version 3 (with a version record)
            var old = new CTG_Operate(Cmd_SoftOperate2, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate2", "") { CmdList = a };
            WriteFile(file, 1, new List<CTG_Operate> { old });
            OperateManage.Load();
            Assert.Equal(new[] { "105[1]", "108[2]" }, Shown(Cmd_SoftOperate2));
            Assert.Empty(Shown(Cmd_SoftOperate1));
            old.OperateID = Cmd_SoftOperate3;
            WriteFile(file, 3, new CTG_OperateManagerVersion { OperateVersion = 1, CommandVersion = 2, CommandParameterVersion = 15 }, new List<CTG_Operate> { old });
            OperateManage.Load();
            Assert.Equal(new[] { "105[1]", "108[2]" }, Shown(Cmd_SoftOperate3));
            Assert.Equal("001.002.015", OperateManage.Version.ToString());

            // a file of an unknown version
            WriteFile(file, 9);
            Assert.Equal("Unreadable data version.", Assert.Throws<SerializationException>(() => OperateManage.Load()).Message);
            Assert.Equal("Unreadable data version.", Assert.Throws<SerializationException>(() => OperateManage.Load(file)).Message);

            // no file: every operate gets its (empty) default list
            File.Delete(file);
            OperateManage.Load();
            Assert.Empty(Shown(Cmd_SoftOperate2));
        });
    }

    [Fact]
    public void OperatesSaveToAGivenPathAndToTheTemporaryFile()
    {
        Guarded(() =>
        {
            var om = (CTG_OperateManage)OperateManage;
            string path = Path.Combine(Path.GetTempPath(), "FluidicsOperates-" + Guid.NewGuid() + ".ocl");
            try
            {
                om.GetOperate(Cmd_SoftOperate4).CmdList.Copy(ListOf(Instrument.Command(Cmd_Alarm, 4)));
                om.Save(path);
                om.GetOperate(Cmd_SoftOperate4).CmdList.ListCommand.Clear();
                om.Load(path);
                Assert.Equal(new[] { "111[4]" }, Shown(Cmd_SoftOperate4));

                // an older file of one operate fills that one; the others keep their lists
                var old = new CTG_Operate(Cmd_SoftOperate3, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate3", "") { CmdList = ListOf(Instrument.Command(Cmd_Alarm, 3)) };
                WriteFile(path, 3, new CTG_OperateManagerVersion(), new List<CTG_Operate> { old });
                om.Load(path);
                Assert.Equal(new[] { "111[3]" }, Shown(Cmd_SoftOperate3));
                Assert.Equal(new[] { "111[4]" }, Shown(Cmd_SoftOperate4));

                // a file that names a type the operates do not hold is not read
                WriteFile(path, 4, new CTG_OperateManagerVersion(), new System.Collections.ArrayList());
                Assert.Throws<SerializationException>(() => om.Load(path));
                Assert.Equal(new[] { "111[4]" }, Shown(Cmd_SoftOperate4));
            }
            finally { File.Delete(path); }

            om.UseTempCfgFile = true;
            om.Save();
            Assert.True(File.Exists(WorkFile("OperCmdList.tmp")));
            om.GetOperate(Cmd_SoftOperate4).CmdList.ListCommand.Clear();
            om.Load();
            Assert.Equal(new[] { "111[4]" }, Shown(Cmd_SoftOperate4));
            Assert.True(om.DeleteTempCfgFile());
            Assert.False(File.Exists(WorkFile("OperCmdList.tmp")));
        });
    }

    [Fact]
    public void PrimeWashDelaysAndWashLookupsFollowTheStoredOperates()
    {
        Guarded(() =>
        {
            CTG_Command Wash(int direction, int delay) => Delayed(Cmd_WashPP, delay, direction);
            OperateManage.GetOperate(Cmd_SoftPrime).CmdList.Copy(ListOf(Wash(1, 100), Wash(2, 200)));
            OperateManage.GetOperate(Cmd_SoftWashIn).CmdList.Copy(ListOf(Instrument.Command(Cmd_SheathPV, 1), Wash(1, 7)));
            foreach (ECommand id in new[] { Cmd_FluidicModuleSelfChecking, Cmd_FluidicModuleSelfChecking_LX })
                OperateManage.GetOperate(id).CmdList.Copy(ListOf(Wash(1, 1), Wash(2, 2), Wash(1, 3), Wash(2, 4), Wash(1, 0), Wash(2, 0)));
            List<CTG_Command> check = OperateManage.GetOperate(Cmd_FluidicModuleSelfChecking).CmdList.ListCommand;
            List<CTG_Command> prime = OperateManage.GetOperate(Cmd_SoftPrime).CmdList.ListCommand;

            OperateManage.UpdatePrimeParametersAndFluidicModuleSelfCheckingParameters();
            Assert.Equal(new[] { 1, 2, 3, 4, 100, 200 }, check.Select(c => c.CmdDelay));
            Assert.Equal(new[] { 1, 2, 3, 4, 100, 200 }, OperateManage.GetOperate(Cmd_FluidicModuleSelfChecking_LX).CmdList.ListCommand.Select(c => c.CmdDelay));
            check[4].CmdDelay = 300;
            OperateManage.UpdatePrimeParametersAndFluidicModuleSelfCheckingParameters(Cmd_FluidicModuleSelfChecking);
            Assert.Equal(new[] { 300, 200 }, prime.Select(c => c.CmdDelay));
            Assert.Equal(300, OperateManage.GetOperate(Cmd_FluidicModuleSelfChecking_LX).CmdList.ListCommand[4].CmdDelay);

            Assert.True(CTG_CommandList_Utilities.GetWashPPCmdsFromFluidicModuleSelfChecking(OperateManage, out var t1, out var t2, out var t3));
            Assert.Same(check[0], t1);
            Assert.Same(check[2], t2);
            Assert.Same(check[3], t3);
            Assert.True(CTG_CommandList_Utilities.GetWashPPCmdsFromPrimeAndDeepClean(OperateManage, out var run, out var back, out var deep));
            Assert.Same(prime[0], run);
            Assert.Same(prime[1], back);
            Assert.Equal(7, deep.CmdDelay);
            OperateManage.GetOperate(Cmd_SoftWashIn).CmdList.ListCommand.Clear();
            Assert.False(CTG_CommandList_Utilities.GetWashPPCmdsFromPrimeAndDeepClean(OperateManage, out run, out back, out deep));
            Assert.Null(deep);
        });
    }

    // ---------------- L1 auto standby, E4 fluid alarm ----------------

    private static void FluidsNormal(ICytometer cyt)
    {
        Instrument.StandIn.SheathLow = Instrument.StandIn.WasteFull = false;
        Poll(cyt);
        Thread.Sleep(700);
        Instrument.Drain(cyt);
    }

    [Fact]
    public void AutoStandbyAsksTheHostAfterIdleAndOnFluidWarnings()
    {
        ICytometer cyt = Instrument.Ready();
        int idle = cyt.IdleTimeOut, sheath = cyt.SheathWarningTimeOut, waste = cyt.WasteWarningTimeOut;
        int calls = 0;
        try
        {
            cyt.OnAutoStandBy = () => Interlocked.Increment(ref calls);
            cyt.IdleTimeOut = 1;
            var sent = Instrument.Sent(() =>
            {
                Run(cyt, cyt.Clean); // an operate's end starts the idle timer
                Assert.True(Until(() => calls > 0, 4000), "idle");
            });
            Assert.DoesNotContain(sent, c => c.Id != (int)Cmd_SoftIsConnect); // the library sends no standby itself
            StatusIs(cyt, ECytometerStatus.Ready);

            cyt.IdleTimeOut = 600;
            Run(cyt, cyt.Clean);
            Thread.Sleep(1200);
            calls = 0;
            Instrument.StandIn.SheathLow = true;
            Poll(cyt);
            Assert.True(Until(() => calls > 0, 2500), "sheath in Ready");
            FluidsNormal(cyt);

            cyt.WasteWarningTimeOut = 2;
            Assert.Equal(0, cyt.StartDailyClean());
            Instrument.StandIn.WasteFull = true;
            Poll(cyt);
            calls = 0;
            Thread.Sleep(1000);
            Assert.Equal(0, calls);
            Assert.True(Until(() => calls > 0, 4000), "waste in daily clean");
            StatusIs(cyt, ECytometerStatus.DailyClean);
        }
        finally
        {
            cyt.OnAutoStandBy = null;
            cyt.IdleTimeOut = idle; cyt.SheathWarningTimeOut = sheath; cyt.WasteWarningTimeOut = waste;
            FluidsNormal(cyt);
            if (cyt.CytometerStatus == ECytometerStatus.DailyClean) cyt.StopDailyClean();
        }
    }

    [Fact]
    public void FluidAlarmRingsMutesAndSwitchesTheInstrumentAlarm()
    {
        ICytometer cyt = Instrument.Ready();
        ICytometerAlerter alerter = cyt.CytometerAlerter;
        int rings = 0, mutes = 0;
        IEnumerable<string> Alarms(List<CytCtrl_StandIn.ReceivedCommand> got) => got.Where(c => c.Id == (int)Cmd_AlarmEnable).Select(c => c.ToString());
        try
        {
            alerter.AlerterRingEvent = () => Interlocked.Increment(ref rings);
            alerter.AlerterMuteEvent = () => Interlocked.Increment(ref mutes);
            alerter.AutoMuteAfterAlarm = 1;
            Assert.Empty(Instrument.Sent(alerter.MuteAlerter)); // nothing pending: nothing sent, no mute
            Assert.Equal(0, mutes);

            var sent = Instrument.Sent(() =>
            {
                Instrument.StandIn.WasteFull = true;
                Poll(cyt);
                Assert.True(Until(() => rings == 1, 2000), "ring");
                Assert.Equal(EFluidStatus.FluidWarning, cyt.FluidStatus);
                Assert.True(Until(() => mutes == 1, 3000), "auto mute");
                Instrument.Drain(cyt);
            });
            Assert.Equal(new[] { "121[1]", "121[0]" }, Alarms(sent));

            alerter.AutoMuteAfterAlarm = 30;
            FluidsNormal(cyt); // the warning goes: alarm enabled again, mute heard
            Assert.Equal(2, mutes);
            Instrument.StandIn.SheathLow = true;
            Poll(cyt);
            Assert.True(Until(() => rings == 2, 2000), "second ring");
            Instrument.Drain(cyt);
            sent = Instrument.Sent(() => { alerter.MuteAlerter(); Instrument.Drain(cyt); });
            Assert.Equal(new[] { "121[0]" }, Alarms(sent));
            Assert.Equal(3, mutes);
            FluidsNormal(cyt);

            InMode(cyt, EnumSamplingMode.SIPPER_CARRIER_TUBES, () =>
            {
                mutes = 0;
                sent = Instrument.Sent(() => { Instrument.StandIn.WasteFull = true; Poll(cyt); Thread.Sleep(1200); FluidsNormal(cyt); });
                Assert.Empty(Alarms(sent)); // auto-sample mode: no ring, no mute, no alarm commands
                Assert.Equal(2, rings);
                Assert.Equal(0, mutes);
            });
        }
        finally
        {
            alerter.AlerterRingEvent = null;
            alerter.AlerterMuteEvent = null;
            alerter.AutoMuteAfterAlarm = 30;
            FluidsNormal(cyt);
        }
    }
}

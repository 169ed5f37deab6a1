// Acquisition jobs C1-C9 through the shared instrument.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelriZa.Command;
using BelriZa.Example;
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;
using CytCtrl_StandIn;
using Xunit;
using Status = BelriZa.ECytometerStatus;
using static BelriZa.Tests.AcquisitionKit;
using static BelriZa.Tests.Instrument;

namespace BelriZa.Tests
{
    /// <summary>
    /// Helpers shared by the acquisition tests below; the file modifier limits them to this source
    /// file, and the using static directive lets the tests call them without a class prefix.
    /// </summary>
    file static class AcquisitionKit
    {
        public const int SetThresholds = 21, SetDelays = 23, SetDeltas = 25, SetTIAs = 27, SetTriggerLogic = 47, Marker = 29;

        // what the stand-in received during the action, less the status polls and alarm switches that may interleave
        public static List<ReceivedCommand> Received(Action action) => Instrument.Sent(action).Where(c => c.Id != 180 && c.Id != 121).ToList();

        /// <summary>
        /// Keeps the received order, so a test can assert the exact sequence as well as the set of
        /// commands.
        /// </summary>
        public static int[] Ids(IEnumerable<ReceivedCommand> commands) => commands.Select(c => c.Id).ToArray();

        // each operate holds one marker, SetSimCell[operate id], during the body
        public static void WithMarkers(Action body, params ECommand[] operates) =>
            Instrument.WithOperates(body, operates.Select(id => (id, new[] { Instrument.Command(ECommand.Cmd_SetSimCell, (int)id) })).ToArray());

        // restores the CytometerInfo values the body may change
        public static void KeepingChannels(ICytometer c, Action body)
        {
            // Snapshot taken before the body runs: the TimeScale value, the trigger logic
            // reference, a new list holding the same channel objects, and each channel's editable
            // values with a fresh copy of its fluorescence names.
            CytometerInfo info = c.CytometerInfo;
            float timeScale = info.TimeScale;
            CytometerTriggerLogic logic = info.CytometerTriggerLogic;
            List<CytometerChannel> channels = info.ListChannels.ToList();
            var values = channels.Select(ch => (ch.Gain, ch.Delay, ch.Delta, ch.HeightScaling, ch.RingsongThresHold_User,
                ch.DownThresHold, ch.RTHUse, ch.DTHUse, ch.FluorescenceNames.ToList())).ToList();
            // The restore runs in finally, so a failed assertion inside the body still leaves the
            // shared instrument's channels as they were for the next test.
            try { body(); }
            finally
            {
                info.TimeScale = timeScale;
                info.CytometerTriggerLogic = logic;
                // Clearing and re-adding the saved objects drops any channel the body appended,
                // such as the one from Fluorescence(), and restores the original order.
                info.ListChannels.Clear();
                info.ListChannels.AddRange(channels);
                // The saved tuples are matched to channels by index, so values[i] always belongs
                // to channels[i].
                for (int i = 0; i < channels.Count; i++)
                {
                    CytometerChannel ch = channels[i];
                    (ch.Gain, ch.Delay, ch.Delta, ch.HeightScaling, ch.RingsongThresHold_User, ch.DownThresHold,
                        ch.RTHUse, ch.DTHUse, ch.FluorescenceNames) = values[i];
                }
            }
        }

        // channel ids from 3 are fluorescence channels
        public static CytometerChannel Fluorescence() => new CytometerChannel
        {
            Channel = new Channel { ChannelName = "FLacq", ChannelID = (EnumChannelDefine)3 },
            AD_ID = 14, DA_ID = 15, Gain = 2, UseFluorescence = true, HeightScaling = 2f,
            Delay = 7.5f, Delta = 3, RingsongThresHold_User = 301, DownThresHold = 200,
        };

        /// <summary>
        /// Prefixes the count of integers, not of channels; for example { 14, 7 } becomes { 2, 14,
        /// 7 }, and an empty sequence becomes { 0 }.
        /// </summary>
        static int[] Counted(IEnumerable<int> values) => new[] { values.Count() }.Concat(values).ToArray();

        // SetTIAs from the gains through the adaptor's APD curves: under the hop voltage first 0, then the voltage
        public static int[] Tias(ICytometer c)
        {
            // The board's digital gain is read once and passed with each channel's own gain to
            // that channel's detector curve.
            int digitalGain = c.CytometerAdaptor.HardWareSetup.ControlBoard.APDGainManage.DigitalGain;
            // The detector curve is looked up by channel name on the adaptor, and the fluorescence
            // flag selects the curve branch, so a channel added to the list must also be known to
            // the adaptor.
            return Counted(c.CytometerInfo.ListChannels.SelectMany(ch =>
            {
                var d = c.CytometerAdaptor.FindAPDGain(ch.Channel.ChannelName).GetDetectorByGain(ch.Gain, digitalGain, ch.IsFluorescence());
                // A voltage below the hop voltage yields two pairs, (DA_ID, 0) and then (DA_ID,
                // voltage); otherwise there is one pair. For example, a single channel with DA 15
                // below the hop gives { 4, 15, 0, 15, v }.
                return d.Voltage < d.HopVoltage ? new[] { ch.DA_ID, 0, ch.DA_ID, d.Voltage } : new[] { ch.DA_ID, d.Voltage };
            }).ToList());
        }

        /// <summary>
        /// The delay is divided by TimeScale and rounded; with Delay 7.5 and TimeScale 0.5 the
        /// value is 15. Math.Round rounds midpoints to even, so 2.5 gives 2.
        /// </summary>
        public static int[] Delays(CytometerInfo info) =>
            Counted(info.ListChannels.SelectMany(ch => new[] { ch.AD_ID, (int)Math.Round(ch.Delay / info.TimeScale) }).ToList());

        /// <summary>
        /// Each channel contributes its AD id and its raw Delta, with no scaling.
        /// </summary>
        public static int[] Deltas(CytometerInfo info) => Counted(info.ListChannels.SelectMany(ch => new[] { ch.AD_ID, ch.Delta }).ToList());

        /// <summary>
        /// Each channel contributes five integers: the AD id, the rising threshold divided by
        /// HeightScaling, its flag, the down threshold divided by HeightScaling, and its flag. For
        /// the Fluorescence() channel, 301 / 2 = 150.5 rounds to even as 150, and 200 / 2 = 100.
        /// </summary>
        public static int[] Thresholds(CytometerInfo info) => Counted(info.ListChannels.SelectMany(ch => new[]
        {
            ch.AD_ID, (int)Math.Round(ch.RingsongThresHold_User / ch.HeightScaling), ch.RTHUse ? 1 : 0,
            (int)Math.Round(ch.DownThresHold / ch.HeightScaling), ch.DTHUse ? 1 : 0,
        }).ToList());

        /// <summary>
        /// Used in finally blocks so that the next test finds the shared instrument Ready whatever
        /// state this test left it in.
        /// </summary>
        public static void Stop(ICytometer c)
        {
            // CollectStop is sent only while Collecting; in other states the helper just waits for
            // Ready.
            if (c.CytometerStatus == Status.Collecting) c.CollectStop();
            Program.Wait(c, Status.Ready);
        }
    }

    public class AcquisitionRunTests
    {
        [Fact]
        public void RunSendsSettingsOperateAndStartStopReturnsToReady()
        {
            // Ready() comes from the statically imported Instrument class and supplies the
            // cytometer that every test here shares.
            ICytometer c = Ready();
            try
            {
                // Markers are registered for SoftRun and SoftStop, so each operate appears among
                // the received commands as Marker with the operate id as its parameter.
                WithMarkers(() =>
                {
                    // Non-zero counters are set first so the assertion below can show that
                    // CollectRun resets all five.
                    c.Total = 5; c.LostTotal = 4; c.AbortTotal = 3; c.Speed = 2f; c.AbortScale = 1f;
                    int result = -1;
                    // The -1 sentinel shows whether the lambda ran; Received captures only the
                    // commands sent during CollectRun.
                    var run = Received(() => result = c.CollectRun());
                    Assert.Equal(0, result);
                    Assert.Equal((0L, 0L, 0L, 0f, 0f), (c.Total, c.LostTotal, c.AbortTotal, c.Speed, c.AbortScale));
                    // settings, the Manual run operate, indicator on, start; the trigger logic's thresholds come last
                    Assert.Equal(new[] { 27, 47, 23, 25, 29, 112, 257, 21 }, Ids(run));
                    // SetTIAs is sent first, and its parameters must match the ones derived from
                    // the current gains.
                    Assert.Equal(Tias(c), run[0].Params);
                    // The run sends the marker at index 4 carrying the SoftRun id, then command
                    // 112 with 1, then 257 with RunReTrg, each carrying a single parameter.
                    Assert.Equal(new[] { (int)ECommand.Cmd_SoftRun, 1, (int)ECommunicationResult.CommuRlt_RunReTrg },
                        new[] { run[4].Params.Single(), run[5].Params.Single(), run[6].Params.Single() });
                    // The status is awaited rather than read, because the change to Collecting can
                    // follow the return of CollectRun.
                    Assert.Equal(Status.Collecting, Program.Wait(c, Status.Collecting));

                    var stop = Received(() => result = c.CollectStop());
                    Assert.Equal(0, result);
                    // ReceivedCommand formats as id followed by its parameters in brackets, which
                    // lets the whole stop sequence, including an empty parameter list, be compared
                    // as strings.
                    Assert.Equal(new[] { "258[]", "29[" + (int)ECommand.Cmd_SoftStop + "]", "112[0]" }, stop.Select(x => x.ToString()));
                    Assert.Equal(Status.Ready, Program.Wait(c, Status.Ready));
                }, ECommand.Cmd_SoftRun, ECommand.Cmd_SoftStop);
            }
            finally { Stop(c); }
        }

        [Fact]
        public void SemiAutomaticOperatesFollowTheSwitches()
        {
            ICytometer c = Ready();
            // The switches and sampling mode are saved so the finally block can restore the shared
            // instrument.
            bool mix = c.SAS_Switch_Mix, boost = c.SAS_Switch_Boost, backflush = c.SAS_Switch_Backflush;
            EnumSamplingMode mode = c.UsedSamplingMode;
            try
            {
                c.UsedSamplingMode = EnumSamplingMode.SemiAutomatic;
                WithMarkers(() =>
                {
                    // Each row lists the mix and boost switches and the run operate they should
                    // select. Backflush is set equal to boost, so the same flag also chooses which
                    // stop operate is expected.
                    foreach (var (m, b, expected) in new[] { (true, true, ECommand.Cmd_SoftRun_SAS), (false, true, ECommand.Cmd_SoftRunWithoutMix_SAS),
                                                              (true, false, ECommand.Cmd_SoftRunWithoutBoost_SAS), (false, false, ECommand.Cmd_SoftRunWithoutMixBoost_SAS) })
                    {
                        c.SAS_Switch_Mix = m; c.SAS_Switch_Boost = b; c.SAS_Switch_Backflush = b;
                        var run = Received(() => Assert.Equal(0, c.CollectRun()));
                        // Only the marker parameters are checked here; the other run commands were
                        // covered by the Manual-mode test.
                        Assert.Equal(new[] { (int)expected }, run.Where(x => x.Id == Marker).SelectMany(x => x.Params).ToArray());
                        var stop = Received(() => Assert.Equal(0, c.CollectStop()));
                        // With b true the stop uses SoftStop_SAS; with b false it uses the variant
                        // without backflush.
                        Assert.Equal(new[] { "258[]", "29[" + (int)(b ? ECommand.Cmd_SoftStop_SAS : ECommand.Cmd_SoftStopWithoutBackflush_SAS) + "]", "112[0]" },
                            stop.Select(x => x.ToString()));
                    }
                }, ECommand.Cmd_SoftRun_SAS, ECommand.Cmd_SoftRunWithoutMix_SAS, ECommand.Cmd_SoftRunWithoutBoost_SAS,
                   ECommand.Cmd_SoftRunWithoutMixBoost_SAS, ECommand.Cmd_SoftStop_SAS, ECommand.Cmd_SoftStopWithoutBackflush_SAS);
            }
            finally
            {
                c.SAS_Switch_Mix = mix; c.SAS_Switch_Boost = boost; c.SAS_Switch_Backflush = backflush;
                c.UsedSamplingMode = mode;
                Stop(c);
            }
        }

        [Fact]
        public void FailedRunAndStopReportErrorOrNotConnected()
        {
            ICytometer c = Ready();
            try
            {
                StandIn.FailResult = 4;
                Assert.Equal((int)ECommandReturnCode.SCMDS_CommandError, c.CollectRun());
                StandIn.FailResult = 5;
                Assert.Equal((int)ECommandReturnCode.SCMDS_NotConnected, c.CollectRun());
                StandIn.FailResult = 0;
                // The pause allows any late status change to show before the test asserts that a
                // failed run left the status at Ready.
                Thread.Sleep(200);
                Assert.Equal(Status.Ready, c.CytometerStatus);

                Assert.Equal(0, c.CollectRun());
                Assert.Equal(Status.Collecting, Program.Wait(c, Status.Collecting));
                StandIn.FailResult = 4;
                // The stop is failed while collecting, and the test expects CommandError from it.
                Assert.Equal((int)ECommandReturnCode.SCMDS_CommandError, c.CollectStop());
                StandIn.FailResult = 0;
                Assert.Equal(Status.Ready, Program.Wait(c, Status.Ready));
            }
            finally
            {
                StandIn.FailResult = 0;
                c.CollectStop();   // the stand-in still collects after the failed stop
                Program.Wait(c, Status.Ready);
            }
        }
    }

    public class AcquisitionPauseTests
    {
        [Fact]
        public void PauseAndContinueSendTheirStoredOperates()
        {
            ICytometer c = Ready();
            try
            {
                // Here the stored operates are the pause and continue commands themselves rather
                // than markers, so the received ids are the device commands.
                Instrument.WithOperates(() =>
                {
                    Assert.Equal(0, c.CollectRun());
                    Assert.Equal(Status.Collecting, Program.Wait(c, Status.Collecting));
                    int[] data = null;
                    long events = -1;
                    // Drain runs inside the capture, so the command received after the pause (306)
                    // is included in the sequence.
                    Assert.Equal(new[] { 259, 306 }, Ids(Received(() => { Assert.Equal(0, c.CollectPause()); Instrument.Drain(c); })));
                    // Packets may still be in flight after the pause; up to five reads are made
                    // until one returns no events.
                    for (int i = 0; i < 5 && events != 0; i++) events = c.CollectEvent(ref data);
                    Assert.Equal(0, events);
                    Assert.Equal(new[] { 260, 306 }, Ids(Received(() => { Assert.Equal(0, c.CollectContinue()); Instrument.Drain(c); })));
                    // After continuing, up to ten reads are made until events arrive again.
                    for (int i = 0; i < 10 && events == 0; i++) events = c.CollectEvent(ref data);
                    Assert.True(events > 0);
                    Assert.Equal(Status.Collecting, c.CytometerStatus);
                }, (ECommand.Cmd_SoftPause, new[] { Instrument.Command(ECommand.Cmd_SoftPause) }),
                   (ECommand.Cmd_SoftContinue, new[] { Instrument.Command(ECommand.Cmd_SoftContinue) }));
            }
            finally
            {
                // Continue is sent unconditionally before Stop so that a device left paused by a
                // failed assertion can be stopped.
                c.SendCommand(Instrument.Waited(ECommand.Cmd_SoftContinue));
                Stop(c);
            }
        }
    }

    public class AcquisitionRestartTests
    {
        [Fact]
        public void RestartAndResetParaClearTheRates()
        {
            ICytometer c = Ready();
            try
            {
                foreach (int fail in new[] { 0, 4 })
                {
                    StandIn.FailResult = fail;
                    foreach (bool restart in new[] { true, false })
                    {
                        c.Total = 7; c.Speed = 5f; c.AbortScale = 2f;
                        int result = -1;
                        // Restart and ResetPara both send the single command 275.
                        var sent = Received(() => result = restart ? c.CollectRestart() : c.CollectResetPara());
                        Assert.Equal(new[] { 275 }, Ids(sent));
                        // Only a failed restart returns 1; ResetPara returns 0 even when its
                        // command fails.
                        Assert.Equal(fail != 0 && restart ? 1 : 0, result);
                        // In every case Total keeps its value while Speed and AbortScale are
                        // zeroed.
                        Assert.Equal((7L, 0f, 0f), (c.Total, c.Speed, c.AbortScale));
                    }
                }
            }
            finally
            {
                StandIn.FailResult = 0;
                c.Total = 0;
            }
        }
    }

    public class AcquisitionEventTests
    {
        [Fact]
        public void CollectEventCountsNewerPacketsAndCopiesTheirFigures()
        {
            ICytometer c = Ready();
            int rate = StandIn.EventsPerSecond;
            try
            {
                Assert.Equal(0, c.CollectRun());
                int[] data = null;
                long perEvent = 0, total = 0;
                for (int i = 0; i < 5; i++)
                {
                    // The fields are set to 9 before each read so the assertion can show that
                    // CollectEvent overwrites them from the packet.
                    c.AbortTotal = 9; c.AbortScale = 9f; c.DeviceStatus = 9; c.DelayTime = 9; c.DeviceLogic = EDeviceLogic.LogicError;
                    long size = c.CollectEvent(ref data);
                    Assert.True(size > 0 && data.Length >= size);
                    long added = c.Total - total;
                    total = c.Total;
                    // The number of values per event is learned from the first read that added
                    // events. For example, size 120 with 10 events gives 12, and every later read
                    // must then satisfy size == added * 12.
                    perEvent = perEvent == 0 && added > 0 ? size / added : perEvent;
                    Assert.Equal(size, added * perEvent);   // this packet's event values; no packet skipped or counted twice
                    Assert.True(c.Speed > 0);
                    Assert.Equal((0L, 0f, 0, 0, EDeviceLogic.LogicNormal, ECollectStatus.CollectRun),
                        (c.AbortTotal, c.AbortScale, c.DeviceStatus, c.DelayTime, c.DeviceLogic, c.CollectStatus));
                }
                // more events than a packet holds: the rest are counted lost
                StandIn.EventsPerSecond = 20000000;
                // Three reads at this rate give the lost counters time to grow.
                for (int i = 0; i < 3; i++) c.CollectEvent(ref data);
                Assert.True(c.LostTotal > 0 && c.LostPackage > 0);
                StandIn.EventsPerSecond = rate;

                // a paused device sends its last packet again: counted once, its figures still taken
                c.SendCommand(Instrument.Waited(ECommand.Cmd_SoftPause));
                long last = -1;
                // Packets already queued are drained until a read returns zero events.
                for (int i = 0; i < 5 && last != 0; i++) last = c.CollectEvent(ref data);
                total = c.Total;
                Assert.Equal(0, last);
                // A second read after the drain still returns zero, so the repeated packet does
                // not add to Total, while Speed and CollectStatus are still refreshed.
                Assert.Equal(0, c.CollectEvent(ref data));
                Assert.True(c.Total == total && c.Speed > 0 && c.CollectStatus == ECollectStatus.CollectRun);
                c.SendCommand(Instrument.Waited(ECommand.Cmd_SoftContinue));
                // After continuing, reads are repeated until new events appear and Total grows
                // again.
                for (int i = 0; i < 5 && last == 0; i++) last = c.CollectEvent(ref data);
                Assert.True(last > 0 && c.Total > total);
            }
            finally
            {
                StandIn.EventsPerSecond = rate;
                c.SendCommand(Instrument.Waited(ECommand.Cmd_SoftContinue));
                Stop(c);
            }
        }
    }

    public class AcquisitionWaveTests
    {
        [Fact]
        public void WaveDataFillsSixteenChannelsOnceStarted()
        {
            ICytometer c = Ready();
            // The buffer holds 16 channels of 2048 samples each, with channel k starting at offset
            // k * 2048.
            var wave = new short[2048 * 16];
            try
            {
                c.SendCommand(Instrument.Waited(ECommand.Cmd_WaveCollectStop));
                bool got = true;
                for (int i = 0; i < 5 && got; i++) got = c.ReceiveWaveData(ref wave);   // a frame written before the stop may wait
                Assert.False(got);

                c.SendCommand(Instrument.Waited(ECommand.Cmd_WaveCollectStart));
                // Two attempts are allowed because the first frame after the start may not be
                // ready yet.
                Assert.True(c.ReceiveWaveData(ref wave) || c.ReceiveWaveData(ref wave));
                // every channel holds a pulse: its middle sample stands above its first
                Assert.True(wave[1024] > wave[0] && wave[15 * 2048 + 1024] > wave[15 * 2048]);
                // A buffer one sample short of 16 × 2048, or a null one, is refused with false
                // instead of being filled.
                var small = new short[2048 * 16 - 1];
                short[] none = null;
                Assert.False(c.ReceiveWaveData(ref small));
                Assert.False(c.ReceiveWaveData(ref none));
            }
            finally { c.SendCommand(Instrument.Waited(ECommand.Cmd_WaveCollectStop)); }
        }
    }

    public class AcquisitionFlowSpeedCheckTests
    {
        [Fact]
        public void FlowSpeedCheckRunAndStopSendTheirOperates()
        {
            ICytometer c = Ready();
            try
            {
                WithMarkers(() =>
                {
                    int result = -1;
                    var run = Received(() => result = c.FlowSpeedCheck_CollectRun());
                    Assert.Equal(0, result);
                    // The flow speed check sends only its operate, followed by 112 with 1; no
                    // channel settings are sent before it.
                    Assert.Equal(new[] { "29[" + (int)ECommand.Cmd_SoftRun_FlowSpeedCheck + "]", "112[1]" }, run.Select(x => x.ToString()));
                    Assert.Equal(Status.FlowSpeedCheck, Program.Wait(c, Status.FlowSpeedCheck));
                    var stop = Received(() => result = c.FlowSpeedCheck_CollectStop());
                    Assert.Equal(0, result);
                    Assert.Equal(new[] { "29[" + (int)ECommand.Cmd_SoftStop_FlowSpeedCheck + "]", "112[0]" }, stop.Select(x => x.ToString()));
                    Assert.Equal(Status.Ready, Program.Wait(c, Status.Ready));

                    // a failed run returns 1 and the status stays Ready
                    StandIn.FailResult = 4;
                    Assert.Equal(1, c.FlowSpeedCheck_CollectRun());
                    StandIn.FailResult = 0;
                    Thread.Sleep(200);
                    Assert.Equal(Status.Ready, c.CytometerStatus);
                }, ECommand.Cmd_SoftRun_FlowSpeedCheck, ECommand.Cmd_SoftStop_FlowSpeedCheck);
            }
            finally
            {
                StandIn.FailResult = 0;
                // Stop is sent only if the check is still running, and then the status is awaited.
                if (c.CytometerStatus == Status.FlowSpeedCheck) c.FlowSpeedCheck_CollectStop();
                Program.Wait(c, Status.Ready);
            }
        }
    }

    public class AcquisitionChannelSettingTests
    {
        [Fact]
        public void ConfigCommandsCarryChannelValuesAtSendTime()
        {
            ICytometer c = Ready();
            // RestartFeedback is replaced by a recorder and must be restored afterwards, because
            // the instrument is shared.
            FeedbackRestart before = c.RestartFeedback;
            var heard = new List<ECommand>();
            try
            {
                KeepingChannels(c, () =>
                {
                    CytometerInfo info = c.CytometerInfo;
                    CytometerChannel first = info.ListChannels[0], fl = Fluorescence();
                    info.ListChannels.Add(fl);   // below the digital gain: its detector first drops to 0
                    // The list is locked because the callback adds to it while the test thread
                    // reads Count.
                    c.RestartFeedback = cmd => { lock (heard) heard.Add(cmd.CmdType.CmdID); };
                    // Each configuration command is paired with the id of the last command it
                    // produces; trigger logic ends with SetThresholds.
                    var sends = new[] { (ECommand.Cmd_SetHVConfig, SetTIAs), (ECommand.Cmd_SetDelayConfig, SetDelays),
                        (ECommand.Cmd_SetDeltaConfig, SetDeltas), (ECommand.Cmd_SetThresholdConfig, SetThresholds),
                        (ECommand.Cmd_SetTriggerLogicConfig, SetThresholds) };
                    foreach (var (id, last) in sends)
                    {
                        // The command is built before the values change, and the assertions
                        // compare against the changed values, which shows that parameters are
                        // taken when the command is sent.
                        CTG_Command cmd = Instrument.Command(id);
                        // Each pass moves the first channel's values again, so every send carries
                        // numbers different from the pass before.
                        first.Gain += 100; first.Delay += 2f; first.Delta += 1; first.RingsongThresHold_User += 50; first.DownThresHold += 40;
                        info.TimeScale = 0.5f;
                        info.CytometerTriggerLogic = new CytometerTriggerLogic { PrimaryChannelName = first.Channel.ChannelName, SecondChannelName = "FLacq",
                            TriggerLogic = EnumTriggerLogicDefine.TriggerLogic_AND };
                        int heardBefore = heard.Count;
                        var sent = Received(() => { c.SendCommand(cmd); WaitFor(last); });
                        // Trigger logic configuration is heard twice, once for itself and once for
                        // the thresholds it sends, so the wait needs one more entry.
                        WaitUntil(() => heard.Count > heardBefore + (id == ECommand.Cmd_SetTriggerLogicConfig ? 1 : 0));
                        int[] p = sent[0].Params;
                        if (id == ECommand.Cmd_SetHVConfig)
                        {
                            Assert.Equal(Tias(c), p);
                            // The fluorescence channel comes last with DA 15, and it is below the
                            // hop voltage, so the final four parameters are 15, 0, 15 and its
                            // voltage.
                            Assert.Equal(new[] { 15, 0, 15 }, p.Skip(p.Length - 4).Take(3));
                        }
                        else if (id == ECommand.Cmd_SetDelayConfig) Assert.Equal(Delays(info), p);
                        else if (id == ECommand.Cmd_SetDeltaConfig) Assert.Equal(Deltas(info), p);
                        else if (id == ECommand.Cmd_SetThresholdConfig) Assert.Equal(Thresholds(info), p);
                        else
                        {
                            // trigger logic, then the thresholds with the two trigger channels on and the others off
                            Assert.Equal(new[] { SetTriggerLogic, SetThresholds }, Ids(sent));
                            // The parameters are the primary channel's AD id, the second channel's
                            // AD id (14 for FLacq), and the logic code.
                            Assert.Equal(new[] { first.AD_ID, 14, (int)EnumTriggerLogicDefine.TriggerLogic_AND }, p);
                            // Sending trigger logic switches both threshold flags on for the two
                            // trigger channels only and off for all the others.
                            Assert.True(info.ListChannels.All(ch => ch.RTHUse == (ch == first || ch == fl) && ch.DTHUse == ch.RTHUse));
                            Assert.Equal(Thresholds(info), sent[1].Params);
                        }
                    }
                    // Every successful send is heard once in send order, with the extra threshold
                    // heard after trigger logic.
                    Assert.Equal(new[] { ECommand.Cmd_SetHVConfig, ECommand.Cmd_SetDelayConfig, ECommand.Cmd_SetDeltaConfig, ECommand.Cmd_SetThresholdConfig,
                                         ECommand.Cmd_SetTriggerLogicConfig, ECommand.Cmd_SetThresholdConfig }, heard.ToArray());

                    // a failed configuration command is not heard
                    heard.Clear();
                    // The received list is cleared so that WaitFor sees the SetDeltas of this send
                    // only.
                    StandIn.ClearReceivedCommands();
                    StandIn.FailResult = 4;
                    c.SendCommand(Instrument.Command(ECommand.Cmd_SetDeltaConfig));
                    WaitFor(SetDeltas);
                    // The pause gives a late callback time to arrive before the test asserts that
                    // none did.
                    Thread.Sleep(200);
                    StandIn.FailResult = 0;
                    Assert.Empty(heard);
                });
            }
            finally
            {
                StandIn.FailResult = 0;
                c.RestartFeedback = before;
            }
        }

        [Fact]
        public void AutoSetThresholdIgnoresUnknownIdsAndPartialTriple()
        {
            ICytometer c = Ready();
            KeepingChannels(c, () =>
            {
                CytometerInfo info = c.CytometerInfo;
                CytometerChannel first = info.ListChannels[0], fl = Fluorescence();
                info.ListChannels.Add(fl);
                first.RTHUse = first.DTHUse = false;
                // This AD id is 100 above every existing one, so no channel can match it.
                int unknown = info.ListChannels.Max(ch => ch.AD_ID) + 100;
                var sent = Received(() =>
                {
                    // The list is read as triples of AD id, rising threshold and down threshold:
                    // the first triple updates the first channel, the unknown id is skipped, and
                    // the trailing 14, 900 is incomplete and not applied to the fluorescence
                    // channel.
                    c.AutoSetThreshold(new List<int> { first.AD_ID, 700, 600, unknown, 1, 1, 14, 900 });
                    WaitFor(SetThresholds);
                });
                // Applying a triple also switches both flags on, which were cleared above.
                Assert.Equal((700, 600, true, true), (first.RingsongThresHold_User, first.DownThresHold, first.RTHUse, first.DTHUse));
                Assert.Equal((301, 200, false, false), (fl.RingsongThresHold_User, fl.DownThresHold, fl.RTHUse, fl.DTHUse));
                // A single SetThresholds is sent, carrying all channels including those left
                // unchanged.
                Assert.Equal(Thresholds(info), sent.Single().Params);
            });
        }
    }

    public class AcquisitionLookupTests
    {
        [Fact]
        public void LookUpsAnswerFromCytometerInfo()
        {
            ICytometer c = Ready();
            CytometerInfo info = c.CytometerInfo;
            CytometerChannel channel = info.ListChannels[0];
            string name = channel.Channel.ChannelName;
            // The height-type signal of the first channel is located by name, and the lookups
            // below must agree with it.
            int index = info.ListSignal.FindIndex(s => s.ChannelName == name && s.ChannelSignalType == EnumChannelSignalType.Channel_Type_H);
            SignalInfo signal = info.ListSignal[index];
            Assert.Equal((channel.AD_ID, channel.DA_ID), (c.FindADID(signal), c.FindDAID(signal)));
            // The lookups return the same channel object from the list, not a copy.
            Assert.Same(channel, c.FindChannel(signal));
            Assert.Same(channel, c.FindChannel(name));
            Assert.Equal(index, c.FindSignalIndex(name, EnumChannelSignalType.Channel_Type_H));
            // An unknown name gives null from FindChannel and -1 from FindSignalIndex.
            Assert.Null(c.FindChannel("no such channel"));
            Assert.Equal(-1, c.FindSignalIndex("no such channel", EnumChannelSignalType.Channel_Type_H));
        }
    }

    public class AcquisitionCompareTests
    {
        /// <summary>
        /// The copy keeps the channel id and AD/DA ids, takes the given name and fluorescence
        /// names, and leaves all other values at their defaults.
        /// </summary>
        static CytometerChannel Copy(CytometerChannel ch, string name, params string[] fluorescences) => new CytometerChannel
        {
            Channel = new Channel { ChannelName = name, ChannelID = ch.Channel.ChannelID },
            AD_ID = ch.AD_ID, DA_ID = ch.DA_ID, FluorescenceNames = fluorescences.ToList(),
        };

        [Fact]
        public void DifferenceListsAddedDeletedAndModifiedChannels()
        {
            ICytometer c = Ready();
            KeepingChannels(c, () =>
            {
                List<CytometerChannel> channels = c.CytometerInfo.ListChannels;
                CytometerChannel first = channels[0];
                string name = first.Channel.ChannelName;
                first.FluorescenceNames = new List<string> { "FITC" };
                // Builds a tube from the given channels plus copies of every channel after the
                // first, so only the first channel's entry can differ.
                CytometerInfo Tube(params CytometerChannel[] own)
                {
                    var tube = new CytometerInfo();
                    tube.ListChannels.AddRange(own);
                    tube.ListChannels.AddRange(channels.Skip(1).Select(ch => Copy(ch, ch.Channel.ChannelName, ch.FluorescenceNames.ToArray())));
                    return tube;
                }

                Assert.Equal("", c.GetDifferenceCytometer(Tube(Copy(first, name, "fitc"))));   // names compare ignoring case
                // The tube lacks the first channel, and it is reported under Added, with CRLF line
                // endings.
                Assert.Equal("Added channels:\r\n" + name + "\r\n", c.GetDifferenceCytometer(Tube()));
                // "Gone" exists only in the tube and is listed as Deleted. The first channel
                // differs in fluorescence name (PE against FITC) and is listed as Modified after
                // it.
                Assert.Equal("Deleted channels:\r\nGone\r\nModified channels:\r\n" + name + "\r\n",
                    c.GetDifferenceCytometer(Tube(Copy(first, name, "PE"), Copy(first, "Gone"))));
                // A null tube yields this message instead of an exception.
                Assert.Equal("null CytometerInfo", c.GetDifferenceCytometer(null));
            });
        }
    }
}

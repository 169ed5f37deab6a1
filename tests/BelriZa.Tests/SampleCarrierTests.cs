using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BelriZa.Command;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CytCtrl_StandIn;
using Xunit;
using Mode = CTG_Cytometer_RDC.EnumSamplingMode;

namespace BelriZa.Tests;

/// <summary>Sampling modes, sample carriers, their configuration files and the carrier operations.</summary>
public class SampleCarrierTests
{
    /// <summary>
    /// Short aliases for the carrier types. Join strips the shared enum prefix, so expected strings
    /// use bare names such as 96_WELL_PLATE.
    /// </summary>
    private const EnumSampleCarrierType Tube2 = EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE, Plate96 = EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE,
        Plate384 = EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE, Carousel = EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL;

    /// <summary>
    /// The factory's shared status object. The carousel and loader tests read barcode, bay, tube
    /// and axis results from it after an operation.
    /// </summary>
    private static IStatus Status => CTG_Command_Factory.Status;

    [Fact]
    public void UsedSamplingModeNotifiesAndSynchronisesTheSamplerType()
    {
        // The using declaration disposes the Rig at the end of the test, so the shared instrument
        // is restored even when an assertion fails.
        using var rig = new Rig();
        ICytometer c = rig.Cyt;
        var handled = new List<EnumSamplerMode>();
        // Records every sampler-mode change the instrument reports, so the test can tell which
        // switches raised the handler.
        c.DeviceSamplerModeChangedHandle = m => handled.Add(m);
        // Hardware sets the mode the control board's sampler reports. This is separate from the
        // mode in use, which is set through UsedSamplingMode.
        rig.Hardware = Mode.SemiAutomatic;
        c.UsedSamplingMode = Mode.Manual;
        rig.Seen.Clear();
        // Manual -> semi-automatic on a semi-automatic sampler: motor lock [1]; the device type 4 already fits.
        Assert.Equal("122[1] 332[] 349[]", Text(Instrument.Sent(() => c.UsedSamplingMode = Mode.SemiAutomatic)));
        Assert.Equal(1, rig.Count(2412));
        // The same mode again: sent again, not notified again.
        Assert.Equal("122[1] 332[] 349[]", Text(Instrument.Sent(() => c.UsedSamplingMode = Mode.SemiAutomatic)));
        Assert.Equal(1, rig.Count(2412));
        // handled is still empty, which is why the expected text opens with a space: neither
        // semi-automatic switch called the handler.
        Assert.Equal(" False SemiAutomatic SemiAutomatic", $"{Join(handled)} {c.IsAutoSampleMode} {c.HardwareSamplingMode} {c.GetSamplingModeUsing()}");

        // Plate loader with a well-plate carrier: type 1 is set; the type in use stays 4 until a restart,
        // so the handler hears of the mismatch.
        Succeeds(c.LoadCustomerPlateConfig);
        rig.Hardware = Mode.SIPPER_CARRIER_TUBES;
        Assert.Equal("332[] 331[1] 349[]", Text(Instrument.Sent(() => c.UsedSamplingMode = Mode.SIPPER_CARRIER_TUBES)));
        // The single entry is Semi_Automatic, the sampler mode still in effect, while
        // IsAutoSampleMode already reports true.
        Assert.Equal("Semi_Automatic True True", $"{Join(handled)} {c.IsAutoSampleMode} {c.IsRestartRequired}");

        // Universal loader: no device command; the sampler slot shows the carousel; the mode in use is the one set.
        rig.Hardware = Mode.Automatic;
        Assert.Empty(Instrument.Sent(() => c.UsedSamplingMode = Mode.SipperTube_15));
        // Switching the mode rewrote ListStatus[24]. For this reason the Rig saves that slot and
        // restores it after UsedSamplingMode.
        Assert.Equal("Status_Sampler_UniversalLoader_Carousel SipperTube_15 True", $"{c.ListStatus[24]} {c.GetSamplingModeUsing()} {c.IsAutoSampleMode}");
    }

    [Fact]
    public void PlateConfigurationIsRebuiltSavedAndLoaded()
    {
        using var rig = new Rig();
        ICytometer c = rig.Cyt;
        string err;
        // With no carrier files on disk, the loads below take their missing-file path.
        rig.DeleteCarrierFiles();
        rig.Board.ListSampleCarrierSamplerSetting.ForEach(s => s.Use = false);
        // No system plate in use: the first three are switched on and the device configuration is saved.
        Succeeds(c.VersionCompatibility);
        // Reloaded reads the saved device configuration file afresh, so this shows the Use flags
        // reached the file; the fourth plate stays off.
        Assert.Equal("True,True,True,False", Join(Reloaded().ControlBoard.ListSampleCarrierSamplerSetting.Select(s => s.Use)));
        // Missing file: the customer list is copied from the system settings in use, and saved.
        Succeeds(c.LoadCustomerPlateConfig);
        Assert.Equal("1_5_ML_TUBE,2_ML_TUBE,96_WELL_PLATE", Join(c.CustomerSampleCarrierSetting.Select(s => s.SampleCarrierType)));
        Assert.True(File.Exists(Rig.CarrierFile("SampleCarrier.crc")) && File.Exists(Rig.CarrierFile("SampleCarrier.bak")));

        // A customer calibration is read back, and goes to the system copy on request.
        c.CustomerSampleCarrierSetting[2].TopLeft.X = 1234;
        Succeeds(c.SaveCustomerPlateConfig);
        Succeeds(c.LoadCustomerPlateConfig);
        Assert.Equal(1234, c.CustomerSampleCarrierSetting[2].TopLeft.X);
        Assert.Equal(0, rig.Board.FindSampleCarrierSamplerSetting(Plate96).TopLeft.X);
        Succeeds(c.SaveSystemPlateConfig);
        // SaveSystemPlateConfig copies the customer calibration into the board setting and the
        // device file, and a fresh load confirms it.
        Assert.Equal(1234, Reloaded().ControlBoard.FindSampleCarrierSamplerSetting(Plate96).TopLeft.X);

        // A bad CRC rebuilds the customer list from the system settings.
        c.CustomerSampleCarrierSetting[2].TopLeft.X = 777;
        Succeeds(c.SaveCustomerPlateConfig);
        // Overwriting the CRC file makes the checksum disagree with the saved configuration.
        File.WriteAllText(Rig.CarrierFile("SampleCarrier.crc"), "0");
        Succeeds(c.LoadCustomerPlateConfig);
        // The rebuild takes 1234 from the system copy written above, not the 777 saved to the
        // customer file.
        Assert.Equal(1234, c.CustomerSampleCarrierSetting[2].TopLeft.X);

        // Another version with a good CRC cannot be read.
        using (FileStream file = File.Create(Rig.CarrierFile("SampleCarrier.cfg")))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, 2);
        // A matching CRC is written for the replacement file. The load therefore gets past the
        // checksum and fails only when it reads the content.
        Assert.True(CMN_Checker.CheckerFactory.CreateFileChecker().SaveCRCFile(Rig.CarrierFile("SampleCarrier.cfg"), Rig.CarrierFile("SampleCarrier.crc")));
        Assert.False(c.LoadCustomerPlateConfig(out err));
        Assert.Equal("Unreadable data version.", err);
    }

    [Fact]
    public void UniversalLoaderConfigurationIsRepairedRebuiltAndSavedToTheSystem()
    {
        using var rig = new Rig();
        ICytometer c = rig.Cyt;
        string err;
        rig.DeleteCarrierFiles();
        // This is the live system list, not a copy. Switching its Use flags off sets up the case
        // the repair handles, and the same list shows the result.
        List<CTG_UniversalLoaderSetting> system = c.CytometerDevice.UniversalLoader.SettingList;
        system.ForEach(s => s.Use = false);
        Succeeds(c.RepairUniLoaderSystemConfig);
        Assert.Equal("True,True,True,True,False", Join(system.Select(s => s.Use)));
        Succeeds(c.LoadUniLoaderCustomerConfig);
        // The customer list is rebuilt from the four settings in use, with the carousel first.
        // LoaderPlate relies on the 96-well plate being at index 3.
        Assert.Equal("UNIVERSALLOADERCAROUSEL,1_5_ML_TUBE,2_ML_TUBE,96_WELL_PLATE", Join(c.UniLoaderCustomerSettingList.Select(s => s.SampleCarrierType)));
        Assert.True(File.Exists(Rig.CarrierFile("UniversalLoader.crc")) && File.Exists(Rig.CarrierFile("UniversalLoader.bak")));

        // Center and TopLeft are changed separately, so the saves to the system below can show
        // which of them each mode copies.
        var plate = LoaderPlate(c);
        plate.Center = new Point(100, 5000);
        plate.TopLeft.X = 300;
        Succeeds(c.SaveUniLoaderCustomerConfig);
        Succeeds(c.LoadUniLoaderCustomerConfig);
        Assert.Equal(300, LoaderPlate(c).TopLeft.X);

        // To the system: nothing asked -> nothing done; the hub centre only; then the whole calibration.
        var sysPlate = (CTG_UniversalLoaderPlateSetting)c.CytometerDevice.UniversalLoader.FindSetting(Plate96);
        var plates = new List<EnumSampleCarrierType> { Plate96 };
        // With no carrier list the call still returns true and changes nothing.
        Assert.True(c.SaveUniLoaderCustomerConfigToSystem(true, null, out err));
        Assert.True(c.SaveUniLoaderCustomerConfigToSystem(true, plates, out err), err);
        // With the first argument true, only the Center reached the system plate; TopLeft.X keeps
        // its system value 0.
        Assert.Equal("0 {X=100,Y=5000}", $"{sysPlate.TopLeft.X} {sysPlate.Center}");
        Assert.True(c.SaveUniLoaderCustomerConfigToSystem(false, plates, out err), err);
        var reloaded = (CTG_UniversalLoaderPlateSetting)Reloaded().UniversalLoader.FindSetting(Plate96);
        // With false the whole calibration, TopLeft included, is copied and saved to the device
        // file.
        Assert.Equal("300 {X=100,Y=5000}", $"{reloaded.TopLeft.X} {reloaded.Center}");

        // A bad CRC: rebuilt from the system.
        LoaderPlate(c).TopLeft.X = 777;
        Succeeds(c.SaveUniLoaderCustomerConfig);
        File.WriteAllText(Rig.CarrierFile("UniversalLoader.crc"), "0");
        Succeeds(c.LoadUniLoaderCustomerConfig);
        // The list is rebuilt from the system list, which holds 300 from the save to the system
        // above, so the 777 is lost.
        Assert.Equal(300, LoaderPlate(c).TopLeft.X);

        // No carousel in the customer list.
        c.UniLoaderCustomerSettingList.RemoveAt(0);
        // Index 0 was the carousel; without it the save is refused with the message below.
        Assert.False(c.SaveUniLoaderCustomerConfig(out err));
        Assert.Equal("Carousel is needed when using AutoLoader.", err);
    }

    [Fact]
    public void SetSampleCarrierFollowsTheHardwareSamplingMode()
    {
        using var rig = new Rig();
        ICytometer c = rig.Cyt;
        rig.LoadCarriers();
        rig.Hardware = Mode.Manual;
        // In manual mode no carrier is supported or set, yet IsMatchLoader still answers true for
        // the plate.
        Assert.Equal("False False True", $"{c.SetSampleCarrier(Plate96)} {c.IsSupportByCytometer(Plate96)} {c.IsMatchLoader(Plate96)}");
        rig.Hardware = Mode.SIPPER_CARRIER_TUBES;
        // On the plate sampler the 2 mL tube is handled by the well-plate class, which Carrier
        // reads through reflection.
        Assert.Equal("True True CTG_WellPlate 2_ML_TUBE", $"{c.IsSupportByCytometer(Tube2)} {c.SetSampleCarrier(Tube2)} {Carrier(c)}");
        // A carrier not in use on this instrument (a harmless mistake): refused, the carrier stays.
        Assert.Equal("False False False CTG_WellPlate 2_ML_TUBE", $"{c.IsSupportByCytometer(Plate384)} {c.SetSampleCarrier(Plate384)} {c.SetSampleCarrier(Carousel)} {Carrier(c)}");
        rig.Hardware = Mode.Automatic;
        // With the universal loader hardware, the carousel and the plate each get their own loader
        // carrier class.
        Assert.Equal("True CTG_UniversalLoader_Carousel UNIVERSALLOADERCAROUSEL", $"{c.SetSampleCarrier(Carousel)} {Carrier(c)}");
        Assert.Equal("True CTG_UniversalLoader_Plate 96_WELL_PLATE", $"{c.SetSampleCarrier(Plate96)} {Carrier(c)}");

        // The loader's bay: 1 carousel, 2 plate; without the loader link, no match.
        c.AutomationConnect = ECytometerConnect.Disconnect;
        Assert.False(c.IsMatchLoader(Carousel));
        rig.ConnectLoader();
        rig.StandIn.BayMode = 1;
        Assert.Equal("True False", $"{c.IsMatchLoader(Carousel)} {c.IsMatchLoader(Plate96)}");
        rig.StandIn.BayMode = 2;
        Assert.Equal("False True", $"{c.IsMatchLoader(Carousel)} {c.IsMatchLoader(Plate96)}");
    }

    [Fact]
    public void MixIntensityItemsAndLookups()
    {
        List<MixIntensityItem> items = CTG_LoaderMixIntensity.GetShowingSystemMixIntensityItems();
        Assert.Equal("2,3,4,5", Join(items.Select(i => i.IntensityValue)));
        Assert.All(items, i => Assert.False(string.IsNullOrEmpty(i.IntensityString)));
        Assert.Equal(items[1].IntensityString, CTG_LoaderMixIntensity.GetMixIntensityItemString(3));
        Assert.Equal(items[3].ToString(), CTG_LoaderMixIntensity.GetMixIntensityItemByValue(5).ToString());
        // A value outside the listed items gives an empty string. Looking up value 1 by item gives
        // an item with value 0 and an empty string.
        Assert.Equal("", CTG_LoaderMixIntensity.GetMixIntensityItemString(6));
        MixIntensityItem none = CTG_LoaderMixIntensity.GetMixIntensityItemByValue(1);
        Assert.Equal("0:", none.IntensityValue + ":" + none.IntensityString);
    }

    [Fact]
    public void WellPlateOperationsRunOverTheCalibratedGrid()
    {
        using var rig = new Rig();
        ICytometer c = rig.Cyt;
        rig.LoadCarriers();
        CTG_SampleCarrierSetting setting = c.CustomerSampleCarrierSetting[2];
        // The corners span X 1000 to 12000 over 12 columns and Y 2000 to 9000 over 8 rows, which
        // gives 1000 steps per column and per row. Every well samples at Z 5000.
        setting.TopLeft = Well(1000, 2000, 5000); setting.TopRight = Well(12000, 2000, 5000);
        setting.BottomLeft = Well(1000, 9000, 5000); setting.BottomRight = Well(12000, 9000, 5000);
        // The mix depth is 5000 − 800 = 4200 and the shifted sampling depth is 5000 − 100 = 4900,
        // as the Z moves below show.
        setting.MixingPosition_Offset = 800; setting.SamplingPositionShift = 100;
        Succeeds(c.SaveCustomerPlateConfig);
        rig.Hardware = Mode.SIPPER_CARRIER_TUBES;
        Assert.True(c.SetSampleCarrier(Plate96));
        ISampleCarrierOperate p = c.CurrentSampleCarrier;

        Assert.Equal("304[] 294[] 305[]", rig.Run(p.ResetAll));
        Assert.NotEqual(0, rig.Count((int)ECytometerMessage.Send_SampleCarrierOperateNotify));
        // Well C4: columns 1000 steps apart from X 1000, rows 1000 apart from Y 2000.
        Assert.Equal("304[] 297[4000] 305[] 296[4000] 305[]", rig.Run(() => p.MoveToPosition(2, 3)));
        // Moves are sent as relative steps: MoveXTo(5000) from X 4000 sends 1000, and MoveZ(0)
        // sends no motor command at all.
        Assert.Equal("304[] 297[1000] 305[] | 304[] 296[-500] 305[] | 304[]", rig.Runs(() => p.MoveXTo(5000), () => p.MoveY(-500), () => p.MoveZ(0)));
        Assert.Equal("304[] 298[4200] 305[]", rig.Run(p.MoveZToMixPosition));
        // Mix(10) goes +800 to Z 5000 and −800 back to 4200, then sends 124 with 1 and then 0.
        Assert.Equal("304[] 298[800] 305[] 298[-800] 305[] 124[1] 124[0]", rig.Run(() => p.Mix(10)));
        // True selects the shifted depth, 4200 + 700 = 4900. False then adds the last 100 to reach
        // 5000.
        Assert.Equal("304[] 298[700] 305[]", rig.Run(() => p.MoveZToSamplePosition(true)));
        Assert.Equal("304[] 298[100] 305[] 298[-100] 305[]", rig.Run(() => p.MoveZToSamplePosition(false)));
        // X and Y must change, so MoveTo first sends 303, the command ResetZ sends below. It then
        // sends X 5000 → 6000, Y 3500 → 0 and Z 0 → 300. In the next call only Z changes, so no
        // reset is sent.
        Assert.Equal("304[] 303[] 305[] 297[1000] 305[] 296[-3500] 305[] 298[300] 305[]", rig.Run(() => p.MoveTo(6000, 0, 300)));
        Assert.Equal("304[] 298[500] 305[]", rig.Run(() => p.MoveTo(6000, 0, 800)));
        Assert.Equal("304[] 302[] 305[] | 304[] 301[] 305[] | 304[] 303[] 305[]", rig.Runs(p.ResetX, p.ResetY, p.ResetZ));

        Assert.Equal("304[] 300[1] 305[]", rig.Run(p.Eject));
        Assert.Equal(EnumGateStatus.EJECT, p.GateStatus);
        Assert.Equal("304[] | 304[] 300[0] 305[]", rig.Runs(p.Eject, p.Load));
        Assert.Equal(EnumGateStatus.LOAD, p.GateStatus);

        rig.Operate(ECommand.Cmd_SoftBoost_FAS, Instrument.Command(ECommand.Cmd_SheathVM, 1));
        rig.Operate(ECommand.Cmd_SoftClean_FAS, Instrument.Command(ECommand.Cmd_SamplePP, 1), Instrument.Command(ECommand.Cmd_SamplePP, 2));
        Assert.Equal("304[] 124[1] | 304[] 103[1] 103[2]", rig.Runs(p.Boost, () => p.Clean(30)));
        // Clean(30) put its time on the second stored command; the first keeps delay 0.
        Assert.Equal("0,30", Join(rig.Last.ListCommand.Select(cmd => cmd.CmdDelay)));

        // A well outside the plate (a harmless mistake): thrown before anything but the status read is sent.
        rig.StandIn.ClearReceivedCommands();
        // The first argument is the row (H12 is 7, 11 in the loader test), so 8 is past the last
        // of the eight rows.
        Assert.Throws<IndexOutOfRangeException>(() => p.MoveToPosition(8, 0));
        Assert.Equal("304[]", Text(rig.StandIn.GetReceivedCommands()));

        // Still busy when its time is used up: SampleCarrierOperateError(Timeout), then a failed list.
        c.CheckStatusFrequency = 30000;
        rig.StandIn.MotionMs = 1000;
        Assert.Equal("failed sampler", rig.Flags(() => p.MoveX(100)));
        Assert.Equal("Timeout", Join(rig.Errors));
    }

    [Fact]
    public void UniversalLoaderPlateOperationsTurnWellsIntoArmAndRotorSteps()
    {
        using var rig = new Rig();
        ISampleCarrierOperate p = rig.LoaderCarrier(Plate96);
        Assert.Equal("394[] 414[] 416[] 410[] 412[] 406[] 408[] 405[]", rig.Run(p.ResetAll));
        // Well H12 is the calibrated corner (rotor 700, arm 3000), worked out through the hub geometry.
        Assert.Equal("394[] 407[3000] 408[] 411[700] 412[]", rig.Run(() => p.MoveToPosition(7, 11)));
        // The sampling depth sent is 900, the Z the bottom-row corners were calibrated with.
        Assert.Equal("394[] 415[900] 416[]", rig.Run(() => p.MoveZToSamplePosition(false)));
        // The 3 of Mix(50, 3) appears as the mix command's second argument; the 50 does not appear
        // in the sent text.
        Assert.Equal("394[] 404[1,3] 404[0,0]", rig.Run(() => p.Mix(50, 3)));
        // The rotor takes the shorter way round: 700 -> 3000 is -900.
        Assert.Equal("394[] 411[-900] 412[]", rig.Run(() => p.MoveYTo(3000)));
        // The arm goes 3000 → 500, the value given the carousel's OriginalPosition_X. The rotor
        // goes 3000 → 1000 by +1200 rather than −2000, wrapping at 3200.
        Assert.Equal("394[] 407[-2500] 408[] 411[1200] 412[]", rig.Run(p.MoveToCarousel));
        // The arm and rotor are already at 500 and 1000, so only Z moves, 900 → 0.
        Assert.Equal("394[] 415[-900] 416[]", rig.Run(() => p.MoveTo(500, 1000, 0)));
        // The arm must move, so the 414 command of ResetAll comes first; then the arm goes 500 →
        // 600 and Z goes 0 → 50.
        Assert.Equal("394[] 414[] 416[] 407[100] 408[] 415[50] 416[]", rig.Run(() => p.MoveTo(600, 1000, 50)));
        rig.StandIn.BayMode = 2;
        // Reading the bay first moves to arm 500 and rotor 1800, then sends 392; BayMode 2 is read
        // back as Plate.
        Assert.Equal("394[] 394[] 407[-100] 408[] 411[800] 412[] 392[]", rig.Run(p.ReadUniversalLoaderBayStatus));
        Assert.Equal(EUniversalLoaderBayStatus.Plate, Status.BayStatus);
        // Clean: the stored operate without its lifter steps, the clean time on SamplePP[2].
        rig.Operate(ECommand.Cmd_SoftClean_Automation, Instrument.Command(ECommand.Cmd_Automation_ResetE), Instrument.Command(ECommand.Cmd_SamplePP, 2), Instrument.Command(ECommand.Cmd_Automation_MoveStatusE));
        Assert.Equal("394[] 103[2]", rig.Run(() => p.Clean(20)));
        Assert.Equal(20, rig.Last.ListCommand.Single().CmdDelay);
    }

    [Fact]
    public void UniversalLoaderCarouselOperationsAndTheFlagsTheyEndWith()
    {
        using var rig = new Rig();
        ISampleCarrierOperate p = rig.LoaderCarrier(Carousel);
        // Unlike the plate's reset, the carousel reset includes 418, which ResetLifter sends on
        // its own below, and it ends without 405.
        Assert.Equal("394[] 414[] 416[] 418[] 420[] 410[] 412[] 406[] 408[]", rig.Run(p.ResetAll));
        // 40 holes, 3200 / 41 steps apart: hole index 2 is 156 steps before the base positions.
        Assert.Equal("394[] 407[500] 408[] 411[844] 412[]", rig.Run(() => p.MoveToHole(2)));
        // From rotor 844 (1000 − 156), the tube barcode spot is 1200 − 156 = 1044, a further 200.
        // The lifter is raised by ReadBarcode_TubeLiftingStep, 200.
        Assert.Equal("394[] 411[200] 412[] 419[200] 420[]", rig.Run(() => p.MoveToTubeBarcode(2)));
        // The tube-exist spot is 1400 − 156 = 1244. IsTubeExist sends 425 without the leading 394,
        // and the detection sets IsHaveTube.
        Assert.Equal("394[] 411[200] 412[] | 394[] 425[] | 425[]", rig.Runs(() => p.MoveToExistPosition(2), () => p.DetectTubeExisting(3), p.IsTubeExist));
        Assert.True(Status.IsHaveTube);
        // The lifter goes 200 → 300 (Sampling_TubeLiftingStep), and the probe falls
        // Sampling_ProbeFallStep, 700.
        Assert.Equal("394[] 419[100] 420[] | 394[] 415[700] 416[]", rig.Runs(p.MoveTubeToSamplePosition, () => p.MoveZToSamplePosition(true)));
        Assert.Equal("394[] 399[1,5] 399[0,0]", rig.Run(() => p.Mix(20, 5)));
        // MoveLifter(0) still sends a zero step, unlike the well plate's MoveZ(0). MoveLifterTo(0)
        // is absolute, 300 → 0.
        Assert.Equal("394[] 419[0] 420[] | 394[] 419[-300] 420[] | 394[] 418[] 420[]", rig.Runs(() => p.MoveLifter(0), () => p.MoveLifterTo(0), () => p.ResetLifter()));
        Assert.Equal("394[] 419[300] 420[] 399[1,4] 399[0,0] 407[100] 408[] 418[] 420[] 407[-100] 408[]", rig.Run(() => p.RestoreSwabForCarousel(4, 20, -100, 100)));
        // Z goes 700 → 650, so the 650 is an absolute Z target. The lifter was reset, so it goes 0
        // → 300.
        Assert.Equal("394[] 411[-200] 412[] 419[300] 420[] 415[-50] 416[]", rig.Run(() => p.MoveCarouselToCalibratingPosition(3, 650)));

        // Barcode, bay and axis readings land in the shared status.
        rig.StandIn.Barcode = "T42";
        Assert.Equal("399[1,1] 393[] 399[0,0] T42", rig.Run(() => p.ReadBarcode()) + " " + Status.Barcode);
        // ReadTubeBarcode is ReadBarcode preceded by 394. CheckAutoLoaderHubCarousel turns the
        // rotor back 1044 → 1000 before reading.
        Assert.Equal("394[] 399[1,1] 393[] 399[0,0] | 394[] 393[] | 394[] 411[-44] 412[] 393[]", rig.Runs(p.ReadTubeBarcode, p.ReadCarouselBarcode, p.CheckAutoLoaderHubCarousel));
        rig.StandIn.BayMode = 1;
        // MoveToReadBayStatusPosition turns the rotor 1000 → 1800, the rotor position the plate
        // test's bay read also reached.
        Assert.Equal("392[] | 394[] 392[] | 394[] 411[800] 412[]", rig.Runs(p.ReadBayStatus, p.CheckAutoLoaderHubPlate, p.MoveToReadBayStatusPosition));
        Assert.Equal(EUniversalLoaderBayStatus.Carousel, Status.BayStatus);
        Assert.Equal("394[]", rig.Run(p.GetAutoLoaderAxisStatus));
        // The axis status matches the positions traced above: arm 500, rotor 1800, Z 650, lifter
        // 300.
        Assert.Equal(new CTG_AutoLoaderAxisStatus(500, 1800, 650, 300), Status.AutoloaderAxisStatus);
        Assert.Equal("386[] | 426[2] | 467[] | 394[] 424[]", rig.Runs(p.SelfInspection, () => p.SetUserMode(2), p.RelaxMotor, p.ReadSwabPhotoStatus));
        rig.Operate(ECommand.Cmd_Automation_TurnOnWastePump, Instrument.Command(ECommand.Cmd_SamplePP, 3));
        rig.Operate(ECommand.Cmd_Automation_CleanInProcess_BeforeResetLifter, Instrument.Command(ECommand.Cmd_SamplePP, 4));
        Assert.Equal("394[] 103[3] | 394[] | 394[] 103[4]", rig.Runs(() => p.OperateWastePump(true), () => p.OperateWastePump(false), p.Clean_BeforeResetLifter));

        Assert.Equal(EnumGateStatus.LOAD, p.GateStatus);
        rig.StandIn.ClearReceivedCommands();
        p.LoaderVersion();
        p.Status();
        Assert.Equal("387[] 394[]", Text(rig.StandIn.GetReceivedCommands()));
        Assert.False(p.IsTubeSeizedUp);

        // The flags: cap open, a seized tube (also seen by IsTubeSeizedUp), a busy axis, a lost loader.
        rig.StandIn.CapStatus = 1;
        Assert.Equal(EnumGateStatus.EJECT, p.GateStatus);
        Assert.Equal("failed cap", rig.Flags(() => p.MoveX(10)));
        rig.StandIn.CapStatus = 0;
        rig.StandIn.TubeSeized = true;
        // ResetLifter(true) completes even with the tube seized; plain ResetLifter fails with the
        // seized flag.
        Assert.Equal("failed seized | ok", rig.Flags(() => p.ResetLifter()) + " | " + rig.Flags(() => p.ResetLifter(true)));
        Assert.True(p.IsTubeSeizedUp);
        rig.StandIn.TubeSeized = false;
        rig.Cyt.CheckStatusFrequency = 30000;
        rig.StandIn.MotionMs = 1000;
        Assert.Equal("failed sampler", rig.Flags(() => p.MoveX(10)));
        rig.StandIn.FailResult = 5;
        Assert.Equal("failed loader", rig.Flags(p.SelfInspection));
        // None of these failures reached SampleCarrierOperateError, whereas the well-plate timeout
        // did.
        Assert.Empty(rig.Errors);
    }

    // ---------------------------------------------------------------- helpers

    private delegate bool Saving(out string errorMsg);

    /// <summary>
    /// The Saving delegate matches bool methods with an out error. Configuration methods can
    /// therefore be passed as method groups, and a failure message becomes the assertion text.
    /// </summary>
    private static void Succeeds(Saving call)
    {
        Assert.True(call(out string err), err);
    }

    /// <summary>
    /// Index 3 of the customer loader list is the 96-well plate, after the carousel and the two
    /// tubes.
    /// </summary>
    private static CTG_UniversalLoaderPlateSetting LoaderPlate(ICytometer c) => (CTG_UniversalLoaderPlateSetting)c.UniLoaderCustomerSettingList[3];

    private static string Text(IEnumerable<ReceivedCommand> sent) => string.Join(" ", sent);

    private static string Join<TValue>(IEnumerable<TValue> values) => string.Join(",", values).Replace("ENUM_SampleCarrierType_", "");

    private static CTG_WellSetting Well(int x, int y, int z) => new CTG_WellSetting { X = x, Y = y, SamplingPosition_Z = z };

    /// <summary>Class and carrier type of the current carrier (the classes are internal).</summary>
    private static string Carrier(ICytometer c)
    {
        object carrier = c.CurrentSampleCarrier;
        var setting = (CTG_SampleCarrierSetting)carrier.GetType().GetProperty("SampleCarrierSetting").GetValue(carrier);
        return carrier.GetType().Name + " " + Join(new[] { setting.SampleCarrierType });
    }

    private static CTG_CytometerDeviceConfiguration Reloaded()
    {
        var config = new CTG_CytometerDeviceConfiguration();
        config.LoadConfigFile();   // the file as saved
        return config;
    }

    /// <summary>The shared instrument with carrier handlers and an observer; Dispose restores all the tests change.</summary>
    private sealed class Rig : IDisposable
    {
        /// <summary>
        /// Instrument.Ready returns the instrument the whole suite shares, which is why every
        /// change here has an undo.
        /// </summary>
        public readonly ICytometer Cyt = Instrument.Ready();
        public readonly CytCtrlStandIn StandIn = Instrument.StandIn;
        public readonly Notifications Seen = new Notifications();
        public readonly List<ErrorType> Errors = new List<ErrorType>();
        public CTG_CommandList Last;
        /// <summary>
        /// Finished lists arrive through the callback, possibly after the operation call has
        /// returned, so Send waits on this queue.
        /// </summary>
        private readonly BlockingCollection<CTG_CommandList> m_done = new BlockingCollection<CTG_CommandList>();
        /// <summary>
        /// Dispose runs these in list order. Operate inserts at the front, so stored operates are
        /// restored before the constructor's snapshot.
        /// </summary>
        private readonly List<Action> m_undo = new List<Action>();

        public CTG_ControlBoard Board => Cyt.CytometerDevice.ControlBoard;

        public Mode Hardware { set => Board.Sampler.SamplingMode = value; }

        public static string CarrierFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCarrier", name);

        private static IEnumerable<string> CarrierFiles => from n in new[] { "SampleCarrier", "UniversalLoader" } from e in new[] { ".cfg", ".crc", ".bak" } select CarrierFile(n + e);

        public Rig()
        {
            ICytometer c = Cyt;
            CytCtrlStandIn s = StandIn;
            int type = s.SamplerType, bay = s.BayMode, cap = s.CapStatus, motion = s.MotionMs, frequency = c.CheckStatusFrequency;
            EnumSamplingMode hw = Board.Sampler.SamplingMode, used = c.UsedSamplingMode;
            ECytometerConnect link = c.AutomationConnect;
            EStatus slot24 = c.ListStatus[24];
            var finished = c.SampleCarrierOperateFinished; var error = c.SampleCarrierOperateError; var changed = c.DeviceSamplerModeChangedHandle;
            ISampleCarrierOperate carrier = c.CurrentSampleCarrier;
            // Plate settings are copied into new objects and loader settings are cloned, so later
            // edits to the live lists do not alter the snapshot.
            List<CTG_SampleCarrierSetting> plates = Board.ListSampleCarrierSamplerSetting.Select(p => { var copy = new CTG_SampleCarrierSetting(); copy.Copy(p); return copy; }).ToList();
            List<CTG_UniversalLoaderSetting> loader = c.CytometerDevice.UniversalLoader.SettingList.Select(l => l.Clone()).ToList();
            // A file absent at the start is recorded as null and deleted on restore, so files a
            // test creates do not remain.
            Dictionary<string, byte[]> files = new[] { CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup, CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc }
                .Concat(CarrierFiles).ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            m_undo.Add(() =>
            {
                s.FailResult = 0; s.TubeSeized = false; s.CapStatus = cap; s.MotionMs = motion; s.BayMode = bay; s.SamplerType = type;
                c.Detach(Seen);
                c.CheckStatusFrequency = frequency;
                c.SampleCarrierOperateFinished = finished; c.SampleCarrierOperateError = error; c.DeviceSamplerModeChangedHandle = changed;
                Board.Sampler.SamplingMode = hw;
                // UsedSamplingMode is set after the hardware mode and before slot 24, because
                // setting it rewrites ListStatus[24].
                c.UsedSamplingMode = used;
                c.ListStatus[24] = slot24;
                c.AutomationConnect = link;
                plates.ForEach(p => Board.FindSampleCarrierSamplerSetting(p.SampleCarrierType).Copy(p));
                List<CTG_UniversalLoaderSetting> now = c.CytometerDevice.UniversalLoader.SettingList;
                for (int i = 0; i < loader.Count; i++)
                    now[i].Copy(loader[i]);
                foreach (KeyValuePair<string, byte[]> file in files)
                    if (file.Value == null) File.Delete(file.Key); else File.WriteAllBytes(file.Key, file.Value);
                // CurrentSampleCarrier is put back through reflection on the concrete instrument
                // type rather than through ICytometer.
                c.GetType().GetProperty("CurrentSampleCarrier").SetValue(c, carrier);
            });
            s.SamplerType = 4;
            c.SampleCarrierOperateFinished = list => m_done.Add(list);
            c.SampleCarrierOperateError = (list, kind) => { lock (Errors) Errors.Add(kind); };
            c.Attach(Seen);
        }

        public int Count(int message) => Seen.Codes.Count(m => m == message);

        public void DeleteCarrierFiles()
        {
            foreach (string file in CarrierFiles)
                File.Delete(file);
        }

        /// <summary>Fresh customer plate and loader lists, built from the system settings.</summary>
        public void LoadCarriers()
        {
            DeleteCarrierFiles();
            Succeeds(Cyt.LoadCustomerPlateConfig);
            Succeeds(Cyt.LoadUniLoaderCustomerConfig);
        }

        /// <summary>Gives a stored operate these commands for the test.</summary>
        public void Operate(ECommand id, params CTG_Command[] commands)
        {
            CTG_Operate operate = CTG_Command_Factory.OperateManage.GetOperate(id);
            List<CTG_Command> stored = operate.CmdList.ListCommand.ToList();
            // The undo goes to the front, so an operate replaced twice is restored in reverse
            // order, ending with its first stored list.
            m_undo.Insert(0, () => { operate.CmdList.ListCommand.Clear(); operate.CmdList.ListCommand.AddRange(stored); });
            operate.CmdList.ListCommand.Clear();
            operate.CmdList.ListCommand.AddRange(commands);
        }

        /// <summary>Calibrates the customer carousel and 96-well plate (rotor 3200 steps a turn), chooses the carrier on a loader instrument.</summary>
        public ISampleCarrierOperate LoaderCarrier(EnumSampleCarrierType type)
        {
            LoadCarriers();
            var carousel = (CTG_UniversalLoaderCarouselSetting)Cyt.UniLoaderCustomerSettingList[0];
            carousel.OriginalPosition_X = 500; carousel.BarCodePosition_Carousel = carousel.BarCodePosition_Hole = 1000;
            carousel.BarCodePosition_Tube = 1200; carousel.TubeExist_Position = 1400;
            carousel.Sampling_ProbeFallStep = 700; carousel.Sampling_TubeLiftingStep = 300; carousel.ReadBarcode_TubeLiftingStep = 200;
            var plate = LoaderPlate(Cyt);
            plate.Center = new Point(100, 5000);
            plate.TopLeft = Well(300, 1000, 600); plate.TopRight = Well(700, 1000, 600); plate.BottomLeft = Well(300, 3000, 900); plate.BottomRight = Well(700, 3000, 900);
            Succeeds(Cyt.SaveUniLoaderCustomerConfig);
            Board.Sampler.SamplingMode = Mode.Automatic;
            Assert.True(Cyt.SetSampleCarrier(type));
            return Cyt.CurrentSampleCarrier;
        }

        public void ConnectLoader()
        {
            Assert.True(Cyt.ConnectAutomation());
            // Up to 20 status commands, 50 ms apart (about one second), give the link time to
            // report Connect.
            for (int i = 0; i < 20 && Cyt.AutomationConnect != ECytometerConnect.Connect; i++)
            {
                Cyt.SendCommand(CTG_Command_Factory.CreateCommand(ECommand.Cmd_Status));
                System.Threading.Thread.Sleep(50);
            }
            Assert.Equal(ECytometerConnect.Connect, Cyt.AutomationConnect);
        }

        /// <summary>Runs one carrier operation and waits for the list it finished with (kept in Last); returns what the stand-in received.</summary>
        private string Send(Func<int> operation)
        {
            // Completions left over from an earlier operation are discarded, so the wait below
            // takes only this one.
            while (m_done.TryTake(out _)) { }
            StandIn.ClearReceivedCommands();
            Assert.Equal(0, operation());
            Assert.True(m_done.TryTake(out Last, 15000), "no SampleCarrierOperateFinished");
            return Text(StandIn.GetReceivedCommands());
        }

        public string Run(Func<int> operation)
        {
            string sent = Send(operation);
            Assert.True(Last.CmdListSuccess, Last.CmdListName + ": " + sent);
            return sent;
        }

        public string Runs(params Func<int>[] operations) => string.Join(" | ", operations.Select(Run));

        /// <summary>"ok", or "failed" and the flags the finished list carries.</summary>
        public string Flags(Func<int> operation)
        {
            Send(operation);
            // Flags are listed in a fixed order (sampler, cap, seized, loader), whichever of them
            // are set.
            var flags = new[] { Last.IsSamplerError ? "sampler" : null, Last.IsCapOpen ? "cap" : null, Last.IsTubeSeizedUp ? "seized" : null, Last.IsLoaderDisconnect ? "loader" : null };
            return Last.CmdListSuccess ? "ok" : string.Join(" ", new[] { "failed" }.Concat(flags.Where(f => f != null)));
        }

        public void Dispose() => m_undo.ForEach(undo => undo());
    }
}

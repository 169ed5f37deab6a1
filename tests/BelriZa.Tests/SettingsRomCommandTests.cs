using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelriZa.Command;
using CTG_Cytometer_RDC;
using CytCtrl_StandIn;
using Xunit;
using SettingUtils = BelriZa.CTG_AcqSettingConfigurationInfoUtils;
using State = BelriZa.AcqSettingConfigurationImportResultInfo.ChannelState;

namespace BelriZa.Tests
{
    /// <summary>Resource texts (the resource classes are internal).</summary>
    internal static class Texts
    {
        /// <summary>
        /// Both managers read from the assembly that defines ICytometer, so expected texts are the
        /// ones the code under test loads, looked up in the current UI culture.
        /// </summary>
        private static readonly System.Resources.ResourceManager s_texts = new System.Resources.ResourceManager("BelriZa.Properties.Resources", typeof(ICytometer).Assembly);
        private static readonly System.Resources.ResourceManager s_device = new System.Resources.ResourceManager("BelriZa.SRDeviceErrorCommon", typeof(ICytometer).Assembly);
        public static string Get(string key) => s_texts.GetString(key);
        public static string Device(string key) => s_device.GetString(key);
    }

    /// <summary>I1-I3: acquisition setting catalog, setting files and import analysis.</summary>
    public class SettingsRomCommandAcqSettingTests
    {
        /// <summary>
        /// No separator is inserted: the folder path, the name and the extension are joined as
        /// given, so for a name "SRCab12cd34" the file is the folder value followed directly by
        /// that name and the extension.
        /// </summary>
        private static string Acq(string name) => CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + name + CTG_CytometerConfigDeployment.AcqSettingConfigFileExtension;

        /// <summary>FSC, SSC, FL1 (in use) and FL2 (not in use); FSC primary, SSC second trigger.</summary>
        private static CytometerInfo MadeInfo()
        {
            CytometerInfo info = new CytometerInfo { WidthChannelName = "FSC" };
            string[] names = { "FSC", "SSC", "FL1", "FL2" };
            // For index i the channel gets ID i+1, gain 100*(i+1), auto threshold 10+i, manual
            // threshold 1000+i and height use on even i. So FSC is 100/10/1000/true, SSC
            // 200/11/1001/false, FL1 300/12/1002/true, and FL2 400/13/1003/false with
            // UseFluorescence off; later assertions rely on these numbers.
            for (int i = 0; i < names.Length; i++)
                info.ListChannels.Add(new CytometerChannel
                {
                    Channel = new CTG_Signal_RDC.Channel { ChannelID = (CTG_Signal_RDC.EnumChannelDefine)(i + 1), ChannelName = names[i] },
                    Gain = 100 * (i + 1), UseFluorescence = i != 3,
                    DownTriggerThreshold = 10 + i, DownThresHold = 1000 + i, UseHeightThreshold = i % 2 == 0,
                });
            info.CytometerTriggerLogic = new CytometerTriggerLogic { PrimaryChannelName = "FSC", SecondChannelName = "SSC", TriggerLogic = EnumTriggerLogicDefine.TriggerLogic_AND };
            return info;
        }

        /// <summary>
        /// Formats a gain entry as "FSC:100" so whole channel lists compare as one string sequence.
        /// </summary>
        private static string NameAndGain(CTG_ChannelNameGainInfo g) => g.ChannelName + ":" + g.Gain;

        /// <summary>
        /// Keeps catalog order but only the entries whose names start with the test's random
        /// prefix, ignoring case, so settings already in the catalog do not affect the comparison.
        /// </summary>
        private static IEnumerable<string> Mine(CTG_AcqSettingCatalog catalog, string name) =>
            catalog.ListAcqSettingCatalogIndexor.Select(i => i.AcqSettingName).Where(n => n.StartsWith(name, StringComparison.OrdinalIgnoreCase));

        [Fact]
        public void CatalogAddsRenamesUpdatesFindsAndDeletes()
        {
            // Works on the real setting folder and index file, so the index bytes are saved first
            // and written back, or the file removed, in the finally block.
            CytometerInfo info = Instrument.Cytometer.CytometerInfo;
            string index = CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath;
            byte[] savedIndex = File.Exists(index) ? File.ReadAllBytes(index) : null;
            // Eight hex characters from a new GUID give a prefix no existing setting shares, and
            // the cleanup deletes files by that prefix.
            string name = "SRC" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                var catalog = new CTG_AcqSettingCatalog();
                var setting = SettingUtils.ConstructAcqSettingConfigurationInfo(info);
                catalog.AddConfig(name, setting);
                catalog.AddConfig(name, "Det A", setting);
                catalog.AddConfig(name.ToLowerInvariant(), setting);
                // Re-adding a taken name gets the next free suffix, and the lower-case form counts
                // as taken, so names compare ignoring case while the suffixed name keeps the
                // casing it was given.
                string[] names = { name, name + "_1", name.ToLowerInvariant() + "_2" };
                Assert.Equal(names, Mine(catalog, name));
                Assert.All(names, n => Assert.True(File.Exists(Acq(n))));
                // The existence check ignores case; "_3" was never created, so it reports false.
                Assert.True(catalog.IsConfigExist(name.ToUpperInvariant()));
                Assert.False(catalog.IsConfigExist(name + "_3"));
                // The plain AddConfig stores another's setting, the detector form the user's own.
                Assert.True(catalog.IsExistOtherSaveConfig(name));
                Assert.False(catalog.IsExistOtherSaveConfig(name + "_1"));

                var second = catalog.ListAcqSettingCatalogIndexor.Single(i => i.AcqSettingName == name + "_1");
                Assert.Equal("Det A", second.DetectorConfiguration);
                // IDs match ignoring case; for an unknown ID the name lookup gives an empty string
                // and the indexor lookup gives null.
                Assert.Equal(name + "_1", catalog.FindAcqSettingNameByID(second.AcqSettingID.ToUpperInvariant()));
                Assert.Same(second, catalog.FindAcqSettingCatalogIndexorByID(second.AcqSettingID));
                Assert.Equal(string.Empty, catalog.FindAcqSettingNameByID(Guid.NewGuid().ToString()));
                Assert.Null(catalog.FindAcqSettingCatalogIndexorByID(Guid.NewGuid().ToString()));

                // Updating an existing setting rewrites its gains and makes it the user's own.
                var channelNames = new List<string> { "FSC", "FLX" };
                // "FLX" is not one of the instrument's channels, yet its gain is stored and read
                // back, so the list is kept as given and not filtered against the instrument's
                // channels.
                catalog.UpdateConfig(name, "Det B", channelNames, new List<int> { 321, 654 }, info);
                Assert.Equal(new[] { 321, 654 }, channelNames.Select(n => catalog.LoadAcqSettingInfo(name).FindChannelNameGainInfo(n).Gain));
                Assert.False(catalog.IsExistOtherSaveConfig(name));
                Assert.Equal("Det B", catalog.ListAcqSettingCatalogIndexor.Single(i => i.AcqSettingName == name).DetectorConfiguration);
                // Update of an absent one adds it.
                catalog.UpdateConfig(name + "_new", "Det C", channelNames, new List<int> { 1, 2 }, info);
                Assert.Equal(new[] { "FSC:1", "FLX:2" }, catalog.LoadAcqSettingInfo(name + "_new").ListChannelNameGain.Select(NameAndGain));
                // Loading a name with no catalog entry gives null instead of throwing.
                Assert.Null(catalog.LoadAcqSettingInfo(name + "_9"));

                catalog.DeleteConfig(name + "_1");
                // Deleting a name that was never added must not throw.
                catalog.DeleteConfig(name + "_9");
                Assert.False(File.Exists(Acq(name + "_1")));
                Assert.False(catalog.IsConfigExist(name + "_1"));

                // A new catalog reads the index back and drops the entry whose file is gone.
                File.Delete(Acq(name.ToLowerInvariant() + "_2"));
                var reloaded = new CTG_AcqSettingCatalog();
                // The entry "_1" was deleted through the catalog and the lower-case "_2" lost its
                // file, so only the base name and "_new" remain, in the order they were added.
                Assert.Equal(new[] { name, name + "_new" }, Mine(reloaded, name));
            }
            finally
            {
                // Backslashes become forward slashes so Path.GetDirectoryName finds the folder
                // whichever separator the configured path uses; each file whose name starts with
                // the prefix, ignoring case, is removed, which also covers the suffixed and "_new"
                // files.
                foreach (string f in Directory.GetFiles(Path.GetDirectoryName(Acq("x").Replace('\\', '/'))))
                    if (Path.GetFileName(f).StartsWith(name, StringComparison.OrdinalIgnoreCase)) File.Delete(f);
                // If no index file existed before the test, the one the catalog wrote is deleted
                // rather than left behind.
                if (savedIndex != null) File.WriteAllBytes(index, savedIndex); else File.Delete(index);
            }
        }

        [Fact]
        public void SettingFilesAreConstructedUpdatedSavedLoadedAndDeleted()
        {
            // The result is thrown away; only the access to Instrument.Cytometer matters before
            // the setting utilities run.
            Instrument.Cytometer.ToString();
            CytometerInfo info = MadeInfo();
            var all = SettingUtils.ConstructAcqSettingConfigurationInfo(info);
            // FL2 is left out because its UseFluorescence flag is off; the gains are the ones
            // MadeInfo set.
            Assert.Equal(new[] { "FSC:100", "SSC:200", "FL1:300" }, all.ListChannelNameGain.Select(NameAndGain));
            // Primary FSC supplies 10, 1000 and true, second SSC supplies 11, 1001 and false, and
            // the width channel stays FSC.
            Assert.Equal(new object[] { "SSC", 10, 1000, true, 11, 1001, false, "FSC" },
                new object[] { all.TriggerLogic.SecondChannelName, all.PrimaryAutoThreshold, all.PrimaryManuThreshold, all.PrimaryManuThresholdUseHeight,
                    all.SecondaryAutoThreshold, all.SecondaryManuThreshold, all.SecondaryManuThresholdUseHeight, all.WidthChannelName });

            // "none" matches no channel, so the secondary thresholds cannot come from a channel.
            info.CytometerTriggerLogic = new CytometerTriggerLogic { PrimaryChannelName = "FL2", SecondChannelName = "none" };
            var some = SettingUtils.ConstructAcqSettingConfigurationInfo(new List<string> { "SSC", "FL2" }, new List<int> { 7, 8 }, info);
            Assert.Equal(new[] { "SSC:7", "FL2:8" }, some.ListChannelNameGain.Select(NameAndGain));
            // The primary values 13, 1003 and false are FL2's; 64, 10000 and true are what the
            // utility gives when the second channel name matches no channel.
            Assert.Equal(new object[] { 13, 1003, false, 64, 10000, true },
                new object[] { some.PrimaryAutoThreshold, some.PrimaryManuThreshold, some.PrimaryManuThresholdUseHeight,
                    some.SecondaryAutoThreshold, some.SecondaryManuThreshold, some.SecondaryManuThresholdUseHeight });
            // Two names with one gain must throw ArgumentException or a subtype rather than pair
            // them up partly.
            Assert.ThrowsAny<ArgumentException>(() => SettingUtils.ConstructAcqSettingConfigurationInfo(new List<string> { "SSC", "FL2" }, new List<int> { 7 }, info));

            // "ssc" matches SSC ignoring case, so its gain is replaced in place and keeps its
            // position; the unknown FL9 is appended at the end, and the untouched channels keep
            // their gains.
            SettingUtils.UpdateAcqSettingConfigurationInfo(all, new List<string> { "ssc", "FL9" }, new List<int> { 5, 6 }, info);
            Assert.Equal(new[] { "FSC:100", "SSC:5", "FL1:300", "FL9:6" }, all.ListChannelNameGain.Select(NameAndGain));
            // The update also re-reads trigger logic and thresholds from info, which now names FL2
            // primary and an unknown second channel, so it gives 13 and the default 64.
            Assert.Equal(new object[] { "FL2", 13, 64 }, new object[] { all.TriggerLogic.PrimaryChannelName, all.PrimaryAutoThreshold, all.SecondaryAutoThreshold });

            string path = Acq("SRC" + Guid.NewGuid().ToString("N").Substring(0, 8));
            try
            {
                SettingUtils.SaveInfo(path, all);
                // The second save replaces the first, which the load below confirms by returning
                // only the two channels of some.
                SettingUtils.SaveInfo(path, some);
                var back = SettingUtils.LoadAcqSettingConfigurationInfo(path);
                Assert.Equal(new[] { "SSC:7", "FL2:8" }, back.ListChannelNameGain.Select(NameAndGain));
                SettingUtils.DeleteInfo(path);
                Assert.False(File.Exists(path));
                // After deletion, loading gives null rather than throwing.
                Assert.Null(SettingUtils.LoadAcqSettingConfigurationInfo(path));
                // Saving into a folder that does not exist surfaces an IOException or subtype,
                // such as DirectoryNotFoundException, instead of creating the folder.
                Assert.ThrowsAny<IOException>(() => SettingUtils.SaveInfo(path + "\\no folder\\x.acq", some));
            }
            finally { SettingUtils.DeleteInfo(path); }
        }

        [Fact]
        public void ImportAnalysisReportsGainsChannelsThresholdsAndLogic()
        {
            CytometerInfo info = MadeInfo();
            var source = SettingUtils.ConstructAcqSettingConfigurationInfo(info);
            var target = SettingUtils.ConstructAcqSettingConfigurationInfo(info);

            // Identical settings produce empty gain lists, three Unchanged states, thresholds OK
            // and no logic change.
            var same = SettingUtils.AnalyzeImportResult(source, target);
            Assert.Empty(same.ListChannelNameImport_OK);
            Assert.Empty(same.ListChannelNameImport_NO);
            Assert.Equal(new[] { State.Unchanged, State.Unchanged, State.Unchanged }, new[] { same.PrimaryChannelState, same.SecondaryChannelState, same.WidthChannelState });
            Assert.True(same.IsThresholdOk);
            Assert.False(same.IsLogicChanged);

            // Other FSC gain, no FL1, other primary threshold, second and width channel and logic.
            target.ListChannelNameGain.Single(g => g.ChannelName == "FSC").Gain = 150;
            target.ListChannelNameGain.RemoveAll(g => g.ChannelName == "FL1");
            target.PrimaryManuThreshold = 2000;
            target.TriggerLogic = new CytometerTriggerLogic { PrimaryChannelName = "FSC", SecondChannelName = "FSC", TriggerLogic = EnumTriggerLogicDefine.OR };
            target.WidthChannelName = "SSC";
            var changed = SettingUtils.AnalyzeImportResult(source, target);
            // The OK list holds channels present in both with a different gain; the NO list holds
            // source channels the target lacks.
            Assert.Equal(new[] { "FSC" }, changed.ListChannelNameImport_OK);
            Assert.Equal(new[] { "FL1" }, changed.ListChannelNameImport_NO);
            // The primary channel is FSC in both settings, yet it is reported Changed; of its
            // settings only the manual threshold and the logic differ.
            Assert.Equal(new[] { State.Changed, State.Changed, State.Changed }, new[] { changed.PrimaryChannelState, changed.SecondaryChannelState, changed.WidthChannelState });
            Assert.True(changed.IsThresholdOk);
            Assert.True(changed.IsLogicChanged);

            // Source trigger and width channels that the target lacks.
            target.ListChannelNameGain.RemoveAll(g => g.ChannelName != "FL2");
            var missing = SettingUtils.AnalyzeImportResult(source, target);
            Assert.Equal(new[] { State.NotFound, State.NotFound, State.NotFound }, new[] { missing.PrimaryChannelState, missing.SecondaryChannelState, missing.WidthChannelState });
            Assert.False(missing.IsThresholdOk);
        }
    }

    /// <summary>J1: the loader calibration record in the autoloader EEPROM.</summary>
    public class SettingsRomCommandRomTests
    {
        /// <summary>
        /// Negative values and int.MaxValue check that the record round-trips the sign and the full
        /// int range.
        /// </summary>
        private static readonly AutoLoaderROMContentV1 s_content = new AutoLoaderROMContentV1 { X_Center = 1200, X_C = -35, Y_CB = 7, Y_T1 = 880, T_RB = 42, T_A = -1, Z = int.MaxValue };

        /// <summary>
        /// Each result parameter holds one byte and is narrowed back to a byte.
        /// </summary>
        private static byte[] ReadRom(int address, int length) =>
            Instrument.SendWaited(ECommand.Cmd_Automation_Read_EEPROM, address, length).Result.ListResultPara.Select(v => (byte)v).ToArray();

        /// <summary>
        /// The write parameters are the address, the byte count, then each byte widened to an int.
        /// </summary>
        private static void WriteRom(int address, byte[] bytes) =>
            Instrument.SendWaited(ECommand.Cmd_Automation_Write_EEPROM, new[] { address, bytes.Length }.Concat(bytes.Select(b => (int)b)).ToArray());

        [Fact]
        public void SaveWritesTheImageAndRestoreGivesTheContentBack()
        {
            var accessor = new AutoLoaderROMAccessor();
            // Without a Cytometer both calls fail with the disconnected text before any command is
            // sent.
            Assert.False(accessor.Save(s_content, out string msg));
            Assert.Equal(Texts.Get("STRING_Autoloader_Disconnected"), msg);
            Assert.False(accessor.Restore(out AutoLoaderROMContentV1 content, out msg));
            Assert.Equal(Texts.Get("STRING_Autoloader_Disconnected"), msg);

            accessor.Cytometer = Instrument.Ready();
            bool done = false;
            var sent = Instrument.Sent(() => done = accessor.Save(s_content, out msg));
            Assert.True(done, msg);
            // The expected JSON lists the properties in declaration order with no whitespace; the
            // CRC below is computed over exactly these bytes.
            byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"X_Center\":1200,\"X_C\":-35,\"Y_CB\":7,\"Y_T1\":880,\"T_RB\":42,\"T_A\":-1,\"Z\":2147483647}");
            uint crc = 0;
            new CMN_Checker.CRC32().GetCRC32(json, ref crc);
            // The expected image is the identifier, then little ushort fields for content offset
            // 64, content length and version 1, the CRC32, 22 zero bytes, and the JSON, so with a
            // 32-byte identifier the fields sit at 32, 34, 36 and 38 and the JSON starts at 64.
            var image = new List<byte>(AutoLoaderROMConstants.Identifier);
            image.AddRange(BitConverter.GetBytes((ushort)64).Concat(BitConverter.GetBytes((ushort)json.Length))
                .Concat(BitConverter.GetBytes((ushort)1)).Concat(BitConverter.GetBytes(crc)).Concat(new byte[22]).Concat(json));
            // The write command carries address 0, the image length, then the image bytes.
            Assert.Equal(new[] { 0, image.Count }.Concat(image.Select(b => (int)b)), sent.Single(c => c.Id == 422).Params);

            sent = Instrument.Sent(() => done = accessor.Restore(out content, out msg));
            Assert.True(done, msg);
            // Restore reads the first 32 bytes, the next 32, then exactly the content length from
            // the offset the header gives.
            Assert.Equal(new[] { "423[0,32]", "423[32,32]", "423[64," + json.Length + "]" }, sent.Select(c => c.ToString()));
            Assert.Equal(new[] { 1200, -35, 7, 880, 42, -1, int.MaxValue },
                new[] { content.X_Center, content.X_C, content.Y_CB, content.Y_T1, content.T_RB, content.T_A, content.Z });
        }

        [Fact]
        public void RestoreRejectsABlankOrDamagedImageAndSaveRejectsBadLengths()
        {
            var accessor = new AutoLoaderROMAccessor { Cytometer = Instrument.Ready() };
            // The first 256 bytes are kept so the finally block can put the EEPROM back as it was.
            byte[] before = ReadRom(0, 256);
            try
            {
                Assert.True(accessor.Save(s_content, out string msg), msg);
                byte[] image = ReadRom(0, 256);
                // Each case damages one header field or one content byte; 0xFF bytes stand for an
                // unwritten EEPROM, and a content length of 4033 at offset 64 passes the point
                // where 4032 bytes end.
                var cases = new (int address, byte[] bytes, string message)[]
                {
                    (0, Enumerable.Repeat((byte)0xFF, 32).ToArray(), "STRING_Invalid_Data_Identifier"), // blank EEPROM
                    (32, BitConverter.GetBytes((ushort)32), "STRING_Invalid_Data_Format"),               // content inside the header
                    (34, BitConverter.GetBytes((ushort)4033), "STRING_Invalid_Data_Format"),             // content past the ROM end
                    (36, BitConverter.GetBytes((ushort)2), "STRING_Invalid_Data_Version"),
                    (70, new[] { (byte)'9' }, "STRING_Invalid_Verification_Code"),                     // one content digit changed
                };
                foreach (var c in cases)
                {
                    WriteRom(c.address, c.bytes);
                    Assert.False(accessor.Restore(out AutoLoaderROMContentV1 content, out msg));
                    Assert.Equal(Texts.Get(c.message), msg);
                    // On any failure the out content is null, not a partly filled record.
                    Assert.Null(content);
                    // The damaged range is rewritten from the saved image so the next case starts
                    // from a valid record and tests one fault alone.
                    WriteRom(c.address, image.Skip(c.address).Take(c.bytes.Length).ToArray());
                }
                // Restore succeeds again only if every repair put the exact bytes back.
                Assert.True(accessor.Restore(out _, out msg), msg);

                Instrument.StandIn.FailResult = 1;
                Assert.False(accessor.Restore(out _, out msg));
                Assert.Equal(Texts.Get("STRING_Executing_Command_Error"), msg);
            }
            finally
            {
                // The forced failure is cleared before the write-back, so the restore of the saved
                // bytes is not hit by it.
                Instrument.StandIn.FailResult = 0;
                WriteRom(0, before);
            }

            // A V1 record's JSON is never empty nor over 4032 bytes, so Save cannot show it; the header builder turns such data away.
            var build = typeof(AutoLoaderROMAccessor).GetMethod("BuildContentHeader", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The private header builder is called through reflection with an empty array, 4032
            // bytes and 4033 bytes; only 4032 is accepted.
            Assert.Equal(new[] { false, true, false }, new[] { 0, 4032, 4033 }.Select(n => (bool)build.Invoke(accessor, new object[] { new byte[n], null })));
        }
    }

    /// <summary>E6: error texts.</summary>
    public class SettingsRomCommandErrorTextTests
    {
        [Fact]
        public void ErrorTextsComeFromTheResources()
        {
            // Keys use the decimal code, so 0x0C0A looks up STRING_ERRORLIST_3082, while 0x0C01,
            // which is 3073, falls back to the unknown-error text.
            IErrorCode codes = CTG_Command_Factory.ErrorCode;
            Assert.Equal(Texts.Get("STRING_ERRORLIST_5"), codes.GetError(5));
            Assert.Equal(Texts.Get("STRING_ERRORLIST_3082"), codes.GetError(0x0C0A));
            Assert.Equal(Texts.Get("STRING_UNKNOWN_ERROR"), codes.GetError(0x0C01));

            var dictionary = CTG_CommandInfoDictionary.Default;
            string colon = Texts.Get("PunctuationColon");
            Assert.False(string.IsNullOrEmpty(Texts.Device("Error20011")));
            // A message is a code, the localized colon and a text; for Cmd_RedLaser, "1" gives
            // 20011 with the device resource text and "5" gives 20015 with the communication error
            // from the main resources.
            Assert.Equal("20011" + colon + Texts.Device("Error20011"), dictionary.GetMessage(ECommand.Cmd_RedLaser, "1"));
            Assert.Equal("20015" + colon + Texts.Get("STRING_Command_CommunicationError"), dictionary.GetMessage(ECommand.Cmd_RedLaser, "5"));
            Assert.Equal("10000" + colon + Texts.Get("STRING_USB_CommunicationError"), dictionary.GetMessage(ECommand.Cmd_SoftRun, "1"));
        }
    }

    /// <summary>K2: raw commands.</summary>
    public class SettingsRomCommandRawTests
    {
        /// <summary>
        /// Commands with ID 180 are left out of every comparison, and the rest are formatted as
        /// "id[params]".
        /// </summary>
        private static string[] Ids(IEnumerable<ReceivedCommand> sent) => sent.Where(c => c.Id != 180).Select(c => c.ToString()).ToArray();

        [Fact]
        public void CommandsAreCreatedAndSentSinglyAsListsAndAsOperates()
        {
            ICytometer cytometer = Instrument.Ready();
            var type = CTG_Command_Factory.CommandTypeManage.GetCommandType(ECommand.Cmd_SamplerType_Get);
            // A command made from a type shares that type instance; the copy constructor keeps the
            // ID, and a command with no type, or a null type, gives null.
            var byType = CTG_Command_Factory.CreateCommand(type);
            Assert.Same(type, byType.CmdType);
            Assert.Equal(332, byType.CmdID);
            Assert.Equal(332, new CTG_Command(byType).CmdID);
            Assert.Null(CTG_Command_Factory.CreateCommand(ECommand.Cmd_BtnPower));
            Assert.Null(CTG_Command_Factory.CreateCommand((CTG_CommandType)null));

            var power = Instrument.Waited(ECommand.Cmd_Cytometer_PowerStatus);
            // Sending null returns 0 and sends nothing, so the only command recorded is the
            // power-status poll.
            var sent = Instrument.Sent(() => Assert.Equal(new[] { 0, 0 }, new[] { cytometer.SendCommand(null), cytometer.SendCommand(power) }));
            Assert.Equal(CommandResult.Cmd_Success, power.CmdResult);
            Assert.Equal(new[] { 1 }, power.Result.ListResultPara);
            Assert.Equal(new[] { "360[]" }, Ids(sent));

            // With CmdListWait set, the results are in place when SendCommandList returns, as the
            // check on byType's result shows.
            var list = new CTG_CommandList { CmdListWait = true };
            list.Add(byType);
            list.Add(Instrument.Command(ECommand.Cmd_Cytometer_PowerStatus));
            sent = Instrument.Sent(() => Assert.Equal(0, cytometer.SendCommandList(list)));
            Assert.Equal(new[] { "332[]", "360[]" }, Ids(sent));
            Assert.Equal(new[] { Instrument.StandIn.SamplerType }, byType.Result.ListResultPara);

            var operate = new CTG_Operate("SettingsRomCommand operate");
            operate.CmdList.Add(Instrument.Command(ECommand.Cmd_Cytometer_PowerStatus));
            operate.CmdList.Add(Instrument.Command(ECommand.Cmd_SamplerType_Get));
            // The operate is sent as a copy and not waited for: watch the stand-in.
            sent = Instrument.Sent(() =>
            {
                Assert.Equal(new[] { 0, 0 }, new[] { cytometer.SendOperate(operate), cytometer.SendOperate(null) });
                Instrument.WaitFor(332);
            });
            // The list's own command keeps Cmd_None because the results go to the copy that was
            // sent.
            Assert.Equal(CommandResult.Cmd_None, operate.CmdList.ListCommand[1].CmdResult);
            Assert.Equal(new[] { "360[]", "332[]" }, Ids(sent));

            // A waited status poll releases its sender once, so a waited command after it waits for its own reply.
            int motion = Instrument.StandIn.MotionMs, position = Instrument.SendWaited(ECommand.Cmd_Sampler_Status, -1).Result.ListResultPara[0];
            Instrument.StandIn.MotionMs = 500;
            try
            {
                // Moving to the other position, 1 to 2 or 2 to 1, forces a real motion that the
                // 500 ms motion time makes slow.
                var poll = Instrument.Waited(ECommand.Cmd_Sampler_Status, position == 1 ? 2 : 1);
                poll.CmdDelay = 3000;
                var next = Instrument.Waited(ECommand.Cmd_SoftIsConnect);
                cytometer.SendCommand(poll);
                cytometer.SendCommand(next);
                // Success here means the second waited command was released by its own reply and
                // not by the poll's.
                Assert.Equal(CommandResult.Cmd_Success, next.CmdResult);
            }
            finally { Instrument.StandIn.MotionMs = motion; cytometer.SendCommand(Instrument.Waited(ECommand.Cmd_Sampler_Status, position)); }

            // An observer that throws at a list's start costs that list, not the worker.
            var throwing = new ThrowingObserver();
            // Setting a status and BeginInfo gives the list a start notification, which the
            // observer below turns into an exception.
            var begun = new CTG_CommandList { CytometerStatus = ECytometerStatus.Ready, BeginInfo = "begin" };
            begun.Add(Instrument.Command(ECommand.Cmd_SamplerType_Get));
            cytometer.Attach(throwing);
            sent = Instrument.Sent(() =>
            {
                cytometer.SendCommandList(begun);
                cytometer.SendCommand(Instrument.Command(ECommand.Cmd_Cytometer_PowerStatus));
                Instrument.WaitFor(360);
            });
            cytometer.Detach(throwing);
            // The sampler-type command of the failed list is never sent, while the later power
            // poll still goes out, so the worker keeps running.
            Assert.Equal(new[] { "360[]" }, Ids(sent));

            // The rules give each target and prerequisite command its one parameter.
            var rules = new CTG_CommandRuleManage { CommandTypeManage = (CTG_CommandTypeManage)CTG_Command_Factory.CommandTypeManage };
            rules.InitRule();
            Assert.All(new[] { ECommand.Cmd_RedLaser, ECommand.Cmd_BlueLaser, ECommand.Cmd_SamplePP }, id => Assert.NotNull(rules.GetCommandRule(Instrument.Command(id, 1))));
            // Discharge depends on commands 101, 102 and 103; the blue laser depends only on 103.
            Assert.Equal(new[] { 101, 102, 103 }, rules.GetDependCommand(Instrument.Command(ECommand.Cmd_LiquidDischargePP, 1)).Select(c => c.CmdID));
            Assert.Equal(new[] { 103 }, rules.GetDependCommand(Instrument.Command(ECommand.Cmd_BlueLaser, 1)).Select(c => c.CmdID));
        }

        private sealed class ThrowingObserver : CMN_Patterns.Observer.IObserver
        {
            public void Update(CMN_Patterns.Observer.ISubject subject, int message)
            {
                // Every other message is ignored, so only that notification fails.
                if (message == 2406) throw new InvalidOperationException("observer failed");
            }
        }

        [Fact]
        public void DuplicatesQueuedBehindABusyWorkerAreDroppedAndDoNotWait()
        {
            ICytometer cytometer = Instrument.Ready();
            // This command is waited, but as a duplicate of a queued command it is dropped and
            // must not block its sender.
            var duplicate = Instrument.Waited(ECommand.Cmd_Laser_Input, 1, 1);
            var last = Instrument.Waited(ECommand.Cmd_SamplerType_Get);
            var sent = Instrument.Sent(() =>
            {
                // The worker sleeps 800 ms after this command, so what follows stays queued.
                var busy = Instrument.Command(ECommand.Cmd_Cytometer_PowerStatus);
                busy.CmdDelay = 800;
                cytometer.SendCommand(busy);
                Instrument.WaitFor(360);
                // Queued while the worker sleeps after the busy command, so the identical command
                // sent next finds it still waiting.
                cytometer.SendCommand(Instrument.Command(ECommand.Cmd_Laser_Input, 1, 1));
                cytometer.SendCommand(duplicate);
                Assert.Equal(CommandResult.Cmd_None, duplicate.CmdResult);
                // Same command with a different second parameter is not a duplicate and is sent.
                cytometer.SendCommand(Instrument.Command(ECommand.Cmd_Laser_Input, 1, 2));
                cytometer.SendCommand(last);
            });
            Assert.Equal(CommandResult.Cmd_Success, last.CmdResult);
            Assert.Equal(new[] { "360[]", "150[1,1]", "150[1,2]", "332[]" }, Ids(sent));
            Assert.Equal(CommandResult.Cmd_None, duplicate.CmdResult);
        }

        [Fact]
        public void ActualDelaysAreWrittenToDelayStatisticsOnlyWhenAsked()
        {
            ICytometer cytometer = Instrument.Ready();
            string file = Path.Combine(Environment.CurrentDirectory, "DelayStatistics.txt");
            List<int> Delays() => Instrument.SendWaited(ECommand.Cmd_GetActualDelay).Result.ListResultPara;
            List<int> before = Delays();
            Assert.False(File.Exists(file));
            // Results come in pairs of AD ID and delay; if the first pair is for AD 0 its delay is
            // kept, otherwise 0, and that value is set back in the finally block.
            int ad0 = before.Count > 1 && before[0] == 0 ? before[1] : 0;
            try
            {
                Instrument.SendWaited(ECommand.Cmd_SetDelay, 0, 37);
                cytometer.OutputDelayToFile = true;
                List<int> pairs = Delays();
                // The delay just set, 37, must follow AD ID 0 in the returned pairs.
                Assert.Equal(37, pairs[pairs.IndexOf(0) + 1]);
                Delays();
                string[] lines = File.ReadAllLines(file);
                // Two reads with output on give a header and two rows; the read before output was
                // enabled wrote nothing.
                Assert.Equal(3, lines.Length);
                CytometerInfo info = cytometer.CytometerInfo;
                // The header is "time," then one "i:name," entry for each of the 16 AD IDs, with
                // "NoName" where no channel has that AD ID.
                Assert.Equal("time," + string.Concat(Enumerable.Range(0, 16).Select(i => i + ":" + (info.FindChannelByADID(i)?.Channel.ChannelName ?? "NoName") + ",")), lines[0]);
                var expected = Enumerable.Repeat("-100", 16).ToArray();
                // Each of the 16 slots is -100 unless reported; a reported delay is multiplied by
                // TimeScale, so AD 0 with 37 becomes 37 times TimeScale, and the trailing comma
                // leaves an empty last field.
                for (int i = 0; i < pairs.Count; i += 2) expected[pairs[i]] = (pairs[i + 1] * info.TimeScale).ToString();
                Assert.Equal(expected.Concat(new[] { "" }), lines[1].Split(',').Skip(1));
            }
            finally
            {
                cytometer.OutputDelayToFile = false;
                File.Delete(file);
                Instrument.SendWaited(ECommand.Cmd_SetDelay, 0, ad0);
            }
        }

        [Fact]
        public void CommandTypesAreRenamedFromAnXmlFile()
        {
            Instrument.Cytometer.ToString();
            var power = CTG_Command_Factory.CommandTypeManage.GetCommandType(ECommand.Cmd_Cytometer_PowerStatus);
            var sampler = CTG_Command_Factory.CommandTypeManage.GetCommandType(ECommand.Cmd_SamplerType_Get);
            string[] saved = { power.CmdName, power.CmdNote, sampler.CmdName, sampler.CmdNote };
            string xml = Path.Combine(Path.GetTempPath(), "SettingsRomCommand" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(xml, "<Commands><Command><ID>Cmd_Cytometer_PowerStatus</ID><Name>Power?</Name><Note>Is it on</Note></Command>"
                + "<Command><ID>Cmd_BtnPower</ID><Name>Button</Name><Note>no type</Note></Command></Commands>");
            try
            {
                ICytometerCommandConfigManage manage = CTG_Command_Factory.CreateCytometerCommandConfigManage();
                // Only the entry whose ID has a command type changes anything; Cmd_BtnPower has
                // none and sampler-type is not listed, so its name and note stay as saved.
                manage.ReadCytomererCommandType(xml);
                Assert.Equal(new[] { "Power?", "Is it on", saved[2], saved[3] }, new[] { power.CmdName, power.CmdNote, sampler.CmdName, sampler.CmdNote });
                // The command's detail text starts with the new name, so the rename applies to
                // commands created afterwards.
                Assert.StartsWith("Power?", CTG_Command_Factory.CreateCommand(ECommand.Cmd_Cytometer_PowerStatus).GetCmdDetail());
                // An unreadable file changes nothing.
                manage.ReadCytomererCommandType(xml + ".missing");
                Assert.Equal("Power?", power.CmdName);
            }
            finally
            {
                // Only the power-status type was renamed, so only its name and note are put back.
                power.CmdName = saved[0];
                power.CmdNote = saved[1];
                File.Delete(xml);
            }
        }
    }
}

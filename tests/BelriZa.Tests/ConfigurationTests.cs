/*
 * Runs the program's configuration code against its real Config folder. It covers device files and
 * their backup and CRC, serialization versions, control-board lookups, deployment paths, parameter
 * and detector-configuration files, recommended and default gains, the info adaptor and the
 * hardware restriction. The constructor snapshots every static setting the tests touch and copies
 * the Config folder into a per-instance temp folder. Dispose writes those statics back and
 * replaces Config with the copy. xUnit builds a new instance for each test, so each test starts
 * from the shipped files and settings, whatever the previous test saved, deleted or reassigned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelriZa.HardWare;
using CMN_Checker;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CTG_Signal_RDC;
using Xunit;
using static CTG_Cytometer_RDC.EnumLaser_ID;
using static CTG_Cytometer_RDC.EnumWDM_ID;
using static CTG_Signal_RDC.EnumChannelDefine;
using Adaptor = BelriZa.CTG_CytometerInfo_Adaptor;
using Cfg = BelriZa.CTG_CytometerConfigDeployment;
using Device = BelriZa.HardWare.CTG_CytometerDeviceConfiguration;
using Parameters = BelriZa.CTG_CytometerParameterConfiguration;
using Relations = BelriZa.CTG_WDMChannelRelationManage;

namespace BelriZa.Tests
{
    /// <summary>Each test copies the program's Config folder away; Dispose puts it and the statics back.</summary>
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// Shared CRC helper that the tests use to check .cfg/.crc pairs written by the code under
        /// test.
        /// </summary>
        private static readonly IFileChecker Checker = CheckerFactory.CreateFileChecker();
        /// <summary>
        /// The live Config folder beside the test binaries; Dispose deletes it and copies the
        /// backup back.
        /// </summary>
        private readonly string m_config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
        /// <summary>
        /// A fresh folder per test instance; the "N" format gives 32 hex digits with no hyphens, so
        /// instances never collide. It holds the Backup copy and, in the deployment test, a
        /// redirected Config tree.
        /// </summary>
        private readonly string m_temp = Path.Combine(Path.GetTempPath(), "ConfigurationTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the statics before
        /// any test changes them.
        /// </summary>
        private readonly string m_folder = Cfg.ConfigFilesFolder;
        private readonly Action<Exception> m_failed = Cfg.PrepareFolderFailed;
        private readonly bool m_needDefaults = Device.NeedCreateDefaultConfiguration;
        private readonly bool m_factory = Parameters.UseFactoryConfigAsDefault;
        /// <summary>
        /// The restriction's device configuration is captured here because the restriction test
        /// replaces it with its own device.
        /// </summary>
        private readonly Device m_restricted = BelriZa_Factory.CreateCytometerRestriction().CytometerDeviceConfiguration;
        private readonly Adaptor m_adaptor;
        private readonly GetRecommendationGainByHID m_byHid;
        private readonly CTG_DefaultGainManager.GetRecommendationGainByChannelNameDelegate m_byName;
        private readonly List<EnumWDM_ID> m_order;
        private readonly List<CTG_ChannelNameGainInfo> m_gains;

        public ConfigurationTests()
        {
            // Reads the shared Instrument.Cytometer for its side effect alone, and does so before
            // Current_CytometerInfo_Adaptor is read below.
            Instrument.Cytometer.ToString();
            m_adaptor = Adaptor.Current_CytometerInfo_Adaptor;
            // Copies Config before the test runs, so Dispose can undo files the test writes, moves
            // or deletes.
            CopyFolder(m_config, Path.Combine(m_temp, "Backup"));
            m_byHid = Relations.GetRecommendationGain;
            m_byName = CTG_DefaultGainManager.GetRecommendationGainByChannelName;
            m_order = CTG_ControlBoard.ListWDM_ID_OrderByPriority;
            // Copies each entry into a new object, so in-place edits to the live list's entries
            // cannot change the snapshot.
            m_gains = DefaultGains().Select(g => new CTG_ChannelNameGainInfo { ChannelName = g.ChannelName, Gain = g.Gain }).ToList();
        }

        /// <summary>
        /// Undoes the test's changes. The deployment statics come first so that paths are rebuilt
        /// from the original folder before anything else is restored.
        /// </summary>
        public void Dispose()
        {
            Cfg.PrepareFolderFailed = m_failed;
            // Turns off the temporary device file in case the deployment test failed before
            // switching it back.
            Cfg.UseTempCytometerConfigFile = false;
            Cfg.ConfigFilesFolder = m_folder;
            // Recomputes the derived file paths from the folder just restored; without this they
            // would still point into the temp tree.
            Cfg.InitDeploymentPaths();
            // Undoes the restriction test. The restriction is re-enabled and constructed with null
            // before its original device configuration is put back.
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            restriction.Enabled = true;
            restriction.Construct(null);
            restriction.CytometerDeviceConfiguration = m_restricted;
            Device.NeedCreateDefaultConfiguration = m_needDefaults;
            Parameters.UseFactoryConfigAsDefault = m_factory;
            Relations.GetRecommendationGain = m_byHid;
            CTG_DefaultGainManager.GetRecommendationGainByChannelName = m_byName;
            CTG_ControlBoard.ListWDM_ID_OrderByPriority = m_order;
            // Refills the same list object reached by reflection rather than replacing it, because
            // the gain manager keeps its own reference to that object.
            DefaultGains().Clear();
            DefaultGains().AddRange(m_gains);
            // Deletes the whole folder instead of overwriting it, so folders and files a test
            // added, such as CfgA, CfgGen or a .old file, do not survive into the next test.
            Directory.Delete(m_config, true);
            CopyFolder(Path.Combine(m_temp, "Backup"), m_config);
            // Removes the backup and any redirected Config tree under the temp folder.
            Directory.Delete(m_temp, true);
        }

        /// <summary>
        /// Recursive copy that overwrites existing files. The target directory is created even when
        /// the source is empty, and a missing source throws from Directory.GetFiles.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>
        /// Returns the gain manager's live list of saved default gains through its private static
        /// field, not a copy. Changes made through the result act on the manager itself.
        /// </summary>
        private static List<CTG_ChannelNameGainInfo> DefaultGains() =>
            ((CTG_AcqSettingConfigurationInfo)typeof(CTG_DefaultGainManager)
                .GetField("m_AcqSettingConfigurationInfo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ListChannelNameGain;

        // The parameter configuration file has the WDM mapping file's prefix.
        private static string ParameterFile(string ext) =>
            Cfg.ConfigFilesFolder + Path.ChangeExtension(Cfg.WDMConfigFileName.Replace("WDMMapping", "CytometerConfig"), ext);

        /// <summary>
        /// A new Device for each call, so every load reads whatever is on disk at that moment.
        /// </summary>
        private static Device LoadDevice()
        {
            var device = new Device();
            device.LoadConfigFile();
            return device;
        }

        /// <summary>
        /// FSC/SSC-style entries carry a ChannelName, while fluorescence entries leave it empty and
        /// are named by FluorescenceName.
        /// </summary>
        private static string Name(CTG_WDMChannelReleation r) => r.ChannelName == "" ? r.FluorescenceName : r.ChannelName;

        /// <summary>SSC (HID 2) and FITC (HID 3) on WDM 1, APC (HID 8) on WDM 2.</summary>
        private static Relations MakeRelations(string name, CTG_ControlBoard board)
        {
            // ConstructDefaultDatas must run first: it builds each WDM's list of entries from the
            // board, and Set indexes into that list.
            var relations = new Relations { WDMChannelRelationName = name };
            relations.ConstructDefaultDatas(board);
            Set(relations, EnumWDM_ID_1, 0, "SSC", "488/8");
            Set(relations, EnumWDM_ID_1, 1, "FITC", "525/40");
            Set(relations, EnumWDM_ID_2, 0, "APC", "660/10");
            return relations;
        }

        /// <summary>
        /// The seq argument is a position in the WDM's list of entries, not a channel or HID
        /// number. An index past the end of the list throws.
        /// </summary>
        private static void Set(Relations relations, EnumWDM_ID wdm, int seq, string fluorescence, string filter)
        {
            CTG_WDMChannelReleation relation = relations.GetWDMChannelReleationsByWDMID(wdm)[seq];
            relation.FluorescenceName = fluorescence;
            relation.Filter = filter;
        }

        [Fact]
        public void DeviceConfigurationSavesAndFallsBackToBackupThenDefaults()
        {
            // The counts and mappings asserted here come from the shipped Config files, which the
            // constructor has just backed up.
            Device device = LoadDevice();
            Assert.True(device.IsLoadSuccessed);
            Assert.Equal(2, device.CollectBoardManage.ListData.Count);
            Assert.Equal(5, device.UniversalLoader.SettingList.Count);
            Assert.Equal(EnumLaser_ID_3, device.WDMIDToLaserID(EnumWDM_ID_3));
            Assert.Equal(NullLaser, device.WDMIDToLaserID(NullWDM));
            Assert.Equal(EnumWDM_ID_2, device.LaserIDToWDMID(EnumLaser_ID_2));
            // With WDM 4 out of use, laser 4 no longer maps to any WDM.
            device.GetWDMIDMapToWDM()[EnumWDM_ID_4].Use = false;
            Assert.Equal(NullWDM, device.LaserIDToWDMID(EnumLaser_ID_4));

            // Marks the saved file with ADID 42 so the restore from .bak below can be told apart
            // from defaults.
            device.ControlBoard.FindChannelByID(7).ADID = 42;
            Assert.True(device.SaveConfigFile(), device.GetLastError);
            Assert.True(Checker.ConfigFileIsValid(Cfg.CytometerConfigFilePath, Cfg.CytometerConfigFilePathcrc));
            // A successful save writes the .bak byte for byte equal to the .cfg.
            Assert.Equal(File.ReadAllBytes(Cfg.CytometerConfigFilePath), File.ReadAllBytes(Cfg.CytometerConfigFilePathBackup));

            // A damaged .cfg: the .bak is read and copied back, with a new CRC.
            File.WriteAllBytes(Cfg.CytometerConfigFilePath, new byte[] { 1, 2, 3 });
            // The three bytes in .cfg do not parse, so this load succeeds only through the backup;
            // the CRC check afterwards shows the .cfg was rewritten.
            Device restored = LoadDevice();
            Assert.True(restored.IsLoadSuccessed);
            Assert.Equal(42, restored.ControlBoard.FindChannelByID(7).ADID);
            Assert.True(Checker.ConfigFileIsValid(Cfg.CytometerConfigFilePath, Cfg.CytometerConfigFilePathcrc));

            // Both unreadable: defaults are built and saved only when NeedCreateDefaultConfiguration.
            File.WriteAllText(Cfg.CytometerConfigFilePath, "x");
            File.WriteAllText(Cfg.CytometerConfigFilePathBackup, "x");
            // With the flag off, the failed load leaves the board without lasers and leaves the
            // damaged .cfg as it was.
            Device.NeedCreateDefaultConfiguration = false;
            Device none = LoadDevice();
            Assert.False(none.IsLoadSuccessed);
            Assert.Empty(none.ControlBoard.GetListLasers(false));
            Assert.Equal("x", File.ReadAllText(Cfg.CytometerConfigFilePath));
            Device.NeedCreateDefaultConfiguration = true;
            // With the flag on, the load still reports failure but builds 6 lasers and saves them.
            // The next load therefore reads an equal configuration.
            Device defaults = LoadDevice();
            Assert.False(defaults.IsLoadSuccessed);
            Assert.Equal(6, defaults.ControlBoard.GetListLasers(false).Count);
            Assert.True(LoadDevice().IsEqual(defaults));
            // Changing only the digital gain makes IsEqual false, which shows the comparison
            // covers APD gain settings.
            defaults.ControlBoard.APDGainManage.DigitalGain++;
            Assert.False(LoadDevice().IsEqual(defaults));
        }

        [Fact]
        public void DeviceConfigurationWritesVersion3AndReadsVersions1To3()
        {
            // OriginalPosition_X = 9 marks the universal loader, which only the version 3 stream
            // carries.
            Device device = LoadDevice();
            device.UniversalLoader.CarouselSetting.OriginalPosition_X = 9;
            var formatter = new BinaryFormatter();
            // The stream layout is a version int, then for version 2 a version object, then the
            // collect boards and the control board. Version 3 is written by Device.Serialize
            // itself, and version 4 is unknown.
            foreach (int version in new[] { 1, 2, 3, 4 })
            {
                var stream = new MemoryStream();
                if (version == 3)
                {
                    Assert.True(device.Serialize(formatter, stream));
                }
                else
                {
                    formatter.Serialize(stream, version);
                    if (version == 2)
                        formatter.Serialize(stream, new CTG_CytometerDeviceConfigurationVersion { VersionData = 7 });
                    device.CollectBoardManage.Serialize(formatter, stream);
                    device.ControlBoard.Serialize(formatter, stream);
                }
                stream.Position = 0;
                var read = new Device();
                if (version == 4)
                {
                    Assert.Throws<SerializationException>(() => read.Deserialize(formatter, stream));
                    // Version 4 is the last value in the array, so break only skips the equality
                    // checks, which would not apply.
                    break;
                }
                Assert.True(read.Deserialize(formatter, stream));
                Assert.True(read.IsEqual(device));
                // VersionData is 7 only when read from the version 2 stream and 0 otherwise. The
                // loader setting is 9 only from version 3; versions 1 and 2 leave it at 0.
                Assert.Equal(version == 2 ? 7u : 0u, read.Version.VersionData);
                Assert.Equal(version == 3 ? 9 : 0, read.UniversalLoader.CarouselSetting.OriginalPosition_X);
                stream.Position = 0;
                // Rereading from the start shows that the first object in every stream, including
                // Serialize's own output, is the version int.
                Assert.Equal(version, (int)formatter.Deserialize(stream));
            }
        }

        [Fact]
        public void ControlBoardLooksUpLasersWdmsChannelsGainsAndVoltages()
        {
            CTG_ControlBoard board = LoadDevice().ControlBoard;
            Assert.Equal(6, board.GetListLasers().Count);
            // Channels 0 and 1 belong to no WDM.
            Assert.Equal(new[] { 0, 1 }, board.GetChannelListByWDM_ID(NullWDM).Select(c => c.ID));
            Assert.Equal(1, board.GetWDMIDByChannelID(13));
            Assert.Equal(9, board.GetChannelIDByName(board.GetChannelNameByID(9)));
            Assert.Equal(-1, board.GetChannelIDByName("no such channel"));
            Assert.Equal(EnumWDM_ID_2, board.GetWDMIDByName(board.GetWDMNameByID(EnumWDM_ID_2)));
            Assert.Equal(NullWDM, board.GetWDMIDByName("no such WDM"));

            // Voltages: linear without calibration points, interpolated and clamped with them.
            Assert.Equal(0, board.GetVoltage(3, CTG_GainDefine.GainMin - 5));
            Assert.Equal(CTG_GainDefine.DetectorMax - CTG_GainDefine.DetectorMin, board.GetVoltage(3, CTG_GainDefine.GainMax + 5));
            // Calibration points (10→100) and (20→300). Gain 5 clamps to 100; 15 lies midway and
            // gives 200; 20 gives 300; 500 clamps to 300.
            board.GetAPDGainByHID(3).ListGain = new List<int> { 10, 20 };
            board.GetAPDGainByHID(3).ListDetect = new List<int> { 100, 300 };
            Assert.Equal(new[] { 100, 200, 300, 300 }, new[] { 5, 15, 20, 500 }.Select(g => board.GetVoltage(3, g)));

            // A WDM out of use takes its channels and gains out of the setting lists.
            int channels = board.GetListChannelsForSetting().Count;
            int gains = board.GetListAPDGainForSetting().Count;
            Assert.False(board.IsChannelSettingAvailable(1)); // FSC-2 is built unused
            Assert.True(board.IsChannelSettingAvailable(8));
            board.GetListWDMs()[1].Use = false;
            Assert.False(board.IsChannelSettingAvailable(8));
            Assert.Equal(channels - 6, board.GetListChannelsForSetting().Count);
            Assert.Equal(gains - 6, board.GetListAPDGainForSetting().Count);

            // Used WDMs by priority, then the others in list order.
            foreach (CTG_WDM wdm in board.GetListWDMs())
                wdm.Use = false;
            board.GetListWDMs()[1].Use = board.GetListWDMs()[3].Use = true;
            board.GetListWDMs()[1].Priority = 1;
            board.GetListWDMs()[3].Priority = 0;
            Assert.Equal(new[] { 3, 1, 0, 2, 4, 5 }.Select(i => (EnumWDM_ID)i), board.GetWDM_ID_OrderByPriority());

            // No sample speed gives 0; the carrier getter adds a setting for every missing type.
            board.SampleSpeed = null;
            Assert.Equal(0, board.GetSpeedValue(30));
            // Reading the property fills in missing carrier types, and each entry is the same
            // object that FindSampleCarrierSamplerSetting returns for its type.
            List<CTG_SampleCarrierSetting> carriers = board.ListSampleCarrierSamplerSetting;
            Assert.NotEmpty(carriers);
            Assert.All(carriers, c => Assert.Same(c, board.FindSampleCarrierSamplerSetting(c.SampleCarrierType)));
        }

        [Fact]
        public void DeploymentPreparesFoldersAndSwitchesToTheTemporaryDeviceFile()
        {
            string folder = Cfg.ConfigFilesFolder;
            // The default folder is the base directory with any trailing separators trimmed, plus
            // "\Config\".
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "\\Config\\", folder);
            Assert.Equal(folder + "WDM Mapping\\A\\RecommendGain.rg", Cfg.GetQCGainCfgFilePath("A"));
            // The name match ignores case, and "Default" alone is not the ultimate configuration
            // name.
            Assert.True(Cfg.IsUltimateWDMConfigName("default-CONFIGURATION"));
            Assert.False(Cfg.IsUltimateWDMConfigName("Default"));

            // Redirects the deployment into the temp folder. InitDeploymentPaths must run before
            // PrepareFolders, or the folders would be made from the old paths.
            Cfg.ConfigFilesFolder = m_temp + "\\Config\\";
            Cfg.InitDeploymentPaths();
            Cfg.PrepareFolders();
            Assert.True(Directory.Exists(Path.Combine(m_temp, "Config", "WDM Mapping")));

            // The temporary device file: made with defaults when missing, deleted afterwards.
            Cfg.UseTempCytometerConfigFile = true;
            Assert.Equal(Cfg.ConfigFilesFolder + "CTG_CytometerConfig_tmp.cfg", Cfg.CytometerConfigFilePath);
            // The first load finds no temporary file and reports failure; the second load reads
            // the file the first one left behind.
            Assert.False(LoadDevice().IsLoadSuccessed);
            Assert.True(LoadDevice().IsLoadSuccessed);
            // Deleting the temporary file removes its .cfg, .bak and .crc together.
            Assert.True(Cfg.DeleteTempCytometerConfigFile());
            Assert.False(File.Exists(Cfg.CytometerConfigFilePath) || File.Exists(Cfg.CytometerConfigFilePathBackup) || File.Exists(Cfg.CytometerConfigFilePathcrc));
            Cfg.UseTempCytometerConfigFile = false;
            Assert.Equal(Cfg.ConfigFilesFolder + "CTG_CytometerConfig.cfg", Cfg.CytometerConfigFilePath);

            // A folder that cannot be made goes to PrepareFolderFailed, which nothing sets.
            File.WriteAllText(Path.Combine(m_temp, "file"), "");
            Cfg.ConfigFilesFolder = Path.Combine(m_temp, "file", "Config") + "/";
            Cfg.PrepareFolderFailed = null;
            // With no handler, the failure surfaces as a NullReferenceException. With a handler,
            // the IOException is passed to it and PrepareFolders returns normally.
            Assert.Throws<NullReferenceException>(() => Cfg.PrepareFolders());
            Exception seen = null;
            Cfg.PrepareFolderFailed = ex => seen = ex;
            Cfg.PrepareFolders();
            Assert.IsAssignableFrom<IOException>(seen);
        }

        [Fact]
        public void ParameterConfigurationSavesLoadsAndListsFileErrors()
        {
            var parameters = new Parameters();
            // The shipped parameter file loads, and its default detector configuration name
            // matches the one held by the current adaptor.
            parameters.LoadConfigData();
            Assert.True(parameters.IsLoadSuccessed);
            Assert.Equal(m_adaptor.SoftWareSetup.DefaultWDMChannelRelationName, parameters.DefaultWDMChannelRelationName);
            parameters.FluorescenceManage.ListData.Add(new CTG_Fluorescence { Name = "FITC", WaveLength = 525 });
            parameters.FilterManage.ListData.Add(new CTG_Filter { WaveLength = 525, PassValue = 40 });
            // With the flag on, the default name reads as "Default-Configuration" whatever was
            // loaded, and the save below happens while the flag is on.
            Parameters.UseFactoryConfigAsDefault = true;
            Assert.Equal("Default-Configuration", parameters.DefaultWDMChannelRelationName);
            Assert.True(parameters.SaveConfigData(), parameters.GetLastError);
            Parameters.UseFactoryConfigAsDefault = false;

            var loaded = new Parameters();
            loaded.LoadDefaultConfig();
            Assert.True(loaded.IsLoadSuccessed);
            // The fluorescence and filter added above survive the save, and LoadDefaultConfig
            // loads the detector configuration of the default name.
            Assert.True(loaded.IsEqual(parameters));
            Assert.Equal(parameters.DefaultWDMChannelRelationName, loaded.DefaultWDMChannelRelationManage.WDMChannelRelationName);

            // Moving the .cfg away yields exactly one recorded error, FileNotExist.
            File.Move(ParameterFile(".cfg"), ParameterFile(".old"));
            loaded = new Parameters();
            loaded.LoadAllConfig();
            Assert.False(loaded.IsLoadSuccessed);
            Assert.Equal(FileError.FileNotExist, loaded.ListFileError.Single().FileError);

            // When both .cfg and .bak are unreadable, one FileDataError is recorded.
            File.WriteAllText(ParameterFile(".cfg"), "x");
            File.WriteAllText(ParameterFile(".bak"), "x");
            loaded = new Parameters();
            loaded.LoadConfigData();
            Assert.False(loaded.IsLoadSuccessed);
            Assert.Equal(FileError.FileDataError, loaded.ListFileError.Single().FileError);

            // The stream holds only the int 2, and a CRC is made over it, so the file passes its
            // check but carries an unreadable version. The load throws SerializationException
            // after recording FileVersionError.
            using (FileStream stream = File.Create(ParameterFile(".cfg")))
                new BinaryFormatter().Serialize(stream, 2);
            Assert.True(Checker.SaveCRCFile(ParameterFile(".cfg"), ParameterFile(".crc")));
            loaded = new Parameters();
            Assert.Throws<SerializationException>(() => loaded.LoadConfigData());
            Assert.Equal(FileError.FileVersionError, loaded.ListFileError.Single().FileError);

            // The adaptor takes that as a failed load: no info, voltage -1, nothing to update.
            var failed = new Adaptor();
            Assert.Null(failed.GenerateCytometerInfo());
            Assert.Equal(-1, failed.GetVoltage(0, 10));
            Assert.False(failed.IsNeedUpdateCytometerInfoHardwareConfig(new CytometerInfo()));
        }

        [Fact]
        public void DetectorConfigurationsAreSavedOneFolderEachAndUnlistedFoldersRemoved()
        {
            // The current name is taken from the shared adaptor, whose folder holds the
            // RecommendGain file written below.
            string mapping = Cfg.WDMConfigFolderPath;
            string current = m_adaptor.SoftWareSetup.DefaultWDMChannelRelationName;
            var parameters = new Parameters();
            parameters.LoadAllConfig();
            int count = parameters.ListAllWDMChannelRelationManage.Count;
            Assert.NotNull(parameters.FindWDMChannelRelationManage(current));
            Assert.Null(parameters.FindWDMChannelRelationManage("CfgNone"));

            parameters.ListAllWDMChannelRelationManage.Add(MakeRelations("CfgA", LoadDevice().ControlBoard));
            // CfgOld exists on disk but is not in the list, so SaveAllWDMMappingData deletes its
            // folder.
            Directory.CreateDirectory(mapping + "CfgOld");
            File.WriteAllText(mapping + "CfgOld\\" + Cfg.WDMConfigFileName, "x");
            // The RecommendGain file in a listed folder survives the save.
            File.WriteAllText(Cfg.GetQCGainCfgFilePath(current), "kept");
            Assert.True(parameters.SaveAllWDMMappingData(), parameters.GetLastError);
            Assert.False(Directory.Exists(mapping + "CfgOld"));
            Assert.True(Checker.ConfigFileIsValid(mapping + "CfgA\\" + Cfg.WDMConfigFileName, mapping + "CfgA\\" + Cfg.WDMConfigFileNamecrc));
            Assert.Equal("kept", File.ReadAllText(Cfg.GetQCGainCfgFilePath(current)));

            // A damaged folder is listed by name; the others load.
            Directory.CreateDirectory(mapping + "CfgBad");
            File.WriteAllText(mapping + "CfgBad\\" + Cfg.WDMConfigFileName, "x");
            var damaged = new List<string>();
            parameters = new Parameters();
            parameters.LoadAllConfig(damaged);
            Assert.Equal(new[] { "CfgBad" }, damaged);
            Assert.Equal(FileError.FileDataError, parameters.ListFileError.Single().FileError);
            Assert.Equal(count + 1, parameters.ListAllWDMChannelRelationManage.Count);
            // The load without a list gives the same count.
            parameters.LoadAllConfig();
            Assert.Equal(count + 1, parameters.ListAllWDMChannelRelationManage.Count);
            // CfgA holds four set entries: FSC plus the SSC, FITC and APC that MakeRelations sets.
            Assert.Equal(4, parameters.LoadWDMChannelRelationManage("CfgA").ListData_Setted.Count);

            parameters = new Parameters { DefaultWDMChannelRelationName = "CfgA" };
            EnumWDM_ID wdm = EnumWDM_ID_6;
            string filter = "";
            // The channel name matches case-insensitively. On success the WDM and filter come from
            // CfgA's APC entry; on failure the WDM is reset to NullWDM.
            Assert.True(parameters.GetWDMIDAndFilterByChannelName("apc", ref wdm, ref filter));
            Assert.Equal(EnumWDM_ID_2, wdm);
            Assert.Equal("660/10", filter);
            Assert.False(parameters.GetWDMIDAndFilterByChannelName("PE", ref wdm, ref filter));
            Assert.Equal(NullWDM, wdm);
        }

        [Fact]
        public void RelationRulesSortValidateAndFindChannels()
        {
            Relations relations = MakeRelations("CfgRules", LoadDevice().ControlBoard);
            // PE with filter 500/10 on WDM 1 sorts ahead of FITC at 525/40.
            Set(relations, EnumWDM_ID_1, 2, "PE", "500/10");
            // FSC first, then the SSCs, then each WDM's fluorescence channels sorted by filter.
            List<CTG_WDMChannelReleation> set = relations.ListData_Setted;
            Assert.Equal(new[] { "FSC", "SSC", "PE", "FITC", "APC" }, set.Select(Name));
            // ChannelIDs are renumbered 0 to 4 in the sorted order.
            Assert.Equal(Enumerable.Range(0, 5), set.Select(r => r.ChannelID));
            Assert.Equal(new List<EnumWDM_ID> { EnumWDM_ID_1, EnumWDM_ID_2 }, relations.GetRequiredWDMs());
            Assert.Equal(3, relations.FindWDMChannelReleationByChannelName("fitc").HID);
            Assert.Null(relations.FindWDMChannelReleationByChannelName("PE-Cy7"));
            Assert.True(relations.IsValid());
            Assert.True(relations.CheckSSC());

            // A blank filter on the SSC entry makes both IsValid and CheckSSC fail.
            Set(relations, EnumWDM_ID_1, 0, "SSC", "");
            Assert.False(relations.IsValid());
            Assert.False(relations.CheckSSC());

            var blank = new Relations();
            // Without a board, 36 entries are built and none is set, so no WDM is required.
            blank.ConstructDefaultDatas();
            Assert.Equal(36, blank.ListWDMChannelReleation.Count);
            Assert.Empty(blank.GetRequiredWDMs());
        }

        [Fact]
        public void RecommendedAndDefaultGainsAreSavedAndLookedUp()
        {
            var adaptor = new Adaptor();
            Parameters parameters = adaptor.SoftWareSetup;
            string file = Cfg.GetQCGainCfgFilePath(parameters.DefaultWDMChannelRelationName);
            // Deleting the RecommendGain file makes GetRecommendedGain fail until it is saved
            // again.
            File.Delete(file);
            int gain = -1;
            Assert.False(parameters.GetRecommendedGain("FSC", ref gain));
            // FindAPDGain matches case-insensitively and returns the board's own object for HID 0,
            // so writing RecommendationGain on it changes what the getters return.
            CTG_APDGain fsc = adaptor.FindAPDGain("fsc");
            Assert.Same(adaptor.HardWareSetup.ControlBoard.GetAPDGainByHID(0), fsc);
            fsc.RecommendationGain = 12;
            Assert.Equal(12, adaptor.GetRecommendationGainByName("FSC"));
            adaptor.SetRecommendationGain("FSC", 13);
            Assert.Equal(13, adaptor.GetRecommendationGainByHID(0));
            // An unknown channel name gets recommendation 1.
            Assert.Equal(1, adaptor.GetRecommendationGainByName("no such channel"));

            // The unknown name is paired with 5, but afterwards it cannot be read back from the
            // saved file.
            parameters.SaveRecommendedGainInfos(new List<string> { "FSC", "no such channel" }, new List<int> { 77, 5 });
            Assert.True(File.Exists(file));
            // A new adaptor reads the saved file, so the 77 comes from disk.
            Assert.True(new Adaptor().SoftWareSetup.GetRecommendedGain("fsc", ref gain));
            Assert.Equal(77, gain);
            Assert.False(parameters.GetRecommendedGain("no such channel", ref gain));
            // A different configuration name points to another RecommendGain path, which does not
            // exist.
            Assert.False(new Parameters { CytometerInfo_Adaptor = adaptor, DefaultWDMChannelRelationName = "CfgNone" }.GetRecommendedGain("FSC", ref gain));
            // Saving also set the in-memory recommendation for FSC to 77.
            Assert.Equal(77, adaptor.GetRecommendationGainByName("FSC"));

            // Default gains: saved ones first, else the recommendation; Clear forgets them.
            CTG_DefaultGainManager.Clear();
            // After Clear, FSC has no saved default and falls back to its recommendation, 77.
            Assert.Equal(77, adaptor.FindDefaultGainByChannelName("FSC"));
            adaptor.SaveDefaultGain(new List<string> { "FSC", "CfgGain" }, new List<int> { 55, 66 });
            // "cfggain" replaces "CfgGain" regardless of case, so the list keeps two entries: FSC
            // 55 and the gain 67.
            adaptor.SaveDefaultGain(new List<string> { "cfggain" }, new List<int> { 67 });
            Assert.True(File.Exists(Cfg.DefaultGainConfigFilePath));
            Assert.Equal(55, adaptor.FindDefaultGainByChannelName("fsc"));
            Assert.Equal(67, CTG_DefaultGainManager.FindGainByChannelName("CFGGAIN"));
            Assert.Equal(2, DefaultGains().Count);
            CTG_DefaultGainManager.Clear();
            // Clear empties the list. FSC falls back to its recommendation 77, and CfgGain, which
            // has no APD gain, gets 1.
            Assert.Equal(77, CTG_DefaultGainManager.FindGainByChannelName("FSC"));
            Assert.Equal(1, CTG_DefaultGainManager.FindGainByChannelName("CfgGain"));
        }

        [Fact]
        public void AdaptorGeneratesCytometerInfoAndFollowsTheHardware()
        {
            var parameters = new Parameters();
            parameters.LoadAllConfig();
            parameters.ListAllWDMChannelRelationManage.Add(MakeRelations("CfgGen", LoadDevice().ControlBoard));
            Assert.True(parameters.SaveAllWDMMappingData());

            // CfgGen is saved first, so the adaptor made here can find it by name.
            var adaptor = new Adaptor(true);
            Assert.NotNull(adaptor.GenerateCytometerInfo());
            Assert.Null(adaptor.GenerateCytometerInfo("CfgNone"));
            CytometerInfo info = adaptor.GenerateCytometerInfo("CfgGen");
            // FSC and SSC carry no fluorescence. The channel IDs run 1 to 4 in the sorted order of
            // the configuration.
            Assert.Equal(new[] { "FSC 1 False", "SSC 2 False", "FITC 3 True", "APC 4 True" },
                info.ListChannels.Select(c => c.Channel.ChannelName + " " + (int)c.Channel.ChannelID + " " + c.UseFluorescence));
            Assert.Equal(10, info.ListSignal.Count);
            Assert.Equal("FSC", info.CytometerTriggerLogic.PrimaryChannelName);

            CTG_WDMChannel fitc = adaptor.HardWareSetup.ControlBoard.FindChannelByID(3);
            // Info is generated from the board's AD IDs. Changing AD and DA IDs on the board makes
            // an update necessary, and the update copies the new values into the info.
            Assert.Equal(fitc.ADID, info.ListChannels[2].AD_ID);
            Assert.False(adaptor.IsNeedUpdateCytometerInfoHardwareConfig(info, "CfgGen"));
            fitc.ADID = 11;
            fitc.DAID = 12;
            Assert.True(adaptor.IsNeedUpdateCytometerInfoHardwareConfig(info, "CfgGen"));
            adaptor.UpdateCytometerInfoHardwareConfig(info, "CfgGen");
            Assert.Equal(11, info.ListChannels[2].AD_ID);
            Assert.Equal(12, info.ListChannels[2].DA_ID);
            Assert.Equal(adaptor.HardWareSetup.ControlBoard.GetVoltage(9, 500), adaptor.GetVoltage(9, 500));
            Assert.Equal(0, adaptor.FindAPDGain("FSC").ID);
            // APC has no entry in the default configuration, so FindAPDGain returns an entry with
            // an empty name.
            Assert.Equal("", adaptor.FindAPDGain("APC").Name); // not in the default configuration

            // The check passes on the shipped files and leaves NeedCreateDefaultConfiguration
            // false.
            Assert.True(Adaptor.CheckHardwareConfiguration());
            Assert.False(Device.NeedCreateDefaultConfiguration);
            // With both device files unreadable, the check fails and does not rewrite the .cfg.
            File.WriteAllText(Cfg.CytometerConfigFilePath, "x");
            File.WriteAllText(Cfg.CytometerConfigFilePathBackup, "x");
            Assert.False(Adaptor.CheckHardwareConfiguration());
            Assert.Equal("x", File.ReadAllText(Cfg.CytometerConfigFilePath));
        }

        [Fact]
        public void RestrictionRulesOutLasersChannelsAndWdms()
        {
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            Device device = LoadDevice();
            device.ControlBoard.FindChannelByID(3).ADID = 70; // laser 1, channel 1
            device.ControlBoard.FindChannelByID(8).ADID = 80; // laser 2, channel 0
            restriction.CytometerDeviceConfiguration = device;
            // The 42 bytes make up the restriction data, and only the first byte differs from
            // 0xFF.
            byte[] data = Enumerable.Repeat((byte)0xFF, 42).ToArray();
            data[0] = 0xDE; // laser 1 on without its channel 1; laser 2 off
            restriction.Construct(data);
            Assert.True(restriction.IsConstructed);
            // WDM 1 stays available while WDM 2 and its laser are ruled out. Channel 3 of WDM 1 is
            // refused, and NullWDM channels are not restricted.
            Assert.True(restriction.CheckWDMAvailable(EnumWDM_ID_1));
            Assert.False(restriction.CheckWDMAvailable(EnumWDM_ID_2));
            Assert.False(restriction.CheckChannelAvailable(EnumLaser_ID_2, 1));
            Assert.True(restriction.CheckChannelAvailable(EnumWDM_ID_1, 2));
            Assert.False(restriction.CheckChannelAvailable(EnumWDM_ID_1, 3));
            Assert.True(restriction.CheckChannelAvailable(NullWDM, 1));
            // One laser fewer than the 6 of the unrestricted device.
            Assert.Equal(5, device.ControlBoard.GetListLasers().Count);

            // SSC on the ruled-out channel; fluorescence unused, then used, on laser 2; no hardware.
            var info = new CytometerInfo();
            // Four channels: SSC on the ruled-out AD 70; fluorescence on laser 2's AD 80, first
            // unused and then used; and FSC on an AD no channel has.
            foreach (var (ad, id, used) in new[] { (70, Channel_SSC, false), (80, (EnumChannelDefine)3, false), (80, (EnumChannelDefine)4, true), (99, Channel_FSC, false) })
                info.ListChannels.Add(new CytometerChannel { AD_ID = ad, UseFluorescence = used, Channel = new Channel { ChannelID = id } });
            // Only the entries at indexes 0 and 2 are flagged. Unused fluorescence and the unknown
            // AD pass.
            Assert.Equal(new[] { 0, 2 }, restriction.CheckUnavailableChannelOfCytometerInfo(info).Select(c => info.ListChannels.IndexOf(c)));

            // Detector configurations drop the ruled-out channels.
            Relations relations = MakeRelations("CfgRestricted", device.ControlBoard);
            Assert.Equal(new[] { "FSC", "SSC" }, relations.ListData_Setted.Select(Name));
            Assert.Equal(new List<EnumWDM_ID> { EnumWDM_ID_1 }, relations.GetRequiredWDMs());

            // Once disabled, the restriction allows everything, including WDM 2, and flags no
            // channel.
            restriction.Enabled = false;
            Assert.True(restriction.CheckWDMAvailable(EnumWDM_ID_2));
            Assert.Empty(restriction.CheckUnavailableChannelOfCytometerInfo(info));
        }
    }
}

/*
 * Builds, stores and compares acquisition-setting objects. Static helpers write, read and delete
 * one setting object per file with binary serialization. Others build a setting from a cytometer's
 * live channels or from parallel name and gain lists, or merge new gains into an existing setting;
 * all three copy trigger logic, thresholds and width channel from the cytometer in the same way.
 * AnalyzeImportResult then compares two settings channel by channel and returns an
 * AcqSettingConfigurationImportResultInfo saying what would change and what cannot be mapped.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using CTG_Cytometer_RDC;

namespace BelriZa {
    public class CTG_AcqSettingConfigurationInfoUtils {

        /// <summary>
        /// Replaces the file at path. Unlike DeleteInfo and the loader, errors reach the caller, so
        /// AddConfig and UpdateConfig stop when the settings file cannot be written.
        /// </summary>
        public static void SaveInfo(string path, CTG_AcqSettingConfigurationInfo info) {
            try {
                if (File.Exists(path)) {
                    // Clearing a read-only attribute lets FileMode.Create reopen an existing file
                    // for writing.
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                using (FileStream stream = File.Open(path, FileMode.Create)) {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, info);
                    stream.Close();
                }
            } catch (Exception err) {
                throw err;
            }
        }

        /// <summary>
        /// Every error is caught and discarded, so DeleteConfig goes on to remove the catalog entry
        /// even when the file could not be deleted.
        /// </summary>
        public static void DeleteInfo(string path) {
            try {
                if (File.Exists(path)) {
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                File.Delete(path);
            } catch (Exception) {

            }
        }

        /// <summary>
        /// Returns null on any failure, including a missing file, which makes File.Open throw
        /// before anything is deserialized.
        /// </summary>
        public static CTG_AcqSettingConfigurationInfo LoadAcqSettingConfigurationInfo(string path) {
            CTG_AcqSettingConfigurationInfo info = null;
            try {
                if (File.Exists(path)) {
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                using (FileStream stream = File.Open(path, FileMode.Open)) {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CTG_SettingFileBinder();
                    info = (CTG_AcqSettingConfigurationInfo)formatter.Deserialize(stream);
                    stream.Close();
                }
            } catch (Exception) {

            }
            return info;
        }


        /// <summary>
        /// Builds a setting from the cytometer's own channels. The condition keeps every
        /// non-fluorescence channel, and keeps a fluorescence channel only when its UseFluorescence
        /// flag is set.
        /// </summary>
        public static CTG_AcqSettingConfigurationInfo ConstructAcqSettingConfigurationInfo(CytometerInfo cinfo) {
            CTG_AcqSettingConfigurationInfo info = new CTG_AcqSettingConfigurationInfo();
            info.ListChannelNameGain = new List<CTG_ChannelNameGainInfo>();
            CTG_ChannelNameGainInfo nameGainInfo;
            foreach (var item in cinfo.ListChannels) {
                if (!item.IsFluorescence() || (item.IsFluorescence() && item.UseFluorescence)) {
                    nameGainInfo = new CTG_ChannelNameGainInfo();
                    nameGainInfo.ChannelName = item.Channel.ChannelName;
                    nameGainInfo.Gain = item.Gain;
                    info.ListChannelNameGain.Add(nameGainInfo);
                }
            }

            info.TriggerLogic = cinfo.CytometerTriggerLogic;
            // Thresholds come from the channel that the trigger logic names as primary. When no
            // channel has that name, fixed default values are stored instead; the secondary
            // channel below follows the same rule.
            CytometerChannel channel = cinfo.FindChannel(info.TriggerLogic.PrimaryChannelName);
            if (channel != null) {
                info.PrimaryAutoThreshold = channel.DownTriggerThreshold;
                info.PrimaryManuThreshold = channel.DownThresHold;
                info.PrimaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.PrimaryAutoThreshold = 64;
                info.PrimaryManuThreshold = 10000;
                info.PrimaryManuThresholdUseHeight = true;
            }
            channel = cinfo.FindChannel(info.TriggerLogic.SecondChannelName);
            if (channel != null) {
                info.SecondaryAutoThreshold = channel.DownTriggerThreshold;
                info.SecondaryManuThreshold = channel.DownThresHold;
                info.SecondaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.SecondaryAutoThreshold = 64;
                info.SecondaryManuThreshold = 10000;
                info.SecondaryManuThresholdUseHeight = true;
            }
            info.WidthChannelName = cinfo.WidthChannelName;

            return info;
        }


        /// <summary>
        /// Pairs listChannelNames[i] with listGains[i] by index, so listGains needs at least as
        /// many items as listChannelNames. Extra gains are ignored, and duplicate names become
        /// duplicate entries. Trigger, threshold and width fields are filled exactly as in the
        /// other overload.
        /// </summary>
        public static CTG_AcqSettingConfigurationInfo ConstructAcqSettingConfigurationInfo(List<string> listChannelNames, List<int> listGains, CytometerInfo cytometerInfo) {
            CTG_AcqSettingConfigurationInfo info = new CTG_AcqSettingConfigurationInfo();
            info.ListChannelNameGain = new List<CTG_ChannelNameGainInfo>();
            CTG_ChannelNameGainInfo nameGainInfo;
            for (int i = 0; i < listChannelNames.Count; i++) {
                nameGainInfo = new CTG_ChannelNameGainInfo();
                nameGainInfo.ChannelName = listChannelNames[i];
                nameGainInfo.Gain = listGains[i];
                info.ListChannelNameGain.Add(nameGainInfo);
            }

            info.TriggerLogic = cytometerInfo.CytometerTriggerLogic;


            CytometerChannel channel = cytometerInfo.FindChannel(info.TriggerLogic.PrimaryChannelName);
            if (channel != null) {
                info.PrimaryAutoThreshold = channel.DownTriggerThreshold;
                info.PrimaryManuThreshold = channel.DownThresHold;
                info.PrimaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.PrimaryAutoThreshold = 64;
                info.PrimaryManuThreshold = 10000;
                info.PrimaryManuThresholdUseHeight = true;
            }
            channel = cytometerInfo.FindChannel(info.TriggerLogic.SecondChannelName);
            if (channel != null) {
                info.SecondaryAutoThreshold = channel.DownTriggerThreshold;
                info.SecondaryManuThreshold = channel.DownThresHold;
                info.SecondaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.SecondaryAutoThreshold = 64;
                info.SecondaryManuThreshold = 10000;
                info.SecondaryManuThresholdUseHeight = true;
            }
            info.WidthChannelName = cytometerInfo.WidthChannelName;

            return info;
        }


        /// <summary>
        /// Merges rather than rebuilds. A listed channel already in info gets its gain overwritten,
        /// an unlisted one keeps its old gain, and a new name is appended. Example: info holding
        /// A=100 and B=200, merged with A=150 and C=300, ends with A=150, B=200, C=300. Trigger,
        /// threshold and width fields are then overwritten from cytometerInfo.
        /// </summary>
        public static void UpdateAcqSettingConfigurationInfo(CTG_AcqSettingConfigurationInfo info, List<string> listChannelNames, List<int> listGains, CytometerInfo cytometerInfo) {
            CTG_ChannelNameGainInfo nameGainInfo = null;
            for (int i = 0; i < listChannelNames.Count; i++) {
                nameGainInfo = info.FindChannelNameGainInfo(listChannelNames[i]);
                if (nameGainInfo != null) {
                    nameGainInfo.Gain = listGains[i];
                } else {
                    nameGainInfo = new CTG_ChannelNameGainInfo();
                    nameGainInfo.ChannelName = listChannelNames[i];
                    nameGainInfo.Gain = listGains[i];
                    info.ListChannelNameGain.Add(nameGainInfo);
                }
            }

            info.TriggerLogic = cytometerInfo.CytometerTriggerLogic;
                    
            CytometerChannel channel = cytometerInfo.FindChannel(info.TriggerLogic.PrimaryChannelName);
            if (channel != null) {
                info.PrimaryAutoThreshold = channel.DownTriggerThreshold;
                info.PrimaryManuThreshold = channel.DownThresHold;
                info.PrimaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.PrimaryAutoThreshold = 64;
                info.PrimaryManuThreshold = 10000;
                info.PrimaryManuThresholdUseHeight = true;
            }
            channel = cytometerInfo.FindChannel(info.TriggerLogic.SecondChannelName);
            if (channel != null) {
                info.SecondaryAutoThreshold = channel.DownTriggerThreshold;
                info.SecondaryManuThreshold = channel.DownThresHold;
                info.SecondaryManuThresholdUseHeight = channel.UseHeightThreshold;
            } else {
                info.SecondaryAutoThreshold = 64;
                info.SecondaryManuThreshold = 10000;
                info.SecondaryManuThresholdUseHeight = true;
            }
            info.WidthChannelName = cytometerInfo.WidthChannelName;
        }



        /// <summary>
        /// Builds the report with srcInfo as source and dstInfo as target. In step 1, a source
        /// channel present in the target goes to ListChannelNameImport_OK only when its gain
        /// differs, and a channel absent from the target goes to ListChannelNameImport_NO. A
        /// channel with an equal gain appears in neither list. Example: source A=300, B=200, C=50
        /// against target A=250, B=200 lists A as OK, C as NO, and B nowhere.
        /// </summary>
        public static AcqSettingConfigurationImportResultInfo AnalyzeImportResult(CTG_AcqSettingConfigurationInfo srcInfo, CTG_AcqSettingConfigurationInfo dstInfo) {
            AcqSettingConfigurationImportResultInfo info = new AcqSettingConfigurationImportResultInfo();
            //1. Channel Name and Gain
            int iTempGain = 0;
            foreach (var item in srcInfo.ListChannelNameGain) {
                if (dstInfo.GetGainByChannelName(item.ChannelName, ref iTempGain)) {
                    if (iTempGain != item.Gain) {
                        info.ListChannelNameImport_OK.Add(item.ChannelName);
                    }
                } else {
                    info.ListChannelNameImport_NO.Add(item.ChannelName);
                }
            }

            //2. Primary                                         
            info.PrimaryChannelName = srcInfo.TriggerLogic.PrimaryChannelName;
            // The primary starts as Unchanged once the target has the channel, and any later
            // difference turns it into Changed. Names compare ordinally, so a case difference
            // alone counts as a change.
            if (dstInfo.IsChannelExist(info.PrimaryChannelName)) {
                info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Unchanged;
                if (!string.Equals(dstInfo.TriggerLogic.PrimaryChannelName, srcInfo.TriggerLogic.PrimaryChannelName, StringComparison.Ordinal)) {
                    info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                }
                if (dstInfo.TriggerLogic.PrimaryChannelType != srcInfo.TriggerLogic.PrimaryChannelType) {
                    info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                } else {
                    // Threshold values are compared only when both sides use the Height type. For
                    // any other matching type, the manual threshold and use-height flag are not
                    // checked.
                    if (dstInfo.TriggerLogic.PrimaryChannelType == EnumThresholdTypeDefine.Height) {
                        if (dstInfo.PrimaryManuThreshold != srcInfo.PrimaryManuThreshold)
                        {
                            info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                        }
                        if (dstInfo.PrimaryManuThresholdUseHeight != srcInfo.PrimaryManuThresholdUseHeight)
                        {
                            info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                        }
                    }
                }
            }
            else {
                info.PrimaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.NotFound;
            }

            //3. Secondary            
            info.SecondaryChannelName = srcInfo.TriggerLogic.SecondChannelName;
            // None only marks an empty name. The block below replaces it with Unchanged or Changed
            // unless the channel was NotFound, so None does not survive this step.
            info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.None;
            if (!string.IsNullOrEmpty(info.SecondaryChannelName)) {
                if (!dstInfo.IsChannelExist(info.SecondaryChannelName)) {
                    info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.NotFound;
                }
            }
            if (info.SecondaryChannelState != AcqSettingConfigurationImportResultInfo.ChannelState.NotFound) {
                info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Unchanged;
                if (!string.Equals(dstInfo.TriggerLogic.SecondChannelName, srcInfo.TriggerLogic.SecondChannelName, StringComparison.Ordinal)) {
                    info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                }
                // useHeight becomes false only when the names compare equal and the target's name
                // is empty, that is when neither side has a secondary channel. Type and threshold
                // are then skipped and the state stays Unchanged. Example: a source without a
                // secondary against a target with one already gets Changed from the name test.
                bool useHeight = true;
                if (info.SecondaryChannelState == AcqSettingConfigurationImportResultInfo.ChannelState.Unchanged
                    && string.IsNullOrEmpty(dstInfo.TriggerLogic.SecondChannelName)) {
                    useHeight = false;
                }
                if (useHeight) {
                    if (dstInfo.TriggerLogic.SecondChannelTpye != srcInfo.TriggerLogic.SecondChannelTpye) {
                        info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                    } else {
                        if (dstInfo.TriggerLogic.SecondChannelTpye == EnumThresholdTypeDefine.Height) {
                            if (dstInfo.SecondaryManuThreshold != srcInfo.SecondaryManuThreshold)
                            {
                                info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                            }
                            if (dstInfo.SecondaryManuThresholdUseHeight != srcInfo.SecondaryManuThresholdUseHeight)
                            {
                                info.SecondaryChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                            }
                        }
                    }
                }
            }

            //4. 脉宽道
            info.WidthChannelName = srcInfo.WidthChannelName;
            // Unlike the trigger channels, the width channel name compares case-insensitively, so
            // a case difference alone leaves it Unchanged.
            if (dstInfo.IsChannelExist(info.WidthChannelName)) {
                info.WidthChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Unchanged;
                if (!string.Equals(srcInfo.WidthChannelName, dstInfo.WidthChannelName,StringComparison.OrdinalIgnoreCase)) {
                    info.WidthChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.Changed;
                }
            } else {
                info.WidthChannelState = AcqSettingConfigurationImportResultInfo.ChannelState.NotFound;
            }

            //5、TriggerLogic
            if (dstInfo.TriggerLogic.TriggerLogic != srcInfo.TriggerLogic.TriggerLogic) {
                info.IsLogicChanged = true;
            } else {
                info.IsLogicChanged = false;
            }

            return info;
        }



    } // The End Of Class

    /// <summary>
    /// Holds the output of AnalyzeImportResult: channel names split into gain changes and
    /// unmappable channels, a state for each trigger and width channel, and a flag for changed
    /// trigger logic.
    /// </summary>
    public class AcqSettingConfigurationImportResultInfo {

        public List<string> ListChannelNameImport_OK { get; set; }

        public List<string> ListChannelNameImport_NO { get; set; }

        public string PrimaryChannelName { get; set; }
        public ChannelState PrimaryChannelState { get; set; }



        public string SecondaryChannelName { get; set; }
        public ChannelState SecondaryChannelState { get; set; }

        /// <summary>
        /// True unless the primary or secondary state is NotFound. None, Changed and Unchanged all
        /// pass, and width and gain results do not affect it.
        /// </summary>
        public bool IsThresholdOk {
            get {
                return this.PrimaryChannelState != ChannelState.NotFound && this.SecondaryChannelState != ChannelState.NotFound;
            }
        }

        public string WidthChannelName { get; set; }
        public ChannelState WidthChannelState { get; set; }

        public bool IsLogicChanged { get; set; }




        /// <summary>
        /// Lists and names start non-null, so AnalyzeImportResult can add to the lists and callers
        /// can read the names without null checks.
        /// </summary>
        public AcqSettingConfigurationImportResultInfo() {
            this.ListChannelNameImport_OK = new List<string>();
            this.ListChannelNameImport_NO = new List<string>();
            this.PrimaryChannelName = string.Empty;
            this.SecondaryChannelName = string.Empty;
            this.WidthChannelName = string.Empty;
        }


        /// <summary>
        /// None is also the value of any state not yet assigned, since it is the enum's zero.
        /// </summary>
        public enum ChannelState {
            None=0,
            NotFound=1,
            Changed=2,
            Unchanged=3
        }

    } // The End Of Class

} // The End Of Namespace BelriZa

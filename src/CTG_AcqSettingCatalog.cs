/*
 * Keeps a catalog of named acquisition settings: a list of index entries saved as one binary
 * catalog file, where each entry names its own settings file in a shared config folder. The
 * constructor loads the catalog and drops entries whose settings file no longer exists. Adding,
 * updating and deleting each change both the settings file, through
 * CTG_AcqSettingConfigurationInfoUtils, and the catalog file. Names are matched
 * case-insensitively, and a name already in use gets a numeric suffix when a new entry is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using CTG_Cytometer_RDC;

namespace BelriZa {
    public class CTG_AcqSettingCatalog {

        /// <summary>
        /// AddConfig gives each new entry a name not already in the list, because every lookup by
        /// name or ID returns only the first case-insensitive match.
        /// </summary>
        public List<CTG_AcqSettingCatalogIndexor> ListAcqSettingCatalogIndexor { get; set; }

        /// <summary>
        /// Loading here means each instance starts from the catalog on disk, already pruned. A
        /// missing or unreadable catalog gives an empty list.
        /// </summary>
        public CTG_AcqSettingCatalog() {
            this.Load();
        }




        /// <summary>
        /// Uses one unique name for both the display name and the file name, and leaves
        /// DetectorConfiguration and CustomStore at their defaults. The settings file is written
        /// first; if that write throws, the entry stays in memory but the catalog is not rewritten.
        /// </summary>
        public void AddConfig(string configName, CTG_AcqSettingConfigurationInfo info) {
            string strConfigName = this.ConstructNewConfigName(configName);
            CTG_AcqSettingCatalogIndexor indexor = new CTG_AcqSettingCatalogIndexor() {
                AcqSettingID = Guid.NewGuid().ToString(),
                AcqSettingName = strConfigName,
                AcqSettingFileName = strConfigName + CTG_CytometerConfigDeployment.AcqSettingConfigFileExtension,
                AcqSettingCreateDate_DateTime = DateTime.Now,
                AcqSettingTimeStamp = DateTime.Now.Ticks
            };
            this.ListAcqSettingCatalogIndexor.Add(indexor);
           
            CTG_AcqSettingConfigurationInfoUtils.SaveInfo(CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + indexor.AcqSettingFileName, info);
            this.Save();
        }

        /// <summary>
        /// Same steps as the other overload, but records the detector configuration and sets
        /// CustomStore, which makes IsExistOtherSaveConfig return false for this entry.
        /// </summary>
        public void AddConfig(string configName, string detectorConfiguration, CTG_AcqSettingConfigurationInfo info) {
            string strConfigName = this.ConstructNewConfigName(configName);
            CTG_AcqSettingCatalogIndexor indexor = new CTG_AcqSettingCatalogIndexor() {
                AcqSettingID = Guid.NewGuid().ToString(),
                AcqSettingName = strConfigName,
                AcqSettingFileName = strConfigName + CTG_CytometerConfigDeployment.AcqSettingConfigFileExtension,
                AcqSettingCreateDate_DateTime = DateTime.Now,
                DetectorConfiguration = detectorConfiguration,
                AcqSettingTimeStamp = DateTime.Now.Ticks,
                CustomStore = true
            };
            this.ListAcqSettingCatalogIndexor.Add(indexor);

            CTG_AcqSettingConfigurationInfoUtils.SaveInfo(CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + indexor.AcqSettingFileName, info);
            this.Save();
        }
      
        /// <summary>
        /// Removes only the first case-insensitive match and deletes its settings file. The catalog
        /// is rewritten even when nothing matched.
        /// </summary>
        public void DeleteConfig(string configName) {
            for (int i = 0; i < this.ListAcqSettingCatalogIndexor.Count; i++) {
                if (string.Equals(configName, this.ListAcqSettingCatalogIndexor[i].AcqSettingName, StringComparison.OrdinalIgnoreCase)) {
                    CTG_AcqSettingConfigurationInfoUtils.DeleteInfo(CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + this.ListAcqSettingCatalogIndexor[i].AcqSettingFileName);
                    this.ListAcqSettingCatalogIndexor.RemoveAt(i);
                    break;
                }
            }
            this.Save();
        }



        //存储设定
        public void UpdateConfig(string configName, string detectorConfiguration, List<string> listChannelNames, List<int> listGains, CytometerInfo cytometerInfo) {
            // A non-null result means a matching entry exists and its file loaded, so gains are
            // merged into it. Otherwise a new entry is added; it gets a suffixed name such as
            // name_1 when the entry exists but its file could not be read.
            CTG_AcqSettingConfigurationInfo info = this.LoadAcqSettingInfo(configName);
            if (info != null) {
                var item = this.ListAcqSettingCatalogIndexor.FirstOrDefault(a => string.Equals(a.AcqSettingName, configName, StringComparison.OrdinalIgnoreCase));
                if (item != null) {
                    // The catalog is saved with the refreshed entry before the settings file is
                    // rewritten.
                    item.CustomStore = true;
                    item.AcqSettingCreateDate_DateTime = DateTime.Now;
                    item.AcqSettingTimeStamp = DateTime.Now.Ticks;
                    item.DetectorConfiguration = detectorConfiguration;
                    this.Save();
                }
                CTG_AcqSettingConfigurationInfoUtils.UpdateAcqSettingConfigurationInfo(info, listChannelNames, listGains, cytometerInfo);
                CTG_AcqSettingConfigurationInfoUtils.SaveInfo(CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + configName + CTG_CytometerConfigDeployment.AcqSettingConfigFileExtension, info);

            } else {
                info = CTG_AcqSettingConfigurationInfoUtils.ConstructAcqSettingConfigurationInfo(listChannelNames, listGains, cytometerInfo);
                this.AddConfig(configName, detectorConfiguration, info);
            }
        }



        /// <summary>
        /// Returns null when no name matches or when the matching file cannot be read, since the
        /// loader swallows its errors.
        /// </summary>
        public CTG_AcqSettingConfigurationInfo LoadAcqSettingInfo(string name) {
            CTG_AcqSettingConfigurationInfo info = null;
            foreach (var item in this.ListAcqSettingCatalogIndexor) {
                if(string.Equals(name, item.AcqSettingName, StringComparison.OrdinalIgnoreCase)) {
                    info = CTG_AcqSettingConfigurationInfoUtils.LoadAcqSettingConfigurationInfo(CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + item.AcqSettingFileName);
                    break;
                }
            }
            return info;
        }

        public bool IsConfigExist(string name) {
            foreach (var item in this.ListAcqSettingCatalogIndexor) {
                if (string.Equals(item.AcqSettingName, name, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the first entry with this name was not stored as custom; no match also
        /// gives false. Example: an entry from the two-argument AddConfig gives true, and one from
        /// the detector overload gives false.
        /// </summary>
        public bool IsExistOtherSaveConfig(string name) {
            foreach (var item in this.ListAcqSettingCatalogIndexor) {
                if (string.Equals(item.AcqSettingName, name, StringComparison.OrdinalIgnoreCase)) {
                    if (item.CustomStore) {
                        return false;
                    } else {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Tries the bare name, then name_1, name_2 and so on until nothing matches
        /// case-insensitively. Example: with Default and default_1 present, idx 0 and 1 both hit
        /// and idx 2 returns Default_2. The suffix is always added to the original name and never
        /// stacked.
        /// </summary>
        private string ConstructNewConfigName(string name, int idx = 0) {
            string strName = name;
            if (idx > 0) {
                strName = strName + "_" + idx;
            }
            bool exist = false;
            
            foreach(var item in this.ListAcqSettingCatalogIndexor) {
                if (string.Equals(item.AcqSettingName, strName, StringComparison.OrdinalIgnoreCase)) {
                    exist = true;
                    break;
                }
            }
            if (!exist) {
                return strName;
            } else {
                return this.ConstructNewConfigName(name, ++idx);

            }

        }



        /// <summary>
        /// Any failure, including content that is not a list of entries, leaves an empty catalog
        /// instead of throwing from the constructor.
        /// </summary>
        private void Load() {
            try {
                if (File.Exists(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath)) {
                    // Clears a read-only attribute, because FileMode.Open without an access
                    // argument asks for read and write access.
                    File.SetAttributes(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath, FileAttributes.Normal);
                    using (FileStream stream = File.Open(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath, FileMode.Open)) {
                        IFormatter formatter = new BinaryFormatter();
                        this.ListAcqSettingCatalogIndexor = (List<CTG_AcqSettingCatalogIndexor>)formatter.Deserialize(stream);
                        stream.Close();
                    }
                } else {
                    this.ListAcqSettingCatalogIndexor = new List<CTG_AcqSettingCatalogIndexor>();
                }

            } catch (Exception) {
                this.ListAcqSettingCatalogIndexor = new List<CTG_AcqSettingCatalogIndexor>();
            }
            this.CheckCatalogIndexor();
        }

        /// <summary>
        /// Overwrites the whole catalog file. Exceptions are caught and discarded, so callers
        /// cannot tell whether it was written.
        /// </summary>
        private void Save() {
            try {             
                if (File.Exists(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath)) {
                    File.SetAttributes(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath, FileAttributes.Normal);
                }
                using (FileStream stream = File.Open(CTG_CytometerConfigDeployment.AcqSettingCatalogIndexFilePath, FileMode.Create)) {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this.ListAcqSettingCatalogIndexor);
                    stream.Close();
                }

            } catch (Exception) {

            }
        }




        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries still to be visited. Entries with no
        /// settings file are dropped, and entries without an ID get a new GUID and time stamp. Only
        /// an ID repair sets resave, so a removal alone reaches disk at the next Save.
        /// </summary>
        private void CheckCatalogIndexor() {
            bool resave = false;
            string strFilePath;
            for (int i = this.ListAcqSettingCatalogIndexor.Count - 1; i >= 0; i--) {
                strFilePath = CTG_CytometerConfigDeployment.AcqSettingConfigFolderPath + this.ListAcqSettingCatalogIndexor[i].AcqSettingFileName;
                if (!File.Exists(strFilePath)) {
                    this.ListAcqSettingCatalogIndexor.RemoveAt(i);
                } else {
                    if (string.IsNullOrEmpty(this.ListAcqSettingCatalogIndexor[i].AcqSettingID)) {
                        this.ListAcqSettingCatalogIndexor[i].AcqSettingID = Guid.NewGuid().ToString();
                        this.ListAcqSettingCatalogIndexor[i].AcqSettingTimeStamp = DateTime.Now.Ticks;
                        resave = true;
                    }
                }
            }
            if (resave) {
                this.Save();
            }
        }



        /// <summary>
        /// Returns string.Empty when no ID matches. IDs compare case-insensitively, so a GUID
        /// string in either letter case is found.
        /// </summary>
        public string FindAcqSettingNameByID(string ID) {
            foreach (var item in this.ListAcqSettingCatalogIndexor) {
                if (string.Equals(item.AcqSettingID, ID, StringComparison.OrdinalIgnoreCase)) {
                    return item.AcqSettingName;
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Same lookup as FindAcqSettingNameByID, returning the entry itself or null.
        /// </summary>
        public CTG_AcqSettingCatalogIndexor FindAcqSettingCatalogIndexorByID(string ID) {
            foreach (var item in this.ListAcqSettingCatalogIndexor) {
                if (string.Equals(item.AcqSettingID, ID, StringComparison.OrdinalIgnoreCase)) {
                    return item;
                }
            }
            return null;
        }





    } // The End Class
} // The End Of Namespace BelriZa

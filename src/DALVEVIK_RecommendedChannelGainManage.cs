/*
 * Stores recommended detector gains keyed by WDM name and filter, and keeps them in a binary file
 * whose path comes from DetectorConfigurationName. Load and Save carry the whole list through the
 * private Serialize and Deserialize pair, which write a version number and then the list. Callers
 * set DetectorConfigurationName first, Load, change entries with SetGain or read them with
 * GetGain, then Save. Load skips reading when the file's last write time matches the one cached
 * from the previous successful read.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    internal class CTG_RecommendedChannelGainManage
    {
        public String DetectorConfigurationName { get; set; }
        /// <summary>
        /// The only data this class holds; every lookup scans it in order, so the first matching
        /// entry wins.
        /// </summary>
        private List<CTG_RecommendedChannelGainInfo> m_ListRecommendedChannelGainInfo = null;
        /// <summary>
        /// Starts at the default DateTime, so the first Load reads the file unless its write time
        /// equals that default value.
        /// </summary>
        private DateTime m_FileModifyTime = new DateTime();
        public CTG_RecommendedChannelGainManage()
        {
            this.m_ListRecommendedChannelGainInfo = new List<CTG_RecommendedChannelGainInfo>();
            this.DetectorConfigurationName = String.Empty;
        }

        public void Save()
        {
            try
            {
                String filePath = CTG_CytometerConfigDeployment.GetQCGainCfgFilePath(DetectorConfigurationName);
                // The file's attributes are reset to Normal before it is rewritten, so a read-only
                // flag does not block the FileMode.Create open.
                if( File.Exists(filePath) )
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                }

                // FileMode.Create truncates an existing file, so the saved content is only what
                // Serialize writes. Any failure in this block is swallowed, and the caller is not
                // told.
                using (FileStream stream = File.Open(filePath, FileMode.Create))
                {
                    IFormatter formatter = new BinaryFormatter();
                    this.Serialize(formatter, stream);
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Load()
        {
            try
            {
                string filePath = CTG_CytometerConfigDeployment.GetQCGainCfgFilePath(DetectorConfigurationName);
                if (File.Exists(filePath))
                {
                    // Comparing the raw binary forms of the two times makes an unchanged file a
                    // no-op, and the in-memory list, including unsaved SetGain changes, is kept.
                    if (File.GetLastWriteTime(filePath).ToBinary() == this.m_FileModifyTime.ToBinary())
                    {
                        return;
                    }

                    using (FileStream stream = File.Open(filePath, FileMode.Open))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        this.Deserialize(formatter, stream);
                        stream.Close();
                        // The timestamp is recorded only after Deserialize succeeds, so a failed
                        // read is tried again on the next Load.
                        this.m_FileModifyTime = File.GetLastWriteTime(filePath);
                    }
                }
                else
                {
                    // A missing file clears the list, but the cached timestamp is left as it was.
                    this.m_ListRecommendedChannelGainInfo = new List<CTG_RecommendedChannelGainInfo>();
                }
            }
            catch (Exception)
            {
                // Any read error, including an unknown data version thrown by Deserialize, leaves
                // an empty list instead of a partly read one.
                this.m_ListRecommendedChannelGainInfo = new List<CTG_RecommendedChannelGainInfo>();
            }
        }

        public void Delete()
        {
            String filePath = CTG_CytometerConfigDeployment.GetQCGainCfgFilePath(DetectorConfigurationName);
            if ( File.Exists(filePath) )
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive on both Filter and WDMName. gain is written only
        /// on a hit, so on false it keeps the caller's value.
        /// </summary>
        public Boolean GetGain(String wdmName, String filter, ref Int32 gain)
        {
            foreach (CTG_RecommendedChannelGainInfo info in this.m_ListRecommendedChannelGainInfo)
            {
                if ( String.Equals(info.Filter, filter, StringComparison.Ordinal) &&
                    String.Equals(info.WDMName, wdmName, StringComparison.Ordinal))
                {
                    gain = info.Gain;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the first entry with the same WDM name and filter, or appends a new one.
        /// Repeated calls with the same key therefore never add duplicates.
        /// </summary>
        public void SetGain(String wdmName, String filter, Int32 gain)
        {
            foreach (CTG_RecommendedChannelGainInfo info in this.m_ListRecommendedChannelGainInfo)
            {
                if (String.Equals(info.Filter, filter, StringComparison.Ordinal) &&
                    String.Equals(info.WDMName, wdmName, StringComparison.Ordinal))
                {
                    info.Gain = gain;
                    return;
                }
            }
            CTG_RecommendedChannelGainInfo newInfo = new CTG_RecommendedChannelGainInfo();
            newInfo.WDMName = wdmName;
            newInfo.Filter = filter;
            newInfo.Gain = gain;
            this.m_ListRecommendedChannelGainInfo.Add(newInfo);
        }

        private void Serialize(IFormatter formatter, Stream stream)
        {
            // The version number is written before the list, and Deserialize checks it to choose
            // the layout.
            int version = 1;
            formatter.Serialize(stream, version);
            formatter.Serialize(stream, this.m_ListRecommendedChannelGainInfo);
        }

        /// <summary>
        /// Only version 1 is understood. Any other value throws SerializationException, which Load
        /// catches.
        /// </summary>
        private void Deserialize(IFormatter formatter, Stream stream)
        {
            int version = 0;
            version = (int)formatter.Deserialize(stream);
            switch (version)
            {
                case 1:
                    {
                        this.m_ListRecommendedChannelGainInfo = (List<CTG_RecommendedChannelGainInfo>)formatter.Deserialize(stream);
                        return;
                    }
            }
            throw new SerializationException("Unreadable data version.");
        }
    }

}

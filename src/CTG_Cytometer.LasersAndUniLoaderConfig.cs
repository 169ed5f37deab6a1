/*
 * Decides which lasers the active WDM channels need and which are off or restricted, and keeps the
 * universal loader's customer settings file consistent with the device's system setting list.
 * Loading first repairs the system list if no carrier is enabled. It then reads the customer file
 * only if its CRC matches, merges it with the enabled system carriers and saves any change. On any
 * failure it rebuilds the customer list from the enabled system carriers instead. Each save writes
 * a versioned binary stream, then the CRC file, then a backup, and only then re-initialises the
 * sample carriers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using CMN_Checker;
using CMN_Patterns.Observer;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using log4net;

namespace BelriZa
{
	internal partial class CTG_Cytometer : Subject, ICytometer
	{
		#region Device controls

		/// <summary>
		/// get all lasers need to turned on
		/// </summary>
		/// <returns></returns>
		public List<CTG_Laser> GetLaserRequiredByWDM()
		{
			List<EnumWDM_ID> lstWDMIDs = CytometerParameter.DefaultWDMChannelRelationManage.GetRequiredWDMs();
			List<CTG_WDM> lstWDMs = CytometerDevice.ControlBoard.GetListWDMs();
			List<CTG_Laser> lstLasers = CytometerDevice.ControlBoard.GetListLasers();
			// A WDM counts as required when its ID is in the required list or when its
			// ReferenceFSC flag is set, so a reference-FSC WDM keeps its laser needed even if no
			// active channel asks for it.
			List<CTG_WDM> lstWDMrequired = lstWDMs.FindAll(wdm => lstWDMIDs.Contains(wdm.ID) || wdm.ReferenceFSC);
			// The filter runs over the laser list, so each laser is returned once however many
			// required WDMs name it, and a WDM whose Laser value matches no listed laser adds
			// nothing.
			return lstLasers.FindAll(laser => lstWDMrequired.Exists(wdm => wdm.Laser == laser.ID));
		}

		/// <summary>
		/// get all lasers need to turned on
		/// </summary>
		/// <returns></returns>
		public List<CTG_Laser> GetOffedLaserRequiredByWDM()
		{
			// Intersects the required lasers with the off lasers; the off list is built with false
			// for checkRestriction, unlike the default of GetTurnOffLaser.
			List<CTG_Laser> totalLasers = GetLaserRequiredByWDM();
			List<CTG_Laser> offedLasers = GetTurnOffLaser(false);
			// The match uses List.Contains, so it depends on both lists yielding the same laser
			// instances, or ones equal by Equals.
			return totalLasers.FindAll(laser => offedLasers.Contains(laser));
		}


		/// <summary>
		/// get all lasers which off state status
		/// </summary>
		/// <param name="checkRestriction"></param>
		/// <returns></returns>
		public List<CTG_Laser> GetTurnOffLaser(bool checkRestriction = true)
		{
			// GetListLasers keeps only lasers whose Use flag is set, so a laser with Use cleared
			// is never reported as off.
			return GetListLasers(checkRestriction).FindAll(item => !item.On);
		}

		/// <summary>
		/// get all lasers which is limited by DongleID
		/// </summary>
		/// <returns></returns>
		public List<CTG_Laser> GetDongleLimtedLaser()
		{
			// Passes false for the restriction flag and skips the Use filter, so lasers not in use
			// can appear in the result too.
			List<CTG_Laser> list = CytometerDevice.ControlBoard.GetListLasers(false);
			// This is the factory's shared restriction instance, created on its first request.
			ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
			return list.FindAll(laser => !restriction.CheckLaserAvailable(laser.ID));
		}

		/// <summary>
		/// The flag is passed straight to the control board, and the result keeps only lasers whose
		/// Use flag is set.
		/// </summary>
		public List<CTG_Laser> GetListLasers(bool checkRestriction = true)
		{
			return CytometerDevice.ControlBoard.GetListLasers(checkRestriction).FindAll(laser => laser.Use);
		}
		#endregion

		/// <summary>
		/// Get universal loader sample carrier list.
		/// </summary>
		public List<CTG_SampleCarrier> UniLoaderSampleCarrierList
		{
			get { return m_UniLoaderSampleCarrierList; }
		}
		/// <summary>
		/// Get universal loader customer setting list.
		/// </summary>
		public List<CTG_UniversalLoaderSetting> UniLoaderCustomerSettingList
		{
			// Returns the field itself, so a reference taken earlier goes stale whenever
			// deserialisation or synchronisation assigns a new list to it.
			get { return m_UniLoaderCustomerSettingList; }
		}
		/// <summary>
		/// Load universal loader customer configuration.
		/// </summary>
		/// <param name="errorMsg">Error message</param>
		/// <returns>True - success; False - failed</returns>
		public bool LoadUniLoaderCustomerConfig(out string errorMsg)
		{
			errorMsg = string.Empty;

			// Universal loader system configuration must be checked and be repaired firstly.
			if (!RepairUniLoaderSystemConfig(out errorMsg))
			{
				return false;
			}

			// The paths are recomputed on every call; a false return means the SampleCarrier
			// folder could not be created.
			if (!InitUniLoaderCustomerCfgFilePath(out errorMsg))
			{
				return false;
			}

			bool result = false;

			// Every way out of this block except the early return true (missing file, CRC
			// mismatch, failed deserialisation or sync, or an exception) falls through to the
			// rebuild from system defaults below.
			if (File.Exists(m_UniLoaderCustomerCfgFilePath))
			{
				try
				{
					IFileChecker fileChecker = CheckerFactory.CreateFileChecker();

					// Check integrity of universal loader customer configuration file by CRC check.
					// If return true, indicate that the universal loader customer configuration file exist and is integrality.
					// If return false, indicate that the universal loader customer configuration file may not exist or is integrality invalid.
					if (fileChecker.ConfigFileIsValid(m_UniLoaderCustomerCfgFilePath, m_UniLoaderCustomerCfgFilePathCRC))
					{
						// Set file attribute to readable.
						File.SetAttributes(m_UniLoaderCustomerCfgFilePath, FileAttributes.Normal);

						// Deserialize the universal loader customer configuration data from file.
						using (FileStream fileStream = File.Open(m_UniLoaderCustomerCfgFilePath, FileMode.Open, FileAccess.Read))
						{
							IFormatter formatter = new BinaryFormatter();
							// On failure the previous customer list is kept, because the
							// deserialiser assigns the field only after reading every entry.
							result = Deserialize_UniLoaderCustomerConfig(formatter, fileStream, out errorMsg);
							fileStream.Close();
						}

						if (result)
						{
							// Synchronize the universal loader customer configuration with system.
							if (SyncUniLoaderCustomerCfgWithSystem(out errorMsg))
							{
								InitSamplerCarrier(m_UniLoaderCustomerSettingList);

								return true;
							}
						}
					}

				}
				catch (Exception ex)
				{
					// Ignore any exception for universal loader customer configuration file, and the program continue to execute.
				}
			}

			// The universal loader customer configuration file may not exist or is integrality invalid.
			// The settings of universal loader maybe lost, and copy default setting from universal loader system to carrier customer setting firstly.
			List<CTG_UniversalLoaderSetting> settingList = m_CytometerDevice.UniversalLoader.SettingList;
			// Clears the customer list in place and refills it with clones of the enabled system
			// settings only; the save below then replaces any error text left by the earlier
			// steps.
			CopyUniLoaderSettingList(m_UniLoaderCustomerSettingList, settingList);

			// Save the new universal loader configuration with default setting to customer configuration file.
			result = SaveUniLoaderCustomerConfig(out errorMsg);

			return result;
		}

		/// <summary>
		/// Save universal loader customer configuration data to file.
		/// </summary>
		/// <param name="errorMsg">Error message</param>
		/// <returns>True - success; False - failed</returns>
		public bool SaveUniLoaderCustomerConfig(out string errorMsg)
		{
			errorMsg = string.Empty;

			if (!InitUniLoaderCustomerCfgFilePath(out errorMsg))
			{
				return false;
			}

			bool result = false;

			try
			{
				// A read-only file would make FileMode.Create throw UnauthorizedAccessException,
				// so the attributes are reset before opening.
				if (File.Exists(m_UniLoaderCustomerCfgFilePath))
				{
					// Set file attribute to readable.
					File.SetAttributes(m_UniLoaderCustomerCfgFilePath, FileAttributes.Normal);
				}

				// FileMode.Create truncates an existing file, so the old contents are gone before
				// serialisation starts.
				using (FileStream fileStream = File.Open(m_UniLoaderCustomerCfgFilePath, FileMode.Create, FileAccess.Write))
				{
					IFormatter formatter = new BinaryFormatter();
					result = Serialize_UniLoaderCustomerConfig(formatter, fileStream, out errorMsg);
					fileStream.Close();
				}

				if (result)
				{
					IFileChecker fileChecker = CheckerFactory.CreateFileChecker();
					// The CRC is taken from the file just written and the backup is copied only if
					// the CRC file succeeds; if the CRC step fails, errorMsg stays empty.
					result = fileChecker.SaveCRCFile(m_UniLoaderCustomerCfgFilePath, m_UniLoaderCustomerCfgFilePathCRC) &&
							 CopyFile(m_UniLoaderCustomerCfgFilePath, m_UniLoaderCustomerCfgFilePathBak, out errorMsg);
					if (result)
					{
						// The carriers are re-initialised and the list is logged only after the
						// file, CRC and backup have all succeeded.
						InitSamplerCarrier(m_UniLoaderCustomerSettingList);

						PrintUniLoaderConfig(m_UniLoaderCustomerSettingList, true);
					}
				}
			}
			catch (Exception ex)
			{
				result = false;
				errorMsg = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// Save universal loader customer configuration data to the system configuration file.
		/// </summary>
		/// <param name="hubCenter">True - save hub center to system; False - not to save hub center.</param>
		/// <param name="carriers">The specified carriers to be saved.</param>
		/// <param name="errorMsg">Error message</param>
		/// <returns>True - success; False - failed</returns>
		public bool SaveUniLoaderCustomerConfigToSystem(bool hubCenter, List<EnumSampleCarrierType> carriers, out string errorMsg)
		{
			errorMsg = string.Empty;

			// A null or empty carrier list saves nothing and reports success.
			if (carriers == null || carriers.Count == 0)
			{
				return true;
			}

			List<CTG_UniversalLoaderSetting> settingList = m_CytometerDevice.UniversalLoader.SettingList;
			// Only carrier types present in the customer list can be written; a requested type
			// with no customer entry or no system entry is skipped without error.
			foreach (CTG_UniversalLoaderSetting setting0 in m_UniLoaderCustomerSettingList)
			{
				if (carriers.Contains(setting0.SampleCarrierType))
				{
					foreach (CTG_UniversalLoaderSetting setting1 in settingList)
					{
						if (setting0.SampleCarrierType == setting1.SampleCarrierType)
						{
							// With hubCenter set, only the Center value of plate settings reaches
							// the system entry, and all other customer values are left out.
							if (hubCenter)
							{
								CopyHubCenterSetting(setting1, setting0);
								break;
							}

							// Otherwise the whole customer setting is copied into the first system
							// entry of the same type, keeping that entry's Use flag.
							CopyCustomerSetting(setting1, setting0);
							break;
						}
					}
				}
			}

			// The system file is saved even when no entry matched.
			bool result = SaveUniLoaderSystemConfig(out errorMsg);
			if (result)
			{
				PrintUniLoaderConfig(settingList, false);
			}

			return result;
		}

		#region Private functions for repair universal loader system config

		/// <summary>
		/// It is found in practice that sometimes the universal loader system configuration data get lost or damaged.
		/// The loss of system configure data for universal loader lead to the equipment cannot to connect, and the parameter information of carriers are lost.
		/// So, it is necessary to repair the universal loader system configuration before the customer configuration data load. 
		/// The repair scheme defined as follows:
		/// 1.	If the number of sample carrier in unitversal loader is zeor, it indicate that data of is damaged.
		/// 2.	Using the default sample carrier quantity setting, and save the new universal loader system configuration.
		/// </summary>
		/// <param name="errorMsg">Error message.</param>
		/// <returns></returns>
		public bool RepairUniLoaderSystemConfig(out string errorMsg)
		{
			errorMsg = string.Empty;

			int totalPlateQty = 0;

			List<CTG_UniversalLoaderSetting> settingList = m_CytometerDevice.UniversalLoader.SettingList;
			foreach (CTG_UniversalLoaderSetting item in settingList)
			{
				// The loop stops at the first enabled setting, so totalPlateQty is only ever 0 or
				// 1 and acts as an "any carrier enabled" flag.
				if (item.Use)
				{
					++totalPlateQty;
					break;
				}
			}

			if (totalPlateQty == 0)
			{
				// All carriers not be enabled.
				// Start to repair universal loader system configuration.
				foreach (CTG_UniversalLoaderSetting item in settingList)
				{
					// Only these four carrier types are re-enabled; if none of them is in the
					// list, the save below still runs with nothing enabled.
					if (item.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL
						|| item.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE
						|| item.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE
						|| item.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
					{
						// Enable original sample carriers.
						item.Use = true;
					}
				}

				// A failed save returns false, which makes LoadUniLoaderCustomerConfig stop before
				// it reads the customer file.
				bool result = SaveUniLoaderSystemConfig(out errorMsg);
				if (!result)
				{
					return false;
				}
			}

			return true;
		}

		#endregion

		#region Private functions for universal loader customer setting
		/// <summary>
		/// Initialize universal loader customer configuration file path.
		/// </summary>
		/// <param name="errorMsg">Error message</param>
		/// <returns>True - success; False - failed</returns>
		private bool InitUniLoaderCustomerCfgFilePath(out string errorMsg)
		{
			errorMsg = string.Empty;

			// Example: a program in C:\App gives the config folder C:\App\SampleCarrier\.
			string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
			m_ConfigFilesFolder = folder + "\\SampleCarrier\\";

			bool bResult = false;
			try
			{
				if (!Directory.Exists(m_ConfigFilesFolder))
				{
					// Create the folder.
					Directory.CreateDirectory(m_ConfigFilesFolder);
					bResult = true;
				}
				else
				{
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				// On failure bResult stays false, but the three file paths below are still
				// assigned.
				errorMsg = ex.Message;
			}

			m_UniLoaderCustomerCfgFilePath = m_ConfigFilesFolder + UniLoaderCustomerCfgFileName;
			m_UniLoaderCustomerCfgFilePathCRC = m_ConfigFilesFolder + UniLoaderCustomerCfgFileNameCRC;
			m_UniLoaderCustomerCfgFilePathBak = m_ConfigFilesFolder + UniLoaderCustomerCfgFileNameBak;

			return bResult;
		}

		/// <summary>
		/// Copy the universal loader setting list.
		/// </summary>
		/// <param name="dst">Destination universal loader setting list.</param>
		/// <param name="src">Source universal loader setting list.</param>
		private void CopyUniLoaderSettingList(List<CTG_UniversalLoaderSetting> dst, List<CTG_UniversalLoaderSetting> src)
		{
			// A null list on either side leaves dst unchanged; otherwise dst is cleared even when
			// src has no enabled entries, which leaves it empty.
			if (dst == null || src == null)
			{
				return;
			}

			dst.Clear();

			foreach (CTG_UniversalLoaderSetting setting in src)
			{
				// Disabled system settings are never copied, so a list rebuilt here holds only
				// carriers the device has enabled.
				if (setting.Use)
				{
					dst.Add(setting.Clone());
				}
			}
		}

		/// <summary>
		/// Print the universal loader configuration data to trace file.
		/// </summary>
		/// <param name="settingList">The universal loader setting list.</param>
		/// <param name="customerConfig">True - print the customer configuration data.</param>
		private void PrintUniLoaderConfig(List<CTG_UniversalLoaderSetting> settingList, bool customerConfig)
		{
			// Returns before building the text when debug logging is off, so the ToString calls
			// cost nothing then.
			if (!m_log.IsDebugEnabled)
			{
				return;
			}

			StringBuilder messageBuf = new StringBuilder();
			messageBuf.AppendLine("");
			if (customerConfig)
			{
				messageBuf.AppendLine("The universal loader calibration data of customer:");
			}
			else
			{
				messageBuf.AppendLine("The universal loader calibration data of system:");
			}
			messageBuf.AppendLine("");
			foreach (CTG_UniversalLoaderSetting setting in settingList)
			{
				messageBuf.AppendLine(setting.ToString());
			}
			m_log.Debug(messageBuf.ToString());
		}
		#endregion

		#region Private functions for serialize 

		/// <summary>
		/// Serialize the universal loader customer configuration data.
		/// </summary>
		/// <param name="formatter">Serialize formatter. e.g. BinaryFormatter</param>
		/// <param name="stream">Save data to the stream.</param>
		/// <param name="errorMsg">Error message.</param>
		/// <returns>True - success; False - failed.</returns>
		private bool Serialize_UniLoaderCustomerConfig(IFormatter formatter, System.IO.Stream stream, out string errorMsg)
		{
			errorMsg = string.Empty;

			bool result = false;
			try
			{
				// Stream layout: an int version (1), an int entry count, then for each entry a
				// setting-type tag followed by the setting object;
				// Deserialize_UniLoaderCustomerConfig reads it back in exactly this order.
				int version = 1;
				formatter.Serialize(stream, version);

				int dataLen = m_UniLoaderCustomerSettingList.Count;
				formatter.Serialize(stream, dataLen);

				for (int i = 0; i < dataLen; ++i)
				{
					// The tag written here decides which cast the reader applies, so the type
					// tests must stay in step with the reader's switch.
					CTG_UniversalLoaderCarouselSetting carouselSetting = m_UniLoaderCustomerSettingList[i] as CTG_UniversalLoaderCarouselSetting;
					if (carouselSetting != null)
					{
						formatter.Serialize(stream, EUniversalLoaderSettingType.Carousel);
						formatter.Serialize(stream, carouselSetting);
						continue;
					}
					
					CTG_UniversalLoaderPlateSetting plateSetting = m_UniLoaderCustomerSettingList[i] as CTG_UniversalLoaderPlateSetting;
					if (plateSetting != null)
					{
						formatter.Serialize(stream, EUniversalLoaderSettingType.Plate);
						formatter.Serialize(stream, plateSetting);
						continue;
					}

					formatter.Serialize(stream, EUniversalLoaderSettingType.Setting);
					formatter.Serialize(stream, m_UniLoaderCustomerSettingList[i]);
				}

				// An exception part-way leaves a partly written stream and a false result that
				// carries the exception message.
				result = true;
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// Deserialize the universal loader customer configuration data.
		/// </summary>
		/// <param name="formatter">Deserialize formatter. e.g. BinaryFormatter.</param>
		/// <param name="stream">Read data from the stream.</param>
		/// <param name="errorMsg">Error message.</param>
		/// <returns>True - success; False - failed.</returns>
		private bool Deserialize_UniLoaderCustomerConfig(IFormatter formatter, System.IO.Stream stream, out string errorMsg)
		{
			errorMsg = string.Empty;

			bool result = false;
			try
			{
				int version = 0;
				// Only version 1 is understood; any other value throws, and the catch turns that
				// into false with the message.
				version = (int)formatter.Deserialize(stream);
				switch (version)
				{
					case 1:
						// Entries go into a local list so that the field is replaced only after
						// every entry has been read.
						List<CTG_UniversalLoaderSetting> settingList = new List<CTG_UniversalLoaderSetting>();
						int dataLen = (int)formatter.Deserialize(stream);
						for (int i = 0; i < dataLen; ++i)
						{
							EUniversalLoaderSettingType settingType = (EUniversalLoaderSettingType)formatter.Deserialize(stream);
							switch (settingType)
							{
								case EUniversalLoaderSettingType.Carousel:
									// Each cast must fit the tag read before it; a mismatched
									// object raises InvalidCastException, which the catch turns
									// into false.
									settingList.Add((CTG_UniversalLoaderCarouselSetting)formatter.Deserialize(stream));
									break;
								case EUniversalLoaderSettingType.Plate:
									settingList.Add((CTG_UniversalLoaderPlateSetting)formatter.Deserialize(stream));
									break;
								case EUniversalLoaderSettingType.Setting:
									settingList.Add((CTG_UniversalLoaderSetting)formatter.Deserialize(stream));
									break;
								default:
									throw new SerializationException("Unknown universal loader setting type in customer configuration file.");
							}
						}
						m_UniLoaderCustomerSettingList = settingList;
						result = true;
						break;
					default:
						throw new SerializationException("Unavailable universal loader customer configuration data version.");
				}
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
			}

			return result;
		}
		#endregion

		#region Private functions for save universal loader system configuration.
		/// <summary>
		/// Save universal loader system configuration.
		/// </summary>
		/// <param name="errorMsg">Error message.</param>
		/// <returns>True - success; False - failed.</returns>
		private bool SaveUniLoaderSystemConfig(out string errorMsg)
		{
			bool result = false;

			errorMsg = string.Empty;
			try
			{
				// Writes the whole device configuration file, not only the loader settings; on
				// false, the device's last error text becomes the message.
				result = CytometerDevice.SaveConfigFile();
				if (!result)
				{
					errorMsg = CytometerDevice.GetLastError;
				}
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
			}

			return result;
		}
			#endregion

		#region Private functions for sync ulc with system
		/// <summary>
		/// Synchronize the universal loader customer configuration with system configuration.
		/// </summary>
		/// <param name="errorMsg">Error message.</param>
		/// <returns>True - success; False - failed.</returns>
		private bool SyncUniLoaderCustomerCfgWithSystem(out string errorMsg)
		{
			errorMsg = string.Empty;

			bool sync = false;
			int syncAmount = 0;

			// The new list follows system order and holds one entry per enabled system setting:
			// either a clone of the first customer entry of that type updated with system values,
			// or a clone of the system setting when the customer has none.
			List<CTG_UniversalLoaderSetting> customerCfgList = new List<CTG_UniversalLoaderSetting>();
			List<CTG_UniversalLoaderSetting> systemList = m_CytometerDevice.UniversalLoader.SettingList;
			foreach (CTG_UniversalLoaderSetting systemSetting in systemList)
			{
				if (!systemSetting.Use)
				{
					// Ignore the invalid setting item.
					continue;
				}

				bool sampleCarrierTypeIsExsit = false;
				foreach (CTG_UniversalLoaderSetting customerSetting in m_UniLoaderCustomerSettingList)
				{
					if (customerSetting.SampleCarrierType == systemSetting.SampleCarrierType)
					{
						CTG_UniversalLoaderSetting newCustomerSetting = customerSetting.Clone();
						// The clone is updated rather than the stored entry, so the old list stays
						// intact unless a save is needed.
						if (CopySystemSetting(newCustomerSetting, systemSetting))
						{
							sync = true;
						}
						sampleCarrierTypeIsExsit = true;
						// syncAmount counts the matched customer entries; the size checks below
						// use it to detect customer entries whose type is no longer enabled or no
						// longer present.
						++syncAmount;
						customerCfgList.Add(newCustomerSetting);
						break;
					}
				}

				if (!sampleCarrierTypeIsExsit)
				{
					sync = true;
					customerCfgList.Add(systemSetting.Clone());
				}
			}

			// Example: customer types A, B, C against enabled system types A, B give a new list of
			// 2 against 3, so the list is replaced and saved even though A and B did not change.
			if (customerCfgList.Count != m_UniLoaderCustomerSettingList.Count)
			{
				sync = true;
			}
			else
			{
				if (syncAmount != m_UniLoaderCustomerSettingList.Count)
				{
					sync = true;
				}
			}

			bool result = true;
			// When nothing changed, the file is not rewritten and the loaded list stays in place.
			if (sync)
			{
				m_UniLoaderCustomerSettingList = customerCfgList;
				result = SaveUniLoaderCustomerConfig(out errorMsg);
			}

			return result;
		}
		#endregion

		#region Private functions for copy the universal loader setting.

		/// <summary>
		/// Copy the system universal loader setting to the customer setting.
		/// </summary>
		/// <param name="dst">Destination customer setting.</param>
		/// <param name="src">Source system setting.</param>
		/// <returns>Indicate whether the destination customer setting is changed by copying the source device setting.</returns>
		private bool CopySystemSetting(CTG_UniversalLoaderSetting dst, CTG_UniversalLoaderSetting src)
		{
			if (dst == null || src == null)
			{
				return false;
			}

			// Runtime types must match exactly, so a base setting never takes values from a
			// derived one or the reverse; a mismatch counts as no change.
			if (!dst.GetType().Equals(src.GetType()))
			{
				return false;
			}

			// Dispatches to the most derived type's CopySystemSetting; because the types are
			// equal, the as-cast of src matches dst's type.
			CTG_UniversalLoaderCarouselSetting carouselSetting = dst as CTG_UniversalLoaderCarouselSetting;
			if (carouselSetting != null)
			{
				return carouselSetting.CopySystemSetting(src as CTG_UniversalLoaderCarouselSetting);
			}

			CTG_UniversalLoaderPlateSetting plateSetting = dst as CTG_UniversalLoaderPlateSetting;
			if (plateSetting != null)
			{
				return plateSetting.CopySystemSetting(src as CTG_UniversalLoaderPlateSetting);
			}

			return dst.CopySystemSetting(src);
		}

		/// <summary>
		/// Copy the customer setting to the system universal loader setting.
		/// </summary>
		/// <param name="dst">Destination system universal loader setting</param>
		/// <param name="src">Source customer setting. </param>
		private void CopyCustomerSetting(CTG_UniversalLoaderSetting dst, CTG_UniversalLoaderSetting src)
		{
			if (dst == null || src == null)
			{
				return;
			}

			// The same exact-type rule as CopySystemSetting applies, and a mismatch copies
			// nothing.
			if (!dst.GetType().Equals(src.GetType()))
			{
				return;
			}

			// The 'use' state is not changed.
			bool use = dst.Use;

			// Every branch restores Use after copying, so customer data can never enable or
			// disable a carrier in the system list.
			CTG_UniversalLoaderCarouselSetting carouselSetting = dst as CTG_UniversalLoaderCarouselSetting;
			if (carouselSetting != null)
			{
				carouselSetting.CopyCustomerSetting(src as CTG_UniversalLoaderCarouselSetting);
				dst.Use = use;
				return;
			}

			CTG_UniversalLoaderPlateSetting plateSetting = dst as CTG_UniversalLoaderPlateSetting;
			if (plateSetting != null)
			{
				plateSetting.CopyCustomerSetting(src as CTG_UniversalLoaderPlateSetting);
				dst.Use = use;
				return;
			}

			dst.Copy(src);
			dst.Use = use;
		}

		/// <summary>
		/// Copy the hub center from customer setting to the system universal loader setting.
		/// </summary>
		/// <param name="dst">Destination system universal loader setting.</param>
		/// <param name="src">Source customer setting.</param>
		private void CopyHubCenterSetting(CTG_UniversalLoaderSetting dst, CTG_UniversalLoaderSetting src)
		{
			if (dst == null || src == null)
			{
				return;
			}

			CTG_UniversalLoaderPlateSetting dstSetting = dst as CTG_UniversalLoaderPlateSetting;
			CTG_UniversalLoaderPlateSetting srcSetting = src as CTG_UniversalLoaderPlateSetting;
			// Only plate settings carry Center; any other pair is left unchanged without error.
			if (dstSetting == null || srcSetting == null)
			{
				return;
			}

			dstSetting.Center = srcSetting.Center;
		}
			#endregion

		/// <summary>
		/// Trace switch.
		/// </summary>
		private static ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}

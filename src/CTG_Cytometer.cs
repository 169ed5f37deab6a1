/*
 * Drives the cytometer through command objects. Single commands are built by CTG_Command_Factory,
 * given their parameters in ListPara, marked CmdWait, sent, and then checked with IsSuccess and
 * IsDisconnect. Longer sequences come from stored operates in m_OperateManage, chosen by sampling
 * mode, and go out as one CTG_CommandList through m_CommandSend. A laser power reading needs
 * BeginReadLaserPower, a settling delay, ReadLaserPowerDirect and then EndReadLaserPower, in that
 * order, because the begin step rewrites laser outputs and switch states that the end step puts
 * back. The sequence methods report 0 for success, 2 for a disconnect and 1 for any other failure.
 */
using CMN_Auth;
using CMN_Checker;
using CMN_Command;
using BelriZa.Command;
using BelriZa.HardWare;
using BelriZa.Properties;
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace BelriZa
{
    internal partial class CTG_Cytometer : CMN_Patterns.Observer.Subject, ICytometer
    {
        //
        // 摘要:
        //     Read laser power
        //
        // 参数:
        //   laserID:
        //     Laser ID
        //
        //   power:
        //     Laser power value
        //
        //   readDelayTime:
        //     Read delay time, default delay when -1
        //
        // 返回结果:
        //     True:success false:failed
        public bool ReadLaserPower(CTG_Cytometer_RDC.EnumLaser_ID laserID, out int power, out int highValue, out int lowValue, int readDelayTime = -1)
        {
            // All three outputs start at zero, so a failure in the begin step returns false with
            // power, high and low all 0.
            power = 0;
            highValue = 0;
            lowValue = 0;
            // -1 is the marker for the default delay. Any other value, including 0, is passed to
            // Thread.Sleep as milliseconds, and other negative values make Thread.Sleep throw
            // ArgumentOutOfRangeException.
            if (readDelayTime == -1)
            {
                readDelayTime = CONST_ReadPowerDelayTime;
            }
            // The disconnect flag filled by the three steps stays local here; callers of this
            // method only see the bool result.
            bool isDisconnect = false;
            if (!BeginReadLaserPower(laserID, ref isDisconnect))
            {
                return false;
            }
            GetRealReadPowerLaserByID(laserID);
            // The pause comes after the switch commands and before the input command, so the
            // reading is taken readDelayTime milliseconds after the lasers were switched.
            Thread.Sleep(readDelayTime);
            // The read result is held while the end step runs, so lasers are restored even when
            // the read itself failed.
            bool result = ReadLaserPowerDirect(laserID, out power, out highValue, out lowValue, ref isDisconnect);
            // closeLaser is false, so a reading laser of non-zero LaserType stays on. A failed
            // restore returns false even when power already holds a value from the read.
            if (!EndReadLaserPower(laserID, ref isDisconnect, closeLaser: false))
            {
                return false;
            }
            return result;
        }
        //
        // 摘要:
        //     Begin read laser power
        //
        // 参数:
        //   laserID:
        //     Laser ID
        //
        //   isDisconnect:
        //     Is cytometer Disconnect
        //
        // 返回结果:
        //     True:Success false:Failed
        public bool BeginReadLaserPower(CTG_Cytometer_RDC.EnumLaser_ID laserID, ref bool isDisconnect)
        {
            // The two lists start empty and are filled by GetSwitchListForReadLaserpower. The end
            // step recomputes the same lists for the same laserID, so both steps must see the same
            // laser configuration.
            isDisconnect = false;
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> needPowerOnList = new List<CTG_Cytometer_RDC.HardWare.CTG_Laser>();
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> needPowerOffList = new List<CTG_Cytometer_RDC.HardWare.CTG_Laser>();
            // The returned laser is the one whose input gives the power reading, which is not
            // always the laser asked for.
            CTG_Cytometer_RDC.HardWare.CTG_Laser realReadPowerLaser = GetSwitchListForReadLaserpower(laserID, needPowerOnList, needPowerOffList);
            // For a reading laser whose LaserType is any value other than the enum's zero value,
            // the lists are ignored. Only that laser is switched on with parameter 1, and the
            // method returns.
            if (realReadPowerLaser.LaserType != 0)
            {
                BelriZa.Command.CTG_Command switchCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(realReadPowerLaser.ID));
                switchCommand.ListPara.Add(1);
                switchCommand.CmdWait = true;
                SendCommand(switchCommand);
                if (!switchCommand.IsSuccess())
                {
                    // A failed command copies its IsDisconnect into the ref flag, so callers can
                    // tell a lost connection from a refused command.
                    isDisconnect = switchCommand.IsDisconnect;
                    return false;
                }
                return true;
            }
            // Each laser to power on, except the reading laser itself, first gets its output set
            // to 0 and 0 through Cmd_Laser_Output, addressed by board and serial number.
            // EndReadLaserPower later writes the stored HighValue and LowValue back.
            foreach (CTG_Cytometer_RDC.HardWare.CTG_Laser laser in needPowerOnList)
            {
                if (laser != realReadPowerLaser)
                {
                    BelriZa.Command.CTG_Command outputCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Laser_Output);
                    outputCommand.ListPara.Add(laser.BoardNo);
                    outputCommand.ListPara.Add(laser.SerialNo);
                    outputCommand.ListPara.Add(0);
                    outputCommand.ListPara.Add(0);
                    outputCommand.CmdWait = true;
                    SendCommand(outputCommand);
                    if (!outputCommand.IsSuccess())
                    {
                        isDisconnect = outputCommand.IsDisconnect;
                        return false;
                    }
                }
                // Switch commands take one parameter, 1 for on and 0 for off. The reading laser,
                // if listed, is only switched on here, with no output change.
                BelriZa.Command.CTG_Command powerOnCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
                powerOnCommand.ListPara.Add(1);
                powerOnCommand.CmdWait = true;
                SendCommand(powerOnCommand);
                if (!powerOnCommand.IsSuccess())
                {
                    isDisconnect = powerOnCommand.IsDisconnect;
                    return false;
                }
            }
            // Lasers in needPowerOffList are switched off after all power-on steps. The first
            // failing command ends the method with false, and commands already sent are not
            // undone.
            foreach (CTG_Cytometer_RDC.HardWare.CTG_Laser laser in needPowerOffList)
            {
                BelriZa.Command.CTG_Command powerOffCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
                powerOffCommand.ListPara.Add(0);
                powerOffCommand.CmdWait = true;
                SendCommand(powerOffCommand);
                if (!powerOffCommand.IsSuccess())
                {
                    isDisconnect = powerOffCommand.IsDisconnect;
                    return false;
                }
            }
            return true;
        }
        //
        // 摘要:
        //     Read laser power directly
        //
        // 参数:
        //   laserID:
        //     Laser ID
        //
        //   power:
        //     Laser power value
        //
        //   isDisconnect:
        //     Is cytometer Disconnect
        //
        // 返回结果:
        //     True:Success false:Failed
        public bool ReadLaserPowerDirect(CTG_Cytometer_RDC.EnumLaser_ID laserID, out int power, out int highValue, out int lowValue, ref bool isDisconnect)
        {
            // All outputs are reset first, so every early return leaves power, high and low at 0.
            isDisconnect = false;
            power = 0;
            highValue = 0;
            lowValue = 0;
            // The input is read from the real reading laser, which can differ from laserID. A null
            // here returns false before any command is sent.
            CTG_Cytometer_RDC.HardWare.CTG_Laser realReadPowerLaser = GetRealReadPowerLaserByID(laserID);
            if (realReadPowerLaser == null)
            {
                return false;
            }
            bool success = false;
            // Cmd_Laser_Input takes board and serial number and answers with up to three values in
            // ListResultPara. A missing position leaves its output at 0.
            BelriZa.Command.CTG_Command readCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Laser_Input);
            readCommand.ListPara.Add(realReadPowerLaser.BoardNo);
            readCommand.ListPara.Add(realReadPowerLaser.SerialNo);
            readCommand.CmdWait = true;
            SendCommand(readCommand);
            success = readCommand.IsSuccess();
            if (success)
            {
                // GCOM lasers answer in the order low, high, power, and other types in the order
                // power, high, low. Example: an answer of [120, 450, 37] from a GCOM laser gives
                // low 120, high 450 and power 37. The same list from another type gives power 120,
                // high 450 and low 37.
                if (realReadPowerLaser.LaserType == CTG_Cytometer_RDC.EnumLaserType.GCOM)
                {
                    if (readCommand.Result.ListResultPara.Count > 0)
                    {
                        lowValue = readCommand.Result.ListResultPara[0];
                    }
                    if (readCommand.Result.ListResultPara.Count > 1)
                    {
                        highValue = readCommand.Result.ListResultPara[1];
                    }
                    if (readCommand.Result.ListResultPara.Count > 2)
                    {
                        power = readCommand.Result.ListResultPara[2];
                    }
                }
                else
                {
                    if (readCommand.Result.ListResultPara.Count > 0)
                    {
                        power = readCommand.Result.ListResultPara[0];
                    }
                    if (readCommand.Result.ListResultPara.Count > 1)
                    {
                        highValue = readCommand.Result.ListResultPara[1];
                    }
                    if (readCommand.Result.ListResultPara.Count > 2)
                    {
                        lowValue = readCommand.Result.ListResultPara[2];
                    }
                }
            }
            else
            {
                isDisconnect = readCommand.IsDisconnect;
            }
            // When the requested laser is not the one just read, its own input is read too. Its
            // positions 1 and 2 replace highValue and lowValue, while power keeps the first read's
            // value. The returned flag then comes from this second read.
            CTG_Cytometer_RDC.HardWare.CTG_Laser laserByID = GetLaserByID(laserID);
            if (laserByID != realReadPowerLaser)
            {
                BelriZa.Command.CTG_Command laserReadCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Laser_Input);
                laserReadCommand.ListPara.Add(laserByID.BoardNo);
                laserReadCommand.ListPara.Add(laserByID.SerialNo);
                laserReadCommand.CmdWait = true;
                SendCommand(laserReadCommand);
                success = laserReadCommand.IsSuccess();
                if (success)
                {
                    // This second answer is always taken in the non-GCOM order, whatever the
                    // requested laser's type.
                    if (laserReadCommand.Result.ListResultPara.Count > 1)
                    {
                        highValue = laserReadCommand.Result.ListResultPara[1];
                    }
                    if (laserReadCommand.Result.ListResultPara.Count > 2)
                    {
                        lowValue = laserReadCommand.Result.ListResultPara[2];
                    }
                }
                else
                {
                    isDisconnect = laserReadCommand.IsDisconnect;
                }
            }
            return success;
        }
        //
        // 摘要:
        //     End read laser power
        //
        // 参数:
        //   laserID:
        //     Laser ID
        //
        //   isDisconnect:
        //     Is cytometer Disconnect
        //
        // 返回结果:
        //     True:Success false:Failed
        public bool EndReadLaserPower(CTG_Cytometer_RDC.EnumLaser_ID laserID, ref bool isDisconnect, bool closeLaser = false)
        {
            // The flag is reset so a success leaves it false, even if the caller passed true.
            isDisconnect = false;
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> needPowerOnList = new List<CTG_Cytometer_RDC.HardWare.CTG_Laser>();
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> needPowerOffList = new List<CTG_Cytometer_RDC.HardWare.CTG_Laser>();
            // Recomputes the same lists that BeginReadLaserPower built for laserID, so the restore
            // covers exactly the lasers the begin step changed.
            CTG_Cytometer_RDC.HardWare.CTG_Laser realReadPowerLaser = GetSwitchListForReadLaserpower(laserID, needPowerOnList, needPowerOffList);
            // For a reading laser of non-zero LaserType, the begin step only switched it on. Here
            // it is switched off only when closeLaser is true, and left on otherwise.
            if (realReadPowerLaser.LaserType != 0)
            {
                if (closeLaser)
                {
                    BelriZa.Command.CTG_Command closeCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(realReadPowerLaser.ID));
                    closeCommand.ListPara.Add(0);
                    closeCommand.CmdWait = true;
                    SendCommand(closeCommand);
                    if (!closeCommand.IsSuccess())
                    {
                        isDisconnect = closeCommand.IsDisconnect;
                        return false;
                    }
                }
                return true;
            }
            // The laser list from the control board decides the final switch state. A laser
            // switched on or off for the reading is switched back on only if it is in this list.
            System.Collections.Generic.List<CTG_Cytometer_RDC.HardWare.CTG_Laser> listLasers = m_CytometerDevice.ControlBoard.GetListLasers(true);
            foreach (CTG_Cytometer_RDC.HardWare.CTG_Laser laser in needPowerOnList)
            {
                if (laser != realReadPowerLaser)
                {
                    // Writes back the laser's stored HighValue and LowValue, replacing the 0 and 0
                    // set by BeginReadLaserPower.
                    BelriZa.Command.CTG_Command outputCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Laser_Output);
                    outputCommand.ListPara.Add(laser.BoardNo);
                    outputCommand.ListPara.Add(laser.SerialNo);
                    outputCommand.ListPara.Add(laser.HighValue);
                    outputCommand.ListPara.Add(laser.LowValue);
                    outputCommand.CmdWait = true;
                    SendCommand(outputCommand);
                    if (!outputCommand.IsSuccess())
                    {
                        isDisconnect = outputCommand.IsDisconnect;
                        return false;
                    }
                    // The laser is then switched off and, after a 100 ms pause, switched on again
                    // only if listed. A laser not in listLasers therefore ends switched off.
                    BelriZa.Command.CTG_Command powerOffCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
                    powerOffCommand.ListPara.Add(0);
                    powerOffCommand.CmdWait = true;
                    SendCommand(powerOffCommand);
                    if (!powerOffCommand.IsSuccess())
                    {
                        isDisconnect = powerOffCommand.IsDisconnect;
                        return false;
                    }
                    Thread.Sleep(100);
                    if (listLasers.Contains(laser))
                    {
                        BelriZa.Command.CTG_Command powerOnCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
                        powerOnCommand.ListPara.Add(1);
                        powerOnCommand.CmdWait = true;
                        SendCommand(powerOnCommand);
                        if (!powerOnCommand.IsSuccess())
                        {
                            isDisconnect = powerOnCommand.IsDisconnect;
                            return false;
                        }
                    }
                }
            }
            // Lasers switched off for the reading are switched on again when listed, and unlisted
            // ones stay off. The reading laser is not switched on this path.
            foreach (CTG_Cytometer_RDC.HardWare.CTG_Laser laser in needPowerOffList)
            {
                if (listLasers.Contains(laser))
                {
                    BelriZa.Command.CTG_Command restoreCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
                    restoreCommand.ListPara.Add(1);
                    restoreCommand.CmdWait = true;
                    SendCommand(restoreCommand);
                    if (!restoreCommand.IsSuccess())
                    {
                        isDisconnect = restoreCommand.IsDisconnect;
                        return false;
                    }
                }
            }
            return true;
        }
        //
        // 摘要:
        //     Get the difference between cytometer and tube information
        //
        // 参数:
        //   tubeCytometerInfo:
        //     The information of cytometer stored in  tuber
        //
        // 返回结果:
        //     difference description
        public string GetDifferenceCytometer(CTG_Cytometer_RDC.CytometerInfo tubeCytometerInfo)
        {
            // A null tube record returns a fixed text instead of a description of differences.
            if (tubeCytometerInfo == null)
            {
                return "null CytometerInfo";
            }
            System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel> addedChannels = new System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel>();
            System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel> deletedChannels = new System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel>();
            System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel> modifiedChannels = new System.Collections.Generic.List<CTG_Cytometer_RDC.CytometerChannel>();
            System.Collections.Generic.List<string> addedFluorescences = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> removedFluorescences = new System.Collections.Generic.List<string>();
            // Each channel stored in the tube is looked up by name on the instrument. A name the
            // instrument lacks counts as deleted, and its fluorescences are not compared.
            foreach (CTG_Cytometer_RDC.CytometerChannel tubeChannel in tubeCytometerInfo.ListChannels)
            {
                CTG_Cytometer_RDC.CytometerChannel deviceChannel = FindChannel(tubeChannel.Channel.ChannelName);
                if (deviceChannel == null)
                {
                    deletedChannels.Add(tubeChannel);
                    continue;
                }
                // Names are compared in lower case, so a difference only in case is not a change.
                // The texts built below keep the original spelling from FluorescenceNames, reached
                // through the same index.
                System.Collections.Generic.List<string> tubeNames = new System.Collections.Generic.List<string>();
                foreach (string fluorescenceName in tubeChannel.FluorescenceNames)
                {
                    tubeNames.Add(fluorescenceName.ToLower());
                }
                System.Collections.Generic.List<string> deviceNames = new System.Collections.Generic.List<string>();
                foreach (string fluorescenceName in deviceChannel.FluorescenceNames)
                {
                    deviceNames.Add(fluorescenceName.ToLower());
                }
                string removedText = string.Empty;
                // removedText joins with ", " the tube names absent on the instrument, and
                // addedText does the same for instrument names absent in the tube. Example: tube
                // ["FITC", "GFP"] against instrument ["fitc", "PE"] gives removed "GFP" and added
                // "PE". A missing name listed twice appears twice.
                for (int i = 0; i < tubeNames.Count; i++)
                {
                    string name = tubeNames[i];
                    if (deviceNames.IndexOf(name) >= 0)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(removedText))
                    {
                        removedText = tubeChannel.FluorescenceNames[i];
                        continue;
                    }
                    removedText = removedText + ", " + tubeChannel.FluorescenceNames[i];
                }
                string addedText = string.Empty;
                for (int j = 0; j < deviceNames.Count; j++)
                {
                    string name = deviceNames[j];
                    if (tubeNames.IndexOf(name) >= 0)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(addedText))
                    {
                        addedText = deviceChannel.FluorescenceNames[j];
                        continue;
                    }
                    addedText = addedText + ", " + deviceChannel.FluorescenceNames[j];
                }
                // A channel counts as modified when either text is non-empty. Matching names in a
                // different order do not count.
                if (!string.IsNullOrEmpty(addedText) || !string.IsNullOrEmpty(removedText))
                {
                    modifiedChannels.Add(tubeChannel);
                    addedFluorescences.Add(addedText);
                    removedFluorescences.Add(removedText);
                }
            }
            // Instrument channels whose names the tube lacks count as added. This lookup uses the
            // tube record's FindChannel, while the loop above uses the instrument's.
            foreach (CTG_Cytometer_RDC.CytometerChannel channel in CytometerInfo.ListChannels)
            {
                CTG_Cytometer_RDC.CytometerChannel matchedChannel = tubeCytometerInfo.FindChannel(channel.Channel.ChannelName);
                if (matchedChannel == null)
                {
                    addedChannels.Add(channel);
                }
            }
            // Sections follow in the order added, deleted, modified. Each is a header from
            // Resources followed by one channel name per line, with CRLF line ends. An identical
            // setup returns an empty string, and a modified channel appears by name only.
            string description = string.Empty;
            if (addedChannels.Count > 0)
            {
                description = description + Resources.STRING_Cytometer_AddChannel + "\r\n";
                foreach (CTG_Cytometer_RDC.CytometerChannel channel in addedChannels)
                {
                    description = description + channel.Channel.ChannelName + "\r\n";
                }
            }
            if (deletedChannels.Count > 0)
            {
                description = description + Resources.STRING_Cytometer_DeleteChannel + "\r\n";
                foreach (CTG_Cytometer_RDC.CytometerChannel channel in deletedChannels)
                {
                    description = description + channel.Channel.ChannelName + "\r\n";
                }
            }
            if (modifiedChannels.Count > 0)
            {
                description = description + Resources.STRING_Cytometer_ModifyChannel + "\r\n";
                for (int index = 0; index < modifiedChannels.Count; index++)
                {
                    CTG_Cytometer_RDC.CytometerChannel channel = modifiedChannels[index];
                    description = description + channel.Channel.ChannelName + "\r\n";
                }
            }
            return description;
        }
        //
        // 摘要:
        //     Set the sample carrier
        //
        // 参数:
        //   type:
        //     sample carrier type
        //
        // 返回结果:
        //     true:success false:failed
        public bool SetSampleCarrier(CTG_Cytometer_RDC.EnumSampleCarrierType type)
        {
            // Only the SIPPER_CARRIER_TUBES and Automatic hardware modes have carrier lists. Any other mode
            // returns false and leaves CurrentSampleCarrier unchanged.
            bool result = false;
            if (HardwareSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                for (int i = 0; i < m_ListSampleCarrier.Count; i++)
                {
                    // The first carrier of the requested type becomes current, and
                    // SetDeviceSamplingMode runs right after it, so the device mode follows the
                    // new carrier. A type not in the list returns false with no change.
                    if (m_ListSampleCarrier[i].SampleCarrierSetting.SampleCarrierType == type)
                    {
                        CurrentSampleCarrier = m_ListSampleCarrier[i];
                        SetDeviceSamplingMode();
                        result = true;
                        break;
                    }
                }
            }
            else if (HardwareSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.Automatic)
            {
                for (int j = 0; j < m_UniLoaderSampleCarrierList.Count; j++)
                {
                    if (m_UniLoaderSampleCarrierList[j].SampleCarrierSetting.SampleCarrierType == type)
                    {
                        CurrentSampleCarrier = m_UniLoaderSampleCarrierList[j];
                        SetDeviceSamplingMode();
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        //
        // 摘要:
        //     Mix switch for SAS operation
        public bool SAS_Switch_Mix
        {
            get
            {
                return m_SAS_Switch_Mix;
            }
            set
            {
                m_SAS_Switch_Mix = value;
            }
        }
        //
        // 摘要:
        //     Boost switch for SAS operation
        public bool SAS_Switch_Boost
        {
            get
            {
                return m_SAS_Switch_Boost;
            }
            set
            {
                m_SAS_Switch_Boost = value;
            }
        }
        //
        // 摘要:
        //     Backflush switch for SAS operation
        public bool SAS_Switch_Backflush
        {
            get
            {
                return m_SAS_Switch_Backflush;
            }
            set
            {
                m_SAS_Switch_Backflush = value;
            }
        }

        //
        // 摘要:
        //     Start  System Startup Program
        //
        // 返回结果:
        //     0:success 1:failed 2:disconnect
        public int StartSystemStartupProgram()
        {
            // CmdListWait is set on the list as a whole, and the result is read from
            // CmdListSuccess and IsDisconnect after sending.
            BelriZa.Command.CTG_CommandList oper = new BelriZa.Command.CTG_CommandList
            {
                CmdListWait = true
            };
            BelriZa.Command.CTG_Operate operate = null;
            // The stored operate is chosen by m_UsedSamplingMode: Manual, SemiAutomatic and SIPPER_CARRIER_TUBES each have
            // their own, and the three SipperTube automation modes share one. Any other mode leaves
            // operate null, so only the indicator commands, if any, are sent.
            if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStart);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStart_SAS);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStart_PL);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStart_Automation);
            }
            if (operate != null)
            {
                oper.Append(operate.CmdList);
            }
            // Indicator commands are added only outside automatic sample mode, and they come after
            // the startup commands.
            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(oper, light: true);
            }
            // The list carries SystemStartup as its status and operate type, and the sender
            // receives both with it.
            oper.CytometerStatus = ECytometerStatus.SystemStartup;
            oper.OperateType = CTG_Cytometer_RDC.EnumOperateType.SystemStartup;
            m_CommandSend.SendCommand(oper);
            // Success is tested before disconnect, so a successful list returns 0 whatever
            // IsDisconnect holds.
            if (oper.CmdListSuccess)
            {
                return 0;
            }
            if (oper.IsDisconnect)
            {
                return 2;
            }
            return 1;
        }
        //
        // 摘要:
        //     Stop  System Startup Program
        //
        // 返回结果:
        //     0:success 1:failed 2:disconnect
        public int StopSystemStartupProgram()
        {
            BelriZa.Command.CTG_CommandList oper = new BelriZa.Command.CTG_CommandList
            {
                CmdListWait = true
            };
            BelriZa.Command.CTG_Operate operate = null;
            // This uses the same mode mapping as StartSystemStartupProgram, with the matching stop
            // operates.
            if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStop);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStop_SAS);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStop_PL);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SystemStartupProgramStop_Automation);
            }
            if (operate != null)
            {
                oper.Append(operate.CmdList);
            }
            if (!IsAutoSampleMode)
            {
                // Outside automatic sample mode the indicator commands are added with powerOn
                // false, the reverse of the start method.
                AddIndicatorControl(oper, light: false);
            }
            // The list carries Ready as its status and is marked as cancelling the startup.
            oper.CytometerStatus = ECytometerStatus.Ready;
            oper.OperateType = CTG_Cytometer_RDC.EnumOperateType.CancelSystemStartup;
            m_CommandSend.SendCommand(oper);
            // After sending, whatever the result, the auto standby timer starts and
            // m_PrepareOperate is reset to None.
            StartAutoStandByTimer();
            m_PrepareOperate = ECytometerStatus.None;
            if (oper.CmdListSuccess)
            {
                return 0;
            }
            if (oper.IsDisconnect)
            {
                return 2;
            }
            return 1;
        }
        //
        // 摘要:
        //     Stop  System Startup Program
        //
        // 返回结果:
        //     0:success 1:failed 2:disconnect
        public int StopSystemStartupInitialize()
        {
            // The auto standby timer is stopped before the initialize list is built. Nothing in
            // this method restarts it, on success or failure.
            StopAutoStandByTimer();
            // The list is named "Initialize" and carries begin and end texts looked up in
            // m_ResManager for m_Culture.
            BelriZa.Command.CTG_CommandList oper = new BelriZa.Command.CTG_CommandList
            {
                CmdListName = "Initialize",
                BeginInfo = m_ResManager.GetString("STRING_InstrumentInitializing", m_Culture),
                EndInfo = m_ResManager.GetString("STRING_CompletedInitializing", m_Culture),
                CmdListWait = true
            };
            BelriZa.Command.CTG_Operate operate = null;

            // Cmd_SoftInitialize is used whatever the sampling mode. Its laser switch parameters
            // are among those that ChangeInitializeOperateListByLaserControl edits.
            operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SoftInitialize);

            if (operate != null)
            {
                oper.Append(operate.CmdList);
            }
            // A finished initialize is sent with Ready status and the Initialize operate type.
            oper.CytometerStatus = ECytometerStatus.Ready;
            oper.OperateType = CTG_Cytometer_RDC.EnumOperateType.Initialize;
            m_CommandSend.SendCommand(oper);
            if (oper.CmdListSuccess)
            {
                return 0;
            }
            if (oper.IsDisconnect)
            {
                return 2;
            }
            return 1;
        }
        //
        // 摘要:
        //     Set dongle information
        //
        // 参数:
        //   dongleInfo:
        //     Dongle key
        //
        // 返回结果:
        //     True:success False:failed
        public bool SetDongleInfo(string dongleInfo)
        {
            // A null or empty key returns false without sending anything.
            if (string.IsNullOrEmpty(dongleInfo))
            {
                return false;
            }
            // ASCII encoding gives one byte per character, and characters outside ASCII become '?'
            // bytes. Example: "AB12" gives ListPara [5, 4, 65, 66, 49, 50]: the length plus one,
            // the length, and then the bytes.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(dongleInfo);
            int length = bytes.Length;
            BelriZa.Command.CTG_Command setCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Dongle_Set);
            setCommand.ListPara.Add(length + 1);
            setCommand.ListPara.Add(length);
            for (int i = 0; i < length; i++)
            {
                setCommand.ListPara.Add(bytes[i]);
            }
            setCommand.CmdWait = true;
            // Both dongle commands go straight through m_CommandSend rather than the class's own
            // SendCommand.
            m_CommandSend.SendCommand(setCommand);
            bool success = setCommand.IsSuccess();
            // After a successful set, Cmd_Dongle_Get is sent and awaited. Its result is not
            // checked, so the return value reflects only the set command.
            if (success)
            {
                BelriZa.Command.CTG_Command getCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(BelriZa.Command.ECommand.Cmd_Dongle_Get);
                getCommand.CmdWait = true;
                m_CommandSend.SendCommand(getCommand);
            }
            return success;
        }
        //
        // 摘要:
        //     Power off laser
        //
        // 参数:
        //   laser:
        //     The laser need to power off
        //
        //   isDisconnect:
        //     Is the cytometer disconnect
        //
        // 返回结果:
        //     True:success False:failed
        public bool PowerOffLaser(CTG_Cytometer_RDC.HardWare.CTG_Laser laser, ref bool isDisconnect)
        {
            // Sends the laser's switch command with 0. The ref flag is set only when the command
            // fails.
            isDisconnect = false;
            BelriZa.Command.CTG_Command switchCommand = BelriZa.Command.CTG_Command_Factory.CreateCommand(GetLaserSwitchCmd(laser.ID));
            switchCommand.ListPara.Add(0);
            switchCommand.CmdWait = true;
            SendCommand(switchCommand);
            if (!switchCommand.IsSuccess())
            {
                isDisconnect = switchCommand.IsDisconnect;
                return false;
            }
            return true;
        }
        //
        // 摘要:
        //     Check if dongle is availiabe
        //
        // 参数:
        //   message:
        //     error Message
        //
        // 返回结果:
        //     True:success False:fialed
        public bool CheckDeviceDongle(ref CTG_Cytometer_RDC.ResultMessage message)
        {
            IAuth auth = CMN_Auth_Factory.CreatAuth();
            string dongleKey = string.Empty;
            // A return code of 0 means the key was read into dongleKey. Every other code is
            // reported as an invalid dongle.
            int softwareSerialNumber = auth.GetSoftwareSerialNumber(ref dongleKey);
            switch (softwareSerialNumber)
            {
                case 0:
                    // When the instrument holds no dongle record, the key read from the dongle is
                    // written to it through SetDongleInfo. A failed write gives an error-level
                    // message.
                    if (!CTG_Cytometer_RDC.CTG_CytometerBaseInfo.IsDongleExist)
                    {
                        if (!SetDongleInfo(dongleKey))
                        {
                            message = new CTG_Cytometer_RDC.ResultMessage(BelriZa.Properties.Resources.FaiedToApplyUSBConfiguration, CTG_Cytometer_RDC.MessageLevel.Error);
                            return false;
                        }
                    }
                    else if (dongleKey != CTG_Cytometer_RDC.CTG_CytometerBaseInfo.DongleKey)
                    {
                        // When a record exists, the stored key must equal the dongle's key
                        // exactly, by ordinal string comparison. Otherwise a mismatch message is
                        // set and false returns.
                        message = new CTG_Cytometer_RDC.ResultMessage(BelriZa.Properties.Resources.STRING_DongleNoMatch);
                        return false;
                    }
                    // On success, message is left as the caller passed it.
                    return true;
                default:
                    message = new CTG_Cytometer_RDC.ResultMessage(BelriZa.Properties.Resources.STRING_InvalidDongle);
                    return false;
            }
        }
        /// <summary>
        /// Edits cmdList in place. For every laser from GetListLasers(false) whose On flag is
        /// false, the first command carrying that laser's switch command ID gets its first
        /// parameter set to 0. Lasers with no matching command are skipped. Only the first match
        /// per laser changes, and matched commands need at least one parameter.
        /// </summary>
        private void GetLaserControlFromSwitchConfig(List<BelriZa.Command.CTG_Command> cmdList)
        {
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> listLasers = GetListLasers(false);
            List<CTG_Cytometer_RDC.HardWare.CTG_Laser> offLasers = listLasers.FindAll((CTG_Cytometer_RDC.HardWare.CTG_Laser laser) => !laser.On);
            foreach (CTG_Cytometer_RDC.HardWare.CTG_Laser offLaser in offLasers)
            {
                BelriZa.Command.ECommand lrCmd = GetLaserSwitchCmd(offLaser.ID);
                foreach (BelriZa.Command.CTG_Command cmd in cmdList)
                {
                    if (cmd.CmdType.CmdID == lrCmd)
                    {
                        cmd.ListPara[0] = 0;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds new command objects filled by Copy from cmdList and returns them. For each laser
        /// marked Use that the restriction from BelriZa_Factory reports as unavailable,
        /// the first matching switch command is edited. Writes go through the new objects, and
        /// lasers not marked Use are never checked.
        /// </summary>
        private List<BelriZa.Command.CTG_Command> GetLaserControlFromDongle(List<BelriZa.Command.CTG_Command> cmdList)
        {
            List<BelriZa.Command.CTG_Command> copiedList = new List<BelriZa.Command.CTG_Command>();
            for (int i = 0; i < cmdList.Count; i++)
            {
                BelriZa.Command.CTG_Command copy = new BelriZa.Command.CTG_Command();
                copy.Copy(cmdList[i]);
                copiedList.Add(copy);
            }
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            System.Collections.Generic.List<CTG_Cytometer_RDC.HardWare.CTG_Laser> listLasers = m_CytometerDevice.ControlBoard.GetListLasers(false);
            for (int j = 0; j < listLasers.Count; j++)
            {
                CTG_Cytometer_RDC.HardWare.CTG_Laser laser = listLasers[j];
                if (!laser.Use)
                {
                    continue;
                }
                BelriZa.Command.ECommand lrCmd = GetLaserSwitchCmd(laser.ID);
                bool available = restriction.CheckLaserAvailable(laser.ID);
                if (!available)
                {
                    BelriZa.Command.CTG_Command command = null;
                    for (int k = 0; k < copiedList.Count; k++)
                    {
                        command = copiedList[k];
                        if (command.CmdType.CmdID == lrCmd)
                        {
                            // A first parameter other than 1 is left as it is, so only a switch-on
                            // becomes a switch-off.
                            if (command.ListPara[0] != 1)
                            {
                                break;
                            }
                            command.ListPara[0] = 0;
                            break;
                        }
                    }
                }
            }
            return copiedList;
        }
        /// <summary>
        /// Applies the same on/off edit for command ID id to the Cmd_SoftInitialize,
        /// Cmd_SoftInitialize_SAS and Cmd_SoftInitialize_FAS operates. Each call runs before the
        /// result is tested, so all three are edited even when the first already changed. True
        /// returns if any of them changed.
        /// </summary>
        private bool ChangeInitializeOperateListByLaserControl(BelriZa.Command.ECommand id, bool enable)
        {
            bool changedNormal = false;
            bool changedSAS = false;
            bool changedFAS = false;
            BelriZa.Command.CTG_Operate operate = null;
            operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SoftInitialize);
            changedNormal = ChangeInitializeOperateListByLaserControl(operate, id, enable);
            operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SoftInitialize_SAS);
            changedSAS = ChangeInitializeOperateListByLaserControl(operate, id, enable);
            operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_SoftInitialize_FAS);
            changedFAS = ChangeInitializeOperateListByLaserControl(operate, id, enable);
            if (changedNormal || changedSAS)
            {
                return true;
            }
            return changedFAS;
        }
        /// <summary>
        /// Walks every command in the operate's list whose CmdID equals id and that has exactly one
        /// parameter. With enable true, 0 becomes 1; with enable false, 1 becomes 0; any other
        /// value stays. Example: enable true over commands holding 0 and 1 changes only the first
        /// and returns true. If both already held 1, it returns false.
        /// </summary>
        private bool ChangeInitializeOperateListByLaserControl(BelriZa.Command.CTG_Operate oper, BelriZa.Command.ECommand id, bool enable)
        {
            bool result = false;
            BelriZa.Command.CTG_Command command = null;
            for (int i = 0; i < oper.CmdList.ListCommand.Count; i++)
            {
                command = oper.CmdList.ListCommand[i];
                if (command.CmdType.CmdID != id || command.ListPara.Count != 1)
                {
                    continue;
                }
                if (command.ListPara[0] == 0)
                {
                    if (enable)
                    {
                        command.ListPara[0] = 1;
                        result = true;
                    }
                }
                else if (command.ListPara[0] == 1 && !enable)
                {
                    command.ListPara[0] = 0;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The feedback delegate is stored on m_CommandSend, so reading it returns whatever the
        /// sender currently holds.
        /// </summary>
        public BelriZa.Command.FeedbackOperate OperateFinished
        {
            get
            {
                return m_CommandSend.OperateFeedback;
            }
            set
            {
                m_CommandSend.OperateFeedback = value;
            }
        }

        /// <summary>
        /// Only sets the status field to SystemStartup. No command is sent, and 0 is always
        /// returned.
        /// </summary>
        public int StartWarmUp()
        {
            m_CytometerStatus = ECytometerStatus.SystemStartup;
            return 0;
        }

        //
        // 摘要:
        //     Stop Warm up
        //
        // 返回结果:
        //     0:success
        public int StopWarmUp()
        {
            // Only sets the status field back to Ready. No command is sent, and 0 is always
            // returned.
            m_CytometerStatus = ECytometerStatus.Ready;
            return 0;
        }
        //
        // 摘要:
        //     Does the cytometer support the sample carrier
        //
        // 参数:
        //   type:
        //     Sample carrier type
        //
        // 返回结果:
        //     True:the cytometer support false:the cytometer not support
        public bool IsSupportByCytometer(CTG_Cytometer_RDC.EnumSampleCarrierType type)
        {
            // Performs the same lookup as SetSampleCarrier without selecting anything. The
            // hardware mode, not m_UsedSamplingMode, decides which list is searched.
            if (HardwareSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                for (int i = 0; i < m_ListSampleCarrier.Count; i++)
                {
                    if (m_ListSampleCarrier[i].SampleCarrierSetting.SampleCarrierType == type)
                    {
                        return true;
                    }
                }
            }
            else if (HardwareSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.Automatic)
            {
                for (int j = 0; j < m_UniLoaderSampleCarrierList.Count; j++)
                {
                    if (m_UniLoaderSampleCarrierList[j].SampleCarrierSetting.SampleCarrierType == type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        //
        // 摘要:
        //     Start to clean swab
        //
        // 返回结果:
        //     0:success 1:failed 2:disconnect
        public int CleanSwab_Start()
        {
            BelriZa.Command.CTG_CommandList oper = new BelriZa.Command.CTG_CommandList
            {
                CmdListWait = true
            };
            BelriZa.Command.CTG_Operate operate = null;
            // Only SIPPER_CARRIER_TUBES and the three SipperTube modes have swab-cleaning operates. In any
            // other mode the list is sent with no commands, and no indicator commands are ever
            // added.
            if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_Operate_CleanSwab_Start_FAS);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_Operate_CleanSwab_Start_Automation);
            }
            if (operate != null)
            {
                oper.Append(operate.CmdList);
            }
            // The list carries the current CytometerStatus, so the status sent with this operate
            // is the one the instrument already had.
            oper.CytometerStatus = CytometerStatus;
            oper.OperateType = CTG_Cytometer_RDC.EnumOperateType.CleanSwab_Start;
            m_CommandSend.SendCommand(oper);
            if (oper.CmdListSuccess)
            {
                return 0;
            }
            if (oper.IsDisconnect)
            {
                return 2;
            }
            return 1;
        }
        //
        // 摘要:
        //     Stop to clean swab
        //
        // 返回结果:
        //     0:success 1:failed 2:disconnect
        public int CleanSwab_Stop()
        {
            BelriZa.Command.CTG_CommandList oper = new BelriZa.Command.CTG_CommandList
            {
                CmdListWait = true
            };
            BelriZa.Command.CTG_Operate operate = null;
            // This uses the same mode mapping as CleanSwab_Start, with the stop operates.
            if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_Operate_CleanSwab_Stop_FAS);
            }
            else if (m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == CTG_Cytometer_RDC.EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(BelriZa.Command.ECommand.Cmd_Operate_CleanSwab_Stop_Automation);
            }
            if (operate != null)
            {
                oper.Append(operate.CmdList);
            }
            // The current status is passed through unchanged, as in the start method.
            oper.CytometerStatus = CytometerStatus;
            oper.OperateType = CTG_Cytometer_RDC.EnumOperateType.CleanSwab_Stop;
            m_CommandSend.SendCommand(oper);
            // As in the other sequences, success is tested before disconnect when choosing among
            // 0, 2 and 1.
            if (oper.CmdListSuccess)
            {
                return 0;
            }
            if (oper.IsDisconnect)
            {
                return 2;
            }
            return 1;
        }
    }
}

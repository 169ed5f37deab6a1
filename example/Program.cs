// The start: does the acquisition application's part against the CytCtrl stand-in and prints what
// the library reports back.
using System;
using System.Threading;
using BelriZa;
using BelriZa.Command;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CytCtrl_StandIn;

namespace BelriZa.Example
{
    public static class Program
    {
        public static int Main()
        {
            CytCtrlStandIn.Start();
            ICytometer cytometer = Start();
            Console.WriteLine("Channels: " + string.Join(", ", cytometer.CytometerInfo.ListChannels.ConvertAll(c => c.Channel.ChannelName)));
            Console.WriteLine("Connect: " + cytometer.Connect());
            Console.WriteLine("PowerOn: " + cytometer.PowerOn() + ", status " + Wait(cytometer, ECytometerStatus.PowerOn));
            Console.WriteLine("Initialize: " + cytometer.Initialize() + ", status " + Wait(cytometer, ECytometerStatus.Ready));
            Console.WriteLine("CollectRun: " + cytometer.CollectRun() + ", status " + Wait(cytometer, ECytometerStatus.Collecting));
            int[] events = new int[0];
            long valueCount = 0;
            for (int i = 0; i < 20; i++)
            {
                valueCount += cytometer.CollectEvent(ref events);
                Thread.Sleep(25);
            }
            Console.WriteLine("Event values read: " + valueCount + ", Total events " + cytometer.Total + ", Speed " + cytometer.Speed);
            Console.WriteLine("CollectStop: " + cytometer.CollectStop() + ", status " + Wait(cytometer, ECytometerStatus.Ready));

            bool read = cytometer.ReadLaserPower(EnumLaser_ID.EnumLaser_ID_1, out int power, out int high, out int low, 100);
            Console.WriteLine("Laser 1 power: " + read + ", power " + power + ", high " + high + ", low " + low);
            Console.WriteLine("Exit: " + cytometer.Exit(false));
            return 0;
        }

        /// <summary>
        /// Creates the instrument and gives it its configuration the way the acquisition
        /// application does: device and parameter configuration through the adaptor, the command
        /// types and the stored operates.
        /// </summary>
        public static ICytometer Start()
        {
            ICytometer cytometer = BelriZa_Factory.CreateInstrument(CytometerType.Cytometer);
            CTG_CytometerInfo_Adaptor adaptor = new CTG_CytometerInfo_Adaptor();
            CTG_CytometerInfo_Adaptor.Current_CytometerInfo_Adaptor = adaptor;
            CytometerInfo info = adaptor.GenerateCytometerInfo();
            if (info == null)
            {
                // First run: no detector configuration yet, so the application makes one.
                CreateDetectorConfiguration(adaptor);
                adaptor = new CTG_CytometerInfo_Adaptor();
                CTG_CytometerInfo_Adaptor.Current_CytometerInfo_Adaptor = adaptor;
                info = adaptor.GenerateCytometerInfo();
            }
            CTG_Command_Factory.CommandTypeManage.InitCommandType(info);
            CTG_Command_Factory.OperateManage.Load();
            cytometer.CytometerDevice = adaptor.HardWareSetup;
            cytometer.CytometerParameter = adaptor.SoftWareSetup;
            cytometer.CytometerAdaptor = adaptor;
            cytometer.CytometerInfo = info;
            return cytometer;
        }

        /// <summary>
        /// Names FSC and the first four channels of the first WDM (SSC, FL1-FL3, each with its
        /// filter), gives them their own AD and DA numbers, and saves both configurations.
        /// </summary>
        private static void CreateDetectorConfiguration(CTG_CytometerInfo_Adaptor adaptor)
        {
            CTG_ControlBoard board = adaptor.HardWareSetup.ControlBoard;
            CTG_WDMChannelRelationManage relations = new CTG_WDMChannelRelationManage { WDMChannelRelationName = "Default" };
            relations.ConstructDefaultDatas(board);
            string[] names = { "SSC", "FL1", "FL2", "FL3" };
            string[] filters = { "488/8", "525/40", "585/42", "690/50" };
            int next = 0;
            foreach (CTG_WDMChannelReleation relation in relations.ListWDMChannelReleation)
            {
                if (relation.WDM_ID == EnumWDM_ID.EnumWDM_ID_1 && next < names.Length)
                {
                    relation.FluorescenceName = names[next];
                    relation.Filter = filters[next++];
                }
                else if (relation.ChannelName != "FSC")
                {
                    continue;
                }
                CTG_WDMChannel channel = board.FindChannelByID(relation.HID);
                channel.ADID = next;
                channel.DAID = next;
            }
            adaptor.SoftWareSetup.ListAllWDMChannelRelationManage.Add(relations);
            adaptor.SoftWareSetup.DefaultWDMChannelRelationName = relations.WDMChannelRelationName;
            adaptor.SoftWareSetup.SaveData();
            adaptor.HardWareSetup.SaveConfigFile();
        }

        /// <summary>Polls the status as the host does until the state is reached or 5 s pass.</summary>
        public static ECytometerStatus Wait(ICytometer cytometer, ECytometerStatus state)
        {
            for (int i = 0; i < 50 && cytometer.CytometerStatus != state; i++)
            {
                cytometer.SendCommand(CTG_Command_Factory.CreateCommand(ECommand.Cmd_Status));
                Thread.Sleep(100);
            }
            return cytometer.CytometerStatus;
        }
    }
}

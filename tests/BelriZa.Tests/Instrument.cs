using System;
using System.Collections.Generic;
using System.Linq;
using BelriZa.Example;
using CytCtrl_StandIn;
using Xunit;

// The library's command worker waits on named events that every instrument in a process shares,
// so the tests use one instrument, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelriZa.Tests
{
    /// <summary>The instrument of the whole run, started as the example starts it.</summary>
    internal static class Instrument
    {
        private static ICytometer s_cytometer;

        public static CytCtrlStandIn StandIn => CytCtrlStandIn.Start();

        public static ICytometer Cytometer
        {
            get
            {
                if (s_cytometer == null)
                {
                    StandIn.ToString();
                    s_cytometer = Program.Start();
                }
                return s_cytometer;
            }
        }

        /// <summary>Connects, powers on and initialises where the instrument is not Ready yet.</summary>
        public static ICytometer Ready()
        {
            ICytometer cytometer = Cytometer;
            if (cytometer.CytometerStatus != ECytometerStatus.Ready)
            {
                Assert.True(cytometer.Connect());
                cytometer.PowerOn();
                Assert.Equal(ECytometerStatus.PowerOn, Program.Wait(cytometer, ECytometerStatus.PowerOn));
                Assert.Equal(0, cytometer.Initialize());
                Assert.Equal(ECytometerStatus.Ready, Program.Wait(cytometer, ECytometerStatus.Ready));
            }
            return cytometer;
        }

        /// <summary>Runs the action and returns the ids of the commands the stand-in received meanwhile.</summary>
        public static List<ReceivedCommand> Sent(Action action)
        {
            StandIn.ClearReceivedCommands();
            action();
            return StandIn.GetReceivedCommands().ToList();
        }
    }
}

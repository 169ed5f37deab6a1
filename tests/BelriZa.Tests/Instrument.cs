using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelriZa.Command;
using BelriZa.Example;
using CMN_Patterns.Observer;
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

        /// <summary>A command by id with these parameters.</summary>
        public static CTG_Command Command(ECommand id, params int[] parameters)
        {
            CTG_Command command = CTG_Command_Factory.CreateCommand(id);
            command.ListPara.AddRange(parameters);
            return command;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 60 && !condition(); i++) Thread.Sleep(50);
        }

        /// <summary>Waits until the stand-in has received a command of this id, and checks that it has.</summary>
        public static void WaitFor(int id)
        {
            WaitUntil(() => StandIn.GetReceivedCommands().Any(c => c.Id == id));
            Assert.Contains(StandIn.GetReceivedCommands(), c => c.Id == id);
        }

        /// <summary>A waited command queued after everything else returns once all before it ran.</summary>
        public static void Drain(ICytometer cytometer) => cytometer.SendCommand(Waited(ECommand.Cmd_SoftIsConnect));

        /// <summary>Gives stored operates these commands during the body, then their own lists back.</summary>
        public static void WithOperates(Action body, params (ECommand id, CTG_Command[] commands)[] operates)
        {
            IOperateManage manage = CTG_Command_Factory.OperateManage;
            var saved = operates.Select(o => { var keep = new CTG_CommandList(); keep.Copy(manage.GetOperate(o.id).CmdList); return keep; }).ToList();
            try
            {
                foreach (var o in operates)
                {
                    var given = new CTG_CommandList();
                    foreach (CTG_Command command in o.commands) given.Add(command);
                    manage.GetOperate(o.id).CmdList.Copy(given);
                }
                body();
            }
            finally
            {
                for (int i = 0; i < operates.Length; i++) manage.GetOperate(operates[i].id).CmdList.Copy(saved[i]);
            }
        }

        /// <summary>A command by id with these parameters that its sender waits for.</summary>
        public static CTG_Command Waited(ECommand id, params int[] parameters)
        {
            CTG_Command command = Command(id, parameters);
            command.CmdWait = true;
            return command;
        }

        /// <summary>Sends a waited command through the instrument and checks it succeeded.</summary>
        public static CTG_Command SendWaited(ECommand id, params int[] parameters)
        {
            CTG_Command command = Waited(id, parameters);
            Cytometer.SendCommand(command);
            Assert.True(command.IsSuccess(), id + " failed: " + command.CmdResult);
            return command;
        }
    }

    /// <summary>Records what the instrument notifies, with the feedback text at that moment.</summary>
    internal sealed class Notifications : IObserver
    {
        private readonly List<(int code, string text)> m_heard = new List<(int, string)>();

        public void Update(ISubject subject, int message)
        {
            lock (m_heard) m_heard.Add((message, ((ICytometer)subject).GetCommandFeedback()));
        }

        /// <summary>What was heard so far, in order.</summary>
        public (int code, string text)[] Heard { get { lock (m_heard) return m_heard.ToArray(); } }

        public int[] Codes { get { lock (m_heard) return m_heard.Select(h => h.code).ToArray(); } }

        public void Clear() { lock (m_heard) m_heard.Clear(); }

        /// <summary>What was heard so far; forgotten in the same step.</summary>
        public (int code, string text)[] Take() { lock (m_heard) { var taken = m_heard.ToArray(); m_heard.Clear(); return taken; } }
    }
}

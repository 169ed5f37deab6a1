/*
 * Holds two process-wide wait-time settings, defaulting to 5000 for command replies and 200 for
 * data; any setter call changes the value for every later reader.
 */
using log4net;

namespace BelriZa.Command
{
    /// <summary>
    /// 协议时间设定
    /// </summary>
    public class CTG_CommandTime
    {
        private static int m_nWaitTimeCommand = 5000;
        private static int m_nWaitTimeData = 200;

        public static int WaitTimeCommand
        {
            get { return m_nWaitTimeCommand; }
            set { m_nWaitTimeCommand = value; }
        }

        public static int WaitTimeData
        {
            get { return m_nWaitTimeData; }
            set { m_nWaitTimeData = value; }
        }



    }

}

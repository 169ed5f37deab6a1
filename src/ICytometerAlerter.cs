/*
 * Controls the alarm sounder. The ring handler, mute handler and auto-mute delay can only be set,
 * and MuteAlerter silences the alarm on demand.
 */
namespace BelriZa
{
    public interface ICytometerAlerter
    {
        AlerterRingDelegate AlerterRingEvent
        {
            set;
        }

        AlerterRingDelegate AlerterMuteEvent
        {
            set;
        }
        int AutoMuteAfterAlarm
        {
            set;
        }

        void MuteAlerter();
    }
}

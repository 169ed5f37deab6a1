// Stand-in for the maker's CMN_Patterns assembly (observer part): a subject that
// keeps a list of observers and tells each of them a numeric message code.
using System;
using System.Collections.Generic;

namespace CMN_Patterns.Observer
{
    /// <summary>
    /// Receives the numeric codes a subject publishes. The subject is passed along so an
    /// observer can read the details (for a cytometer, e.g. GetCommandFeedback) while it
    /// handles the code.
    /// </summary>
    public interface IObserver
    {
        void Update(ISubject subject, int message);
    }

    /// <summary>Something observers can register with.</summary>
    public interface ISubject
    {
        void Attach(IObserver observer);
        void Detach(IObserver observer);
    }

    /// <summary>
    /// Thread-safe subject. Notify calls every observer attached at that moment, in the
    /// order they were attached, on the caller's thread. An exception thrown by an
    /// observer propagates to the caller of Notify and the remaining observers are skipped.
    /// </summary>
    public class Subject : ISubject
    {
        private readonly List<IObserver> m_observers = new List<IObserver>();
        private readonly object m_lock = new object();

        public Subject()
        {
        }

        /// <summary>Adds an observer; attaching the same observer twice has no effect.</summary>
        public void Attach(IObserver observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException(nameof(observer));
            }
            lock (m_lock)
            {
                if (!m_observers.Contains(observer))
                {
                    m_observers.Add(observer);
                }
            }
        }

        /// <summary>Removes an observer; detaching one that is not attached has no effect.</summary>
        public void Detach(IObserver observer)
        {
            if (observer == null)
            {
                return;
            }
            lock (m_lock)
            {
                m_observers.Remove(observer);
            }
        }

        /// <summary>Tells every attached observer the message code.</summary>
        protected virtual void Notify(int message)
        {
            IObserver[] snapshot;
            lock (m_lock)
            {
                snapshot = m_observers.ToArray();
            }
            foreach (IObserver observer in snapshot)
            {
                observer.Update(this, message);
            }
        }
    }
}

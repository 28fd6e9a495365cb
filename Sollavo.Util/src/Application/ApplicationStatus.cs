/*
 * Holds a mutable snapshot of an application's lifecycle: a status string, a message, when the
 * current status began, how long it is expected to last and when the application last started. The
 * STATUS_ constants list the expected status values, but the Status setter accepts any string.
 * getTimeLeft reads StartTime and StatusDuration, so both should be set before it is called.
 */
using System;

namespace Sollavo.Util.Application
{
    public class ApplicationStatus
    {
        public const string STATUS_NOT_STARTED = "Not started";
        public const string STATUS_STOPPED = "Stopped";
        public const string STATUS_STARTED = "Started";
        public const string STATUS_STOPPING = "Stopping";
        public const string STATUS_STARTING = "Starting";
        public const string STATUS_RESTARTING = "Restarting";
        private string m_status;
        private int m_statusDuration;
        private string m_message;
        private DateTime m_startTime;
        /// <summary>
        /// Kept apart from StartTime, which marks when the current status began and is the value
        /// getTimeLeft measures from.
        /// </summary>
        private DateTime m_applicationLastStarted;



        public ApplicationStatus() { }

        public string Status
        {
            get
            {
                return m_status;
            }
            set
            {
                m_status = value;
            }
        }

        public int StatusDuration
        {
            get
            {
                return m_statusDuration;
            }
            set
            {
                m_statusDuration = value;
            }
        }

        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
            }
        }
        public DateTime StartTime
        {
            get
            {
                return m_startTime;
            }
            set
            {
                m_startTime = value;
            }
        }
        public TimeSpan getTimeLeft()
        {
            TimeSpan timeElapsed = System.DateTime.Now.Subtract(this.StartTime);
            TimeSpan statusDuration = new TimeSpan(0, this.StatusDuration, 0); // StatusDuration is in minutes

            // Once the duration is used up the result is zero, never negative: a 10-minute status
            // started 12 minutes ago gives 0, and one started 4 minutes ago gives 6 minutes.
            if (timeElapsed > statusDuration) return new TimeSpan(0);
            else return statusDuration.Subtract(timeElapsed);
        }

        public DateTime ApplicationLastStarted
        {
            get { return this.m_applicationLastStarted; }
            set { this.m_applicationLastStarted = value; }
        }
    }
}

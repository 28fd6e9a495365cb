using System;

namespace Sollavo.Util.Authentication
{
    /// <summary>
    /// Stores the attempted sign-in information, like a transient tryLogin state
    /// </summary>
    public class SignInAttempt
    {
        // member variables

        private DateTime m_startTime;
        private int m_numAttempts;
        /// <summary>
        /// Left null by the constructor until a caller assigns it.
        /// </summary>
        private string m_userName;


        /// <summary>
        /// Constructor, creates an instance of SignInAttempt
        /// </summary>
        public SignInAttempt()
        {
            // Local time, so compare it with other DateTime.Now values, not UTC ones, when timing
            // the attempt window.
            m_startTime = DateTime.Now;
            // Nothing here caps or resets the count.
            m_numAttempts = 0;
        }


        // public properties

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

        public int NumAttempts
        {
            get
            {
                return m_numAttempts;
            }

            set
            {
                m_numAttempts = value;
            }
        }

        public String UserName
        {
            get
            {
                return m_userName;
            }

            set
            {
                m_userName = value;
            }
        }
    }
}

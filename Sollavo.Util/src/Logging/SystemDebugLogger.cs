using System;
using System.Diagnostics;
using NSpring.Logging;

namespace Sollavo.Util.Logging
{
    /// <summary>
    /// Defines a Logger that forwards events to the <see cref="Debug"/>
    /// default debug log.
    /// </summary>
    public sealed class SystemDebugLogger : Logger
    {
        /// <summary>The default category to use.</summary>
        String defaultCategory;

        /// <summary>
        /// Constructs a logger to forward log events directly to Debug.
        /// If non-null a <see cref="TraceListener"/> will be added as a <see cref="Debug"/> listener.
        /// </summary>
        /// <param name="listener">
        ///     The <see cref="TraceListener"/> to add to <see cref="Debug"/> listeners, or <c>null</c> if none.
        /// </param>
        public SystemDebugLogger(TraceListener listener = null)
        {
            // Render the message only and ignore other attributes.
            this.eventFormatter = new NSpring.Logging.EventFormatters.PatternEventFormatter("{message}");

            // Set up our buffered defaults for logging through Debug
            Debug.AutoFlush = false;
            // Events are buffered rather than written one by one. Debug.AutoFlush is off too, so
            // listeners are not flushed on each write.
            this.IsBufferingEnabled = true;
            // The interval is in milliseconds: 10000 ms is 10 s.
            this.AutoFlushInterval = 10000; // Write out the buffer ever 10 sec,
                                            // but also at completion of a write of _all_ buffered data.

            if (listener != null)
            {
                // Debug.Listeners is shared by the whole process. Each logger built with a
                // listener adds one more, and every Debug output goes to all of them.
                Debug.Listeners.Add(listener);
            }
        }

        /// <summary>
        /// Determines the default category to use when the event 
        /// being written does not have one.
        /// </summary>
        public String DefaultCategory
        {
            get { return defaultCategory; }
            set
            {
                // Blank and null are stored the same way. "  " becomes null, and " trades "
                // becomes "trades".
                if (value != null)
                {
                    // Ensure consistent representation of all nulls.
                    value = value.Trim();
                    if (value.Equals(""))
                    {
                        value = null;
                    }
                    defaultCategory = value;
                }
                else
                {
                    defaultCategory = null;
                }
            }
        }

        /// <summary>
        /// Writes a single event to the <see cref="Debug"/> default <see cref="TraceListener"/>.
        /// </summary>
        /// <param name="_event">
        ///     The event to write.
        /// </param>
        protected override void Write(Event _event)
        {
            if (_event.Category == null)
            {
                Debug.WriteLine(eventFormatter.Format(_event), defaultCategory);
            }
            else
            {
                Debug.WriteLine(eventFormatter.Format(_event), _event.Category);
            }
        }

        /// <summary>
        /// Writes a batch of events to the indicated <see cref="Debug"/> default System <see cref="TraceListener"/>
        /// </summary>
        /// <param name="events">
        ///     The array of events to write.
        /// </param>
        /// <param name="length">
        ///     The number of events to write.
        /// </param>
        protected override void Write(Event[] events, Int32 length)
        {
            if (defaultCategory == null)
            {
                for (Int32 i = 0; i < length; i++)
                {
                    Debug.WriteLine(eventFormatter.Format(events[i]), events[i].Category);
                }
            }
            else
            {
                for (Int32 i = 0; i < length; i++)
                {
                    Debug.WriteLine(eventFormatter.Format(events[i]), events[i].Category ?? defaultCategory);
                }
            }
            Debug.Flush();
        }
    }
}

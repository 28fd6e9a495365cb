/*
 * Checks the serialization helpers. JSON writes enums by name and dates in ISO form, and a
 * wrapping converter writes date-only values as JavaScript Date expressions. Service exceptions
 * are round-tripped through BinaryFormatter, and the exception HTML report is checked for
 * escaping. A cache that shares objects only within one remoting call context is tested, including
 * the path where the update time rides in SerializationInfo.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sollavo.Util.Exceptions;
using Sollavo.Util.Locking;
using Sollavo.Util.Scheduling;
using Sollavo.Util.Serialization;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class SerializationTests
    {
        /// <summary>
        /// Job has public fields and no attributes, and the expected JSON lists them in declaration
        /// order.
        /// </summary>
        public class Job
        {
            public string Name;
            public DateTime Due;
            public ScheduleUnit Unit;
            public string Note;
        }

        [Fact]
        public void JsonSerializerAndDateConverter()
        {
            var job = new Job { Name = "close", Due = new DateTime(2020, 1, 5, 17, 30, 0), Unit = ScheduleUnit.Weeks };
            // The output shows the enum written by name, the date with no offset, and the null
            // Note kept as an explicit null.
            string json = JSONSerializer.serializeToString(job);
            Assert.Equal("{\"Name\":\"close\",\"Due\":\"2020-01-05T17:30:00\",\"Unit\":\"Weeks\",\"Note\":null}", json);
            var back = (Job)JSONSerializer.deserializeFromString(json, typeof(Job));
            Assert.Equal(new object[] { job.Due, ScheduleUnit.Weeks }, new object[] { back.Due, back.Unit });
            // Reading also accepts an enum's number, so 2 maps to Months.
            Assert.Equal(ScheduleUnit.Months, JSONSerializer.deserializeFromString<Job>("{\"Unit\":2}").Unit);

            // The wrapping converter writes a midnight date as new Date("Jan 05 2020") and reads
            // that form back. A value with a time goes through the ISO converter. A plain quoted
            // date string makes reading throw the base Exception type, which Assert.Throws matches
            // exactly.
            var dates = new JavaScriptDateStringConverter(new IsoDateTimeConverter());
            string day = JsonConvert.SerializeObject(new DateTime(2020, 1, 5), dates);
            Assert.Equal("new Date(\"Jan 05 2020\")", day);
            Assert.Equal(new DateTime(2020, 1, 5), JsonConvert.DeserializeObject<DateTime>(day, dates));
            Assert.Equal("\"2020-01-05T17:30:00\"", JsonConvert.SerializeObject(job.Due, dates));
            Assert.Throws<Exception>(() => JsonConvert.DeserializeObject<DateTime>("\"2020-01-05\"", dates));
        }

        [Fact]
        public void ServiceExceptionsCrossBinaryFormatter()
        {
            // Each exception comes back with the same message and flagged client-friendly. The
            // inner exception's message is also compared, and it is null on both sides for the
            // LockingException.
            foreach (ServiceException sent in new ServiceException[] { new UserVisibleException("Try later", new IOException("disk full")), new LockingException("quote") })
            {
                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, sent);
                stream.Position = 0;
                var back = (ServiceException)new BinaryFormatter().Deserialize(stream);
                Assert.Equal(sent.Message, back.Message);
                Assert.True(back.IsClientFriendly);
                Assert.Equal(sent.InnerException?.Message, back.InnerException?.Message);
            }
        }

        [Fact]
        public void ServiceExceptionDetailsAndAnEmptyOne()
        {
            // A LockingException built without a message is not client-friendly and has no
            // friendly message.
            var empty = new LockingException();
            Assert.False(empty.IsClientFriendly);
            Assert.Null(empty.FriendlyMessage);

            // The inner exception's message is HTML-encoded and followed by a <br />, so the
            // markup it carries never appears as a raw tag.
            string html = new ServiceException("Import failed", new IOException("<b>prices.csv</b> is locked"), true).getInfoHTML();
            Assert.Contains("Message: &lt;b&gt;prices.csv&lt;/b&gt; is locked<br />", html);
            Assert.DoesNotContain("<b>", html);
        }

        [Fact]
        public void RemoteSerializationCacheSharesObjectsPerCallContext()
        {
            // GetInstance returns a shared cache and the call context is set per thread, so the
            // finally block clears the context whatever the asserts do.
            var cache = RemoteSerializationCache<string, string>.GetInstance();
            var call = new RemoteContextData { CallContextKey = "call-1", ClientCallStartTime = new DateTime(2020, 1, 1) };
            try
            {
                cache.Initialise();
                Assert.False(cache.AddOrUpdate("k", "v0"));                 // no remoting context: disabled
                RemoteContextData.SetContext(call);
                Assert.True(cache.AddOrUpdate("k", "v1"));
                Assert.False(cache.AddOrUpdate("k", "v2"));                 // an update keeps the first object
                Assert.Equal("v1", cache.Get("k"));

                // Get on a missing key waits. The reader thread joins the same call context and
                // blocks until Add on this thread supplies "late". The 100 ms sleep lets the
                // reader start waiting first, and the 5 second Join bounds the test if it never
                // wakes.
                string late = null;
                var reader = new Thread(() => { RemoteContextData.SetContext(call); late = cache.Get("late"); }) { IsBackground = true };
                reader.Start();
                Thread.Sleep(100);
                cache.Add("late", "arrived");                                // wakes the waiting reader
                Assert.True(reader.Join(5000));
                Assert.Equal("arrived", late);

                // A different call context sees none of call-1's entries.
                RemoteContextData.SetContext(new RemoteContextData { CallContextKey = "call-2" });
                Assert.False(cache.Contains("k"));

                // without a context, the update time travels in the serialization info
                cache.Initialise(true, false);
                RemoteContextData.SetContext(null);
                var info = new SerializationInfo(typeof(string), new FormatterConverter());
                // With the info passed through, Get returns the first value sent rather than the
                // later Add. Afterwards the info holds a contextUpdateTime entry of type DateTime.
                cache.AddOrUpdate("x", "sent", info);
                cache.Add("x", "received", info);
                Assert.Equal("sent", cache.Get("x", info));
                Assert.Equal(typeof(DateTime), info.GetValue("contextUpdateTime", typeof(DateTime)).GetType());
            }
            finally
            {
                // This runs even when an assert fails, leaving the test thread with no call
                // context.
                RemoteContextData.SetContext(null);
            }
        }
    }
}

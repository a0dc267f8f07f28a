using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace NETRemoting.Core
{
    /// <summary>
    /// This is the wrapper class that is used for
    /// communication between the client and the server in remoting
    /// </summary>
    public class RemotingObject : MarshalByRefObject
    {
        private static TcpChannel channel;

        private static EventHandler evtOnGetStatistics;

        /// <summary>
        /// Total files to be processed
        /// </summary>
        public static int TotalFiles { get; set; }

        /// <summary>
        /// Number of files that have been processed
        /// </summary>
        public static int ProcessedFiles { get; set; }

        /// <summary>
        /// Current file being processed
        /// </summary>
        public static string CurrentFile { get; set; }

        /// <summary>
        /// Number of errors encountered
        /// </summary>
        public static int Errors { get; set; }

        /// <summary>
        /// TCP port number used for remoting communication
        /// </summary>
        public static int Port { get; set; }

        /// <summary>
        /// name of the remote object
        /// </summary>
        internal static string ObjectUri { get; set; }

        static RemotingObject()
        {
            ObjectUri = "RemotingObject.rem";
        }

        /// <summary>
        /// This method is used by the client to call
        /// a method of this class.
        /// This creates a new instance of this class with the
        /// same Object URI Id, so that the communication is established
        /// between the server and the client
        /// </summary>
        /// <returns>Instance of the object set up for remoting</returns>
        public static RemotingObject GetClientRemotingObject()
        {
            string url = "tcp://localhost:" + Port.ToString() +
                "/" + ObjectUri;

            // Returns a proxy without contacting the server; a missing server shows only when a
            // member such as KeepAlive is called.
            return Activator.GetObject(typeof(RemotingObject),url)
                as RemotingObject;
        }


        /// <summary>
        /// Starts the remoting server.
        /// </summary>
        public static void StartRemoting()
        {
            // A second start without StopRemoting is refused, since the port and channel are
            // already registered; the running channel is left as it is.
            if (channel != null)
            {
                throw new InvalidOperationException(Properties.Resources.strAlreadyStarted);
            }

            try
            {
                IDictionary channelProperties = new Hashtable();
                channelProperties["port"] = Port;
                // Only connections from the local machine are accepted on this port.
                channelProperties["rejectRemoteRequests"] = true;

                channel = new TcpChannel(channelProperties, null, null);
                ChannelServices.RegisterChannel(channel, false);
                // Singleton mode makes every client call reach one server instance; the figures
                // are static anyway, so all callers read the same values.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemotingObject), ObjectUri, WellKnownObjectMode.Singleton);
            }
            catch (Exception exc)
            {
                // Clears any partly registered channel so StartRemoting can be retried after the
                // error is rethrown.
                StopRemoting();
                throw exc;
            }
        }

       

        /// <summary>
        /// Stops the remoting server
        /// </summary>
        public static void StopRemoting()
        {
            try
            {
                if (channel != null)
                {
                    ChannelServices.UnregisterChannel(channel);
                }
            }
            catch (Exception )
            {
            }
            finally
            {
                // Reset even if unregistering failed, so a later StartRemoting is not blocked by
                // the guard.
                channel = null;
            }
        }


        /// <summary>
        /// Occurs when progress statistics are updated
        /// </summary>
        public static event EventHandler GetStatisticsEvent
        {
            add
            {
                EventHandler current = evtOnGetStatistics;

                //Add the client event handler to the event in an thread-safe way
                EventHandler snapshot;
                // Lock-free add: combine with the snapshot, then publish only if the field still
                // holds that snapshot; if another thread changed it meanwhile, retry with the
                // value CompareExchange returned, so no concurrent subscription is lost.
                do
                {
                    snapshot = current;
                    EventHandler toBeAddedEvent = (EventHandler)Delegate.Combine(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref evtOnGetStatistics, toBeAddedEvent, snapshot);
                } while (current != snapshot);

            }
            remove
            {
                EventHandler current = evtOnGetStatistics;

                //Remove the client event handler from the event in an thread-safe way
                EventHandler snapshot;
                // Same compare-and-retry loop as add; removing a handler that was never added
                // leaves the list unchanged and the loop ends on the first pass.
                do
                {
                    snapshot = current;
                    EventHandler toBeRemovedEvent = (EventHandler)Delegate.Remove(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref evtOnGetStatistics, toBeRemovedEvent, snapshot);
                } while (current != snapshot);

            }
        }

        /// <summary>
        /// Returns a Date-Time object stamped with current time
        /// </summary>
        public DateTime KeepAlive()
        {
            // Clients can call this to check that the worker process still answers.
            return DateTime.Now;
        }

        /// <summary>
        /// Fetch latest statistics
        /// </summary>
        public void GetStatistics(out int totalFiles, out int processedFiles, out int errors, out string currentFile)
        {
            //Raise event client can use to call GetStatistics
            try
            {
                // Copy the delegate to a local so a concurrent remove between the null check and
                // the call cannot leave a null to invoke.
                EventHandler getStatisticsEvent = evtOnGetStatistics;

                if (getStatisticsEvent != null)
                {
                    // Handlers run in the server process before the figures are copied, so the
                    // worker can refresh the static properties and the caller gets them in the
                    // same call.
                    getStatisticsEvent(null, EventArgs.Empty);
                }
            }
            catch
            {
            }

            //Copy to the remote client
            totalFiles = TotalFiles;
            processedFiles = ProcessedFiles;
            errors = Errors;
            currentFile = CurrentFile;
        }

    }

}

/*
 * Reports errors and game events to Flurry analytics and to the game server. A single shared
 * instance, created on the first sharedManager call, hooks both unhandled domain exceptions and
 * Assert or Exception log messages. Each of these becomes an ERROR_EVENT that is logged to Flurry
 * and then posted through reportEvent with the standard player report merged in. setPlayer must
 * run before errors arrive, because building that report reads the player; until then the report
 * step throws and the handler's catch only writes the message to the log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia
{
    public class AnalyticsManager {

        private FlurryAgent analytics;
        /// <summary>
        /// Set only by sharedManager; constructing the class directly makes a separate instance
        /// that also subscribes both handlers.
        /// </summary>
        public static AnalyticsManager instance;
        private readonly string ERROR_EVENT = "ERROR_EVENT";

        /// <summary>
        /// Gates every Flurry and server call in this class; nothing shown changes it from true.
        /// </summary>
        private bool usingAnalytics = true;
        /// <summary>
        /// True only while reportEvent's catch block is reporting its own failure, so a failure
        /// inside that report returns at once instead of recursing.
        /// </summary>
        private bool reportingCrash = false;
        private IPlayer player;

        public AnalyticsManager() {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            LogManager.sharedManager().RegisterForLogs(Logger_LogReceived);
            if (usingAnalytics) {
                analytics = new FlurryAgent();
            }
        }

        public static AnalyticsManager sharedManager() {
            if (instance == null) {
                instance = new AnalyticsManager();
            }
            return instance;
        }

        public void setPlayer(IPlayer player) {
            this.player = player;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The runtime allows non-Exception throw objects; those are ignored rather than cast.
            if ((e == null) || (e.ExceptionObject == null))
                return;
            if (!(e.ExceptionObject is Exception))
                return;
            try
            {
                var exception = (Exception)e.ExceptionObject;
                FireErrorEvent(exception, e.IsTerminating);
            }
            catch (Exception ex)
            {
                // Debug.Log writes a Log-type message, which Logger_LogReceived ignores, so a
                // failed report does not loop back into another error event.
                Debug.Log(ex.Message);
            }
        }

        void Logger_LogReceived(string logString, string stackTrace, LogType type)
        {
            // Only Assert and Exception messages become error events; Log, Warning and Error
            // messages pass without a report.
            if ((type != LogType.Assert) 
                && (type != LogType.Exception))
                return;
            try
            {
                FireErrorEvent(logString, stackTrace);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        private void FireErrorEvent(string excepStr, string stackTrace)
        {
            if (usingAnalytics)
            {
                var logData = new Dictionary<string, string> {
                    {"StackTrace", stackTrace},
                    {"Message", excepStr}
                };
                // The same fields go to Flurry as they are and to the server merged with the
                // standard report, where a standard key always wins over a field of the same name.
                analytics.logEvent(ERROR_EVENT, logData);
                reportEvent(ERROR_EVENT,
                            Reporter.makeStandardReportWithParameters(this.player,
                                                                      logData));
            }
        }

        private void FireErrorEvent(Exception e, bool isTerminating)
        {
            if (usingAnalytics)
            {
                // isTerminating is sent as the text True or False from bool.ToString.
                var logData = new Dictionary<string, string> {
                    {"StackTrace", e.StackTrace},
                    {"isTerminating", isTerminating.ToString()},
                    {"Message", e.Message},
                    {"Source", e.Source}
                };
                analytics.logEvent(ERROR_EVENT, logData);
                reportEvent(ERROR_EVENT,
                            Reporter.makeStandardReportWithParameters(this.player,
                                                                      logData));
            }
        }

        public void startSession() {
            if (usingAnalytics) {
                analytics.onStartSession(GameConfig.data.FLURRY_API_KEY);
            }
        }

        public void endSession() {
            if (usingAnalytics) {
                analytics.onEndSession();
            }
        }

        /// <summary>
        /// Posts event_tag plus every parameter as a form field to reportevent.php and ignores the
        /// reply. A null parameters dictionary throws inside the try and is handled by the catch
        /// below.
        /// </summary>
        public void reportEvent(string event_tag, Dictionary<string, string> parameters) {
            try {
                if (usingAnalytics) {
                    var request = ServerRequest.createRequest();
                    request.addField("event_tag", event_tag);
                    foreach (var param in parameters.Keys) {
                        request.addField(param, parameters[param]);
                    }
                    request.sendRequest("reportevent.php",
                        delegate(WWW request2) {
                        // discard
                    }
                    );
                }
            }
            catch (Exception ex) {
                // A report that fails while an earlier failure is being reported is not reported
                // again, so a request that keeps failing does not recurse.
                if (reportingCrash) {
                    return;
                }
                reportingCrash = true;
                try {
                    Dictionary<string, string> dictionary = new Dictionary<string, string> {
                        {"message", ex.Message}
                    };
                    analytics.logEvent("reportEvent crash AnalyticsManager", dictionary);
                    // Should this Exception-type log reach Logger_LogReceived, the nested error
                    // event finds reportingCrash still set if its own report fails.
                    Debug.LogException(ex);
                    FireErrorEvent(ex, false);
                }
                finally {
                    reportingCrash = false;
                }
            }
        }

        /// <summary>
        /// Unlike the overload below, this one also writes the text to the Unity log.
        /// </summary>
        public void logEvent(string log) {
            Debug.Log(log);
            if (this.usingAnalytics) {
                analytics.logEvent(log);
            }
        }

        public void logEvent(string log, Dictionary<string, string> parameters) {
            if (this.usingAnalytics) {
                analytics.logEvent(log, parameters);
            }
        }
    }
}

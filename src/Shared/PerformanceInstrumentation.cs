/*
 * Measures how long the client takes to reach a usable workspace and reports the timings as
 * analytics events. PerformanceInstrumentation is a lazily created singleton. When the performance
 * feature flag is on, it subscribes to a fixed list of event names and routes each event to one of
 * two trackers: the first-time-use tracker once an add-account event has been seen, otherwise the
 * returning-user tracker. Each tracker records event times by name and per-URL navigation spans.
 * When WSUI_loaded arrives, it builds a JSON label of durations, logs it on a background task and
 * then clears its maps. OnApplicationStart must be received before any other event, because the
 * trackers are created only then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Analytics;

namespace Shared
{
    #region BaseClasses    

    public abstract class BaseLoginFlow
    {
        /// <summary>
        /// Holds the time of each event by EventName. Navigation starts are stored under the URL
        /// followed by UrlNavigationStarted, so they cannot clash with plain event names.
        /// </summary>
        protected Dictionary<string, DateTime> _eventsMap;
        protected string _workspaceUrl;
        /// <summary>
        /// Holds one start/finish pair per URL. A URL navigated twice keeps only its latest closed
        /// span, so the sums below count it once.
        /// </summary>
        protected Dictionary<string, Tuple<DateTime, DateTime>> _timeTakenToNavigateUrls;
        /// <summary>
        /// Tracks navigation ids still waiting for their finish, each mapped to the URL it started.
        /// </summary>
        protected Dictionary<ulong, string> _navigationIdToUrlMap;

        public abstract void SendGAPayload();

        public abstract FlowType GetFlowType();

        public BaseLoginFlow()
        {
            _eventsMap = new Dictionary<string, DateTime>();
            _timeTakenToNavigateUrls = new Dictionary<string, Tuple<DateTime, DateTime>>();
            _navigationIdToUrlMap = new Dictionary<ulong, string>();
        }

        /// <summary>
        /// After a payload is sent this empties every map, including OnApplicationStart.
        /// RTUFlow.GetFlowType then reports any later flow in the same process as a reload.
        /// </summary>
        public void ClearMaps()
        {
            _eventsMap?.Clear();
            _timeTakenToNavigateUrls?.Clear();
            _navigationIdToUrlMap?.Clear();
        }

        /// <summary>
        /// Navigation events build per-URL spans. AddAccountFlowFinished and LoginPageLoaded keep
        /// their first time. Every other event overwrites its time, and a few also update the
        /// workspace URL, end the flow or trigger the payload.
        /// </summary>
        public virtual void ProcessEvent(BaseEventArgs e)
        {
            if (e is UrlNavigationStartedEventArgs)
            {
                var currentEvent = e as UrlNavigationStartedEventArgs;

                /*_navigationIdToUrlMap can already contain the _navigationId if the galretia launch URL begins with 200. 
                It begins with 200 if it needs SAML/SecLock authentication and initial path is already setup.*/
                if (_navigationIdToUrlMap.ContainsKey(currentEvent.NavigationId))
                {
                    // A start that reuses an open id closes the earlier URL's span at this start
                    // time. For example, id 7 opens URL A at 10s and is reused for URL B at 13s,
                    // so A gets the span 10s to 13s.
                    string url = _navigationIdToUrlMap[currentEvent.NavigationId];
                    if (_eventsMap.ContainsKey(url + "UrlNavigationStarted"))
                    {
                        _timeTakenToNavigateUrls[url] = Tuple.Create(_eventsMap[url + "UrlNavigationStarted"],
                            currentEvent.EventDateTime);
                    }
                }

                // This overwrites any earlier start for the same URL, then rebinds the id to the
                // new URL.
                _eventsMap[currentEvent.Url + "UrlNavigationStarted"] = currentEvent.EventDateTime;
                _navigationIdToUrlMap[currentEvent.NavigationId] = currentEvent.Url;
            }
            else if (e is UrlNavigationFinishedEventArgs)
            {
                var currentEvent = e as UrlNavigationFinishedEventArgs;

                // The span uses the start time stored for this event's own URL, not the URL bound
                // to the id. If that URL has no start, the finish is dropped and the id stays
                // open.
                if (_navigationIdToUrlMap.ContainsKey(currentEvent.NavigationId) &&
                    _eventsMap.ContainsKey(currentEvent.Url + "UrlNavigationStarted"))
                {
                    _timeTakenToNavigateUrls[currentEvent.Url] = Tuple.Create(
                        _eventsMap[currentEvent.Url + "UrlNavigationStarted"], currentEvent.EventDateTime);

                    // Removing the id means a later start that reuses it cannot overwrite this
                    // span.
                    _navigationIdToUrlMap.Remove(currentEvent.NavigationId);
                }
            }
            //Note: These events can occur multiple times in MCPS. Consider only the earliest time.
            else if (e is AddAccountFlowFinishedEventArgs || e is LoginPageLoadedEventArgs)
            {
                if (!_eventsMap.ContainsKey(e.EventName))
                {
                    _eventsMap[e.EventName] = e.EventDateTime;
                }
            }
            else
            {
                // Every remaining event keeps its most recent time.
                _eventsMap[e.EventName] = e.EventDateTime;

                if (e is LoginStartedEventArgs)
                {
                    _workspaceUrl = (e as LoginStartedEventArgs).WorkspaceUrl;
                }
                else if (e is RefreshTokenFlowFinishedEventArgs)
                {
                    _workspaceUrl = (e as RefreshTokenFlowFinishedEventArgs).WorkspaceUrl;
                }
                else if (e is LoginFailedEventArgs)
                {
                    // A failed login clears both trackers and routes later events to the
                    // returning-user tracker, without sending a payload.
                    PerformanceInstrumentation.Instance.ClearMaps();
                    PerformanceInstrumentation.FTUFlowFinished();
                }
                else if (e is WSUI_LoadedEventArgs)
                {
                    _workspaceUrl = (e as WSUI_LoadedEventArgs).WorkspaceUrl;
                    // Reaching the workspace UI triggers reporting by whichever tracker received
                    // the event.
                    SendGAPayload();
                }
            }
        }

        /// <summary>
        /// Adds up each URL's span in seconds. For example, spans of 1.5s and 2s give 3.5.
        /// Overlapping spans are each counted in full, and no navigations give 0.
        /// </summary>
        public double CalculateTimeToFinishAuth()
        {
            double result = 0;

            foreach (var kvp in _timeTakenToNavigateUrls)
            {
                result += (kvp.Value.Item2 - kvp.Value.Item1).TotalSeconds;
            }

            return result;
        }

        // Idle time here is the time between completing of load and starting of load for urls.
        // Tuple contains estimated idle time and number of urls with idle time > 1 sec
        public (double, int) CalculateIdleTimeAndUrlsWithHighIdleTime()
        {
            // Gaps are measured between consecutive entries in the dictionary's enumeration order.
            // For example, spans 0–2s and 3.5–4s give an idle time of 1.5 and one high-idle URL.
            // An overlap gives a negative gap that lowers the total.
            List<Tuple<DateTime, DateTime>> orderedUrls = _timeTakenToNavigateUrls.Values.ToList();
            double estimatedIdleTime = 0;
            int urlsWithHighIdleTime = 0;

            // The loop starts at 1 so each entry is compared with the one before it. Fewer than
            // two entries give (0, 0).
            for (int i = 1; i < orderedUrls.Count; i++)
            {
                estimatedIdleTime += (orderedUrls[i].Item1 - orderedUrls[i - 1].Item2).TotalSeconds;
                // Only gaps strictly longer than one second are counted, so a gap of exactly 1.0s
                // is not.
                if ((orderedUrls[i].Item1 - orderedUrls[i - 1].Item2).TotalSeconds > 1)
                {
                    urlsWithHighIdleTime++;
                }
            }

            return (estimatedIdleTime, urlsWithHighIdleTime);
        }

        /// <summary>
        /// Returns the toEvent time minus the fromEvent time. If either is missing, the indexer
        /// throws KeyNotFoundException, which is swallowed so the result is zero. A reversed order
        /// gives a negative span.
        /// </summary>
        public TimeSpan CalculateTimeTakenBetweenEvents(string fromEvent, string toEvent)
        {
            TimeSpan timeTaken = TimeSpan.Zero;

            try
            {
                timeTaken = _eventsMap[toEvent] - _eventsMap[fromEvent];
            }
            catch (Exception) { }

            return timeTaken;
        }

        /// <summary>
        /// True only while OnApplicationStart is still recorded, that is, before the maps are
        /// cleared after a payload.
        /// </summary>
        public bool IsNewInstanceLaunch()
        {
            return _eventsMap.ContainsKey("OnApplicationStart");
        }
    }

    public class FTUFlow : BaseLoginFlow
    {
        /// <summary>
        /// Always FTU, whatever events this tracker has seen.
        /// </summary>
        public override FlowType GetFlowType()
        {
            return FlowType.FTU;
        }

        public override void SendGAPayload()
        {
            // The work runs on a thread-pool task, so the event handler that delivered WSUI_loaded
            // returns without waiting for serialization or logging.
            Task.Run(() =>
            {
                try
                {
                    var urlsIdleResult = CalculateIdleTimeAndUrlsWithHighIdleTime();
                    LoginNeededActionLabel loginNeededActionLabel = new LoginNeededActionLabel
                    {
                        IsFTU = true,
                        TimeToShowAddAccountWindow = CalculateTimeTakenBetweenEvents("OnApplicationStart", "AddAccountWindowDisplayed").TotalSeconds,
                        TimeToLoginPage = CalculateTimeTakenBetweenEvents("AddAccountFlowStarted", "AddAccountFlowFinished").TotalSeconds,
                        TimeToFinishAuth = CalculateTimeToFinishAuth(),
                        EstimatedIdleTime = urlsIdleResult.Item1,
                        TimeToUsableWorkspace = CalculateTimeTakenBetweenEvents("WorkspaceLoadStarted", "WSUI_loaded").TotalSeconds,
                        NumberOfUrlsNavigatedForAuth = _timeTakenToNavigateUrls.Count,
                        NumberOfUrlsWithHighIdleTime = urlsIdleResult.Item2
                    };

                    AnalyticsProperty[] analyticsProperties = new AnalyticsProperty[] {
                        new AnalyticsProperty { propertyName = CtxAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL, propertyValue = _workspaceUrl }
                    };

                    PerformanceInstrumentation.Instance.GalretiaAnalytics.LogEventWithProperties(
                        CtxAnalyticsConst.CATEGORY_PERFORMANCE,
                        CtxAnalyticsConst.ACTION_CWA_FTU,
                        Newtonsoft.Json.JsonConvert.SerializeObject(loginNeededActionLabel),
                        1,
                        analyticsProperties,
                        analyticsProperties.Length,
                        true);
                }
                catch (Exception) { }
                finally
                {
                    // This runs even when building or logging throws. Later events then go to the
                    // returning-user tracker, and both trackers start empty.
                    PerformanceInstrumentation.FTUFlowFinished();
                    PerformanceInstrumentation.Instance.ClearMaps();
                }
            });
        }
    }

    public class RTUFlow : BaseLoginFlow
    {
        private FlowType _flowType;

        /// <summary>
        /// Checked in priority order: a token refresh wins over a login page, and only when neither
        /// is present does a missing OnApplicationStart mean a reload. The result is cached in
        /// _flowType. SendGAPayload reads that cached value and never calls this method itself.
        /// </summary>
        public override FlowType GetFlowType()
        {
            if (_eventsMap.ContainsKey("RefreshTokenFlowFinished"))
            {
                _flowType = FlowType.RTUWithTokenRefresh;
            }
            else if (_eventsMap.ContainsKey("LoginPageLoaded"))
            {
                _flowType = FlowType.RTUWithLoginNeeded;
            }
            else if (!_eventsMap.ContainsKey("OnApplicationStart"))
            {
                _flowType = FlowType.Reload;
            }
            else
            {
                _flowType = FlowType.RTU;
            }

            return _flowType;
        }

        public override void SendGAPayload()
        {
            Task.Run(() =>
            {
                try
                {
                    AnalyticsProperty[] analyticsProperties = new AnalyticsProperty[] {
                    new AnalyticsProperty { propertyName = CtxAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL, propertyValue = _workspaceUrl }
                };

                    string actionName = string.Empty;
                    string actionLabel = string.Empty;

                    BaseActionLabel actionLabelObj;
                    // Plain RTU reports only the total from process start to WSUI_loaded. Every
                    // other cached value, including Reload, falls to the login-needed branch.
                    if (_flowType == FlowType.RTU)
                    {
                        actionLabelObj = new BaseActionLabel
                        {
                            TotalTimeToWorkspace = CalculateTimeTakenBetweenEvents("OnApplicationStart", "WSUI_loaded").TotalSeconds
                        };
                        actionName = CtxAnalyticsConst.ACTION_CWA_RTU_LOGIN_NOT_NEEDED;
                    }
                    else if (_flowType == FlowType.RTUWithTokenRefresh)
                    {
                        actionLabelObj = new RTUTokenRefreshNeededActionLabel
                        {
                            TimeToRefresh = CalculateTimeTakenBetweenEvents("OnApplicationStart", "RefreshTokenFlowFinished").TotalSeconds,
                            TimeToWorkspace = CalculateTimeTakenBetweenEvents("WorkspaceLoadStarted", "WSUI_loaded").TotalSeconds
                        };
                        actionName = CtxAnalyticsConst.ACTION_CWA_RTU_TOKEN_REFRESH_NEEDED;
                    }
                    else
                    {
                        var urlsIdleResult = CalculateIdleTimeAndUrlsWithHighIdleTime();
                        actionLabelObj = new LoginNeededActionLabel
                        {
                            TimeToLoginPage = CalculateTimeTakenBetweenEvents("OnApplicationStart", "LoginPageLoaded").TotalSeconds,
                            TimeToFinishAuth = CalculateTimeToFinishAuth(),
                            EstimatedIdleTime = urlsIdleResult.Item1,
                            TimeToUsableWorkspace = CalculateTimeTakenBetweenEvents("WorkspaceLoadStarted", "WSUI_loaded").TotalSeconds,
                            NumberOfUrlsNavigatedForAuth = _timeTakenToNavigateUrls.Count,
                            NumberOfUrlsWithHighIdleTime = urlsIdleResult.Item2
                        };
                        actionName = CtxAnalyticsConst.ACTION_CWA_RTU_LOGIN_NEEDED;
                    }

                    // The object-typed overload serializes using the runtime type, so derived
                    // labels include their own fields and their computed total.
                    actionLabel = Newtonsoft.Json.JsonConvert.SerializeObject(actionLabelObj);
                    PerformanceInstrumentation.Instance.GalretiaAnalytics.LogEventWithProperties(
                        CtxAnalyticsConst.CATEGORY_PERFORMANCE,
                        actionName,
                        actionLabel,
                        1,
                        analyticsProperties,
                        analyticsProperties.Length,
                        true
                        );
                }
                catch (Exception) { }
                finally
                {
                    // Only the maps are cleared here. The first-time-use routing flag is left
                    // unchanged.
                    PerformanceInstrumentation.Instance.ClearMaps();
                }
            });
        }
    }

    #endregion

    public class PerformanceInstrumentation
    {
        // Flows that we intend to capture data for.
        private FTUFlow _FTUFlow;
        private RTUFlow _RTUFlow;

        // Performance eventing
        private static PerformanceInstrumentation _instance;

        private FeatureFlagDotNetHelper.FeatureFlagDotNetHelper ldFeatureFlagHelper;
        private bool IsPerformanceInstrumentationEnabled;

        /// <summary>
        /// These names match the EventName strings set by the event argument types. Events such as
        /// log-off, store deletion or token updates are not listed.
        /// </summary>
        private static List<string> _eventsOfInterest = new List<string>() {
            "OnApplicationStart", "AddAccountWindowDisplayed", "AddAccountFlowStarted", "AddAccountFlowFinished",
            "LoginPageLoadStarted", "LoginPageLoaded", "LoginStarted", "LoginFinished", "WorkspaceLoadStarted",
            "WorkspaceLoaded", "UrlNavigationStarted", "UrlNavigationFinished", "LoginFailed", "RefreshTokenFlowFinished",
            "MainUI_LoadStarted", "StoreSwitch", "WSUI_loaded", "AuthenticationStarted", "AuthenticationFinished",
            "MainFormInitialized"
        };

        private PerformanceInstrumentation()
        {
            ldFeatureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();
            GalretiaAnalytics = CtxAnalytics.GetAnalytics();
        }

        private bool isFTUFlow;

        public ICtxAnalytics GalretiaAnalytics;

        /// <summary>
        /// Creates the single instance on first read and returns it afterwards. The private
        /// constructor makes this the only way to get one.
        /// </summary>
        public static PerformanceInstrumentation Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PerformanceInstrumentation();
                }

                return _instance;
            }
        }

        /// <summary>
        /// A static entry point that routes later events back to the returning-user tracker. It
        /// dereferences _instance, so the instance must already exist.
        /// </summary>
        public static void FTUFlowFinished()
        {
            _instance.isFTUFlow = false;
        }

        #region EventsHandling

        public void RegisterForEvents()
        {
            // The flag is read here. With it off, no handler is registered and
            // GetNativeUILoadFlowInfo returns null.
            ldFeatureFlagHelper.Init("");
            IsPerformanceInstrumentationEnabled = ldFeatureFlagHelper.isPerformanceInstrumentationEnabled();

            if (IsPerformanceInstrumentationEnabled)
            {
                EventManager.Register(_eventsOfInterest, new EventHandler(_instance.OnEventReceived));
            }
        }

        public void UnregisterForEvents()
        {
            if (_instance != null)
            {
                // This passes a new delegate for the same instance and method. In .NET, delegates
                // with the same target and method compare equal.
                EventManager.Unregister(_eventsOfInterest, new EventHandler(_instance.OnEventReceived));
            }
        }

        public void ClearMaps()
        {
            _instance?._FTUFlow?.ClearMaps();
            _instance?._RTUFlow?.ClearMaps();
        }

        public void OnEventReceived(object sender, EventArgs e)
        {
            #region LoggingDataPerEvent

            if (e is OnApplicationStartEventArgs)
            {
                // The trackers are created on the first start event and reused afterwards. Both
                // receive the event, so either one can measure from process start.
                _instance._FTUFlow = _instance._FTUFlow ?? new FTUFlow();
                _instance._RTUFlow = _instance._RTUFlow ?? new RTUFlow();

                _instance._FTUFlow.ProcessEvent(e as BaseEventArgs);
                _instance._RTUFlow.ProcessEvent(e as BaseEventArgs);
            }
            else
            {
                // Either add-account event switches routing to the first-time-use tracker,
                // including for the event itself. The switch lasts until FTUFlowFinished runs.
                if (e is AddAccountFlowStartedEventArgs || e is AddAccountWindowDisplayedEventArgs)
                {
                    _instance.isFTUFlow = true;
                }

                if (_instance.isFTUFlow)
                {
                    // Before any OnApplicationStart both trackers are null, so an earlier event
                    // throws here.
                    _instance._FTUFlow.ProcessEvent(e as BaseEventArgs);
                }
                else
                {
                    _instance._RTUFlow.ProcessEvent(e as BaseEventArgs);
                }
            }
            #endregion
        }

        #endregion

        public NativeUILoadInfo GetNativeUILoadFlowInfo()
        {
            if (_instance == null || !IsPerformanceInstrumentationEnabled)
            {
                return null;
            }

            // A partial flow is one whose active tracker no longer holds OnApplicationStart, for
            // example after a payload has cleared the maps.
            bool isNewInstanceLaunch = (_instance.isFTUFlow) ? _instance._FTUFlow.IsNewInstanceLaunch() : _instance._RTUFlow.IsNewInstanceLaunch();

            NativeUILoadInfo nativeUILoadInfo = new NativeUILoadInfo();
            nativeUILoadInfo.IsPartialFlow = !isNewInstanceLaunch;

            string fromEvent = "";
            string toEvent = "";

            // Defaults to the returning-user tracker. Only the FTU case switches to the
            // first-time-use tracker.
            BaseLoginFlow flow = _instance._RTUFlow;
            // For the returning-user tracker, this call also refreshes the _flowType cache that
            // its SendGAPayload reads.
            nativeUILoadInfo.FlowType = (_instance.isFTUFlow) ? _instance._FTUFlow.GetFlowType() : _instance._RTUFlow.GetFlowType();
            
            if (nativeUILoadInfo.FlowType == FlowType.FTU)
            {
                flow = _instance._FTUFlow;

                // A fresh FTU launch measures from start to the window being shown. Otherwise it
                // measures from the window being shown to the start of the main UI load.
                fromEvent = (isNewInstanceLaunch)
                    ? "OnApplicationStart"
                    : "AddAccountWindowDisplayed";

                toEvent = (isNewInstanceLaunch)
                    ? "AddAccountWindowDisplayed"
                    : "MainUI_LoadStarted";
            }
            else if (nativeUILoadInfo.FlowType == FlowType.RTU)
            {
                fromEvent = "OnApplicationStart";
                toEvent = "MainUI_LoadStarted";
            }
            else if (nativeUILoadInfo.FlowType == FlowType.RTUWithLoginNeeded)
            {
                // A fresh launch stops at the login page. Otherwise the span runs from
                // LoginStarted to the start of the main UI load.
                fromEvent = isNewInstanceLaunch ? "OnApplicationStart" : "LoginStarted";
                toEvent = isNewInstanceLaunch ? "LoginPageLoaded" : "MainUI_LoadStarted";
            }
            else if (nativeUILoadInfo.FlowType == FlowType.RTUWithTokenRefresh)
            {
                fromEvent = "OnApplicationStart";
                toEvent = "RefreshTokenFlowFinished";
            }
            else
            {
                // Reload, and any type without its own case, measures from StoreSwitch to the
                // start of the main UI load.
                fromEvent = "StoreSwitch";
                toEvent = "MainUI_LoadStarted";
            }

            // A flow missing either end event reports TimeSpan.Zero instead of failing, because
            // the lookup swallows the missing-key exception.
            nativeUILoadInfo.LoadTime = flow.CalculateTimeTakenBetweenEvents(fromEvent, toEvent);
            nativeUILoadInfo.TimeToAuthenticate = flow.CalculateTimeTakenBetweenEvents("AuthenticationStarted", "AuthenticationFinished");
            nativeUILoadInfo.TimeToStartup = flow.CalculateTimeTakenBetweenEvents("OnApplicationStart", "MainFormInitialized");

            return nativeUILoadInfo;
        }
    }
}

using System;
using Sentry;

namespace SentryCrashReportingHelper
{
    /// <summary>
    /// Hands breadcrumbs on to the Sentry SDK, which keeps them for the next crash report.
    /// </summary>
    public static class SentryCrashReporting
    {
        public enum BreadcrumbLevel
        {
            Error
        }

        public static void AddBreadCrumb(string message, string category, BreadcrumbLevel level)
        {
            // The levels share their names with Sentry's own.
            SentrySdk.AddBreadcrumb(message, category, level: Enum.Parse<Sentry.BreadcrumbLevel>(level.ToString()));
        }
    }
}

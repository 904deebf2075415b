/*
 * Holds the COM class and interface identifiers for the analytics server, with the class
 * identifier also as a parsed Guid.
 */
using System;

namespace Lanrora.BaseClassLibrary.Interop
{
    static class Constants
    {
        public const string AnalyticsSrvClass = "CA0B2850-6FBB-49A6-AAA6-96093869F8C1";
        public const string AnalyticsSrvInterface = "19D89167-2CFF-44E9-8567-C506EB9DBB95";

        public static readonly Guid AnalyticsSrvClassGuid = new Guid("CA0B2850-6FBB-49A6-AAA6-96093869F8C1");
    }
}

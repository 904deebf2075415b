/*
 * Event argument types carrying a request to add a store, to update a store's resource list, or to
 * check for updates. Each holds only settable properties, and the add-store request also carries a
 * two-string callback.
 */
using System;

namespace Shared
{
    public class AddStoreArgs : EventArgs
    {
        public string requestId { get; set; }
        public int storeType { get; set; }
        public string storeInfo { get; set; }
        public string source { get; set; }
        public Action<string, string> callback {  get; set; }
    }

    public class UpdateResourcesArgs : EventArgs
    {
        public string storeUrl { get; set; }
        public string resourcesList { get; set; }
    }

    public class CheckForUpdatesArgs : EventArgs
    {
        public string source { get; set; }
    }
}

/*
 * Holds shared string names as public static fields; because they are not const, code can reassign
 * them at runtime.
 */
namespace Lanrora.BaseClassLibrary.Net
{
    public static class HttpConstant
    {
        public static string transactionId = "Obrotro-TransactionId";
        public static string IsCloudStore = "IsCloudStore";
        public static string Title = "Title";
        public static string CtxsDeviceId = "CtxsDeviceId";
    }
}

namespace Shared;
public static class Clients
{
  /// <summary>
  /// These are client identifiers compared as strings, so they must match exactly.
  /// </summary>
  public const string CEB = "CEB";
  public const string CWA = "CWA";
}

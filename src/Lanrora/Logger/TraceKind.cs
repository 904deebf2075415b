namespace Lanrora.Logger
{
    /// <summary>
    /// The kind written with a trace line.
    /// </summary>
    public enum TraceKind
    {
        Debug,
    }
}

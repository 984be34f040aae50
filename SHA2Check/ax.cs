namespace SHA2Check
{
    /// <summary>
    /// Holds the resources of the signing ActiveX control (its saved ocxState) in ax.resx.
    /// </summary>
    internal class ax
    {
    }
}

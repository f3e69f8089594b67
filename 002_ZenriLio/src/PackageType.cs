namespace ZenriLio
{
    /// <summary>The "TYPE:" line of a package description.</summary>
    public enum PackageType
    {
        UNDEFINED
    }

    /// <summary>
    /// The form PackageContents.Import found: a plain license (LCX), a zip package (LCXZ), or a
    /// zip package with a description (LCXP).
    /// </summary>
    public enum PackageContentType
    {
        LCX,
        LCXZ,
        LCXP
    }
}

namespace SELVARIA
{
    /// <summary>
    /// Marks a view of a parsed AAMVA driver licence; its members are those of IAbstractIdentity.
    /// </summary>
    public interface IAamvaDriverLicense
    {
    }
}

namespace PatternViewer.Model
{
    /// <summary>
    /// The values of Lic.Type; only FixedPeriod keys carry a real expiry date.
    /// </summary>
    public enum LicType
    {
        Trial = 0,
        Complete = 1,
        FixedPeriod = 2
    }
}

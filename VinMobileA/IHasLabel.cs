namespace VinMobileA
{
    /// <summary>
    /// An item grouped into a section by its Label, e.g. the first letter of its text.
    /// </summary>
    public interface IHasLabel
    {
        string Label { get; }
    }
}

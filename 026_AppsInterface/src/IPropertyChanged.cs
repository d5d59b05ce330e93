namespace Apps.Interface
{
    /// <summary>A node that can raise a property change by name.</summary>
    public interface IPropertyChanged
    {
        void OnPropertyChanged(string proName);
    }
}

namespace BririTro.Views
{
    /// <summary>
    /// A page that owns a view model of its own.
    /// </summary>
    public interface IViewModelContent<TViewModel>
    {
        TViewModel ViewModel { get; }
    }
}

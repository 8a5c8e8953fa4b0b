using Xamarin.Forms;

namespace BririTro.ViewModels
{
    /// <summary>
    /// A view model that is given the page it serves, so it can show alerts on it.
    /// </summary>
    public interface IBaseViewModel
    {
        void SetPage(Page page);
    }
}

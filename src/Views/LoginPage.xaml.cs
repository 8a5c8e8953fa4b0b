using BririTro.ViewModels;

namespace BririTro.Views
{
    public partial class LoginPage : BaseContentPage<LoginViewModel>
    {
        /// <summary>
        /// InitializeComponent loads the XAML, as on MapPage; the page binds busy state to disable
        /// the form while signing in.
        /// </summary>
        public LoginPage() : base(false, false)
        {
            InitializeComponent();
        }
    }
}

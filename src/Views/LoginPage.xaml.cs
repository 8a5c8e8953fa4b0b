using BririTro.ViewModels;

namespace BririTro.Views
{
    public partial class LoginPage : BaseContentPage<LoginViewModel>
    {
        /// <summary>
        /// Login shows no back button or toolbar; the page binds busy state to hide the form while
        /// signing in.
        /// </summary>
        public LoginPage() : base(false, false)
        {
            InitializeComponent();
        }
    }
}

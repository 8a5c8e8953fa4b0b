/*
 * Drives the login screen. It preloads WayDomain, UserName, Password and StorePassword from values
 * saved through App.GetValue, and LoginCommand authenticates with them through DataFetcher. The
 * domain, user name and store flag are saved before the request is sent. The password is saved
 * only after a successful login, and as an empty string when StorePassword is off. On success the
 * app's root page becomes MainPage and AuthenticationPerformed is broadcast with the returned
 * content; failures are shown as alerts.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using BririTro.Views;
using BririTro.Components;
using BririTro.Models;
using BririTro.Translations;
using BririTro.Messages;

namespace BririTro.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string username = string.Empty;
        public string UserName
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        private string password = string.Empty;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        private string _wayDomain = string.Empty;
        public string WayDomain
        {
            get => _wayDomain;
            set => SetProperty(ref _wayDomain, value);
        }

        private bool _storePassword = true;
        public bool StorePassword
        {
            get => _storePassword;
            set => SetProperty(ref _storePassword, value);
        }

        public LoginViewModel()
        {
            // Each key is the property's own name, matching the keys ExecuteLoginCommand writes
            // with App.PutValue. Strings pass null as the default, and StorePassword defaults to
            // true.
            WayDomain = App.GetValue<string>(nameof(WayDomain), null);
            UserName = App.GetValue<string>(nameof(UserName), null);
            Password = App.GetValue<string>(nameof(Password), null);
            StorePassword = App.GetValue<bool>(nameof(StorePassword), true);
        }

        Command loginCommand;
        public Command LoginCommand => loginCommand 
            ?? (loginCommand = new Command(async () => await ExecuteLoginCommand()));

        async Task ExecuteLoginCommand()
        {
            // Validation runs before the busy check, so an empty field shows its alert even while
            // a login is in progress. WayDomain is allowed to be empty.
            if (string.IsNullOrEmpty(this.UserName) || string.IsNullOrEmpty(this.Password))
            {
                await page.DisplayAlert("Validation Error", "Username and Password are required", "Re-try");
                return;
            }

            if (IsBusy)
                return;


            IsBusy = true;
            loginCommand.ChangeCanExecute();

            try
            {
                // These are saved before authenticating, so they survive a failed login and are
                // prefilled next time.
                App.PutValue(nameof(WayDomain), WayDomain);
                App.PutValue(nameof(UserName), UserName);
                App.PutValue(nameof(StorePassword), StorePassword);

                var result = await DataFetcher.Authenticate(
                    App.AUTHENTICATION_URL,
                    this.UserName, 
                    this.Password,
                    this.WayDomain);

                if (result.Success)
                {                    
                    // With StorePassword off, an empty string is saved, so the next LoginViewModel
                    // loads an empty Password and the user types it again.
                    App.PutValue(nameof(Password), StorePassword ? Password : "");
                    Application.Current.MainPage = new MainPage();
                    MessagingCenterEx.Send(this, new AuthenticationPerformed(result.Content));
                }
                else
                {
                    await page.DisplayAlert("Login Error", result.Reason, "Ok");
                }

                
            }
            catch (ServerResponseErrorException e)
            {
                await page.DisplayAlert("Login Error", e.Message, "Ok");
            }
            finally
            {
                // This clears IsBusy and re-queries LoginCommand on every path, even when an
                // exception other than ServerResponseErrorException escapes.
                IsBusy = false;
                loginCommand.ChangeCanExecute();
            }

        }


    }

}

// The short example that does Android's part: it starts MainActivity on the stand-in host, points
// App.AUTHENTICATION_URL at the server given on its command line, and runs the main loop until
// end of input (or Ctrl+C). Each line typed answers the open alert (its button's text), or is
// "back" for Back, or "login DOMAIN USER PASSWORD" to sign in on the login page.
using System;
using System.Linq;
using Android.App;
using BririTro;
using BririTro.Droid;
using BririTro.ViewModels;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/Launcher -- http://127.0.0.1:PORT");
    return 2;
}

using var host = new Instrumentation();
var activity = host.StartActivity<MainActivity>();
host.RunOnMainSync(() => App.AUTHENTICATION_URL = $"{args[0].TrimEnd('/')}/V{App.APP_VERSION}/");

string line;
while (!activity.IsFinishing && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    host.RunOnMainSync(() =>
    {
        var alert = activity.OpenAlerts.LastOrDefault();
        if (line == "back")
            activity.OnBackPressed();
        else if (words.Length == 4 && words[0] == "login" && Xamarin.Forms.Application.Current.MainPage.BindingContext is LoginViewModel login)
        {
            login.WayDomain = words[1];
            login.UserName = words[2];
            login.Password = words[3];
            login.LoginCommand.Execute(null);
        }
        else if (alert != null)
            alert.SetResult(string.Equals(line, alert.Accept, StringComparison.OrdinalIgnoreCase));
    });
}
return 0;

// The start program: opens the app as the device would (DeviceStart) and prints the first screen: its view,
// its view model and the texts the view model shows. With "--login <user> <password>" it then types those
// into the login screen and presses Login, as the user would, and prints the screen the app went on to
// (the next start then opens on the home screen). Dialogs the app shows are printed and answered with
// their positive button.
using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels;

using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Android.Host
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            Android.App.Dialog.AnyShown += (sender, dialog) =>
            {
                if (dialog is not AlertDialog alert) return;
                Console.WriteLine($"dialog: {alert.Title}: {alert.Message}");
                Task.Run(() => alert.Click(AlertDialog.ButtonPositive));
            };

            var screen = await DeviceStart.OpenAppAsync(TimeSpan.FromSeconds(60));
            Print(screen);

            if (args.Length == 3 && args[0] == "--login" && screen.ViewModel is LoginPageViewModel login)
            {
                login.UserName = args[1];
                login.Password = args[2];
                await login.LoginCommand.ExecuteAsync();
                Print(((MvxAndroidViewPresenter)Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>()).CurrentView);
            }
            return 0;
        }

        static void Print(MvxShownView screen)
        {
            Console.WriteLine($"view: {screen.View.GetType().Name} ({screen.Kind})");
            Console.WriteLine($"view model: {screen.ViewModel.GetType().Name}");
            foreach (var property in screen.ViewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0))
            {
                string text = null;
                try { text = (string)property.GetValue(screen.ViewModel); } catch (Exception) { }
                if (!string.IsNullOrEmpty(text))
                    Console.WriteLine($"  {property.Name}: {text}");
            }
        }
    }
}

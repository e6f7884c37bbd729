using System.Linq;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities;

using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Views;

using Xunit;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The start, as the device runs it: the application class runs Setup and the App, the launcher starts
    /// the App on its first screen: login on a new install, home once a signed-in user is stored.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class StartTests
    {
        readonly ProgramFixture program;

        public StartTests(ProgramFixture program) => this.program = program;

        [Fact]
        public async Task NewInstallOpensLogin_StoredUserOpensHome()
        {
            Assert.IsType<LoginPageViewModel>(program.FirstScreenOnNewInstall.ViewModel);
            Assert.Equal("Activity", program.FirstScreenOnNewInstall.Kind);
            Assert.Same(program.FirstScreenOnNewInstall.ViewModel, ((LoginPageActivity)program.FirstScreenOnNewInstall.View).ViewModel);

            await program.SignInAsync();
            // Data another job left unsent is kept for later (Cancel on the upload prompt), so home goes on to
            // the fleet list, where the other jobs start.
            program.Answer = dialog => dialog.Message == "&-UpSyncRequired" ? AlertDialog.ButtonNegative : ProgramFixture.DefaultAnswer(dialog);
            try
            {
                var reopened = await program.OpenAppAsync();

                Assert.IsType<HomePageViewModel>(reopened.ViewModel);
                await program.ScreenAsync<FleetsPageViewModel>();
            }
            finally
            {
                program.Answer = ProgramFixture.DefaultAnswer;
            }
        }

        /// <summary>Every screen (a view model with a view) can be built from what Setup and the App register.</summary>
        [Fact]
        public async Task EveryScreenCanBeBuiltFromTheRegistrations()
        {
            await program.SignInAsync();
            var views = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            var screens = new[] { typeof(LoginPageViewModel).Assembly, typeof(Belvabex.Common.App.Core.ViewModels.BaseViewModel).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && views.GetViewType(t) != null)
                .ToList();
            Assert.Contains(typeof(HomePageViewModel), screens);
            // What each screen's constructor takes is resolved, as IoC does when the app navigates there; the
            // screens themselves are not built here, since building one subscribes it to the app's messages.
            var failures = screens.Select(t =>
            {
                var constructor = t.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                try { foreach (var parameter in constructor.GetParameters()) Mvx.IoCProvider.Resolve(parameter.ParameterType); return null; }
                catch (System.Exception e) { return t.Name + ": " + (e.InnerException ?? e).Message; }
            }).Where(f => f != null).ToList();
            Assert.Empty(failures);
        }
    }
}

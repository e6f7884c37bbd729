using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
namespace Belvabex.ToolboxTouch.Tests.Program
{
    [Collection(ProgramCollection.Name)]
    public class ZzScratchJobsAccount
    {
        readonly ProgramFixture program;
        public ZzScratchJobsAccount(ProgramFixture program) => this.program = program;
        [Fact]
        public async Task Reopen()
        {
            await program.SignInAsync();
            var views = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Views.IMvxViewsContainer>();
            var screens = new[] { typeof(Belvabex.ToolboxTouch.App.Core.ViewModels.LoginPageViewModel).Assembly, typeof(Belvabex.Common.App.Core.ViewModels.BaseViewModel).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(MvvmCross.ViewModels.IMvxViewModel).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && views.GetViewType(t) != null)
                .ToList();
            foreach (var t in screens) { try { MvvmCross.Mvx.IoCProvider.IoCConstruct(t); } catch { } }
            var seen = new System.Collections.Concurrent.ConcurrentQueue<string>();
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { if (seen.Count < 40 && !(e.Exception.GetType().Name.Contains("ConnectionReset")) && !(e.Exception is System.IO.IOException) && !(e.Exception is OperationCanceledException)) seen.Enqueue(e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + e.Exception.StackTrace?.Split('\n').Take(6).Aggregate("", (a, b) => a + "\n" + b)); };
            var reopened = await program.OpenAppAsync();
            await Task.Delay(3000);
            foreach (var x in seen) Console.WriteLine("EXC " + x);
            Console.WriteLine("SHOWN " + string.Join(", ", program.Presenter.Shown));
        }
    }
}

// The start program: opens the app as the device would (DeviceStart) and prints the first screen: its view,
// its view model and the texts the view model shows.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Android.Host
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var screen = await DeviceStart.OpenAppAsync(TimeSpan.FromSeconds(60));
            Console.WriteLine($"view: {screen.View.GetType().Name} ({screen.Kind})");
            Console.WriteLine($"view model: {screen.ViewModel.GetType().Name}");
            foreach (var property in screen.ViewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0))
            {
                string text = null;
                try { text = (string)property.GetValue(screen.ViewModel); } catch (Exception) { }
                if (!string.IsNullOrEmpty(text))
                    Console.WriteLine($"  {property.Name}: {text}");
            }
            return 0;
        }
    }
}

/*
 * Configures the MvvmCross Android startup for the app by overriding the framework's setup hooks.
 * During first-chance initialization it loads appsettings.json into the static application
 * context, starts App Center with the secret read from it, and swaps in a pending replacement
 * database. It then copies the bundled database and vehicle layout images, and attaches global
 * exception reporters. Reading the settings must come before the database copy because the asset
 * name depends on the configured environment. Later hooks register custom binding targets,
 * converter and view assemblies, explicit view-model-to-view mappings, platform services and a USB
 * broadcast receiver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UsbDongle;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Droid.App.Activities.Tracker;
using Belvabex.ToolboxTouch.Droid.App.Activities.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.Activities.YardCheck;
using Belvabex.ToolboxTouch.Droid.App.BroadcastReceivers;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Client;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.Dialogs;
using Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker;
using Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Implementations.DateFormatter;
using Belvabex.ToolboxTouch.Droid.App.Services;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.Controls;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;

using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.DrawerLayout.Widget;
using AndroidX.ViewPager.Widget;

using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Navigation;

using MvvmCross;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Plugin.Visibility;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

using Newtonsoft.Json;

using Refractored.Controls;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Env = System.Environment;
using DomainApplicationContext = Belvabex.ToolboxTouch.Domain.Utilities.ApplicationContext;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;

namespace Belvabex.ToolboxTouch.Droid.App
{
	public class Setup : MvxAndroidSetup<Belvabex.ToolboxTouch.App.Core.App>
	{
		/// <summary>
		/// Holds the USB attach/detach receiver created in RegisterUsbDongleConnectionReceiver,
		/// which runs from CreateApp.
		/// </summary>
		UsbDongleConnectionReceiver usbDongleConnectionReceiver;
		public Setup() {

		}

		/// <summary>
		/// Maps binding names used in layouts, such as "Height" or "FileName", to target binding
		/// classes for the given view types; the base registrations are added only after all the
		/// custom ones.
		/// </summary>
		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<View>("Height", binary =>
				new Bindings.ViewHeightTargetBinding(binary));

			registry.RegisterCustomBindingFactory<ImageView>("FileName", imgView =>
				new Bindings.MvxImageViewFileNameTargetBinding(imgView));



			// Binds NumberEditText.NumberText through a property-info factory that creates
			// NumberEditTextNumberTextBinding.
			registry.RegisterFactory(new MvxSimplePropertyInfoTargetBindingFactory(
				typeof(NumberEditTextNumberTextBinding),
				typeof(NumberEditText),
				nameof(NumberEditText.NumberText)));

			registry.RegisterPropertyInfoBindingFactory(typeof(EditTextHintColorTargetBinding), typeof(EditText), "CurrentHintTextColor");
			registry.RegisterFactory(new MvxCustomBindingFactory<View>("BackgroundTint", view =>
				new ViewBackgroundTintTargetBinding(view)));

			// The binding names for the Drawable and IMenuItem targets come from constants
			// declared on the binding classes themselves.
			registry.RegisterPropertyInfoBindingFactory(typeof(DrawableColorFilterTargetBinding), typeof(Drawable), DrawableColorFilterTargetBinding.ColorFilterTag);
			registry.RegisterPropertyInfoBindingFactory(typeof(IMenuItemIconDrawableTargetBinding), typeof(IMenuItem), IMenuItemIconDrawableTargetBinding.MenuItemIconTag);
			registry.RegisterPropertyInfoBindingFactory(typeof(TextViewCurrentTextColorTargetBinding), typeof(TextView), nameof(TextView.CurrentTextColor));
			registry.RegisterCustomBindingFactory<CompoundButton>("CheckedChange", view =>
				new CompoundButtonCheckedChangeBinding(view));
			registry.RegisterCustomBindingFactory<RadioGroup>("SelectedIndex", radioGroup =>
				new MvxRadioGroupSelectedIndexBinding(radioGroup));
			registry.RegisterPropertyInfoBindingFactory(typeof(MenuItemActionViewTargetBinding), typeof(IMenuItem), MenuItemActionViewTargetBinding.ActionView);
			registry.RegisterPropertyInfoBindingFactory(typeof(MenuItemIsEnabledTargetBinding), typeof(IMenuItem), MenuItemIsEnabledTargetBinding.IsEnabled);
			registry.RegisterPropertyInfoBindingFactory(typeof(MenuItemTitleICharSequenceTargetBinding), typeof(IMenuItem), MenuItemTitleICharSequenceTargetBinding.Title);
			// No generic argument is given here; the target type InputLineItem_EditText is
			// inferred from the lambda's parameter type.
			registry.RegisterCustomBindingFactory("Value", (InputLineItem_EditText inputfield) => new InputLineItemCultureCursorConverter(inputfield));
			registry.RegisterCustomBindingFactory<ToggleButton>(
	   "BindDrawableId",
	   button => new ToggleButtonDrawableIdTargetBinding(button));
			registry.RegisterCustomBindingFactory<IconDrawable>(
	   "BindColor",
	   drawable => new IconDrawableColorTargetBinding(drawable));

			registry.RegisterCustomBindingFactory<IMenuItem>(
	   "BindVisible",
	   drawable => new MenuItemVisibleTargetBinding(drawable));

			registry.RegisterCustomBindingFactory<CircleImageView>(
			"BindBitmap",
			drawable => new CircleImageViewBitmapTargetBinding(drawable));

			base.FillTargetFactories(registry);
		}

		/// <summary>
		/// Passes the base converter assemblies through
		/// CommonAppCoreBootstrapper.FillValueConverters and returns whatever that call produces.
		/// </summary>
		protected override IEnumerable<Assembly> ValueConverterAssemblies
		{
			get { return CommonAppCoreBootstrapper.FillValueConverters(base.ValueConverterAssemblies); }
		}

		/// <summary>
		/// If newdata.sqlite3 exists in the personal folder, it replaces data.sqlite3. The old
		/// database and its -wal/-shm files are deleted first, then each new file is moved to the
		/// old name. Example: with newdata.sqlite3 and newdata.sqlite3-wal present, the result is
		/// data.sqlite3 and data.sqlite3-wal with no -shm file. When no replacement exists, nothing
		/// changes.
		/// </summary>
		void EnsureMaintainSingleDBFile () {
			var folder = Env.GetFolderPath (Env.SpecialFolder.Personal);
			string dbPath = Path.Combine (folder, "data.sqlite3");

			// SQLite's write-ahead log and shared-memory files sit next to the database under
			// these suffixes, so they are handled along with the main file.
			string combinedDbPath = dbPath + "-wal";
			string combinedDbPath_shm = dbPath + "-shm";

			string newDbPath = Path.Combine (folder, "newdata.sqlite3");
			string newCombinedDbPath = newDbPath + "-wal";
			string newCombinedDbPath_shm = newDbPath + "-shm";

			if (File.Exists (newDbPath)) {
				if (File.Exists (dbPath))
					File.Delete (dbPath);

				// Old sidecar files are removed even when the replacement has none, so they are
				// never paired with the new database.
				if (File.Exists (combinedDbPath))
					File.Delete (combinedDbPath);

				if (File.Exists (combinedDbPath_shm))
					File.Delete (combinedDbPath_shm);

				// File.Move throws if the destination exists, which is why data.sqlite3 is deleted
				// above.
				File.Move (newDbPath, dbPath);

				if (File.Exists (newCombinedDbPath))
					File.Move (newCombinedDbPath, combinedDbPath);

				if (File.Exists (newCombinedDbPath_shm))
					File.Move (newCombinedDbPath_shm, combinedDbPath_shm);
			}
		}

		/// <summary>
		/// Records the database location in the DataBaseHelperClass singleton, then seeds
		/// data.sqlite3 from a bundled asset when no database file is on disk yet.
		/// </summary>
		void CopyDatabase (Context applicationContext) {
			var folder = Env.GetFolderPath (Env.SpecialFolder.Personal);
			var publicFolderPath = Android.OS.Environment.GetExternalStoragePublicDirectory (folder);
			DataBaseHelperClass.GetInstance().DatabaseFilePath = publicFolderPath.Path;
			string dbPath = Path.Combine (folder, "data.sqlite3");
			DataBaseHelperClass.GetInstance().DatabasePath = dbPath;

			// The asset name includes DomainApplicationContext.Environment, which ReadAppsettings
			// sets; an environment of "test" would select "data-test.sqlite3".
			string assetDBPath = "data-" + DomainApplicationContext.Environment + ".sqlite3";
			using (var dbReadStream = applicationContext.Assets.Open (assetDBPath)) {
				// An existing database is never overwritten, so local data survives restarts. It
				// is also kept after EnsureMaintainSingleDBFile has moved a replacement into
				// place.
				if (!File.Exists (dbPath)) {
					using (var dbWriteStream = File.Create (dbPath)) {
						dbReadStream.CopyTo (dbWriteStream);
					}
				}
			}
		}

		/// <summary>
		/// Deserializes the bundled appsettings.json into a Configuration and copies four of its
		/// values into the static DomainApplicationContext. If deserialization yields null, the
		/// context keeps its earlier values. Malformed JSON makes JsonConvert throw.
		/// </summary>
		void ReadAppsettings () {
			Configuration configuration = null;

			using (StreamReader reader = new StreamReader (this.ApplicationContext.Assets.Open ("appsettings.json"))) {
				var jsonFileContent = reader.ReadToEnd ();

				configuration = JsonConvert.DeserializeObject<Configuration> (jsonFileContent);

				if (configuration is not null) {
					DomainApplicationContext.ApiUrl = configuration.ApiUrl;
					DomainApplicationContext.AppCenterSecret = configuration.AppCenterSecret;
					DomainApplicationContext.Environment = configuration.Environment;
					DomainApplicationContext.WebUrl = configuration.WebUrl;
				}
			}
		}

		/// <summary>
		/// Seeds the database first, then the vehicle layout images, both from assets of the
		/// application context.
		/// </summary>
		void StartCopy () {
			CopyDatabase (this.ApplicationContext);
			VehicleLayoutImageCopyHelper.CopyVehicleLayoutImages (this.ApplicationContext);
		}

		/// <summary>
		/// Reports exceptions raised through the Android runtime to App Center Crashes. Setting
		/// Handled keeps them from being treated as unhandled afterwards.
		/// </summary>
		void AndroidEnvironment_UnhandledExceptionRaiser (object sender, RaiseThrowableEventArgs e)
		{
			var exception = e.Exception;
			// It's the responsibility of the application to log/handle the exception.
			Crashes.TrackError (exception);
			// Flags the exception as handled.
			e.Handled = true;
		}

		static void TaskSchedulerOnUnobservedTaskException (object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
			// Wrapping the exception with the hook's name as the message shows in crash reports
			// which handler caught it; the original is kept as the inner exception.
			var newExc = new Exception ("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception);
			Crashes.TrackError (newExc);
		}

		static void CurrentDomainOnUnhandledException (object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
		{
			// ExceptionObject is typed as object, so the cast gives a null inner exception when
			// the thrown object is not an Exception.
			var newExc = new Exception ("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
			Crashes.TrackError (newExc);
		}

		/// <summary>
		/// Five interfaces are mapped to implementation types and four to existing singleton
		/// instances, so every resolution of those four returns the same shared object.
		/// </summary>
		void RegisterPlatformSpecificServices () {
			DependencyManager.Register<IAlertMessageService, AndroidAlertMessageService> ();
			DependencyManager.Register<IHttpClient, AndroidHttpClient> ();
			DependencyManager.Register<ILocalizedDateFormatter, DroidLocalizedDateFormatter> ();
			DependencyManager.Register<IPlatformService, AndroidPlatformService>();
			DependencyManager.Register<ISteSensorDataDecoder, SteSensorDataDecoder>();
			DependencyManager.RegisterInstance<IDialogManager> (DialogManager.Instance);
			DependencyManager.RegisterInstance<IBluetoothProvider>(BluetoothLEManager.Instance);
			DependencyManager.RegisterInstance<ILdlDongleService>(LdlDongleService.Instance);
			DependencyManager.RegisterInstance<ISteDongleService>(SteDongleService.Instance);
		}

		/// <summary>
		/// Builds the core App and, before returning it to MvvmCross, registers platform services,
		/// marks the platform as Android and starts listening for USB dongle events.
		/// </summary>
		protected override IMvxApplication CreateApp() {
			var application = new Belvabex.ToolboxTouch.App.Core.App();
			RegisterPlatformSpecificServices();
			ApplicationHelper.SelectedPlatform = ApplicationHelper.ApplicationPlatform.Android;
			RegisterUsbDongleConnectionReceiver();
			return application;
		}

		/// <summary>
		/// Subscribes the receiver to USB device attach and detach broadcasts on the application
		/// context.
		/// </summary>
		private void RegisterUsbDongleConnectionReceiver() {
			this.usbDongleConnectionReceiver = new UsbDongleConnectionReceiver();
			IntentFilter filter = new IntentFilter();

			filter.AddAction(Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached);
			filter.AddAction(Android.Hardware.Usb.UsbManager.ActionUsbDeviceDetached);

			ApplicationContext.RegisterReceiver(this.usbDongleConnectionReceiver, filter);
		}

		/// <summary>
		/// Extends the base list with the assemblies of the Material, AndroidX and MvxRecyclerView
		/// widgets so these types can be found as views; CreateViewPresenter passes the same list
		/// to the presenter.
		/// </summary>
		protected override IEnumerable<Assembly> AndroidViewAssemblies
		{
			get
			{
				var toReturn = new List<Assembly>(base.AndroidViewAssemblies);
				toReturn.Add(typeof(NavigationView).Assembly);
				toReturn.Add(typeof(FloatingActionButton).Assembly);
				toReturn.Add(typeof(Toolbar).Assembly);
				toReturn.Add(typeof(DrawerLayout).Assembly);
				toReturn.Add(typeof(ViewPager).Assembly);
				toReturn.Add(typeof(MvvmCross.DroidX.RecyclerView.MvxRecyclerView).Assembly);
				return toReturn;
			}
		}

		/// <summary>
		/// Order matters here. Settings are read first because the App Center secret and the
		/// environment-specific asset name depend on them. The database swap runs before the copy
		/// so that a replaced data.sqlite3 is present and is not seeded again. The exception
		/// handlers are attached only after all of this has finished.
		/// </summary>
		protected override void InitializeFirstChance()
		{
			base.InitializeFirstChance();
			ReadAppsettings ();
			AppCenter.Start (DomainApplicationContext.AppCenterSecret,
				typeof (Analytics), typeof (Crashes));
			EnsureMaintainSingleDBFile ();
			StartCopy ();
			AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
		}

		protected override IMvxViewsContainer InitializeViewLookup(IDictionary<Type, Type> viewModelViewLookup)
		{
			base.InitializeViewLookup(viewModelViewLookup);

			// One view can serve several view models; BaseSelectionActivity handles all three
			// selection view models and TrackerOdometerCreationFragment handles both odometer
			// creation view models.
			var customViewLookup = new Dictionary<Type, Type>()
			{
				{ typeof(TrackerLocationsViewModel), typeof(TrackerInspectionContainerLayoutActivity) },
				{ typeof(RegisterTrackedTireViewModel), typeof(TrackerTireContainerLayoutActivity) },
				{ typeof(TrackedTireDatabaseViewModel), typeof(TrackerTireDatabaseContainerLayoutActivity) },
				{ typeof(UnsentYardCheckViewModel), typeof(YardCheckContainerLayoutActivity) },
				{ typeof(Belvabex.Common.App.Core.ViewModels.Selection.SingleSelectionViewModel), typeof(BaseSelectionActivity) },
				{ typeof(Belvabex.Common.App.Core.ViewModels.Selection.BaseDualSelectionViewModel), typeof(BaseSelectionActivity) },
				{ typeof(Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.BaseMultiSelectionViewModel), typeof(BaseSelectionActivity) },
				{ typeof(UnsentScrappedInspectionViewModel), typeof(Activities.ScrappedInspection.ScrappedInspectionContainerLayoutActivity) },
				{ typeof(UntrackedInspectionVehiclesViewModel), typeof(UntrackedInspectionContainerLayoutActivity) },
				{ typeof(UntrackedInspectionDetailsViewModel), typeof(UntrackedInspectionDetailsContainerLayoutActivity) },
				{ typeof(Belvabex.Common.App.Core.ViewModels.AddVehicleRegistrationPageViewModel), typeof(VehicleRegistrationPageViewActivity) },
				{ typeof(Belvabex.Common.App.Core.ViewModels.EditVehicleRegistrationPageViewModel), typeof(VehicleRegistrationPageViewActivity) },
				{ typeof(ReadOnlyYardCheckInspectionViewModel), typeof(YardCheckInspectionFragment) },
				{ typeof(OdometerCreationViewModel),  typeof(TrackerOdometerCreationFragment) },
				{ typeof(PerformanceTrackingOdometerCreationViewModel),  typeof(TrackerOdometerCreationFragment) }
			};

			// The result of the base call is not used; the container is resolved from the IoC
			// provider, and the custom entries are added to it after the default lookup has been
			// set up.
			var container = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
			container.AddAll(customViewLookup);

			return container;
		}

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			// The presenter is built with the extended assembly list from AndroidViewAssemblies.
			return new MvxAndroidViewPresenter(AndroidViewAssemblies);
		}
	}
}

// Stand-in for Android.App (Android SDK): Application, Activity, dialogs and the platform fragments.
// ActivityThread plays the device's part: StartActivity creates the named activity and runs its
// lifecycle (OnCreate, OnStart, OnResume), Finish runs it down and hands a result back to the caller;
// intents for other apps are only recorded. Dialogs keep their content and report whether they show.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(Application.Context) { }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract IBinder OnBind(Intent intent);
    }

    public class Application : ContextWrapper
    {
        private static Context context;

        public Application() : base((Context)null) { }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application context. Set by the host (or by Application.OnCreate); a plain
        /// Application until then.</summary>
        public static Context Context
        {
            get => context ??= new Application();
            set => context = value;
        }

        /// <summary>Folder holding the app's assets (the Assets folder of the app project). Set by the
        /// host; by default taken from the ANDROID_ASSETS environment variable, else "Assets" beside
        /// the running program.</summary>
        public static string AssetsPath
        {
            get => assetsPath ?? System.Environment.GetEnvironmentVariable("ANDROID_ASSETS")
                ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
            set => assetsPath = value;
        }

        private static string assetsPath;

        /// <summary>The package name the app reports.</summary>
        public static string PackageNameValue { get; set; } = "com.app.droid";

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
            context ??= this;
        }

    }

    /// <summary>The device's activity manager: starts activities, keeps the back stack and runs the
    /// lifecycle. The host may take over starting by setting StartActivityHandler.</summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Intent> externalIntents = new List<Intent>();

        /// <summary>Replaces the default start when set; gets the caller, the intent and the request code.</summary>
        public static Action<Context, Intent, int> StartActivityHandler { get; set; }

        /// <summary>Raised after an activity has been created and resumed.</summary>
        public static event EventHandler<Activity> ActivityStarted;

        public static Activity TopActivity
        {
            get { lock (stack) return stack.LastOrDefault(); }
        }

        public static IReadOnlyList<Activity> Activities
        {
            get { lock (stack) return stack.ToList(); }
        }

        /// <summary>Intents meant for other apps (mail, settings, camera). None is installed here.</summary>
        public static IReadOnlyList<Intent> ExternalIntents
        {
            get { lock (externalIntents) return externalIntents.ToList(); }
        }

        internal static void StartActivity(Context caller, Intent intent, int requestCode)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            if (StartActivityHandler != null)
            {
                StartActivityHandler(caller, intent, requestCode);
                return;
            }
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                // An intent that names no activity class of this app is only recorded in this
                // stub, while Android starts the app that resolves it or throws
                // ActivityNotFoundException when none does.
                lock (externalIntents) externalIntents.Add(intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            Launch(activity, intent, caller as Activity, requestCode);
        }

        /// <summary>Runs a created activity up to resumed, pausing and stopping the one below it.</summary>
        public static void Launch(Activity activity, Intent intent, Activity caller = null, int requestCode = -1)
        {
            var previous = TopActivity;
            activity.Attach(intent, caller, requestCode);
            previous?.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            previous?.PerformStop();
            ActivityStarted?.Invoke(null, activity);
        }

        internal static void Finish(Activity activity)
        {
            bool wasTop;
            lock (stack)
            {
                if (!stack.Contains(activity)) return;
                wasTop = stack.LastOrDefault() == activity;
            }
            if (wasTop) activity.PerformPause();
            activity.PerformStop();
            activity.PerformDestroy();
            lock (stack) stack.Remove(activity);
            var below = TopActivity;
            if (wasTop && below != null)
            {
                if (activity.RequestCode >= 0 && activity.Caller == below)
                    below.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                below.PerformRestart();
                below.PerformStart();
                below.PerformResume();
            }
        }
    }

    public class Activity : ContextThemeWrapper
    {
        private Android.Views.Window window;
        private View contentView;
        private FragmentManager fragmentManager;

        public Activity() : base(Application.Context, 0) { }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal Activity Caller { get; private set; }

        internal int RequestCode { get; private set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        public Intent Intent { get; set; } = new Intent();

        public bool IsFinishing { get; private set; }

        /// <summary>The activity's class name, as the activity manager reports it for the top activity.</summary>
        public string LocalClassName => GetType().FullName;

        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;

        public bool IsDestroyed { get; private set; }

        public virtual string Title { get; set; }

        public Application Application => Application.Context as Application;

        public override Context ApplicationContext => Application.Context;

        public Android.Views.Window Window => window ??= new Android.Views.Window(this);

        public View CurrentFocus => FindFocused(ContentRoot);

        public MenuInflater MenuInflater => new MenuInflater(this);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        /// <summary>The layout resource given to SetContentView, 0 when a view was given.</summary>
        public int ContentLayoutId { get; private set; }

        internal ViewGroup ContentRoot => (ViewGroup)(contentRoot ??= new FrameLayoutView(this) { Id = Android.Resource.Id.Content });

        private View contentRoot;

        internal void Attach(Intent intent, Activity caller, int requestCode)
        {
            if (intent != null) Intent = intent;
            Caller = caller;
            RequestCode = requestCode;
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume()
        {
            OnResume();
            ContentRoot.DispatchAttachedToWindow();
        }
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();

        internal void PerformDestroy()
        {
            ContentRoot.DispatchDetachedFromWindow();
            OnDestroy();
            IsDestroyed = true;
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) =>
            OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnRestart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnSaveInstanceState(Bundle outState) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual bool DispatchTouchEvent(MotionEvent ev) => contentView?.DispatchTouchEvent(ev) ?? false;

        public virtual void SetContentView(int layoutResID)
        {
            ContentLayoutId = layoutResID;
            SetContent(new FrameLayoutView(this) { LayoutResource = layoutResID });
        }

        public virtual void SetContentView(View view)
        {
            ContentLayoutId = 0;
            SetContent(view);
        }

        private void SetContent(View view)
        {
            ContentRoot.RemoveAllViews();
            contentView = view;
            ContentRoot.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => ContentRoot.FindViewById<T>(id);

        public View FindViewById(int id) => ContentRoot.FindViewById(id);

        /// <summary>
        /// The action runs at once on the calling thread in this stub, unlike Android, which posts
        /// it to the UI thread's queue when it is called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action?.Invoke();

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            ActivityThread.Finish(this);
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivity(this, intent, requestCode);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void StartActivity(Type activityType) => StartActivity(new Intent(this, activityType));

        /// <summary>Permissions are held or not as the host says (Permissions.Granted); the answer comes back at once.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No permission prompt is shown here, and the answer comes back within this call,
            // unlike Android, which asks the user and calls OnRequestPermissionsResult later.
            var results = permissions.Select(p => Permissions.Check(p)).ToArray();
            OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>
        /// Only a flag is set in this stub; Android also has the options menu rebuilt, calling
        /// OnCreateOptionsMenu and OnPrepareOptionsMenu again, which nothing here does.
        /// </summary>
        public void InvalidateOptionsMenu() => OptionsMenuInvalidated = true;

        /// <summary>Whether InvalidateOptionsMenu was called.</summary>
        public bool OptionsMenuInvalidated { get; private set; }

        /// <summary>
        /// The empty body plays no transition, where Android applies the given enter and exit
        /// animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        private static View FindFocused(View view)
        {
            if (view == null) return null;
            if (view.IsFocused) return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var found = FindFocused(group.GetChildAt(i));
                    if (found != null) return found;
                }
            return null;
        }
    }

    /// <summary>Which runtime permissions the stand-in device has granted; the host may change them.</summary>
    public static class Permissions
    {
        public static ISet<string> Granted { get; } = new HashSet<string>();

        public static Permission Check(string permission) =>
            permission != null && Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { ThemeResId = themeResId; }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) => ThemeResId = resid;
    }

    /// <summary>The activity manager service: reports the activities started in this process.</summary>
    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>One task holding all the activities of this app, the top one in front.</summary>
        public IList<RunningTaskInfo> GetRunningTasks(int maxNum)
        {
            var top = ActivityThread.TopActivity;
            if (top == null || maxNum < 1) return new List<RunningTaskInfo>();
            return new List<RunningTaskInfo>
            {
                new RunningTaskInfo
                {
                    NumActivities = ActivityThread.Activities.Count,
                    TopActivity = new ComponentName(top.PackageName, top.LocalClassName),
                },
            };
        }

        public class RunningTaskInfo : Java.Lang.Object
        {
            public int NumActivities { get; set; }

            public ComponentName TopActivity { get; set; }
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) { Intent = intent; }

        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored and each call gives a new object, unlike Android,
        /// which can return an existing PendingIntent matched by request code and intent and
        /// honours flags such as update or cancel current.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, int flags) => new PendingIntent(intent);
    }

    /// <summary>A dialog window: keeps its content and whether it shows.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private View content;
        private Android.Views.Window window;

        public Dialog(Context context) { Context = context; }

        /// <summary>
        /// The theme is dropped in this stub, while Android styles the dialog window with it.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public Android.Views.Window Window => window ??= new Android.Views.Window(Context);

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public event EventHandler ShowEvent;

        public virtual void SetContentView(View view) => content = view;

        public virtual void SetContentView(int layoutResID) => content = new FrameLayoutView(Context) { LayoutResource = layoutResID };

        public T FindViewById<T>(int id) where T : View => (content ??= new FrameLayoutView(Context)).FindViewById<T>(id);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            IsShowing = true;
            content?.DispatchAttachedToWindow();
            OnShown();
            ShowEvent?.Invoke(this, EventArgs.Empty);
            AnyShown?.Invoke(this, this);
        }

        /// <summary>Raised for every dialog the app shows, so that the user at the device (a host or a
        /// test) can read it and press its buttons.</summary>
        public static event EventHandler<Dialog> AnyShown;

        internal virtual void OnShown() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttons = new Dictionary<int, EventHandler<DialogClickEventArgs>>();

        protected AlertDialog(Context context) : base(context) { }

        /// <summary>The user presses a button (ButtonPositive or ButtonNegative); the dialog closes.</summary>
        public void Click(int which)
        {
            if (buttons.TryGetValue(which, out var handler)) handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetView(View view)
        {
            View = view;
            SetContentView(view);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private string title;
            private string message;
            private View view;
            private bool cancelable = true;

            public Builder(Context context) { this.context = context; }

            /// <summary>
            /// The theme is dropped in this stub, while Android builds the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public Builder SetTitle(string title) { this.title = title; return this; }

            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }

            private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttons = new Dictionary<int, EventHandler<DialogClickEventArgs>>();

            /// <summary>
            /// The button text is dropped, so a dialog built here keeps only the handler; on
            /// Android the text is the label shown on the button.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[ButtonPositive] = handler; return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[ButtonNegative] = handler; return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                foreach (var pair in buttons) dialog.buttons[pair.Key] = pair.Value;
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                if (view != null) dialog.SetView(view);
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>A date dialog: its DatePicker keeps the date and bounds; SetDate reports a pick to the listener.</summary>
    public class DatePickerDialog : AlertDialog
    {
        private readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int month, int dayOfMonth)
            : this(context, (IOnDateSetListener)null, year, month, dayOfMonth)
        {
            DateSet += callBack;
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public event EventHandler<DateSetEventArgs> DateSet;

        /// <summary>The user picks a date (month 0-11) and confirms.</summary>
        public void SetDate(int year, int month, int dayOfMonth)
        {
            DatePicker.UpdateDate(year, month, dayOfMonth);
            listener?.OnDateSet(DatePicker, year, month, dayOfMonth);
            DateSet?.Invoke(this, new DateSetEventArgs(year, month, dayOfMonth));
            Dismiss();
        }

        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int month, int dayOfMonth)
            {
                Year = year;
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int Month { get; }

            public int DayOfMonth { get; }

            public DateTime Date => new DateTime(Year, Month + 1, DayOfMonth);
        }
    }

    /// <summary>The platform action bar; only its layout parameters are used.</summary>
    public class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    /// <summary>A platform fragment: attached by its manager's transactions, which run its lifecycle.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        public View View { get; internal set; }

        public bool IsAdded => Activity != null;

        public FragmentManager FragmentManager => Activity?.FragmentManager;

        public virtual void OnAttach(Context context) { }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnStop() { }

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        internal virtual void PerformAdd(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnStart();
            OnResume();
        }

        internal virtual void PerformRemove()
        {
            OnPause();
            OnStop();
            if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
            OnDestroyView();
            View = null;
            OnDestroy();
            OnDetach();
            Activity = null;
        }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener
    {
        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public DialogFragmentStyle Style { get; private set; }

        public int Theme { get; private set; }

        public void SetStyle(DialogFragmentStyle style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public virtual void OnDismiss(IDialogInterface dialog) { }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void Show(FragmentManager manager, string tag)
        {
            var transaction = manager.BeginTransaction();
            transaction.Add(this, tag);
            transaction.Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public virtual void Dismiss()
        {
            if (Activity == null) return;
            Activity.FragmentManager.BeginTransaction().Remove(this).Commit();
        }

        internal override void PerformAdd(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            View = OnCreateView(activity.LayoutInflater, null, null);
            if (View != null)
            {
                Dialog?.SetContentView(View);
                OnViewCreated(View, null);
            }
            if (Dialog != null)
            {
                Dialog.SetCancelable(Cancelable);
                Dialog.DismissEvent += (s, e) => OnDismiss(Dialog);
                // The dialog is shown here before OnStart runs, while Android's DialogFragment
                // shows its dialog from its own onStart.
                Dialog.Show();
            }
            OnStart();
            OnResume();
        }

        internal override void PerformRemove()
        {
            Dialog?.Dismiss();
            base.PerformRemove();
        }
    }

    /// <summary>Keeps an activity's platform fragments by tag and id; a committed transaction runs
    /// the lifecycle of what it adds and removes.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly List<(Fragment Fragment, int ContainerId)> fragments = new List<(Fragment, int)>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public IList<Fragment> Fragments => fragments.Select(f => f.Fragment).ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => fragments.Select(f => f.Fragment).LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.ContainerId == id).Fragment;

        internal void Add(int containerId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            fragments.Add((fragment, containerId));
            var container = containerId != 0 ? activity.FindViewById<ViewGroup>(containerId) : null;
            fragment.PerformAdd(activity, container);
        }

        internal void Remove(Fragment fragment)
        {
            var index = fragments.FindIndex(f => f.Fragment == fragment);
            if (index < 0) return;
            fragments.RemoveAt(index);
            fragment.PerformRemove();
        }

        internal void Replace(int containerId, Fragment fragment, string tag)
        {
            foreach (var old in fragments.Where(f => f.ContainerId == containerId).Select(f => f.Fragment).ToList())
                Remove(old);
            Add(containerId, fragment, tag);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            operations.Add(() => manager.Add(0, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null)
        {
            operations.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.Remove(fragment));
            return this;
        }

        /// <summary>
        /// Nothing is recorded in this stub, unlike Android, where the transaction is kept on the
        /// back stack and pressing Back reverses it.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;

        public int Commit()
        {
            // Operations run at once and 0 is returned on every commit, unlike Android, which runs
            // a committed transaction later on the main thread and returns the back stack entry
            // id, or a negative number when the transaction was not added to the back stack.
            foreach (var operation in operations) operation();
            operations.Clear();
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
    }
}

namespace Android
{
    /// <summary>The platform's own resource ids.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

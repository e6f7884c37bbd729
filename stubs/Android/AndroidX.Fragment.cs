// Stand-in for AndroidX.Fragment.App (AndroidX Fragment library): FragmentActivity with its support
// fragment manager, Fragment and DialogFragment. Committing a transaction runs the lifecycle of the
// fragments it adds or removes at once (attach, create, create view, start, resume / the reverse).
// The fragments are stopped and resumed with their activity. The app's layouts are not in its first
// commit, so a transaction put on the back stack covers the screen: the fragments shown before it are
// stopped (not removed) until it is popped, which removes what it added and resumes them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private FragmentManager supportFragmentManager;

        public FragmentActivity() { }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);

        /// <summary>
        /// Fragments are resumed only here and stopped only in OnStop. No pause is dispatched on
        /// the activity's OnPause, unlike AndroidX, which pauses them in OnPause and starts them in
        /// OnStart.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            supportFragmentManager?.DispatchResume();
        }

        protected override void OnStop()
        {
            supportFragmentManager?.DispatchStop();
            base.OnStop();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public View View { get; internal set; }

        public bool IsAdded => Activity != null;

        public bool IsVisible => IsAdded && View != null;

        public bool IsResumed { get; private set; }

        public bool HasOptionsMenu { get; set; }

        public bool RetainInstance { get; set; }

        /// <summary>
        /// With no activity this falls back to the application's resources, unlike AndroidX, where
        /// Resources throws IllegalStateException on a detached fragment.
        /// </summary>
        public Android.Content.Res.Resources Resources => (Activity ?? Android.App.Application.Context).Resources;

        public FragmentManager FragmentManager => ParentFragmentManager;

        public FragmentManager ParentFragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => childFragmentManager ??= new FragmentManager(Activity, this);

        private FragmentManager childFragmentManager;

        public Fragment ParentFragment => ParentFragmentManager?.Parent;

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public bool MenuVisible { get; private set; } = true;

        public virtual void SetMenuVisibility(bool menuVisible) => MenuVisible = menuVisible;

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment not attached to an activity.");

        public Context RequireContext() => RequireActivity();

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context) { }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnStop() { }

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }

        public virtual void OnPrepareOptionsMenu(IMenu menu) { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

        internal virtual void PerformAdd(FragmentActivity activity, FragmentManager manager, ViewGroup container)
        {
            Activity = activity;
            ParentFragmentManager = manager;
            OnAttach(activity);
            OnCreate(Arguments == null ? null : null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
            // Every add ends resumed, whatever state the activity is in, unlike AndroidX, which
            // moves a fragment only up to its host's current state.
            PerformResume();
        }

        internal void PerformResume()
        {
            if (IsResumed) return;
            OnStart();
            OnResume();
            IsResumed = true;
        }

        internal void PerformStop()
        {
            if (!IsResumed) return;
            IsResumed = false;
            OnPause();
            OnStop();
        }

        internal virtual void PerformRemove()
        {
            PerformStop();
            if (View?.Parent is ViewGroup parent) parent.RemoveView(View);
            OnDestroyView();
            View = null;
            OnDestroy();
            OnDetach();
            Activity = null;
        }
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;

        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public bool ShowsDialog { get; set; } = true;

        public int Style { get; private set; }

        public int Theme { get; private set; }

        public void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public virtual void OnDismiss(IDialogInterface dialog) { }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public virtual void Dismiss()
        {
            if (ParentFragmentManager == null) return;
            ParentFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        public virtual void DismissAllowingStateLoss() => Dismiss();

        internal override void PerformAdd(FragmentActivity activity, FragmentManager manager, ViewGroup container)
        {
            Activity = activity;
            ParentFragmentManager = manager;
            OnAttach(activity);
            OnCreate(null);
            if (ShowsDialog) Dialog = OnCreateDialog(null);
            View = OnCreateView(activity.LayoutInflater, null, null);
            if (View != null)
            {
                Dialog?.SetContentView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
            if (Dialog != null)
            {
                Dialog.SetCancelable(Cancelable);
                Dialog.DismissEvent += (s, e) => OnDismiss(Dialog);
                Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
                Dialog.Show();
            }
            PerformResume();
        }

        internal override void PerformRemove()
        {
            Dialog?.Dismiss();
            base.PerformRemove();
        }
    }

    /// <summary>Keeps the fragments of an activity (or of a parent fragment) by container id and tag.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly List<Fragment> fragments = new List<Fragment>();
        private readonly List<(string Name, List<Fragment> Added, List<Fragment> Covered)> backStack = new List<(string, List<Fragment>, List<Fragment>)>();

        internal FragmentManager(FragmentActivity activity, Fragment parent = null)
        {
            this.activity = activity;
            Parent = parent;
        }

        internal Fragment Parent { get; }

        public IList<Fragment> Fragments => fragments.ToList();

        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => fragments.LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id);

        public const int PopBackStackInclusive = 1;

        /// <summary>Undoes the last transaction added to the back stack: removes what it added, resumes what it covered.</summary>
        public bool PopBackStackImmediate()
        {
            if (backStack.Count == 0) return false;
            var (_, added, covered) = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            foreach (var fragment in added) Remove(fragment);
            if (!stopped && Parent?.IsResumed != false)
                foreach (var fragment in covered.Where(fragments.Contains)) fragment.PerformResume();
            return true;
        }

        /// <summary>Pops the transactions above the last one named so (and it too with PopBackStackInclusive); false when none is.</summary>
        public bool PopBackStackImmediate(string name, int flags)
        {
            var index = backStack.FindLastIndex(entry => entry.Name == name);
            if (index < 0) return false;
            while (backStack.Count > ((flags & PopBackStackInclusive) != 0 ? index : index + 1)) PopBackStackImmediate();
            return true;
        }

        /// <summary>
        /// Pops at once, unlike AndroidX, where PopBackStack is queued and runs later.
        /// </summary>
        public void PopBackStack() => PopBackStackImmediate();

        internal void PushBackStack(string name, List<Fragment> added, List<Fragment> covered) => backStack.Add((name, added, covered));

        /// <summary>The resumed fragments, which a transaction put on the back stack covers.</summary>
        internal List<Fragment> Resumed => fragments.Where(f => f.IsResumed).ToList();

        private bool stopped;

        internal void DispatchStop()
        {
            stopped = true;
            fragments.ForEach(f => f.PerformStop());
        }

        internal void DispatchResume()
        {
            stopped = false;
            foreach (var fragment in fragments.Where(f => !backStack.Any(entry => entry.Covered.Contains(f))).ToList()) fragment.PerformResume();
        }

        private ViewGroup FindContainer(int containerId)
        {
            if (containerId == 0) return null;
            return Parent?.View?.FindViewById<ViewGroup>(containerId) ?? activity.FindViewById<ViewGroup>(containerId);
        }

        internal void Add(int containerId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            fragment.Id = containerId;
            fragments.Add(fragment);
            fragment.PerformAdd(activity, this, FindContainer(containerId));
        }

        internal void Remove(Fragment fragment)
        {
            if (!fragments.Remove(fragment)) return;
            fragment.PerformRemove();
        }

        internal void Replace(int containerId, Fragment fragment, string tag, bool keepOld)
        {
            // Under a back stack transaction the old fragments keep their place and their views
            // and are only stopped, unlike AndroidX, which removes them from the container and
            // destroys their views until the pop.
            foreach (var old in fragments.Where(f => f.Id == containerId && !keepOld).ToList()) Remove(old);
            Add(containerId, fragment, tag);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();
        private readonly List<Fragment> added = new List<Fragment>();
        private bool addToBackStack;
        private string backStackName;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            added.Add(fragment);
            operations.Add(() => manager.Add(0, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null)
        {
            added.Add(fragment);
            operations.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null)
        {
            added.Add(fragment);
            operations.Add(() => manager.Replace(containerViewId, fragment, tag, addToBackStack));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.Remove(fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            backStackName = name;
            return this;
        }

        /// <summary>
        /// Animations and transitions are ignored here, and the fragments change at once.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// Runs the operations at once and returns 0, unlike AndroidX, where Commit schedules the
        /// transaction on the main thread and returns the back stack entry id, or a negative number
        /// when the transaction is not added to the back stack.
        /// </summary>
        public int Commit()
        {
            var covered = addToBackStack ? manager.Resumed : null;
            covered?.ForEach(f => f.PerformStop());
            foreach (var operation in operations) operation();
            operations.Clear();
            if (addToBackStack) manager.PushBackStack(backStackName, added.ToList(), covered);
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();

        public void CommitNow() => Commit();
    }
}

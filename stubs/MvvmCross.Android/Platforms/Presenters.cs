// Stand-in for MvvmCross's Android view presenter (MvvmCross.Platforms.Android.Presenters and
// .Presenters.Attributes): finds the view for a view model (the views container, else a view in the
// view assemblies whose presentation attribute names the view model), creates it with the view
// model set and runs its lifecycle (an activity through the device's activity thread with a null
// bundle; a fragment in its host activity's container; a dialog fragment shown over the host), and
// keeps the list of views shown. Close takes the view model's view away again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using MvxDialogFragmentView = MvvmCross.Platforms.Android.Views.Fragments.MvxDialogFragment;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    public enum MvxPopBackStack
    {
        None = 0,
        Inclusive = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        /// <summary>The view model this view is shown for, when the view serves more than one.</summary>
        public Type ViewModelType { get; set; }
        public Type ViewType { get; set; }
    }

    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }

    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public static int DefaultFragmentContentId = global::Android.Resource.Id.Content;

        public MvxFragmentPresentationAttribute()
        {
        }

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = int.MinValue,
            bool addToBackStack = false, int enterAnimation = int.MinValue, int exitAnimation = int.MinValue,
            int popEnterAnimation = int.MinValue, int popExitAnimation = int.MinValue, int transitionStyle = int.MinValue,
            Type fragmentHostViewType = null, bool isCacheableFragment = false, string tag = null,
            string popBackStackImmediateName = "", MvxPopBackStack popBackStackImmediateFlag = MvxPopBackStack.None)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId == int.MinValue ? DefaultFragmentContentId : fragmentContentId;
            AddToBackStack = addToBackStack;
            EnterAnimation = enterAnimation;
            ExitAnimation = exitAnimation;
            PopEnterAnimation = popEnterAnimation;
            PopExitAnimation = popExitAnimation;
            TransitionStyle = transitionStyle;
            FragmentHostViewType = fragmentHostViewType;
            IsCacheableFragment = isCacheableFragment;
            Tag = tag;
            PopBackStackImmediateName = popBackStackImmediateName;
            PopBackStackImmediateFlag = popBackStackImmediateFlag;
        }

        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; } = DefaultFragmentContentId;
        public bool AddToBackStack { get; set; }
        public int EnterAnimation { get; set; } = int.MinValue;
        public int ExitAnimation { get; set; } = int.MinValue;
        public int PopEnterAnimation { get; set; } = int.MinValue;
        public int PopExitAnimation { get; set; } = int.MinValue;
        public int TransitionStyle { get; set; } = int.MinValue;
        public Type FragmentHostViewType { get; set; }
        public bool IsCacheableFragment { get; set; }
        public string Tag { get; set; }
        public string PopBackStackImmediateName { get; set; } = "";
        public MvxPopBackStack PopBackStackImmediateFlag { get; set; }
    }

    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxDialogFragmentPresentationAttribute()
        {
        }

        public bool Cancelable { get; set; } = true;
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>A view the presenter has shown, with its view model.</summary>
    public sealed class MvxShownView
    {
        internal MvxShownView(object view, IMvxViewModel viewModel, string kind)
        {
            View = view;
            ViewModel = viewModel;
            Kind = kind;
        }

        /// <summary>The activity, fragment or dialog fragment.</summary>
        public object View { get; }
        public IMvxViewModel ViewModel { get; }
        /// <summary>"Activity", "Fragment" or "DialogFragment".</summary>
        public string Kind { get; }

        public override string ToString() => $"{Kind} {View.GetType().Name} for {ViewModel?.GetType().Name}";
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly List<Assembly> _androidViewAssemblies;
        private readonly List<MvxShownView> _shown = new List<MvxShownView>();
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers =
            new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();
        private Dictionary<Type, Type> _attributeLookup;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _androidViewAssemblies = androidViewAssemblies?.Where(a => a != null).Distinct().ToList() ?? new List<Assembly>();
            ActivityThread.ActivityStarted += OnActivityStarted;
        }

        /// <summary>An activity the device started again with a shown view model's intent (a restart) is that view model's view now.</summary>
        private void OnActivityStarted(object sender, Activity activity)
        {
            lock (_shown)
            {
                var index = _shown.FindLastIndex(s => s.View is Activity && s.View != activity && s.ViewModel != null && ReferenceEquals(s.ViewModel, (activity as IMvxView)?.ViewModel));
                if (index >= 0)
                    _shown[index] = new MvxShownView(activity, _shown[index].ViewModel, "Activity");
            }
        }

        /// <summary>Raised after a view has been created and brought up.</summary>
        public event EventHandler<MvxShownView> ViewShown;

        /// <summary>The views shown and not closed, oldest first.</summary>
        public IReadOnlyList<MvxShownView> Shown
        {
            get { lock (_shown) return _shown.ToList(); }
        }

        /// <summary>The view shown last and not closed, or null.</summary>
        public MvxShownView CurrentView
        {
            get { lock (_shown) return _shown.LastOrDefault(); }
        }

        protected virtual IMvxViewsContainer ViewsContainer
        {
            get
            {
                var provider = Mvx.IoCProvider;
                return provider != null && provider.TryResolve<IMvxViewsContainer>(out var container) ? container : null;
            }
        }

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
            => _hintHandlers[typeof(THint)] = hint => action((THint)hint);

        /// <summary>The view type for a view-model type: from the views container, else from a presentation attribute naming it.</summary>
        public virtual Type GetViewType(Type viewModelType)
        {
            for (var type = viewModelType; type != null && type != typeof(object); type = type.BaseType)
            {
                var viewType = ViewsContainer?.GetViewType(type);
                if (viewType != null)
                    return viewType;
            }
            foreach (var face in viewModelType.GetInterfaces())
            {
                var viewType = ViewsContainer?.GetViewType(face);
                if (viewType != null)
                    return viewType;
            }
            if (_attributeLookup == null)
                _attributeLookup = MvxViewModelViewLookupBuilder.Build(_androidViewAssemblies);
            return _attributeLookup.TryGetValue(viewModelType, out var found) ? found : null;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance;
            if (viewModel == null)
            {
                var provider = Mvx.IoCProvider ?? throw new InvalidOperationException("The MvvmCross IoC provider is not set up");
                // A view model constructed here from its type gets no Prepare or Initialize call;
                // FindHost makes both calls for a host view model. MvvmCross's view model loader
                // runs that lifecycle whenever it constructs one.
                viewModel = (IMvxViewModel)provider.IoCConstruct(request.ViewModelType);
            }
            var viewModelType = viewModel.GetType();
            var viewType = GetViewType(viewModelType)
                ?? throw new InvalidOperationException($"No view is registered for view model {viewModelType.FullName}");

            if (typeof(MvxDialogFragmentView).IsAssignableFrom(viewType))
                ShowDialogFragment(viewType, viewModel, GetAttribute<MvxDialogFragmentPresentationAttribute>(viewType, viewModelType));
            else if (typeof(global::AndroidX.Fragment.App.Fragment).IsAssignableFrom(viewType))
                ShowFragment(viewType, viewModel, GetAttribute<MvxFragmentPresentationAttribute>(viewType, viewModelType));
            else if (typeof(Activity).IsAssignableFrom(viewType))
                ShowActivity(viewType, viewModel);
            else
                throw new InvalidOperationException($"View {viewType.FullName} for {viewModelType.Name} is neither an activity nor a fragment");
            return Task.FromResult(true);
        }

        private static TAttribute GetAttribute<TAttribute>(Type viewType, Type viewModelType) where TAttribute : MvxBasePresentationAttribute
        {
            var attributes = viewType.GetCustomAttributes<TAttribute>(true).ToList();
            return attributes.FirstOrDefault(a => a.ViewModelType == viewModelType) ?? attributes.FirstOrDefault();
        }

        protected virtual void ShowActivity(Type viewType, IMvxViewModel viewModel)
        {
            // The stub creates the activity object itself and hands it to ActivityThread. On
            // Android the system instantiates the activity from the intent, and MvvmCross's
            // presenter only starts that intent.
            var activity = (Activity)Activator.CreateInstance(viewType, true);
            var caller = CurrentTopActivity;
            var intent = new Intent(caller ?? global::Android.App.Application.Context, viewType);
            if (activity is MvxActivity)
                intent.PutExtra(MvxActivity.ViewModelExtra, new MvxActivity.ViewModelParcel(viewModel));
            else if (activity is IMvxView view)
                view.ViewModel = viewModel;
            Record(new MvxShownView(activity, viewModel, "Activity"));
            ActivityThread.Launch(activity, intent, caller);
            CurrentTopActivityTracker?.SetActivity(activity);
            ViewShown?.Invoke(this, CurrentViewOf(activity));
        }

        protected virtual void ShowFragment(Type viewType, IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var host = FindHost(attribute);
            var fragment = (global::AndroidX.Fragment.App.Fragment)Activator.CreateInstance(viewType, true);
            if (fragment is IMvxView view)
                view.ViewModel = viewModel;
            var contentId = attribute?.FragmentContentId ?? MvxFragmentPresentationAttribute.DefaultFragmentContentId;
            var tag = attribute?.Tag ?? viewType.FullName;
            Record(new MvxShownView(fragment, viewModel, "Fragment"));

            var transaction = host.SupportFragmentManager.BeginTransaction();
            // Only FragmentContentId, Tag, AddToBackStack and the enter and exit animations are
            // applied in this stub. The pop animations, TransitionStyle, FragmentHostViewType
            // (nested hosts), IsCacheableFragment and the PopBackStackImmediate name and flag are
            // ignored, while MvvmCross's presenter applies them.
            if (attribute != null && attribute.EnterAnimation != int.MinValue)
                transaction.SetCustomAnimations(attribute.EnterAnimation, attribute.ExitAnimation);
            transaction.Replace(contentId, fragment, tag);
            if (attribute?.AddToBackStack == true)
                transaction.AddToBackStack(tag);
            transaction.Commit();
            ViewShown?.Invoke(this, CurrentViewOf(fragment));
        }

        protected virtual void ShowDialogFragment(Type viewType, IMvxViewModel viewModel, MvxDialogFragmentPresentationAttribute attribute)
        {
            var host = FindHost(attribute);
            var dialog = (MvxDialogFragmentView)Activator.CreateInstance(viewType, true);
            dialog.ViewModel = viewModel;
            dialog.Cancelable = attribute?.Cancelable ?? true;
            Record(new MvxShownView(dialog, viewModel, "DialogFragment"));
            dialog.Show(host.SupportFragmentManager, attribute?.Tag ?? viewType.FullName);
            ViewShown?.Invoke(this, CurrentViewOf(dialog));
        }

        /// <summary>
        /// The activity a fragment goes into: the top activity when it is the host the attribute names
        /// (or any fragment activity when none is named); otherwise the host view model's view is shown first.
        /// </summary>
        protected virtual FragmentActivity FindHost(MvxFragmentPresentationAttribute attribute)
        {
            var hostViewModelType = attribute?.ActivityHostViewModelType;
            if (CurrentTopActivity is FragmentActivity top
                && (hostViewModelType == null || (top as IMvxView)?.ViewModel?.GetType() is Type shownType && hostViewModelType.IsAssignableFrom(shownType)))
                return top;
            if (hostViewModelType != null)
            {
                var hostViewModel = (IMvxViewModel)(Mvx.IoCProvider ?? throw new InvalidOperationException("The MvvmCross IoC provider is not set up"))
                    .IoCConstruct(hostViewModelType);
                hostViewModel.Prepare();
                hostViewModel.InitializeTask = MvxNotifyTask.Create(() => hostViewModel.Initialize());
                var hostViewType = GetViewType(hostViewModelType)
                    ?? throw new InvalidOperationException($"No view is registered for host view model {hostViewModelType.FullName}");
                ShowActivity(hostViewType, hostViewModel);
                if (CurrentTopActivity is FragmentActivity shownHost)
                    return shownHost;
            }
            throw new InvalidOperationException("No activity is shown to host the fragment");
        }

        private MvxShownView CurrentViewOf(object view)
        {
            lock (_shown) return _shown.LastOrDefault(s => ReferenceEquals(s.View, view));
        }

        private void Record(MvxShownView shown)
        {
            lock (_shown) _shown.Add(shown);
        }

        protected Activity CurrentTopActivity
            => (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null)
               ?? ActivityThread.TopActivity;

        private static MvxAndroidCurrentTopActivity CurrentTopActivityTracker
            => Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top as MvxAndroidCurrentTopActivity : null;

        /// <summary>Closes the view model's most recent view: finishes the activity, dismisses the dialog, pops the
        /// fragment's back stack entry (with those above it) or else removes the fragment.</summary>
        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            MvxShownView shown;
            lock (_shown) shown = _shown.LastOrDefault(s => ReferenceEquals(s.ViewModel, viewModel));
            if (shown == null)
                return Task.FromResult(true);

            // Closing through navigation hands the result back itself: the view's destruction must not cancel it.
            viewModel.GetType().GetProperty("CloseCompletionSource")?.SetValue(viewModel, null);

            lock (_shown) _shown.Remove(shown);
            switch (shown.View)
            {
                case MvxDialogFragmentView dialog:
                    dialog.Dismiss();
                    break;
                case global::AndroidX.Fragment.App.Fragment fragment:
                    var manager = fragment.ParentFragmentManager;
                    if (manager != null && manager.Fragments.Contains(fragment) && !manager.PopBackStackImmediate(fragment.Tag, global::AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive))
                        manager.BeginTransaction().Remove(fragment).Commit();
                    break;
                case Activity activity:
                    activity.Finish();
                    var tracker = CurrentTopActivityTracker;
                    if (tracker != null && ReferenceEquals(tracker.Activity, activity))
                        tracker.SetActivity(ActivityThread.TopActivity);
                    break;
            }
            return Task.FromResult(true);
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            // A close hint is acted on here only when a handler is registered for its type or a
            // base type. MvvmCross's presenter also closes the hint's view model when no handler
            // takes it.
            for (var type = hint.GetType(); type != null; type = type.BaseType)
                if (_hintHandlers.TryGetValue(type, out var handler))
                    return await handler(hint).ConfigureAwait(false);
            return false;
        }
    }

    /// <summary>Builds the view-model-to-view lookup from the view types in the given assemblies.</summary>
    public static class MvxViewModelViewLookupBuilder
    {
        /// <summary>
        /// A concrete activity or fragment implementing IMvxView is the view of the type of its most
        /// derived ViewModel property (MvxActivity&lt;TViewModel&gt;, a class's own "new TViewModel
        /// ViewModel"), and of each ViewModelType its presentation attributes name.
        /// </summary>
        public static Dictionary<Type, Type> Build(IEnumerable<Assembly> assemblies)
        {
            var lookup = new Dictionary<Type, Type>();
            foreach (var assembly in assemblies.Where(a => a != null).Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || !typeof(IMvxView).IsAssignableFrom(type))
                        continue;
                    foreach (var attribute in type.GetCustomAttributes<MvxBasePresentationAttribute>(true))
                        if (attribute.ViewModelType != null && !lookup.ContainsKey(attribute.ViewModelType))
                            lookup[attribute.ViewModelType] = type;
                    var viewModelType = ViewModelTypeOf(type);
                    if (viewModelType != null && !viewModelType.IsInterface && !viewModelType.IsAbstract && !lookup.ContainsKey(viewModelType))
                        lookup[viewModelType] = type;
                    else if (viewModelType != null && (viewModelType.IsInterface || viewModelType.IsAbstract) && !lookup.ContainsKey(viewModelType))
                        lookup[viewModelType] = type;
                }
            }
            return lookup;
        }

        public static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null && type != typeof(object); type = type.BaseType)
            {
                var property = type.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && typeof(IMvxViewModel).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(IMvxViewModel))
                    return property.PropertyType;
            }
            return null;
        }
    }
}

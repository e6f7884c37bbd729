/*
 * Shows the app's modal dialogs on Android through one shared DialogManager: a busy indicator, a
 * sync progress indicator, plain and multi-button message boxes, an option list, a single-choice
 * list, a text input and a date picker. The message and choice dialogs build an AppCompat
 * AlertDialog against the MvvmCross top activity and return a task that a button or row tap
 * completes through a TaskCompletionSource. The two indicators are shown through the framework
 * FragmentManager of the activity saved in CurrentActivity. Each indicator keeps a showing flag,
 * so repeated show and hide calls are ignored or become content updates. Both indicator show calls
 * first wait in GetTopActivity until the tracked current activity matches the running task's top
 * activity, and errors in their fragment work are reported to IAnalyticsService instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content.Resources;
using AndroidX.Fragment.App;
using Belvabex.Common.App.Core.Models.Dialog;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Dialog;
using Belvabex.ToolboxTouch.Droid.App.Fragments;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Droid.App.Utilities;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using Plugin.CurrentActivity;
using Activity = Android.App.Activity;
using AlertDialog = Android.App.AlertDialog;
using Color = Android.Graphics.Color;
using static Android.App.Fragment;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
    /// <summary>
    /// Reached through Instance; the indicator fields below hold state shared by every caller of
    /// that instance, so show and hide calls from different places act on the same dialogs.
    /// </summary>
    public class DialogManager : IDialogManager
    {
        /// <summary>
        /// Creates the manager on the first read of Instance; Lazy's default mode lets only one
        /// thread run the factory.
        /// </summary>
        private static readonly Lazy<DialogManager> LazyInstance = new Lazy<DialogManager>(() => new DialogManager());

        /// <summary>
        /// Last busy indicator created by ShowBusyIndicator; HideBusyIndicator and
        /// SetBusyIndicatorMessage act on it, and the field is not cleared when the dialog is
        /// dismissed.
        /// </summary>
        private BusyIndicatorDialog busyIndicatorDialog;
        private SyncBusyIndicatorDialog syncBusyIndicatorDialog;
        
        /// <summary>
        /// True from the moment ShowBusyIndicator decides to show until a hide runs or the show is
        /// called off at the last step; it blocks double shows and hides of a dialog that is not
        /// up.
        /// </summary>
        private bool isBusyIndicatorDialogShowing;
        /// <summary>
        /// Same role as isBusyIndicatorDialogShowing, for the sync indicator.
        /// </summary>
        private bool isSyncBusyIndicatorDialogShowing;
        /// <summary>
        /// Set by every hide call and cleared at the start of every show call, so a hide that
        /// arrives while ShowBusyIndicator is still awaiting GetTopActivity keeps the dialog from
        /// being shown afterwards.
        /// </summary>
        private bool hideBusyIndicatorRequested;

        /// <summary>
        /// Position of the row coloured red in the Edit/Remove/Cancel option list (Remove).
        /// </summary>
        private const int REMOVE_BUTTON_DIALOG_INDEX = 1;

        /// <summary>
        /// Activity whose FragmentManager was used for the last indicator shown; hide calls use it,
        /// so they act on the activity the dialog was shown on even if another is now on top.
        /// </summary>
        private Activity CurrentActivity { get; set; }

        public static DialogManager Instance => LazyInstance.Value;

        #region Busy Indicator

        public void HideBusyIndicator()
        {
            // Recorded before the early returns, so a show still waiting on GetTopActivity sees it
            // even when no dialog exists yet.
            hideBusyIndicatorRequested = true;

            if (busyIndicatorDialog == null)
            {
                return;
            }

            if (!isBusyIndicatorDialogShowing)
            {
                return;
            }

            // Cleared before the fragment work, so a failure below still leaves the indicator
            // counted as hidden and a later show can create a new one.
            isBusyIndicatorDialogShowing = false;

            try
            {
                var ft = CurrentActivity.FragmentManager.BeginTransaction();
                var prev = CurrentActivity.FragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }

                busyIndicatorDialog?.Dismiss();
            }
            catch (Exception ex)
            {
                // Failures are reported to analytics and not rethrown to the caller.
                Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(ex);
            }
        }

        /// <summary>
        /// Changes the text of the latest busy indicator whether or not it is showing; does nothing
        /// if none was ever created.
        /// </summary>
        public void SetBusyIndicatorMessage(string message)
        {
            if (busyIndicatorDialog != null)
                busyIndicatorDialog.Message = message;
        }

        /// <summary>
        /// async void: callers cannot await it, and the indicator appears only after GetTopActivity
        /// finishes. If one is showing with a different message, only its text changes. If one is
        /// showing with the same message on the same activity, nothing happens. Otherwise a new
        /// dialog replaces any tagged one. For example, "Loading" then "Saving" updates the text in
        /// place, while "Saving" again after the top activity changed builds a new dialog on the
        /// new activity.
        /// </summary>
        public async void ShowBusyIndicator(string message, string title, bool isIndeterminate)
        {
            // Cleared before the await, so only a hide issued after this call can cancel it.
            hideBusyIndicatorRequested = false;
            var currentActivity = await GetTopActivity();

            if (isBusyIndicatorDialogShowing)
            {
                // The comparison ignores case, so "loading" and "Loading" count as the same
                // message; message must not be null when an indicator is already showing.
                if (!message.Equals(busyIndicatorDialog?.Message, StringComparison.InvariantCultureIgnoreCase))
                {
                    // This early return happens even if the top activity changed, so the dialog
                    // stays on its original activity.
                    busyIndicatorDialog.Message = message;
                    return;
                }
            }

            if (isBusyIndicatorDialogShowing && currentActivity == CurrentActivity)
            {
                return;
            }

            isBusyIndicatorDialogShowing = true;
            if (currentActivity != CurrentActivity)
            {
                // Later hide calls will use this activity's FragmentManager.
                CurrentActivity = currentActivity;
            }

            try
            {
                var ft = CurrentActivity.FragmentManager.BeginTransaction();
                var prev = CurrentActivity.FragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }

                // A new dialog instance is created on every show that reaches this point,
                // replacing the one held in the field.
                busyIndicatorDialog = BusyIndicatorDialog.NewInstance(title, message);
                // If HideBusyIndicator ran during the await above, the dialog is built but not
                // shown and the flag is reset, so the next show starts fresh.
                if (!hideBusyIndicatorRequested)
                {
                    busyIndicatorDialog.Show(ft, "dialog");
                }
                else
                {
                    isBusyIndicatorDialogShowing = false;
                }
            }
            catch (Exception ex)
            {
                Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(ex);
            }
        }

        /// <summary>
        /// Polls every 50 ms until the activity tracked by CrossCurrentActivity has the same class
        /// name as the running task's top activity, then returns the tracked activity. When
        /// GetTopActivityName gives an empty string, the loop is skipped and the tracked activity
        /// is returned at once; otherwise the wait has no time limit.
        /// </summary>
        private async Task<Activity> GetTopActivity()
        {
            var topActivityName = GetTopActivityName();

            while (!topActivityName.Equals(string.Empty)
                   && !CrossCurrentActivity.Current.Activity.LocalClassName.Equals(topActivityName))
            {
                await Task.Delay(50);
            }

            return CrossCurrentActivity.Current.Activity;
        }

        /// <summary>
        /// Returns the class name of the running task's top activity, or an empty string when
        /// MvvmCross reports no top activity, when no running task is listed, or when a system
        /// permission request screen is on top; an empty result tells GetTopActivity not to wait.
        /// </summary>
        private string GetTopActivityName()
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (activity == null)
            {
                // The missing top activity is reported with the current stack trace so the calling
                // path shows up in analytics.
                var topActivityException = new TopActivityException().SetStackTrack(new StackTrace().ToString());
                Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(topActivityException);
                return string.Empty;
            }

            // The MvvmCross top activity is used here only to reach the ActivityManager system
            // service.
            var activityManager = (ActivityManager)activity.GetSystemService(Context.ActivityService);
            if (!HasRunningTasks(activityManager))
            {
                return string.Empty;
            }

            // Only the first running task is asked for; a null task or top activity yields an
            // empty name.
            var className = activityManager.GetRunningTasks(1)[0]?.TopActivity?.ClassName ?? string.Empty;
            // Both package names of the system permission prompt map to an empty name, so
            // GetTopActivity returns the tracked activity at once instead of polling while the
            // prompt is on top.
            if (className.Equals("com.android.packageinstaller.permission.ui.GrantPermissionsActivity", StringComparison.CurrentCultureIgnoreCase)
                || className.Equals("com.android.permissioncontroller.permission.ui.GrantPermissionsActivity", StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Empty;
            }

            return className;
        }

        /// <summary>
        /// Queries the ActivityManager twice, once for the null check and once for the count; true
        /// only when at least one task is listed.
        /// </summary>
        private bool HasRunningTasks(ActivityManager activityManager)
        {
            return activityManager.GetRunningTasks(1) != null && activityManager.GetRunningTasks(1).Count > 0;
        }
        #endregion

        #region Informative
        /// <summary>
        /// Shows a box with one OK button and returns a task that completes with a DialogResult
        /// whose Response is Ok when it is tapped. A blank title or message is left out. Show runs
        /// on the calling thread, unlike the interface overload below, which posts to the UI
        /// thread.
        /// </summary>
        public Task ShowMessageAsync(string message, string title)
        {
            var tcs = new TaskCompletionSource<object>();

            var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = currentTopActivity.Activity;
            
            var dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            if (!string.IsNullOrWhiteSpace(title))
            {
                dialog.SetTitle(title);
            }
            if (!string.IsNullOrWhiteSpace(message))
            {
                dialog.SetMessage(message);
            }

            // With cancelable off, back presses and outside taps cannot close the dialog, so only
            // the button can complete the task.
            dialog.SetCancelable(false);

            var dialogResult = new DialogResult();
            dialog.SetPositiveButton("OK", (a, b) =>
            {
                dialogResult.Response = DialogResponse.Ok;
                tcs.TrySetResult(dialogResult);
            });
            dialog.Show();

            return tcs.Task;
        }
        #endregion

        /// <summary>
        /// Builds an AlertDialog for the requested button kind and returns a task completed by the
        /// first tap. Two-button kinds put the action on the positive button and Cancel or No on
        /// the negative one; kinds with more options become a tappable list. Each button label
        /// comes from buttonLabels and falls back to fixed English text when its response has no
        /// entry.
        /// </summary>
        Task<DialogResult> IDialogManager.ShowMessageAsync(string message, string title, DialogButton dialogButton, Dictionary<DialogResponse, string> buttonLabels)
        {
            var tcs = new TaskCompletionSource<DialogResult>();

            var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = currentTopActivity.Activity;

            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);

            // The layout is chosen by the number of labels, not the button kind, and buttonLabels
            // must not be null. With more than two labels only a title is set, using the message
            // when the title is blank, because an AlertDialog that has a message does not show the
            // item list used for those kinds.
            if (buttonLabels.Count > 2)
            {
                if (!string.IsNullOrWhiteSpace(title))
                {
                    dialog.SetTitle(title);
                }
                else if (!string.IsNullOrWhiteSpace(message))
                {
                    dialog.SetTitle(message);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(title))
                {
                    dialog.SetTitle(title);
                }

                if (!string.IsNullOrWhiteSpace(message))
                {
                    dialog.SetMessage(message);
                }
            }
            dialog.SetCancelable(false);


            // One result object is shared by all button handlers; only its Response differs by
            // tap. TrySetResult lets the first tap complete the task and ignores any later one.
            var dialogResult = new DialogResult();

            switch (dialogButton)
            {
                case DialogButton.Dismiss:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Dismiss, "Dismiss"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Dismiss;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.Ok:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Ok, "OK"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Ok;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.OkCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Ok, "OK"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Ok;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.ConfirmCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Confirm, "Confirm"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Confirm;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.YesNo:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Yes, "Yes"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Yes;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.No, "No"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.No;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                // Discard, Refresh, Delete, Continue and Move all follow this pattern: the named
                // action on the positive button, Cancel on the negative one.
                case DialogButton.DiscardCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Discard, "Discard"), (_, __) =>
                        {
                            dialogResult.Response = DialogResponse.Discard;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.RefreshCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Refresh, "Refresh"), (_, __) =>
                        {
                            dialogResult.Response = DialogResponse.Refresh;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }

                    break;

                case DialogButton.DeleteCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Delete, "Delete"), (_, __) =>
                        {
                            dialogResult.Response = DialogResponse.Delete;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }
                    break;
                // Sets of more than two buttons are drawn as a list of the caller's labels; the
                // tapped row reports its response.
                case DialogButton.CreateNewAddExisting:
                case DialogButton.CreateUniqueIdDiscardCancel:
                case DialogButton.DualWheelAxisTireSelection:
                case DialogButton.DualWheelAxisTireSelectionWithVehicle:
                case DialogButton.SingleWheelWithTireSelection:
                case DialogButton.EditRemoveCancel:
                case DialogButton.TirematicsSensorMappingMoreOptions:
                case DialogButton.SendImmediateActionCancel:
                case DialogButton.UntrackedInspectionVehiclesMoreOptions:
                case DialogButton.UploadWithorWithoutStatus:
                    {
                        // Every entry in buttonLabels becomes a row, so the caller must supply a
                        // label for each option; GetLabelText's fallback texts are not used for
                        // these kinds.
                        AssembleDialogFromLabels(buttonLabels, tcs, dialog);
                    }
                    break;
                case DialogButton.ContinueCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Continue, "Continue"), (_, __) =>
                        {
                            dialogResult.Response = DialogResponse.Continue;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }
                    break;
                case DialogButton.MoveCancel:
                    {
                        dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.Move, "Move"), (_, __) =>
                        {
                            dialogResult.Response = DialogResponse.Move;
                            tcs.TrySetResult(dialogResult);
                        });
                        dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                        {
                            dialogResult.Response = DialogResponse.Cancel;
                            tcs.TrySetResult(dialogResult);
                        });
                    }
                    break;
                // Unhandled button kinds complete the task at once with a default DialogResult. No
                // dialog is shown for them.
                default:
                    tcs.TrySetResult(dialogResult);
                    return tcs.Task;
            }
            // Creating and showing are posted to the activity's UI thread, so this method can be
            // called from another thread; the task is returned before the dialog appears.
            activity?.RunOnUiThread(() =>
            {
                var dialogshow = dialog.Create();
                // Colouring waits for ShowEvent because the dialog's buttons and list rows exist
                // only once it is shown.
                if (dialogButton.Equals(DialogButton.DeleteCancel) || dialogButton.Equals(DialogButton.EditRemoveCancel))
                {
                    dialogshow.ShowEvent += (sender, e) =>
                    {
                        switch (dialogButton)
                        {
                            case DialogButton.DeleteCancel:
                                {
                                    // The Delete label sits on the positive button, so that button
                                    // is the one coloured.
                                    var deleteButton = dialogshow.GetButton((int)DialogButtonType.Positive);
                                    this.SetButtonToRed(activity, deleteButton);
                                }
                                break;

                            case DialogButton.EditRemoveCancel:
                                {
                                    // The second visible list row is coloured; it is Remove only
                                    // if the caller's buttonLabels enumerates Edit, Remove, Cancel
                                    // in that order.
                                    var deleteButton = dialogshow.ListView.GetChildAt(REMOVE_BUTTON_DIALOG_INDEX) as TextView;
                                    this.SetButtonToRed(activity, deleteButton);
                                }
                                break;
                        }
                    };
                }
                // The builder is disposed once Show has been called; from here on only the created
                // dialog is used.
                using (dialog)
                {
                    dialogshow.Show();
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Rows are the label values in the dictionary's enumeration order, the same order
        /// GetButtonText walks to map a tapped index back to its response.
        /// </summary>
        private void AssembleDialogFromLabels(Dictionary<DialogResponse, string> buttonLabels, TaskCompletionSource<DialogResult> tcs, AndroidX.AppCompat.App.AlertDialog.Builder dialog)
        {
            dialog.SetItems(buttonLabels.Select(b => b.Value).ToArray(), (sender, e) =>
            {
                tcs.TrySetResult(GetResultFrom(buttonLabels, e.Which));
            });
        }

        /// <summary>
        /// Colours the given view's text red and sets the sanchez_regular font in normal style; the
        /// view must not be null.
        /// </summary>
        private void SetButtonToRed(Activity activity, TextView deleteButton)
        {
            deleteButton.SetTextColor(Color.Red);
            deleteButton.SetTypeface(ResourcesCompat.GetFont(activity, Resource.Font.sanchez_regular), TypefaceStyle.Normal);
        }

        /// <summary>
        /// For example, buttonLabels {Ok: "Save"} with DialogResponse.Ok gives "Save", and with
        /// DialogResponse.Cancel gives the default "Cancel".
        /// </summary>
        private string GetLabelText(Dictionary<DialogResponse, string> buttonLabels, DialogResponse dialogResponse, string defaultText)
        {
            if (buttonLabels.ContainsKey(dialogResponse))
            {
                return buttonLabels[dialogResponse];
            }

            return defaultText;
        }

        #region normal dialog

        /// <summary>
        /// Shows a NoteDialog through the support fragment manager under the "dialog" tag and
        /// returns that dialog's Result task. Only AppCompat activities are supported; any other
        /// top activity makes the call throw NotImplementedException before anything is shown.
        /// </summary>
        public Task<DialogResult> ShowTextInputDialog(string title, string existingText, string confirmText, string cancelText, int? maxInputLength = null)
        {
            Activity activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (activity is AppCompatActivity appCompatActivity)
            {
                var noteDialog = NoteDialog.NewInstance(title, existingText, confirmText, cancelText, maxInputLength);
                var ft = appCompatActivity.SupportFragmentManager.BeginTransaction();
                noteDialog.Show(ft, "dialog");
                return noteDialog.Result;
            }
            else
            {
                throw new NotImplementedException("Activity was not AppCompatActivity");
            }
        }

        /// <summary>
        /// Wraps the response at the tapped index in a DialogResult through
        /// DialogResult.ForResponse.
        /// </summary>
        private DialogResult GetResultFrom(Dictionary<DialogResponse, string> buttons, int index)
        {
            return DialogResult.ForResponse(GetResponseBySelectedIndex(buttons, index));
        }

        /// <summary>
        /// Maps an index to a response by text: it reads the label at that index, then returns the
        /// first entry with that label. Example: {Edit: "Edit", Remove: "Remove", Cancel: "Cancel"}
        /// and index 1 give "Remove", then Remove. If two responses share one label, both rows
        /// resolve to the first of them.
        /// </summary>
        private DialogResponse GetResponseBySelectedIndex(Dictionary<DialogResponse, string> buttons, int selectedIndex)
        {
            return buttons.First(lbl => lbl.Value == GetButtonText(buttons, selectedIndex)).Key;
        }

        /// <summary>
        /// ElementAt throws if the index is not below the dictionary's count.
        /// </summary>
        private string GetButtonText(Dictionary<DialogResponse, string> buttons, int selectedIndex)
        {
            return buttons.Select(lbl => lbl.Value).ElementAt(selectedIndex);
        }
        #endregion

        #region Sync Busy Indicator
        /// <summary>
        /// Works like ShowBusyIndicator with the dialog tagged "hideSyncBusyIndicator", but it sets
        /// title, message and progress together. It has no pending-hide flag, so a hide that runs
        /// while this call waits on GetTopActivity has no effect on the dialog shown afterwards.
        /// </summary>
        public async void ShowSyncBusyIndicator(string title, string message, string progressInfo)
        {
            var currentActivity = await GetTopActivity();

            // The screen is kept on by every call, even one that only updates content;
            // HideSyncBusyIndicator clears the flag.
            currentActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            if (isSyncBusyIndicatorDialogShowing)
            {
                // A changed message, compared ignoring case, updates the content in place and
                // returns. The same message on the same activity returns at the next check without
                // refreshing anything. For example, "Syncing" with progress "3/10" then "Syncing"
                // with "4/10" leaves "3/10" shown.
                if (!message.Equals(syncBusyIndicatorDialog?.Message, StringComparison.InvariantCultureIgnoreCase))
                {
                    SetSyncBusyIndicatorContent(title, message, progressInfo);
                    return;
                }
            }

            if (isSyncBusyIndicatorDialogShowing && currentActivity == CurrentActivity)
            {
                return;
            }

            isSyncBusyIndicatorDialogShowing = true;
            if (currentActivity != CurrentActivity)
            {
                CurrentActivity = currentActivity;
            }

            try
            {
                var ft = CurrentActivity.FragmentManager.BeginTransaction();
                // This tag differs from the busy indicator's "dialog" tag, so this lookup never
                // removes the busy indicator.
                var prev = CurrentActivity.FragmentManager.FindFragmentByTag("hideSyncBusyIndicator");
                if (prev != null)
                {
                    ft.Remove(prev);
                }

                syncBusyIndicatorDialog = SyncBusyIndicatorDialog.NewInstance(title, message, progressInfo);
                syncBusyIndicatorDialog.Show(ft, "hideSyncBusyIndicator");
            }
            catch (Exception ex)
            {
                Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(ex);
            }
        }

        /// <summary>
        /// Posts the update to CurrentActivity's UI thread, so callers on other threads can use it;
        /// does nothing if no sync dialog was ever created or no activity is saved.
        /// </summary>
        public void SetSyncBusyIndicatorContent(string title, string message, string progressInfo)
        {
            if (syncBusyIndicatorDialog == null)
            {
                return;
            }

            CurrentActivity?.RunOnUiThread(() =>
            {
                syncBusyIndicatorDialog.SetDialogContentDetails(title, message, progressInfo);
            });
        }

        /// <summary>
        /// async void so it can await GetTopActivity in the finally block. Returns without touching
        /// window flags when no sync dialog exists or none is showing. Otherwise it dismisses the
        /// dialog, then clears KeepScreenOn and adds Dither on whichever activity is on top by
        /// then, which may not be the one that got KeepScreenOn.
        /// </summary>
        public async void HideSyncBusyIndicator()
        {
            if (syncBusyIndicatorDialog != null)
            {
                if (!isSyncBusyIndicatorDialogShowing)
                {
                    return;
                }

                // Cleared first, so after a failed dismissal later hide calls return at the check
                // above.
                isSyncBusyIndicatorDialogShowing = false;

                try
                {
                    var ft = CurrentActivity.FragmentManager.BeginTransaction();
                    var prev = CurrentActivity.FragmentManager.FindFragmentByTag("hideSyncBusyIndicator");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }

                    syncBusyIndicatorDialog?.Dismiss();
                }
                catch (Exception ex)
                {
                    Mvx.IoCProvider.Resolve<IAnalyticsService>().TrackError(ex);
                }
                finally
                {
                    var currentActivity = await GetTopActivity();
                    currentActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                    currentActivity.Window.AddFlags(WindowManagerFlags.Dither);
                }
            }
        }
        #endregion

        #region Dialog with Single Choice Option

        /// <summary>
        /// Shows a non-cancelable single-choice list with Add Sensor and Cancel buttons and returns
        /// a task completed by the first button tap. Add Sensor returns the item last tapped, or
        /// the item already marked IsChecked if none was tapped, or null if neither; Cancel always
        /// returns a null item.
        /// </summary>
        public Task<SingleChoiceDialogResult> ShowSingleChoiceItemsDialogAsync(string title,
            IEnumerable<ISingleChoiceDialogItem> items,
            DialogButton button,
            Dictionary<DialogResponse, string> buttonLabels)
        {
            var tcs = new TaskCompletionSource<SingleChoiceDialogResult>();

            var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = currentTopActivity.Activity;

            ISingleChoiceDialogItem choicedItem = null;
            AndroidX.AppCompat.App.AlertDialog.Builder dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
            dialog.SetTitle(title);
            dialog.SetCancelable(false);

            var tItems = items.ToList();
            // The pre-checked item is the starting choice; -1 passes no checked position to the
            // dialog, so the starting choice comes only from IsChecked.
            choicedItem = tItems.FirstOrDefault(i => i.IsChecked);
            var adapter = new SingleChoiceListAdapter(tItems);
            dialog.SetSingleChoiceItems(adapter, -1,
                (sender, eventArg) =>
                {
                    // Clears every item's IsChecked, marks the tapped adapter item and redraws, so
                    // at most one item is checked after each tap.
                    tItems.ForEach(s => s.IsChecked = false);
                    adapter[eventArg.Which].IsChecked = true;
                    choicedItem = adapter[eventArg.Which];
                    adapter.NotifyDataSetChanged();
                });
            if (button == DialogButton.AddSensorCancel)
            {
                dialog.SetPositiveButton(GetLabelText(buttonLabels, DialogResponse.AddSensor, "AddSensor"),
                    (a, b) =>
                    {
                        var dialogResult = new SingleChoiceDialogResult(DialogResponse.AddSensor, choicedItem);
                        tcs.TrySetResult(dialogResult);
                    });
                dialog.SetNegativeButton(GetLabelText(buttonLabels, DialogResponse.Cancel, "Cancel"), (a, b) =>
                {
                    var dialogResult = new SingleChoiceDialogResult(DialogResponse.Cancel, null);
                    tcs.TrySetResult(dialogResult);
                });
            }
            else
            {
                // Thrown before anything is shown. Only AddSensorCancel is supported.
                throw new NotImplementedException();
            }

            // As in the message dialogs, creating and showing are posted to the UI thread and the
            // builder is disposed after Show.
            activity?.RunOnUiThread(() =>
            {
                var dialogshow = dialog.Create();

                using (dialog)
                {
                    dialogshow.Show();
                }
            });

            return tcs.Task;
        }
        #endregion

        #region Date Dialog
        /// <summary>
        /// Shows a DatePickerDialogFragment through the support fragment manager and returns its
        /// Task, which yields a nullable DateTime. The top activity must be an MvxActivity;
        /// otherwise NotImplementedException is thrown before anything is shown.
        /// </summary>
        public Task<DateTime?> ShowDateDialog()
        {
            Activity activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
            if (activity is MvxActivity mvxActivity)
            {
                var dialog = new DatePickerDialogFragment();
                var fragTransaction = mvxActivity.SupportFragmentManager.BeginTransaction();
                dialog.Show(fragTransaction, dialog.Tag);

                return dialog.Task;
            }
            else
            {
                throw new NotImplementedException("Activity was not MvxAppCompatActivity");
            }
        }
        #endregion
    }
}

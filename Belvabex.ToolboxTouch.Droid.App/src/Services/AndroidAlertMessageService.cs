/*
 * Shows and hides Material snackbars over the current MvvmCross activity for the shared alert
 * service. Both show methods anchor the bar to the view of the top activity's first fragment and
 * turn a null duration into int.MaxValue milliseconds. Then, on the UI thread, they either update
 * the bar already on screen or build a new one. The single field remembers the last bar built;
 * later show calls reuse it and HideSnackbar dismisses it. A dual-action bar also carries a
 * dismiss callback, so hiding it or letting it time out runs the second action.
 */
using System.Linq;

using Android.App;
using Android.Graphics;

using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using Google.Android.Material.Snackbar;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
    public class AndroidAlertMessageService : IAlertMessageService
    {
        private readonly IMvxAndroidCurrentTopActivity topActivity;
        /// <summary>
        /// Last bar built by either show method. It is replaced only once it is no longer shown.
        /// HideSnackbar reads it on the caller's thread, while the posted lambdas use it on the UI
        /// thread.
        /// </summary>
        private Snackbar displayedSnackbar;

        public AndroidAlertMessageService(IMvxAndroidCurrentTopActivity topActivity)
        {
            this.topActivity = topActivity;
        }

        public void ShowSingleActionSnackbar(string message, int? displayDurationMilliseconds, DialogCommand onClickedAction)
        {
            var activity = topActivity.Activity as MvxActivity;
            var contentView = activity?.Fragments?.FirstOrDefault()?.View;

            // With no MvxActivity on top, or no fragment view to attach to, the call does nothing
            // and raises no error.
            if (contentView != null)
            {
                displayDurationMilliseconds = GetDurationFromMilliseconds(displayDurationMilliseconds);

                activity.RunOnUiThread(() =>
                {
                    // While a bar is visible, only its text and duration change. The label and
                    // handler bound when it was made stay in place, so a later call with another
                    // DialogCommand still runs the first action.
                    if (displayedSnackbar?.IsShown == true)
                    {
                        displayedSnackbar.SetDuration(displayDurationMilliseconds.Value);
                        displayedSnackbar.SetText(message);
                    }
                    else
                    {
                        displayedSnackbar = Snackbar.Make(contentView, message, displayDurationMilliseconds.Value);

                        displayedSnackbar.SetAction(onClickedAction.Label, _ =>
                        {
                            onClickedAction.Invoked();
                        }).SetTextColor(Color.White).SetActionTextColor(Color.White);
                    }

                    displayedSnackbar.Show();
                });
            }
        }

        public void ShowDualActionSnackbar(string message, int? displayDurationMilliseconds, DialogCommand onClickedActionOne, DialogCommand onClickedActionTwo)
        {
            var activity = topActivity.Activity as MvxActivity;
            var contentView = activity?.Fragments?.FirstOrDefault()?.View;

            if (contentView != null)
            {
                displayDurationMilliseconds = GetDurationFromMilliseconds(displayDurationMilliseconds);

                activity.RunOnUiThread(() =>
                {
                    // Reusing a visible bar adds no second dismiss callback, so the one attached
                    // when the bar was made is the only one.
                    if (displayedSnackbar?.IsShown == true)
                    {
                        displayedSnackbar.SetDuration(displayDurationMilliseconds.Value);
                        displayedSnackbar.SetText(message);
                    }
                    else
                    {
                        displayedSnackbar = Snackbar.Make(contentView, message, displayDurationMilliseconds.Value);

                        displayedSnackbar.SetAction(onClickedActionOne.Label, _ =>
                        {
                            onClickedActionOne.Invoked();
                        }).SetTextColor(Color.White).SetActionTextColor(Color.White);

                        // The second action fires on any dismissal other than tapping the first
                        // action, including on timeout.
                        displayedSnackbar.AddCallback(new DismissSnackbarCallback(onClickedActionTwo.Invoked));
                    }

                    displayedSnackbar.Show();
                });
            }
        }

        public void HideSnackbar()
        {
            // The shown check runs on the caller's thread and the dismissal on the UI thread. For
            // a dual-action bar this counts as a manual dismissal, so the second action runs.
            if (displayedSnackbar?.IsShown == true)
            {
                var activity = topActivity.Activity as MvxActivity;

                activity?.RunOnUiThread(() =>
                {
                    displayedSnackbar.Dismiss();
                });
            }
        }

        /// <summary>
        /// A null duration becomes int.MaxValue milliseconds, so the bar stays up until it is
        /// dismissed or its action is tapped. A given value passes through unchanged.
        /// </summary>
        private int GetDurationFromMilliseconds(int? displayDurationMilliseconds) => displayDurationMilliseconds ?? int.MaxValue;

        /// <summary>
        /// Wraps a plain Action as a Snackbar.Callback so it runs when the bar goes away.
        /// </summary>
        private class DismissSnackbarCallback : Snackbar.Callback
        {
            private readonly System.Action onDismissedAction;

            public DismissSnackbarCallback(System.Action onDismissedAction)
            {
                this.onDismissedAction = onDismissedAction;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                // Runs for every dismiss event code except a tap on the action.
                if (e != DismissEventAction)
                {
                    onDismissedAction.Invoke();
                }
                // The base call runs after the action, so the default callback handling still
                // takes place.
                base.OnDismissed(transientBottomBar, e);
            }
        }
    }
}

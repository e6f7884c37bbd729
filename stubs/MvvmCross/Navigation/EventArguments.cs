// Stand-in for MvvmCross's navigation event arguments (MvvmCross.Navigation.EventArguments). The code
// only imports the namespace; this is the type its events carry.
using System;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public class MvxNavigateEventArgs : EventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }
}

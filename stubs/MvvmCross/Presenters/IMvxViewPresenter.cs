// Stand-in for MvvmCross's view presenter contract (MvvmCross.Presenters): shows and closes the view
// of a view model. The platform setup registers its presenter as IMvxViewPresenter.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}

// Stand-in for MvvmCross's bundles, presentation hints and view-model requests (MvvmCross.ViewModels):
// string key/value data handed with a navigation or a presentation change.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint(MvxBundle body = null)
        {
            Body = body ?? new MvxBundle();
        }

        protected MvxPresentationHint(IDictionary<string, string> hints)
            : this(new MvxBundle(hints))
        {
        }

        public MvxBundle Body { get; }
    }

    /// <summary>Asks the presenter to show a view for a view-model type.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
            PresentationValues = new Dictionary<string, string>();
        }

        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> presentationValues = null)
        {
            ViewModelType = viewModelType;
            PresentationValues = presentationValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    /// <summary>A request carrying the view model already built by the navigation service.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance, IDictionary<string, string> presentationValues = null)
            : base(viewModelInstance?.GetType(), presentationValues)
        {
            ViewModelInstance = viewModelInstance ?? throw new ArgumentNullException(nameof(viewModelInstance));
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }
}

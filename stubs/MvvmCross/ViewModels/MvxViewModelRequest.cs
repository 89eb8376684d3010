// Stand-in for MvvmCross (not served here): view-model requests, presentation hints and the view-model loader.
using MvvmCross.IoC;

namespace MvvmCross.ViewModels;

public class MvxViewModelRequest
{
    public MvxViewModelRequest() { }

    public MvxViewModelRequest(Type viewModelType) => ViewModelType = viewModelType;

    public Type ViewModelType { get; set; }
    public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();
    public IDictionary<string, string> PresentationValues { get; set; } = new Dictionary<string, string>();
}

public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
{
    public MvxViewModelRequest() : base(typeof(TViewModel)) { }
}

/// <summary>A request that carries the view model already built.</summary>
public class MvxViewModelInstanceRequest : MvxViewModelRequest
{
    public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType) { }

    public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType()) =>
        ViewModelInstance = viewModelInstance;

    public IMvxViewModel ViewModelInstance { get; set; }
}

public abstract class MvxPresentationHint
{
}

public interface IMvxViewModelLoader
{
    /// <summary>Takes the request's instance or builds the type through the container, then runs Prepare and starts Initialize.</summary>
    IMvxViewModel LoadViewModel(MvxViewModelRequest request);

    IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param);
}

public class MvxViewModelLoader : IMvxViewModelLoader
{
    private readonly IMvxIoCProvider _iocProvider;

    public MvxViewModelLoader(IMvxIoCProvider iocProvider) => _iocProvider = iocProvider;

    public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
    {
        // Exceptions from building or Prepare pass through unwrapped here; MvvmCross wraps them in
        // an MvxException.
        var viewModel = Build(request);
        viewModel.Prepare();
        return StartInitialize(viewModel);
    }

    public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param)
    {
        var viewModel = Build(request);
        ((IMvxViewModel<TParameter>)viewModel).Prepare(param);
        return StartInitialize(viewModel);
    }

    protected virtual IMvxViewModel Build(MvxViewModelRequest request) =>
        (request as MvxViewModelInstanceRequest)?.ViewModelInstance ?? (IMvxViewModel)_iocProvider.IoCConstruct(request.ViewModelType);

    private static IMvxViewModel StartInitialize(IMvxViewModel viewModel)
    {
        viewModel.InitializeTask = Initialize(viewModel);
        return viewModel;
    }

    private static async Task Initialize(IMvxViewModel viewModel) => await viewModel.Initialize();
}

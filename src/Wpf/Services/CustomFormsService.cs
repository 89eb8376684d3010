/*
 * Shows one custom form in a WebView2 control that serves bundled web files from a virtual host,
 * and returns the user's submission, cancellation or a failure as a task result. ShowForm stores
 * the form JSON and reference data, creates and sets up the browser on the main thread, and
 * navigates to index.html. The page's "ready" message makes the handler post a loadForm message
 * built from that stored data, and "submission" or "cancel" messages complete the pending task.
 * The pending fields link ShowForm and the message handler, and a second form is refused while one
 * still awaits a result. Sync, listing and submission lookups return a fixed unsupported message,
 * and the draft and artifact cleanup methods do nothing.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LannoDor.Client;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.Wpf.Services;

/// <summary>
/// CustomFormsService implementation for WPF, using the Web SDK (@gocanvas/client-sdk) hosted in WebView2.
/// </summary>
public class CustomFormsService : ICustomFormsService, IDisposable
{
	/// <summary>
	/// Host name for the Custom Forms Web SDK, bundled under CustomForms\dist\ and hosted via
	/// WebView2's virtual-host-to-folder mapping (see EnsureWebViewReady).
	/// </summary>
	private const string VirtualHostName = "appassets.stack";

	/// <summary>
	/// Every sync and lookup method below returns this text as its result rather than throwing.
	/// </summary>
	private const string Unsupported = "Custom Forms sync is not supported on WPF - token-free flow only.";

	/// <summary>
	/// Limits only the wait for the page to accept the form; once loadForm is posted, ShowForm
	/// waits for the user without a limit.
	/// </summary>
	private static readonly TimeSpan ShowFormTimeout = TimeSpan.FromSeconds(30);

	private readonly IStorageLocationService _storageLocationService;
	private readonly IMvxMainThreadAsyncDispatcher _dispatcher;

	private WebView2? _browser;
	private bool _webViewInitialized;
	/// <summary>
	/// ShowForm awaits this, while page messages, CancelForm, a failed loadForm post or the timeout
	/// complete it.
	/// </summary>
	private TaskCompletionSource<CustomFormShowResult>? _pendingShowForm;
	private TaskCompletionSource<bool>? _pendingFormLoaded;
	/// <summary>
	/// Kept until the page sends "ready", because the form data is posted only in reply to that
	/// message.
	/// </summary>
	private string? _pendingFormJson;
	private IReadOnlyList<string>? _pendingReferenceDataSets;

	public CustomFormsService(IStorageLocationService storageLocationService, IMvxMainThreadAsyncDispatcher dispatcher)
	{
		_storageLocationService = storageLocationService;
		_dispatcher = dispatcher;
	}

	public bool IsSupported => true;

	public bool SupportsSync => false;

	public bool SupportsDrafts => false;

	public CustomFormFormat RequiredFormat => CustomFormFormat.JsonString;

	public Task Initialize() => Task.CompletedTask;

	public FrameworkElement Browser => EnsureBrowserCreated();

	public bool IsFormPageReady { get; private set; }

	public event EventHandler? FormPageReadyChanged;

	public Task<string?> Probe() => Task.FromResult<string?>(
		"Web SDK (@gocanvas/client-sdk) hosted in WebView2."
	);

	public async Task<CustomFormShowResult> ShowForm(string formJson, IReadOnlyList<string> referenceDataSets, string draftJson)
	{
		// An earlier form that has already finished (submitted, cancelled, failed) does not block
		// a new one.
		if (_pendingShowForm != null && !_pendingShowForm.Task.IsCompleted)
		{
			return CustomFormShowResult.Failed("A form is already in progress.");
		}

		// Pending state is stored before navigation, so the "ready" handler finds it however
		// quickly the page replies.
		var completion = new TaskCompletionSource<CustomFormShowResult>();
		_pendingShowForm = completion;
		var loaded = new TaskCompletionSource<bool>();
		_pendingFormLoaded = loaded;
		_pendingFormJson = formJson;
		_pendingReferenceDataSets = referenceDataSets;

		// Escaped so the localized label can travel as a query-string value to index.html.
		var cancelLabel = Uri.EscapeDataString(Mvx.IoCProvider!.Resolve<IMvxLanguageBinder>().GetText("custom_forms_cancel_button"));

		try
		{
			await _dispatcher.ExecuteOnMainThreadAsync(async () =>
			{
				await EnsureWebViewReady();
				// A no-op hop at Render priority, so queued render work runs before navigation
				// starts.
				await WaitForRenderAsync();

				_browser!.CoreWebView2.Navigate($"https://{VirtualHostName}/index.html?cancelLabel={cancelLabel}");
			}, true);
		}
		catch (Exception ex)
		{
			// Setup or navigation failures become a Failed result carrying the exception type and
			// message.
			return CustomFormShowResult.Failed($"{ex.GetType().Name}: {ex.Message}");
		}

		// If neither the load nor a result arrives within 30 seconds, the form fails; TrySetResult
		// leaves an already set result unchanged.
		var timeoutTask = Task.Delay(ShowFormTimeout);
		if (await Task.WhenAny(loaded.Task, completion.Task, timeoutTask) == timeoutTask)
		{
			completion.TrySetResult(CustomFormShowResult.Failed("Timed out waiting for the form to load."));
		}

		try
		{
			return await completion.Task;
		}
		finally
		{
			// Runs on every outcome, so listeners see the page as not ready once the form ends.
			SetFormPageReady(false);
		}
	}

	public Task CancelForm()
	{
		// Does nothing when no form is pending or its result is already set.
		_pendingShowForm?.TrySetResult(CustomFormShowResult.Cancelled());
		return Task.CompletedTask;
	}

	public Task DeleteSubmissionArtifacts(string submissionGuid)
	{
		return Task.CompletedTask;
	}

	public Task DeleteDraftFiles(IReadOnlyList<string> filePaths, bool wholeDraft)
	{
		return Task.CompletedTask;
	}

	public Task<string?> Sync(string username, string token) => Task.FromResult<string?>(Unsupported);

	public Task<string?> GetFormsAndSubmissions(string username) => Task.FromResult<string?>(Unsupported);

	public Task<string?> ShowFormById(string username, int formId) => Task.FromResult<string?>(Unsupported);

	public Task<string?> ShowSubmission(string username, string guid) => Task.FromResult<string?>(Unsupported);

	public Task<string?> DeleteSubmission(string username, string guid) => Task.FromResult<string?>(Unsupported);

	public Task<string?> ClearData() => Task.FromResult<string?>(Unsupported);

	private void SetFormPageReady(bool ready)
	{
		// Raising the event only on a real change stops repeated calls from notifying twice.
		if (IsFormPageReady == ready)
		{
			return;
		}

		IsFormPageReady = ready;
		FormPageReadyChanged?.Invoke(this, EventArgs.Empty);
	}

	private FrameworkElement EnsureBrowserCreated() => _browser ??= new WebView2();

	/// <summary>
	/// A no-op hop on the UI thread at Render priority.
	/// </summary>
	private static Task WaitForRenderAsync() => Application.Current.Dispatcher.InvokeAsync(
		static () => { },
		System.Windows.Threading.DispatcherPriority.Render).Task;

	private async Task EnsureWebViewReady()
	{
		EnsureBrowserCreated();

		if (_webViewInitialized)
		{
			return;
		}

		// A null browser folder selects the installed WebView2 runtime; user data goes under the
		// app's cache path.
		var environment = await CoreWebView2Environment.CreateAsync(
			null,
			_storageLocationService.GetCacheDataPath());
		await _browser!.EnsureCoreWebView2Async(environment);
		// Deny blocks pages from other origins from loading these bundled files.
		_browser.CoreWebView2.SetVirtualHostNameToFolderMapping(
			VirtualHostName,
			Path.Combine(AppContext.BaseDirectory, "CustomForms", "dist"),
			CoreWebView2HostResourceAccessKind.Deny);
		_browser.WebMessageReceived += OnWebMessageReceived;
		_webViewInitialized = true;
	}

	private void OnWebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
	{
		// Read the message's `type` first; the whole message is parsed only for `submission`.
		var messageJson = e.WebMessageAsJson;

		string? messageType;
		try
		{
			messageType = ReadMessageType(messageJson);
		}
		catch (JsonException)
		{
			// Messages whose JSON cannot be read are ignored.
			return;
		}

		switch (messageType)
		{
			case "ready":
				// Before any ShowForm call there is no form to post, so "ready" is ignored.
				if (_pendingFormJson is null)
				{
					break;
				}

				try
				{
					// Each reference data string is parsed as its own JSON object, and a null list
					// becomes an empty array; a parse error falls to the catch and fails the
					// pending form.
					var loadForm = new JObject
					{
						["type"] = "loadForm",
						["formData"] = JObject.Parse(_pendingFormJson),
						["referenceData"] = JArray.FromObject((_pendingReferenceDataSets ?? Array.Empty<string>()).Select(JObject.Parse)),
					};
					_browser!.CoreWebView2.PostWebMessageAsJson(loadForm.ToString());
					_pendingFormLoaded?.TrySetResult(true);
					// Marks the page ready only while the form still awaits a result.
					SetFormPageReady(_pendingShowForm?.Task.IsCompleted == false);
				}
				catch (Exception ex)
				{
					ex.LogException("CustomFormsService.OnWebMessageReceived: failed to post loadForm");
					_pendingShowForm?.TrySetResult(CustomFormShowResult.Failed($"{ex.GetType().Name}: {ex.Message}"));
				}
				break;
			case "submission":
				// Captured so the closure completes this form even though the field is cleared
				// next.
				var pending = _pendingShowForm;

				if (pending is not null)
				{
					var data = messageJson;
					// Parsing and completion run off the WebView2 event handler; clearing the
					// field stops later messages or CancelForm from completing this form.
					Task.Run(() => pending.TrySetResult(ParseSubmission(data)));
					_pendingShowForm = null;
				}
				break;
			case "cancel":
				CancelForm();
				break;
		}
	}

	/// <summary>
	/// Reads just the top-level "type" member of <paramref name="messageJson"/>.
	/// </summary>
	private static string? ReadMessageType(string messageJson)
	{
		using var reader = new JsonTextReader(new StringReader(messageJson));

		// Any message that is not a JSON object, such as an array, yields null, which the switch
		// ignores.
		if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
		{
			return null;
		}

		// For {"data":{...},"type":"submission"}, the data object is skipped and "submission" is
		// returned without parsing data.
		while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
		{
			if ((string?)reader.Value == "type")
			{
				return reader.ReadAsString();
			}

			// Skips the whole value of this property, nested objects included, so the loop stays
			// on top-level names.
			reader.Skip();
		}

		return null;
	}

	private static CustomFormShowResult ParseSubmission(string messageJson)
	{
		try
		{
			var envelope = JObject.Parse(messageJson);

			// A missing or non-object data member fails the form instead of throwing.
			if (envelope["data"] is not JObject data)
			{
				return CustomFormShowResult.Failed("Submission message had no data object.");
			}

			// The data object is re-serialized compactly, without indentation.
			return CustomFormShowResult.Submitted(data.ToString(Formatting.None), CustomFormPayloadFormat.JsonClientTree);
		}
		catch (JsonException ex)
		{
			return CustomFormShowResult.Failed($"{ex.GetType().Name}: {ex.Message}");
		}
	}

	public void Dispose()
	{
		if (_browser is null)
		{
			return;
		}

		// Detaches the message handler before the control is disposed and released.
		_browser.WebMessageReceived -= OnWebMessageReceived;
		_browser.Dispose();
		_browser = null;
	}
}

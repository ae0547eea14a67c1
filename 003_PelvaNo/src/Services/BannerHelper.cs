/*
 * Shows a single error banner at the top of the current activity and turns its buttons into
 * command posts. AppActivityTracker keeps the current activity, and switching to a different
 * activity dismisses a visible banner. ShowBanner inflates the layout on the UI thread and records
 * the view in _currentWrapper so that IsBannerVisible and DismissBanner can find it. Each button
 * removes the banner, runs the caller's onClick and posts an EcrCommandModel through ApiHelper
 * with a 5-second timeout. One button first asks the user to pick a device from the local
 * PdaEftPosModel table.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Text.Json.Serialization;
using PelvaNo.Helpers;
using PelvaNo.Models;

namespace PelvaNo.Services;

public static class AppActivityTracker
{
	public static Activity? CurrentActivity { get; private set; }

	/// <summary>
	/// A banner lives in the old activity's view tree, so it is dismissed before the reference
	/// moves to a different activity.
	/// </summary>
	public static void SetCurrentActivity(Activity activity)
	{
		if (CurrentActivity != null && CurrentActivity != activity)
		{
			if(BannerHelper.IsBannerVisible())
				BannerHelper.DismissBanner();
		}
		CurrentActivity = activity;
	}
}

public static class BannerHelper
{
	/// <summary>
	/// The view most recently added. RemoveBanner detaches it without clearing this field, which is
	/// why IsBannerVisible also checks Parent.
	/// </summary>
	private static View? _currentWrapper;

	public static void ShowBanner(EcrStateModel2 model, Action? onClick = null)
	{
		Activity? activity = AppActivityTracker.CurrentActivity;

		// With no activity there is nothing to attach to, so the call is dropped, not queued.
		if (activity == null)
			return;

		// Only one banner at a time: while one is attached, a new error is ignored, onClick
		// included.
		if (_currentWrapper != null && _currentWrapper.Parent != null)
			return;

		// Inflation and AddView must run on the UI thread, while PollingService calls in from a
		// timer callback.
		activity.RunOnUiThread(() =>
		{
			LayoutInflater inflater = activity.LayoutInflater!;

			View? bannerView = inflater.Inflate(Resource.Layout.fatal_error_banner, null);
			// One command object per banner, shared by every handler below; each handler sets
			// Command before posting.
			EcrCommandModel ecrCommand = new();
			ecrCommand.Guid = model.Guid;

			var errorTitle = bannerView.FindViewById<TextView>(Resource.Id.errorTitle)!;
			var errorText = bannerView.FindViewById<TextView>(Resource.Id.errorText)!;

			var closeBanner = bannerView.FindViewById<TextView>(Resource.Id.closeBanner)!;
			var cancelButton = bannerView.FindViewById<TextView>(Resource.Id.cancelButton)!;
			var customSelection = bannerView.FindViewById<TextView>(Resource.Id.customSelect)!;
			var okButton = bannerView.FindViewById<TextView>(Resource.Id.okButton)!;

			closeBanner.Text = activity.GetString(Resource.String.close)!;
			// The same EftPosError flag also chooses code 2 or 0 in the cancel handler below.
			cancelButton.Text = model.EftPosError == true ? activity.GetString(Resource.String.cancel) : activity.GetString(Resource.String.do_not_cancel);
			customSelection.Text = activity.GetString(Resource.String.different_device);
			okButton.Text = activity.GetString(Resource.String.ok)!;

			//when EFT Pos Error from another user then hide the buttons
			if (model.EftPosError && model.UserID != SettingsManager.Get<int>("UserID"))
			{
				// With every button gone, a tap on the banner body is the only way to close it.
				closeBanner.Visibility = cancelButton.Visibility = customSelection.Visibility = okButton.Visibility = ViewStates.Gone;
			}
			else
			{
				// For the saved user, close and cancel stay visible, while the device and OK
				// buttons show only for an EftPos error.
				customSelection.Visibility = okButton.Visibility = model.EftPosError ? ViewStates.Visible : ViewStates.Gone;
			}

			errorTitle.Text = model.ErrorTitle;
			errorText.Text = model.ErrorText;

			// A body tap closes the banner and runs onClick but posts nothing.
			bannerView.Click += (s, e) =>
			{
				RemoveBanner(bannerView);
				onClick?.Invoke();
			};

			// Posts command 1 after closing.
			closeBanner.Click += (s, e) => {
				RemoveBanner(bannerView);
				onClick?.Invoke();
				ecrCommand.Command = 1;
				SendRequest(ecrCommand, model.IpAddress, activity);
			};

			cancelButton.Click += (s, e) => {
				RemoveBanner(bannerView);
				onClick?.Invoke();
				// Example: EftPosError true sends 2; otherwise 0 is sent.
				ecrCommand.Command = model.EftPosError == true ? 2 : 0;
				SendRequest(ecrCommand, model.IpAddress, activity);
			};

			// Posts nothing directly: EftPosSelection asks for a device first and posts only after
			// a choice.
			customSelection.Click += (s, e) => {
				RemoveBanner(bannerView);
				onClick?.Invoke();
				ecrCommand.Command = 3; //transaction
				EftPosSelection(ecrCommand, model.IpAddress, activity);
			};

			// Skips the device picker and fills the command before onClick runs.
			okButton.Click += (s, e) => {
				RemoveBanner(bannerView);
				ecrCommand.Command = 3; //transaction
				ecrCommand.EftPosID = 1; //default selection for first 
				onClick?.Invoke();
				SendRequest(ecrCommand, model.IpAddress, activity);
			};

			// 🔹 Add to top of activity
			var root = activity.Window.DecorView.FindViewById(Android.Resource.Id.Content) as ViewGroup;

			// If the content frame is missing, the banner is never added and _currentWrapper keeps
			// its previous value.
			if (root is null)
				return;

			// Full width, wrapped height, with top gravity pinning the banner to the top edge.
			var layoutParams = new FrameLayout.LayoutParams(
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.WrapContent)
			{
				Gravity = GravityFlags.Top
			};

			// Set just before AddView, so IsBannerVisible turns true once the view has a parent.
			_currentWrapper = bannerView;
			// A fixed 300-pixel offset, because Height is still 0 before the first layout pass.
			bannerView.TranslationY = -(300); // Start above screen
			root.AddView(bannerView, layoutParams);

			// Animate into place
			bannerView.Animate().TranslationY(0).SetDuration(300).Start();
		});
	}

	/// <summary>
	/// Slides the view up by its own height over 300 ms, then detaches it in the end action. During
	/// those 300 ms IsBannerVisible stays true, so a new ShowBanner call is still ignored.
	/// </summary>
	public static void RemoveBanner(View bannerView)
	{
		bannerView?.Animate()?
	.TranslationY(-bannerView.Height)?
	.SetDuration(300)?
	.WithEndAction(new Runnable(() =>
	{
		(bannerView?.Parent as ViewGroup)?.RemoveView(bannerView);
	}))?
	.Start();
	}

	/// <summary>
	/// An empty or whitespace ipAddress falls back to the saved "IpAddress" setting. The post is
	/// not awaited here, and the token cancels it after 5 seconds.
	/// </summary>
	static void SendRequest(EcrCommandModel model, string ipAddress, Activity activity)
	{
		string? apiUrlValue = string.IsNullOrWhiteSpace(ipAddress) == true ? SettingsManager.Get<string>("IpAddress") : ipAddress;
		var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)); // Cancel after 5 seconds
		ApiHelper.Post<EcrCommandModel, object>(activity, "", model, null, null, false, cts.Token, apiUrlValue);
	}

	/// <summary>
	/// Detaches at once, with no animation, and clears _currentWrapper only if it still refers to
	/// this same view.
	/// </summary>
	private static void RemoveWrapper(View wrapper)
	{
		if (wrapper?.Parent is ViewGroup parent)
		{
			parent.RemoveView(wrapper);
			if (_currentWrapper == wrapper)
				_currentWrapper = null;
		}
	}

	/// <summary>
	/// True only while the recorded view is attached, which includes a view still sliding out.
	/// </summary>
	public static bool IsBannerVisible() =>
	_currentWrapper != null && _currentWrapper.Parent != null;

	public static void DismissBanner()
	{
		if (_currentWrapper == null)
			return;

		var activity = AppActivityTracker.CurrentActivity;
		if (activity == null)
			return;

		// _currentWrapper is read when the UI-thread action runs, not when DismissBanner is
		// called.
		activity.RunOnUiThread(() =>
		{
			RemoveWrapper(_currentWrapper);

		});
	}

	/// <summary>
	/// The caller does not wait for this method: the device list loads from the local database
	/// after the banner has already been removed.
	/// </summary>
	static async void EftPosSelection(EcrCommandModel ecrCommand, string ipAddress, Activity activity)
	{
		if (activity == null)
			return;

		var eftPos = await DatabaseHelper.dbAsync().Table<PdaEftPosModel>().ToListAsync();

		// With no saved devices, a toast is shown and nothing is posted.
		if (eftPos.Count == 0)
		{
			ToastHelper.Show(activity, activity.GetString(Resource.String.request_no_connected_devices_message)!, "");
			return;
		}

		QuestionDialogHelper.Show(activity, activity.GetString(Resource.String.select_device)!, "", activity.GetString(Resource.String.done)!, activity.GetString(Resource.String.cancel)!,
		null, (s, e) =>
		{
			// The chosen index lines up with eftPos because the picker's array is built from
			// eftPos in the same order; picking the second description gives index 1 and that
			// row's EftPosID.
			int selectedIndex = Convert.ToInt32(QuestionDialogHelper.MainValue);

			ecrCommand.EftPosID = eftPos[selectedIndex].EftPosID;

			SendRequest(ecrCommand, ipAddress, activity);

		},
		null, null, DialogFlag.SelectSituation, array: [.. eftPos.Select(x => x.Description)], cancelable: true);
	}
}

/*
 * Foreground service that polls "Ecr/Error" every 7 seconds, with the first check 7 seconds after
 * start. When a reply reports an error for the user saved as "UserID", it raises a high-priority
 * notification and shows the BannerHelper banner on the tracked activity. Any other successful
 * reply dismisses the banner. _requestInProgress makes a tick do nothing while an earlier request
 * is still pending, and OnDestroy disposes the timer.
 */
using Android.App;
using Android.Content;
using Android.Media;
using PelvaNo.Models;
using AndroidX.Core.App;
using Android.OS;
using PelvaNo.Helpers;
using static PelvaNo.Helpers.DialogFlag;

namespace PelvaNo.Services;

[Service(ForegroundServiceType = Android.Content.PM.ForegroundService.TypeDataSync, Exported = true)]
public class PollingService : Service
{
	/// <summary>
	/// Its callbacks run off the UI thread, which is why BannerHelper switches to the UI thread.
	/// </summary>
	private Timer? _timer;
	private const string _channelId = "high_priority_channel";
	/// <summary>
	/// Set before the request and cleared after it, so a tick that fires during a slow request does
	/// nothing.
	/// </summary>
	private bool _requestInProgress = false;

	public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
	{
		// From Android O on, the channel must exist before a notification posted on it can show.
		CreateNotificationChannel();

		var persistentNotification = new NotificationCompat.Builder(this, _channelId)
				.SetContentTitle("Service ενεργό")
				.SetContentText("")
				.SetSmallIcon(Resource.Drawable.appIcon)
				.Build();

		// Uses notification ID 1, the same ID as ShowNotification, so an error notification
		// replaces this persistent one.
		StartForeground(1, persistentNotification, Android.Content.PM.ForegroundService.TypeDataSync);

		// The first check runs at 7000 ms and then every 7000 ms. Sticky asks Android to restart
		// the service after it is killed.
		_timer = new Timer(async state => await CheckApi(), null, 7000, 7000);
		return StartCommandResult.Sticky;
	}

	private async Task CheckApi()
	{
		var activity = AppActivityTracker.CurrentActivity;

		// If no activity is tracked, the tick does nothing, because the request needs an activity.
		if (_requestInProgress == false && activity != null)
		{
			_requestInProgress = true;

			var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)); // Cancel after 5 second

			// The 5-second timeout is shorter than the 7-second period, so a hung request normally
			// ends before the next tick.
			var result = await ApiHelper.Get<EcrStateModel2, object>(AppActivityTracker.CurrentActivity!, "Ecr/Error", null, token: cts.Token);

			if (result.IsSuccess)
			{
				var errorInfo = result.Result;

				// Only errors for the saved user raise alerts; errors for other users fall to the
				// dismiss branch.
				if (errorInfo.HasError && errorInfo.UserID == SettingsManager.Get<int>("UserID"))
				{
					// While the banner is already up, later ticks do not repeat the notification.
					if (!BannerHelper.IsBannerVisible())
					{
						ShowNotification(errorInfo.ErrorTitle!, errorInfo.ErrorText!);

						BannerHelper.ShowBanner(errorInfo, onClick: () => {  _timer?.Change(7000, 7000); }); //return old pitch, wait 7 seconds before to get a new error in case
					}
				}
				else
				{
					BannerHelper.DismissBanner();
				}
			}
			_requestInProgress = false;
		}
	}

	/// <summary>
	/// Posts on ID 1, replacing the foreground notification's content with the error title and
	/// text.
	/// </summary>
	private void ShowNotification(string title, string message)
	{
		var builder = new NotificationCompat.Builder(this, _channelId)
			.SetContentTitle(title)
			.SetContentText(message)
			.SetSmallIcon(Resource.Drawable.appIcon)
			.SetPriority(NotificationCompat.PriorityHigh)
			.SetOngoing(true)
			.SetAutoCancel(true);

		NotificationManagerCompat.From(this).Notify(1, builder.Build());
	}

	public override void OnDestroy()
	{
		_timer?.Dispose();
		base.OnDestroy();
	}

	/// <summary>
	/// The service is only started, never bound, so binding returns null.
	/// </summary>
	public override IBinder? OnBind(Intent? intent) => null;

	public override void OnTaskRemoved(Intent? rootIntent)
	{
		base.OnTaskRemoved(rootIntent);
		// Stops the service when the app's task is removed.
		StopSelf();
	}

	private void CreateNotificationChannel()
	{
		// Channels exist only from Android O on; older versions skip this and rely on the
		// builder's priority.
		if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
		{
			var channel = new NotificationChannel(_channelId, "Σημαντικά", NotificationImportance.High)
			{
				Description = "Ειδοποιήσεις από API"
			};

			channel.EnableVibration(true);

			channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification),
				new Android.Media.AudioAttributes.Builder()
					.SetContentType(Android.Media.AudioContentType.Sonification)
					.SetUsage(Android.Media.AudioUsageKind.Notification)
					.Build());

			var notificationManager = (NotificationManager)GetSystemService(NotificationService)!;
			notificationManager.CreateNotificationChannel(channel);
		}
	}
}

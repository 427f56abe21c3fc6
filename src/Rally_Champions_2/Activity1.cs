using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
// Ad Mob Views.
using Com.Google.Ads;
using Android.Widget;

namespace Rally_Champions_2
{
    /// <summary>
    /// Handling orientation and keyboard changes keeps Android from recreating the activity on
    /// rotation. SingleInstance keeps one game instance.
    /// </summary>
    [Activity(Label = "Rally Champions 2", MainLauncher = true,
        Icon = "@drawable/icon", Theme= "@style/Theme.Splash",
        AlwaysRetainTaskState = true,
        LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.SensorLandscape,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class Activity1 : AndroidGameActivity
    {
		private AdView adView;
		private InterstitialAd interstitial;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			XNA_Car_Game.Game1 game = new XNA_Car_Game.Game1();

			// Create the layout
			FrameLayout layout = new FrameLayout(this);
			// The game's view comes from its Services, so the game must exist before the layout is
			// built.
			layout.AddView((View)game.Services.GetService(typeof(View)));

			adView = new AdView(this, AdSize.Banner, "YOUR_BANNER_AD_UNIT_ID");

			// Banner at the bottom
			((RelativeLayout) adView).SetHorizontalGravity(GravityFlags.Center);
			((RelativeLayout) adView).SetVerticalGravity(GravityFlags.Bottom);
			// FrameLayout draws later children on top, so the banner overlays the game view.
			layout.AddView(adView);

			// Create default Ad request
			AdRequest adRequest = new AdRequest();

			// Start loading the ad
			adView.LoadAd(adRequest);

			// Package into the right topology
			SetContentView(layout);

			// Finaly, run the game.
			game.Run();
        }

		private void ShowAds()
		{
			// Shows only a loaded interstitial, then starts loading the next one.
			if (interstitial.IsReady)
			{
				// Show the ad (if ready).
				interstitial.Show();
				// Begin loading the next interstitial.
				interstitial.LoadAd(new AdRequest());
			}
		}
		private void BannerClose(object sender, DismissScreenEventArgs _e)
		{
		}

    }
}

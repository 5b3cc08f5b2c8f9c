/*
 * Activity that only runs the base Activity setup, with no layout of its own.
 */
using Android.App;
using Android.OS;

namespace XTradeAssistant
{
	[Activity(
		Label = "SplashActivity")]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}
	}
}

/*
 * Starts the app on the main page inside a navigation page, so later pages can be pushed and
 * popped.
 */
using Xamarin.Forms;

namespace BrainCheck
{
	public partial class App : Application
	{
		public App()
		{
			InitializeComponent();


			MainPage = new NavigationPage(new MainPage());
		}

		protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{

		}

		protected override void OnResume()
		{

		}
	}
}

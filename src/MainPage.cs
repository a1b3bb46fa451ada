/*
 * Builds the start screen: a navy vertical stack showing a banner ad, a title, Normal and Expert
 * buttons, then a second banner ad. Each button's handler pushes a new page onto this page's
 * navigation stack.
 */
using System;

using Xamarin.Forms;

namespace BrainCheck
{
	public class MainPage : ContentPage
	{
        AdMobView adView;
        AdMobView adView1;

		public MainPage()
		{
            NavigationPage.SetHasNavigationBar(this,true);

            // Children are shown top to bottom in the order they are added below, with 30 units
            // between each.
            var stackLayout = new StackLayout {Spacing = 30, VerticalOptions=LayoutOptions.FillAndExpand,BackgroundColor=Color.Navy };

            adView = new AdMobView() { WidthRequest=320,HeightRequest=50 };
            stackLayout.Children.Add(adView);

            var label = new Label { Text = "Brain Check", FontSize = 32,HorizontalOptions=LayoutOptions.Center, TextColor=Color.White};
            stackLayout.Children.Add(label);

            var normalButton = new Button { Text = "Normal", VerticalOptions=LayoutOptions.Center, HorizontalOptions=LayoutOptions.Center, TextColor=Color.Red};
            normalButton.Clicked += NormalButton_Clicked;

            stackLayout.Children.Add(normalButton);
            var expertButton = new Button { Text = "Expert", VerticalOptions=LayoutOptions.Center, HorizontalOptions=LayoutOptions.Center, TextColor=Color.Red};
            expertButton.Clicked += ExpertButton_Clicked;

            stackLayout.Children.Add(expertButton);


            // Banner2

            adView1 = new AdMobView() { WidthRequest=320,HeightRequest=50 };
            stackLayout.Children.Add(adView1);

            // The top padding is 20 on iOS and 5 on Android and Windows Phone; the other sides are
            // always 5.
            Padding = new Thickness(5, Device.OnPlatform(20, 5, 5), 5, 5);
            // Accomodate iPhone status bar.
            Content = stackLayout;
        }

        private async void ExpertButton_Clicked(object sender, EventArgs e)
        {
            // A new ExpertPage is created on every click, so nothing on it carries over between
            // visits.
            await Navigation.PushAsync(new ExpertPage());
        }

        private async void NormalButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BrainerPage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}

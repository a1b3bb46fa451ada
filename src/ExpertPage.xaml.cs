/*
 * Builds a timed memory game page where 30 cards hide ten animal pictures, three copies of each,
 * and the player must reveal matching triples. The constructor shuffles the pictures into a 5-by-6
 * grid and stacks an Aqua button over each one. Each button's click handler shares the three
 * clicked-id fields, the two button references and the countdown field. A click turns its button
 * transparent so the picture shows. After the third reveal, a matching triple stays open; a
 * mismatch is covered again after a short delay. Ads sit above and below the grid.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace BrainCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ExpertPage : ContentPage
    {
		/// <summary>
		/// Animal ids of the cards revealed in the current attempt; a non-null thirdClicked means a
		/// mismatched triple is still showing, and it blocks all clicks until the timer clears it.
		/// </summary>
		string firstClicked;
		string secondClicked;
		string thirdClicked;

		/// <summary>
		/// Starts at the card count and drops by 3 per matched triple: 30, 27, and so on until it
		/// reaches 3 after nine triples, when the next third reveal triggers the win alert.
		/// </summary>
		int checkForWinner = 30;

		Random random = new Random();

		/// <summary>
		/// These hold the first and second revealed buttons so the delayed cover-up can turn them
		/// Aqua again.
		/// </summary>
		Button refButton;
		Button ref2Button;

		public ExpertPage()
		{
			// This is a local captured by every click lambda, so it times from page construction
			// until the win.
			Stopwatch gameDuration = new Stopwatch();
			gameDuration.Start();

			//Table (changing color)

			var main = new StackLayout
			{
    			Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0, 0, 0, 0),
				Spacing = 1,
				Margin = new Thickness(0, 0, 0, 0),
			};

			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so the
			// ad is 50 high on the first two and 160 on the third.
			var topAdMob = new AdMobView
			{
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 320,
				HeightRequest = Device.OnPlatform(50, 50, 160),
			};
			main.Children.Add(topAdMob);

			// Six equal star rows by five equal star columns give 30 cells, one per image in the
			// bag.
			var Table  = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0, 0, 0, 0),
				Margin = new Thickness(0, 0, 0, 0),
				RowDefinitions =
				{
    				new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					},
				},
				ColumnDefinitions =
				{ 
					new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
				}
			};

			// Each image's AutomationId carries the animal name; buttons copy it, and matching
			// compares those strings.
			var imageBag = new List<Image>();

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "blacktiger.jpg", AutomationId = "blacktiger" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "blacktiger.jpg", AutomationId = "blacktiger" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "blacktiger.jpg", AutomationId = "blacktiger" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "eagle.jpg", AutomationId = "eagle" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "eagle.jpg", AutomationId = "eagle" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "eagle.jpg", AutomationId = "eagle" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "fox.jpg", AutomationId = "fox" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "fox.jpg", AutomationId = "fox" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "fox.jpg", AutomationId = "fox" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "horse.jpg", AutomationId = "horse" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "horse.jpg", AutomationId = "horse" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "horse.jpg", AutomationId = "horse" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "lion.jpg", AutomationId = "lion" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "lion.jpg", AutomationId = "lion" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "lion.jpg", AutomationId = "lion" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "owl.jpg", AutomationId = "owl" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "owl.jpg", AutomationId = "owl" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "owl.jpg", AutomationId = "owl" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "panda.jpg", AutomationId = "panda" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "panda.jpg", AutomationId = "panda" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "panda.jpg", AutomationId = "panda" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "squrrel.jpg", AutomationId = "squrrel" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "squrrel.jpg", AutomationId = "squrrel" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "squrrel.jpg", AutomationId = "squrrel" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitebear.jpg", AutomationId = "whitebear" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitebear.jpg", AutomationId = "whitebear" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitebear.jpg", AutomationId = "whitebear" });

			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitekangroo.jpg", AutomationId = "whitekangroo" });
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitekangroo.jpg", AutomationId = "whitekangroo"});
			imageBag.Add(new Image { Aspect = Aspect.AspectFill, Source = "whitekangroo.jpg", AutomationId = "whitekangroo" });



			// x walks the five columns and y the six rows, filling every cell once.
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 6; y++)
				{
					// The index is taken from what remains, and the picked image is removed below,
					// so each image lands in exactly one cell; on the last cell Count is 1 and the
					// index is 0.
					int randomNum = random.Next(imageBag.Count);

					// The Aqua background hides the image beneath, and the negative margin
					// stretches the button past its cell edges.
					var btn1 = new Button { AutomationId = imageBag[randomNum].AutomationId, BackgroundColor = Color.Aqua, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(Device.OnPlatform(-5, -5, -2), Device.OnPlatform(-6, -6, -2)) };
					btn1.Clicked += async (s, e) =>
					{
						var b1 = s as Button;
						var id = b1.AutomationId;
						// A click on an already transparent card does nothing, which keeps solved
						// and currently shown cards from counting twice.
						if (id == null) return;
						//if the card is transparent, or a mismatch is not covered yet, no action
						if (b1.BackgroundColor == Color.Transparent || thirdClicked != null)
							return;
						//if null the card is first
						if (firstClicked == null)
						{
							firstClicked = id;
							b1.BackgroundColor = Color.Transparent;
							refButton = b1;
							return;
						}
						//if not null and second card the second card
						if (secondClicked == null)
						{
							secondClicked = id;
							b1.BackgroundColor = Color.Transparent;
							ref2Button = b1;
							return;
						}
						// third card to be checked with the first two
						thirdClicked = id;
						b1.BackgroundColor = Color.Transparent;
						//if it was the last triple the game is won
						if (checkForWinner <= 3)
						{
							// This check runs before the match test below, so the alert comes on
							// the third reveal once the counter has reached 3.
							gameDuration.Stop();
							// Only the Minutes and Seconds components are shown, so 2 minutes 7
							// seconds reads "Minutes: 2 Seconds: 7".
							String displayTime = "Time: Minutes: " + gameDuration.Elapsed.Minutes + " Seconds: " + gameDuration.Elapsed.Seconds;
							var nextgame = await DisplayAlert("You WON! ", displayTime, "Next", "Main");
							if (nextgame)
							{
								// Removing this page before pushing a fresh one replaces it, so
								// Back from the new game skips the finished one.
								Navigation.RemovePage(this);
								await Navigation.PushAsync(new ExpertPage());
							}
							else
							{
								await Navigation.PopAsync();
							}
						}
						// Any differing id is a mismatch; for example fox, fox, owl takes this
						// branch.
						if (firstClicked != secondClicked || firstClicked != thirdClicked)
						{
							// The 300 ms delay lets the player see the third card before all three
							// are covered again.
							Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
							{
								firstClicked = null;
								secondClicked = null;
								thirdClicked = null;
								refButton.BackgroundColor = Color.Aqua;
								ref2Button.BackgroundColor = Color.Aqua;
								b1.BackgroundColor = Color.Aqua;
								// Returning false makes the timer fire only once.
								return false;
							});
						}
						else
						{
							firstClicked = null;
							secondClicked = null;
							thirdClicked = null;
							// Matched buttons stay transparent, so later clicks on them are
							// ignored.
							checkForWinner = checkForWinner - 3;

						}
					};
					// The image is added before the button in the same cell so the button draws on
					// top and covers it.
					Table.Children.Add(imageBag[randomNum], x, y);
					Table.Children.Add(btn1, x, y);
					imageBag.RemoveAt(randomNum);
				}
			}
			main.Children.Add(Table);
			var bottomAdMob = new AdMobView
			{
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 320,
				HeightRequest = Device.OnPlatform(50, 50, 160),
			};

			main.Children.Add(bottomAdMob);

			// The top padding is 20 on iOS and 5 elsewhere.
			Padding = new Thickness(5, Device.OnPlatform(20, 5, 5), 5, 5);
			Content = main;
		}
	}
}

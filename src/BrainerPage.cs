/*
 * Builds a memory-matching game of twenty tiles: ten animal pictures, each twice, shuffled into a
 * grid with a colored button covering each picture. Tapping a button turns it transparent to show
 * the picture under it. The shared fields firstClicked, secondClicked and refButton track the pair
 * being turned over, and a match is decided by the animal names copied from the pictures into the
 * buttons' AutomationId. A mismatched pair is covered again after a short timer, while a match
 * lowers the count of tiles left. The last pair stops a stopwatch started at construction and
 * offers a fresh game or a return to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Diagnostics;


namespace BrainCheck
{
	public class BrainerPage : ContentPage
	{
		/// <summary>
		/// Animal name of the first uncovered tile of the current pair; null when no pair is in
		/// progress.
		/// </summary>
		string firstClicked;
		/// <summary>
		/// Animal name of the second tile; while it is non-null every click is ignored, so a
		/// mismatched pair stays visible until the timer resets it.
		/// </summary>
		string secondClicked;
		/// <summary>
		/// The first tile's button, kept so a mismatch can cover it again.
		/// </summary>
		Button refButton;
		Random random = new Random();
		/// <summary>
		/// Starts at 20, one per tile, and drops by 2 per matched pair; a second click while it is
		/// 2 or less ends the game.
		/// </summary>
		int checkForWinner = 20;

		public BrainerPage()
		{
			var gameDuration = new Stopwatch();
			gameDuration.Start();

			StackLayout baseline = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 0,
				Margin = 0,
				Spacing = 1

			};

			// Banner slot above the grid; its height is 50 on iOS and Android and 160 on the third
			// platform.
			AdMobView topAd = new AdMobView
			{
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 320,
				HeightRequest = Device.OnPlatform(50, 50, 160)
			};
			baseline.Children.Add(topAd);


			// Five equal rows by four equal columns give twenty cells for the twenty tiles.
			Grid grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 0,
				Margin = 0,
				RowDefinitions =
				{
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
				},

				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};


			// Each animal appears exactly twice, and its AutomationId is the name compared to
			// decide a match.
			List<Image> images = new List<Image>{
				new Image {Aspect = Aspect.AspectFit, Source = "blacktiger.jpg", AutomationId = "blacktiger"},
				new Image {Aspect = Aspect.AspectFit, Source = "blacktiger.jpg", AutomationId = "blacktiger"},
				new Image {Aspect = Aspect.AspectFit, Source = "eagle.jpg", AutomationId = "eagle"},
				new Image {Aspect = Aspect.AspectFit, Source = "eagle.jpg", AutomationId = "eagle"},
				new Image {Aspect = Aspect.AspectFit, Source = "fox.jpg", AutomationId = "fox"},
				new Image {Aspect = Aspect.AspectFit, Source = "fox.jpg", AutomationId = "fox"},
				new Image {Aspect = Aspect.AspectFit, Source = "horse.jpg", AutomationId = "horse"},
				new Image {Aspect = Aspect.AspectFit, Source = "horse.jpg", AutomationId = "horse"},
				new Image {Aspect = Aspect.AspectFit, Source = "lion.jpg", AutomationId = "lion"},
				new Image {Aspect = Aspect.AspectFit, Source = "lion.jpg", AutomationId = "lion"},
				new Image {Aspect = Aspect.AspectFit, Source = "owl.jpg", AutomationId = "owl"},
				new Image {Aspect = Aspect.AspectFit, Source = "owl.jpg", AutomationId = "owl"},
				new Image {Aspect = Aspect.AspectFit, Source = "panda.jpg", AutomationId = "panda"},
				new Image {Aspect = Aspect.AspectFit, Source = "panda.jpg", AutomationId = "panda"},
				new Image {Aspect = Aspect.AspectFit, Source = "squrrel.jpg", AutomationId = "squrrel"},
				new Image {Aspect = Aspect.AspectFit, Source = "squrrel.jpg", AutomationId = "squrrel"},
				new Image {Aspect = Aspect.AspectFit, Source = "whitebear.jpg", AutomationId = "whitebear"},
				new Image {Aspect = Aspect.AspectFit, Source = "whitebear.jpg", AutomationId = "whitebear"},
				new Image {Aspect = Aspect.AspectFit, Source = "whitekangroo.jpg", AutomationId = "whitekangroo"},
				new Image {Aspect = Aspect.AspectFit, Source = "whitekangroo.jpg", AutomationId = "whitekangroo"},
			};

			// Children.Add takes the column before the row, so r runs over the four columns and c
			// over the five rows.
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 5; c++)
				{
					// Picks among the pictures not yet placed; the list shrinks from 20 to 1, so
					// each picture lands in exactly one cell.
					var randomIndex = random.Next(images.Count);

					// The button covers the picture in the same cell and carries its animal name;
					// the negative margins tighten the gaps between tiles.
					Button button = new Button
					{
						AutomationId = images[randomIndex].AutomationId,
						BackgroundColor = Color.Aqua,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(Device.OnPlatform(-4, -4, -2),Device.OnPlatform(-6, -6, -2)),
					};


					button.Clicked += async (s, e) =>
					{
						var b1 = s as Button;
						var clicked = b1.AutomationId;
						//to make sure if two buttons are clicked it will reset

						if (clicked != null)
						{
							//so can't click on the same, nor on another until a mismatch is covered
							if (b1.BackgroundColor == Color.Transparent || secondClicked != null)
							{
								;
							}
							else
							{
								//make the background visible 
								if (firstClicked == null)
								{
									firstClicked = clicked;
									b1.BackgroundColor = Color.Transparent;
									refButton = b1;
								}

								else
								{
									secondClicked = clicked;
									b1.BackgroundColor = Color.Transparent;
									// Tested before the pair is compared: once two tiles are left,
									// this second click must complete the last pair. Example:
									// after nine matches the count is 20 - 18 = 2.
									if (checkForWinner <= 2)
									{
										gameDuration.Stop();
										//the bool is when the next button is highlited then make it true
										var nextgame = await DisplayAlert("You WON! ", "Time: Minutes: " + gameDuration.Elapsed.Minutes.ToString() + " Seconds: " + gameDuration.Elapsed.Seconds.ToString(), "Next", "Main");
										if (nextgame)
										{
											//this stops the continuation of the game
											Navigation.RemovePage(this);
											// The new page, with its own shuffle and stopwatch,
											// takes this page's place in the navigation stack.
											await Navigation.PushAsync(new BrainerPage());
										}
										else
										{
											//messag the main menu
											await Navigation.PopAsync();

										}
									}
									// Matched tiles stay transparent, so later clicks on them land
									// in the ignore branch.
									if (firstClicked == secondClicked)
									{
										//reset global variable so it doesn't do things when it shouldn't
										firstClicked = null;
										secondClicked = null;
										//win condition
										checkForWinner = checkForWinner - 2;
									}
									else
									{
										//can get rid of timers if wanted
										Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
										{
											// Runs once on the UI thread 300 ms after a mismatch;
											// until then secondClicked blocks clicks, and
											// afterwards both tiles turn aqua again.
											firstClicked = null;
											secondClicked = null;
											refButton.BackgroundColor = Color.Aqua;
											b1.BackgroundColor = Color.Aqua;
											return false; // true runs again, false stops
										});

									}

								}

							}

						}
					};

					// The picture is added first so the button added after it draws on top in the
					// same cell.
					grid.Children.Add(images[randomIndex], r, c);
					grid.Children.Add(button, r, c);
				
					// Keeps the placed picture from being chosen again.
					images.RemoveAt(randomIndex);
				}
			}
			baseline.Children.Add(grid);

			// Second banner slot below the grid, the same size as the top one.
			AdMobView bottom = new AdMobView
			{
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 320,
				HeightRequest = Device.OnPlatform(50, 50, 160)
			};
			baseline.Children.Add(bottom);

			// Top padding is 20 on iOS and 5 on the other platforms.
			Padding = new Thickness(5, Device.OnPlatform(20, 5, 5), 5, 5);
			Content = baseline;

		}
	}
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps its platform and MessagingCenter in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrainCheck.Tests
{
	public class GameTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so screen holds only that test's output.
		/// </summary>
		readonly StringWriter screen = new StringWriter();
		Phone phone;

		/// <summary>
		/// Starts as the console start does; answers are the lines the phone reads for alerts.
		/// </summary>
		NavigationPage Start(string answers = "")
		{
			// The constructor points Device.PlatformServices at this phone, which makes phones
			// from earlier tests ignore alerts.
			phone = new Phone(new StringReader(answers), screen);
			var app = new App();
			phone.LoadApplication(app);
			return (NavigationPage)app.MainPage;
		}

		/// <summary>
		/// Assumes a round page's content is a StackLayout whose second child is the board Grid;
		/// any other shape throws on the cast.
		/// </summary>
		static Grid Board(Page page) => (Grid)((StackLayout)((ContentPage)page).Content).Children[1];

		static List<Button> Tiles(Page page) => Board(page).Children.OfType<Button>().ToList();

		static string Cell(View view) => Grid.GetColumn(view) + " " + Grid.GetRow(view);

		/// <summary>
		/// A covered tile has a non-transparent background, the same test DrawBoard uses to print
		/// "#".
		/// </summary>
		static bool Open(Button tile) => tile.BackgroundColor == Color.Transparent;

		[Fact]
		public void MenuPushesEachRoundAndBackReturnsToIt()
		{
			var navigation = Start();
			Assert.IsType<MainPage>(navigation.RootPage);
			Assert.True(phone.Tap("Normal"));
			Assert.IsType<BrainerPage>(navigation.CurrentPage);
			Assert.True(phone.Tap("back"));
			Assert.IsType<MainPage>(navigation.CurrentPage);
			Assert.True(phone.Tap("Expert"));
			Assert.IsType<ExpertPage>(navigation.CurrentPage);
			Assert.True(phone.Tap("back"));
			Assert.IsType<MainPage>(navigation.CurrentPage);
			// On the root page there is nothing to pop, so back reports that the app would close.
			Assert.False(phone.Tap("back"));
		}

		[Theory]
		[InlineData("Normal", 4, 5, 2)]
		[InlineData("Expert", 5, 6, 3)]
		public void RoundDealsEachAnimalAndOpensOnlyMatches(string round, int columns, int rows, int copies)
		{
			var navigation = Start();
			phone.Tap(round);
			var board = Board(navigation.CurrentPage);
			Assert.Equal(columns, board.ColumnDefinitions.Count);
			Assert.Equal(rows, board.RowDefinitions.Count);
			var tiles = Tiles(navigation.CurrentPage);
			// With the bounds check and the 10 × copies count below, every cell holds exactly one
			// tile, e.g. Normal: 4 × 5 = 20 = 10 × 2.
			Assert.Equal(columns * rows, tiles.Select(Cell).Distinct().Count());
			Assert.All(tiles, tile => Assert.True(Grid.GetColumn(tile) < columns && Grid.GetRow(tile) < rows));
			var images = board.Children.OfType<Image>().ToDictionary(Cell);
			// The image under a tile carries the same AutomationId, so the id names the animal the
			// tile hides.
			Assert.All(tiles, tile => Assert.Equal(images[Cell(tile)].AutomationId, tile.AutomationId));
			var animals = tiles.GroupBy(tile => tile.AutomationId).ToList();
			Assert.Equal(10, animals.Count);
			Assert.All(animals, animal => Assert.Equal(copies, animal.Count()));

			// Copies of one animal but the last, with another animal flipped second, then last: all
			// covered again by the timer.
			for (int odd = 1; odd < copies; odd++)
			{
				var mismatch = animals[0].Take(copies - 1).ToList();
				// For copies 3, odd 1 gives [a0, a1, a0] and odd 2 gives [a0, a0, a1]; Normal only
				// runs [a0, a1].
				mismatch.Insert(odd, animals[1].First());
				mismatch.ForEach(tile => tile.SendClicked());
				Assert.All(mismatch, tile => Assert.True(Open(tile)));
				// A tap before the timer has covered them flips nothing.
				animals[0].Last().SendClicked();
				Assert.False(Open(animals[0].Last()));
				phone.Settle();
				Assert.All(mismatch, tile => Assert.False(Open(tile)));
			}

			foreach (var tile in animals[0])
				phone.Tap(Cell(tile));
			Assert.All(animals[0], tile => Assert.True(Open(tile)));

			// A tap on an open tile is not a flip: the next animal still matches.
			phone.Tap(Cell(animals[0].First()));
			foreach (var tile in animals[1])
				phone.Tap(Cell(tile));
			Assert.All(tiles, tile => Assert.Equal(animals[0].Contains(tile) || animals[1].Contains(tile), Open(tile)));
		}

		[Theory]
		[InlineData("Normal", "Next")]
		[InlineData("Normal", "Main")]
		[InlineData("Expert", "Next")]
		[InlineData("Expert", "Main")]
		public void WonRoundOffersNextOrMain(string round, string answer)
		{
			var navigation = Start(answer + "\n");
			phone.Tap(round);
			var won = navigation.CurrentPage;
			// Ordering by AutomationId flips each animal's copies one after another, so every
			// group matches and the round is won.
			foreach (var tile in Tiles(won).OrderBy(tile => tile.AutomationId))
				phone.Tap(Cell(tile));
			// WriteLine ends lines with Environment.NewLine, so carriage returns are dropped
			// before matching.
			Assert.Contains("You WON! \nTime: Minutes: ", screen.ToString().Replace("\r", ""));
			Assert.Contains(" Seconds: ", screen.ToString());
			Assert.Contains("[Next] [Main]", screen.ToString());
			if (answer == "Next")
			{
				// Next replaces the won page with a new one of the same type, leaving the menu
				// plus one round.
				Assert.Equal(2, navigation.Navigation.NavigationStack.Count);
				Assert.IsType(won.GetType(), navigation.CurrentPage);
				Assert.NotSame(won, navigation.CurrentPage);
				Assert.All(Tiles(navigation.CurrentPage), tile => Assert.False(Open(tile)));
			}
			else
				Assert.Same(navigation.RootPage, Assert.Single(navigation.Navigation.NavigationStack));
		}
	}
}

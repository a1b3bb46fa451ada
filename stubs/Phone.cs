// A stand-in phone, not a real device or Xamarin.Forms platform: it gives Xamarin.Forms the
// platform services it asks for, draws the page on top as text, takes typed taps, shows alerts,
// runs timers and handles the back button, on one thread, as a phone's platform does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
	public class Phone : IPlatformServices
	{
		readonly TextReader input;
		readonly TextWriter output;
		readonly Queue<Action> work = new Queue<Action>();
		readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
		readonly Dictionary<string, Button> taps = new Dictionary<string, Button>(StringComparer.OrdinalIgnoreCase);
		Application app;

		public Phone(TextReader input, TextWriter output)
		{
			this.input = input;
			this.output = output;
			Device.PlatformServices = this;
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => ShowAlert(alert));
		}

		public void LoadApplication(Application application)
		{
			app = application;
			// A pop ends as a phone's transition does: after the tap that asked for it has returned.
			if (app.MainPage is INavigationPageController navigation)
				navigation.PopRequested += (sender, args) =>
				{
					var transition = new TaskCompletionSource<bool>();
					args.Task = transition.Task;
					work.Enqueue(() => transition.SetResult(true));
				};
			Settle();
		}

		/// <summary>
		/// Reads taps until the input ends or back closes the app.
		/// </summary>
		public void Run()
		{
			string line;
			do
			{
				output.Write("> ");
				line = input.ReadLine();
			}
			while (line != null && Tap(line));
		}

		/// <summary>
		/// Taps what the line names: a button's text, "C R" for the board's column and row, or
		/// "back". Returns false when back closes the app.
		/// </summary>
		public bool Tap(string line)
		{
			var name = string.Join(" ", line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			if (name == "back")
			{
				if (!app.MainPage.SendBackButtonPressed())
					return false;
			}
			else if (taps.TryGetValue(name, out var button))
				button.SendClicked();
			else
			{
				output.WriteLine("Nothing here is called \"" + name + "\".");
				return true;
			}
			Settle();
			return true;
		}

		/// <summary>
		/// Runs the queued work and draws the page, then waits for each pending timer, runs it and
		/// draws again.
		/// </summary>
		public void Settle()
		{
			RunWork();
			Draw();
			while (timers.Count > 0)
			{
				var timer = timers.OrderBy(t => t.Due).First();
				timers.Remove(timer);
				var wait = timer.Due - DateTime.UtcNow;
				if (wait > TimeSpan.Zero)
					Thread.Sleep(wait);
				if (timer.Callback())
					StartTimer(timer.Interval, timer.Callback);
				RunWork();
				Draw();
			}
		}

		void RunWork()
		{
			while (work.Count > 0)
				work.Dequeue()();
		}

		void Draw()
		{
			var page = app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage;
			page.IsPlatformEnabled = true;
			taps.Clear();
			output.WriteLine();
			if (page is ContentPage content)
				Draw(content.Content);
		}

		void Draw(View view)
		{
			switch (view)
			{
				case Label label:
					output.WriteLine(label.Text);
					break;
				case Button button:
					output.WriteLine("[" + button.Text + "]");
					taps[button.Text] = button;
					break;
				case Grid grid:
					DrawBoard(grid);
					break;
				case Layout<View> layout:
					foreach (var child in layout.Children)
						Draw(child);
					break;
				case ContentView contentView:
					Draw(contentView.Content);
					break;
			}
		}

		/// <summary>
		/// A header of column numbers, then a line a row: the row number and, in column order, "#"
		/// for a covered cell, else the file name of the image beneath its button.
		/// </summary>
		void DrawBoard(Grid grid)
		{
			int columns = grid.ColumnDefinitions.Count, rows = grid.RowDefinitions.Count;
			var images = new string[columns, rows];
			var covered = new bool[columns, rows];
			foreach (var child in grid.Children)
			{
				int column = Grid.GetColumn(child), row = Grid.GetRow(child);
				if (child is Button button)
				{
					taps[column + " " + row] = button;
					covered[column, row] = button.BackgroundColor != Color.Transparent;
				}
				else if (child is Image image)
					images[column, row] = ((FileImageSource)image.Source).File;
			}
			var lines = new List<string[]> { Enumerable.Range(0, columns).Select(c => c.ToString()).ToArray() };
			for (int r = 0; r < rows; r++)
				lines.Add(Enumerable.Range(0, columns).Select(c => covered[c, r] ? "#" : images[c, r]).ToArray());
			var widths = Enumerable.Range(0, columns).Select(c => lines.Max(l => l[c].Length)).ToArray();
			for (int i = 0; i < lines.Count; i++)
				output.WriteLine((i == 0 ? " " : (i - 1).ToString()) + "  " + string.Join("  ", lines[i].Select((cell, c) => cell.PadRight(widths[c]))).TrimEnd());
		}

		void ShowAlert(AlertArguments alert)
		{
			// A phone set up earlier in this process (an earlier test's) stays subscribed.
			if (Device.PlatformServices != this)
				return;
			Draw();
			output.WriteLine();
			output.WriteLine(alert.Title);
			output.WriteLine(alert.Message);
			output.WriteLine("[" + alert.Accept + "] [" + alert.Cancel + "]");
			while (true)
			{
				output.Write("> ");
				var answer = input.ReadLine()?.Trim();
				if (answer == null)
					return;
				var accepted = string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase);
				if (accepted || string.Equals(answer, alert.Cancel, StringComparison.OrdinalIgnoreCase))
				{
					alert.SetResult(accepted);
					return;
				}
				output.WriteLine("Answer " + alert.Accept + " or " + alert.Cancel + ".");
			}
		}

		class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		public string RuntimePlatform => Device.Android;

		public bool IsInvokeRequired => false;

		public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public void BeginInvokeOnMainThread(Action action) => work.Enqueue(action);

		public void StartTimer(TimeSpan interval, Func<bool> callback) => timers.Add((DateTime.UtcNow + interval, interval, callback));

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: case NamedSize.Caption: return 12;
				case NamedSize.Medium: case NamedSize.Subtitle: return 16;
				case NamedSize.Large: return 20;
				case NamedSize.Title: return 24;
				case NamedSize.Header: return 32;
				default: return 14;
			}
		}

		public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

		public Ticker CreateTicker() => throw new NotImplementedException();

		public string GetHash(string input) => throw new NotImplementedException();

		public string GetMD5Hash(string input) => throw new NotImplementedException();

		public Color GetNamedColor(string name) => throw new NotImplementedException();

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotImplementedException();

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();

		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotImplementedException();

		public void OpenUriAction(Uri uri) => throw new NotImplementedException();

		public void QuitApplication() => throw new NotImplementedException();
	}
}

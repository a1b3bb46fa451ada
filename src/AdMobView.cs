/*
 * Empty content view that pages size and place as banner slots.
 */
using Xamarin.Forms;

namespace BrainCheck
{
	public class AdMobView : ContentView
	{
		public AdMobView()
		{
		}
	}
}

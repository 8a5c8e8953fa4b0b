/*
 * Code-behind for a XAML page typed to MapViewModel through the generic base page.
 */
using BririTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BririTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapPage : BaseContentPage<MapViewModel>
	{
        public MapPage () : base(false, false)
		{
			// Builds the controls declared in the page's compiled XAML.
			InitializeComponent ();
		}
	}
}

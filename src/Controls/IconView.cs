/*
 * Bindable view with a Foreground colour (default is the default Color value) and a Source string
 * (default null); it has no drawing or layout code of its own, so these values only take effect
 * where something reads them.
 */
using Xamarin.Forms;

namespace BririTro.Controls
{
   public class IconView : View
   {
		public static readonly BindableProperty ForegroundProperty = 
			BindableProperty.Create<IconView, Color>(p => p.Foreground, default(Color));
		
		public static readonly BindableProperty SourceProperty = BindableProperty.Create<IconView, string>(p => p.Source, null);
        
        public Color Foreground
		{
			get { return (Color)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

        public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}
    }
}

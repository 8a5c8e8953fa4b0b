/*
 * A persistable bindable holder with one string, one number and one boolean value; a key, or null,
 * is passed through to the PersistentBindableObject base.
 */
using Xamarin.Forms;

namespace BririTro
{

	public class DataHolder : BririTro.Components.PersistentBindableObject
	{
		public DataHolder(string key = null) : base(key) { }

		public string String
		{
			get { return (string)GetValue(StringProperty); }
			set { SetValue(StringProperty, value); }
		}

		/// <summary>
		/// Defaults are an empty string, 0 and false, each bound one way by default.
		/// </summary>
		public static readonly BindableProperty StringProperty = BindableProperty.Create<DataHolder, string>(p => p.String, "", BindingMode.OneWay);

		public double Number
		{
			get { return (double)GetValue(NumberProperty); }
			set { SetValue(NumberProperty, value); }
		}

		public static readonly BindableProperty NumberProperty = BindableProperty.Create<DataHolder, double>(p => p.Number, 0, BindingMode.OneWay);

		public bool Boolean
		{
			get { return (bool)GetValue(BooleanProperty); }
			set { SetValue(BooleanProperty, value); }
		}

		public static readonly BindableProperty BooleanProperty = BindableProperty.Create<DataHolder, bool>(p => p.Boolean, false, BindingMode.OneWay);

	}
}

/*
 * An empty subclass of TKCustomMap, giving the app its own map type.
 */
using Android.Content;
using TK.CustomMap;

namespace BririTro.Components
{
	public class MyMap : TKCustomMap
	{
		
	}
}

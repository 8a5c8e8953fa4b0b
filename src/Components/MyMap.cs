using Android.Content;
using Android.Gms.Maps.Model;
using TK.CustomMap;
using TK.CustomMap.Api;
using TK.CustomMap.Api.Google;

namespace BririTro.Components
{
	/// <summary>
	/// Adds nothing to TKCustomMap and only gives the map a type of its own.
	/// </summary>
	public class MyMap : TKCustomMap
	{
		
	}
}

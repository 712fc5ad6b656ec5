// Stands in for the Photon client library (ExitGames.Client.Photon): the property table and SupportClass.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Custom properties table; reading a missing key gives null.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}

	public class SupportClass
	{
	}
}

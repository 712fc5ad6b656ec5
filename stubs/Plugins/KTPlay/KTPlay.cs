// Stands in for the KTPlay community SDK: opening the community is printed.
using UnityEngine;

public static class KTPlay
{
	public static void Show()
	{
		Debug.Log("[KTPlay] Show");
	}
}

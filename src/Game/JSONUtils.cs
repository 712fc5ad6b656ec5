using System;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// JSON of a whole array, which JsonUtility cannot take at the top level: the array travels
	/// inside a wrapper object.
	/// </summary>
	public static class JSONUtils
	{
		[Serializable]
		class Wrapper<T>
		{
			public T[] Items;
		}

		public static string ToJson<T>(T[] array, bool prettyPrint)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Items = array;
			return JsonUtility.ToJson(wrapper, prettyPrint);
		}

		public static T[] FromJson<T>(string json)
		{
			return JsonUtility.FromJson<Wrapper<T>>(json).Items;
		}
	}
}

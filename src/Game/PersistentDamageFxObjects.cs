namespace Game
{
	/// <summary>
	/// Effect set a projectile hands to the persistent damage it leaves on its target.
	/// </summary>
	[System.Serializable]
	public class PersistentDamageFxObjects
	{
	}
}

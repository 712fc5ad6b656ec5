// Stand-in for UnityEngine.SocialPlatforms: the achievement interfaces the Google Play Games / CloudOnce fragments name.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement { }

    public interface IAchievementDescription { }
}

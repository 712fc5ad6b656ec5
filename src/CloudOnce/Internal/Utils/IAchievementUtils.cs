/*
 * Contracts for achievement operations and for JSON conversion and persistence. Unlock, Reveal and
 * Increment report their outcome later through a CloudRequestResult<bool> callback, and each takes
 * an optional internal ID. The two Load methods hand back arrays of UnityEngine.SocialPlatforms
 * types through a callback.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace CloudOnce.Internal.Utils {
    public interface IAchievementUtils {
        void Unlock(string id, Action<CloudRequestResult<bool>> onComplete, string internalID = "");
        void Reveal(string id, Action<CloudRequestResult<bool>> onComplete, string internalID = "");
        void Increment(string id, double progress, Action<CloudRequestResult<bool>> onComplete, string internalID = "");
        void ShowOverlay();

        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
    }
}

namespace CloudOnce.Internal {
    public interface IJsonSerializeable {
        JSONObject ToJSONObject();
    }

    public interface IJsonDeserializable {
        void FromJSONObject(JSONObject jsonObject);
    }

    public interface IPersistent {
        void Flush();
        void Load();
        void Reset();
    }
}

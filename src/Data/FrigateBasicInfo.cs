/*
 * Reduces a frigate to its id and unlocked flag, copied from either a live FrigateData or a
 * FrigateSavedData through the two Create overloads. The id cannot change after creation, while
 * unlocked stays settable. Its fields are private and lack SerializeField, so Unity's serializer
 * does not write them.
 */
using Game;
using Talsarex;
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class FrigateBasicInfo {
        private int m_FrigateId;
        private bool m_Unlocked;

        private FrigateBasicInfo() {}

        public int frigateId => m_FrigateId;

        public bool unlocked {
            get => m_Unlocked;
            set => m_Unlocked = value;
        }

        public static FrigateBasicInfo Create(FrigateData aFrigate) {
            FrigateBasicInfo aFrigateInfo = new FrigateBasicInfo {
                m_FrigateId = aFrigate.frigateId,
                m_Unlocked = aFrigate.unlocked
            };

            return aFrigateInfo;
        }

        public static FrigateBasicInfo Create(FrigateSavedData aFrigate) {
            FrigateBasicInfo aFrigateInfo = new FrigateBasicInfo {
                m_FrigateId = aFrigate.frigateId,
                m_Unlocked = aFrigate.unlocked
            };

            return aFrigateInfo;
        }
    }
}

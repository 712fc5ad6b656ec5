using UnityEngine;

namespace Core
{
    /// <summary>
    /// Instance holder to share a single instance.
    /// </summary>
    /// <typeparam name="T">The type of object to hold.</typeparam>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {

        #region Private Static Variables

        private static T s_Instance;

        #endregion // Private Static Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Core.Singleton`1"/> class.
        /// </summary>
        protected Singleton()
        {

        }

        #endregion // Constructors

        #region Public Static Properties

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static T instance
        {
            get { return s_Instance; }
        }

        #endregion // Public Static Properties

        #region Protected Methods

        /// <summary>
        /// Executes when the object is created.
        /// </summary>
        protected virtual void Awake()
        {
            // The first object to wake wins. Any duplicate is ignored, not destroyed, and stays
            // active in the scene.
            if (s_Instance == null)
            {
                // When this is not a T the cast yields null, so the slot stays empty.
                s_Instance = this as T;
            }
        }

        /// <summary>
        /// Executes when the object is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // The slot is cleared only when its own holder goes, never by a duplicate. Overrides
            // must call base.
            if (s_Instance == this)
            {
                s_Instance = default(T);
            }
        }

        #endregion // Protected Methods

    }
}

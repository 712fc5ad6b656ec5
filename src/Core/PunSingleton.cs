using UnityEngine;

namespace Core
{
    /// <summary>
    /// Instance holder to share a single instance.
    /// </summary>
    /// <typeparam name="T">The type of object to hold.</typeparam>
    public abstract class PunSingleton<T> : Photon.PunBehaviour where T : Photon.PunBehaviour
    {

        #region Private Static Variables

        private static T s_Instance;

        #endregion // Private Static Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Core.PunSingleton`1"/> class.
        /// </summary>
        protected PunSingleton()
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
            // The first instance to wake claims the slot. Later instances neither replace it nor
            // get destroyed, so duplicates stay alive but unreachable here.
            if (s_Instance == null)
            {
                // This gives null when the subclass is not a T, leaving the slot free for the next
                // Awake.
                s_Instance = this as T;
            }
        }

        /// <summary>
        /// Executes when the object is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the slot, so destroying a duplicate keeps the
            // live one. Subclass overrides must call base.
            if (s_Instance == this)
            {
                s_Instance = default(T);
            }
        }

        #endregion // Protected Methods

    }
}

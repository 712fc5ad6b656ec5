using UnityEngine;

namespace Core
{
    /// <summary>
    /// Represents a distance and its unit.
    /// </summary>
    [System.Serializable]
    public struct Distance
    {

        #region Constant Variables

        private const float k_InchToCentimeter = 2.54f;
        private const float k_CentimeterToInch = 0.393700787f;
        private const float k_DefaultDpi = 96f;

        #endregion // Constant Variables

        #region Private Static Variables

        /// <summary>
        /// Shared by all distances and set only once, so a later change in screen density is never
        /// picked up.
        /// </summary>
        private static float s_Dpi;

        #endregion // Private Static Variables

        #region Public Static Properties

        /// <summary>
        /// Gets the dots per inch.
        /// </summary>
        public static float dpi
        {
            get
            {
                // Zero means not yet read. Screen.dpi returns zero when the density is unknown, so
                // 96 dpi is used instead.
                if (s_Dpi <= 0f)
                {
                    float screenDpi = Screen.dpi;

                    if (screenDpi <= 0f)
                    {
                        screenDpi = k_DefaultDpi;
                    }

                    s_Dpi = screenDpi;
                }

                return s_Dpi;
            }
        }

        #endregion // Public Static Properties

        #region Private Member Variables

        [SerializeField]
        private float m_Distance;

        [SerializeField]
        private DistanceUnit m_Unit;

        #endregion // Private Member Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Core.Distance"/> struct.
        /// </summary>
        /// <param name="distance">The distance value.</param>
        /// <param name="unit">The distance unit.</param>
        public Distance(float distance, DistanceUnit unit)
        {
            m_Distance = distance;
            m_Unit = unit;
        }

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Gets the distance unit.
        /// </summary>
        public DistanceUnit unit
        {
            get { return m_Unit; }
        }

        /// <summary>
        /// Gets the distance in pixels.
        /// </summary>
        public float pixels
        {
            get { return Convert(m_Unit, DistanceUnit.Pixels, m_Distance); }
        }

        #endregion // Public Properties

        #region Public Static Methods

        /// <summary>
        /// Converts distances between different units.
        /// </summary>
        /// <param name="from">The distance unit to convert from.</param>
        /// <param name="to">The distance unit to convert to.</param>
        /// <param name="distance">The distance value.</param>
        /// <returns>The converted distance value.</returns>
        public static float Convert(DistanceUnit from, DistanceUnit to, float distance)
        {
            switch (from)
            {
                case DistanceUnit.Pixels:
                    // Do nothing.
                    break;
                case DistanceUnit.Centimeters:
                    // Centimetres become inches, then pixels. For example, 2 cm at 96 dpi gives 2
                    // × 96 × 0.3937 ≈ 75.6 px.
                    distance *= dpi * k_CentimeterToInch;
                    break;
                case DistanceUnit.Inches:
                    // For example, 1 inch at 96 dpi gives 96 px.
                    distance *= dpi;
                    break;
                // An unknown source unit returns the value unconverted, whatever the target unit.
                default:
                    return distance;
            }

            switch (to)
            {
                case DistanceUnit.Pixels:
                    return distance;
                case DistanceUnit.Centimeters:
                    // For example, 75.6 px at 96 dpi gives 75.6 / 96 × 2.54 ≈ 2.0 cm.
                    return distance / dpi * k_InchToCentimeter;
                case DistanceUnit.Inches:
                    return distance / dpi;
            }

            // An unknown target unit falls through and returns the value in pixels.
            return distance;
        }

        #endregion // Public Static Methods

    }
}

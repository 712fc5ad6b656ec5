/*
 * Spins its GameObject every frame by a serialized per-axis vector in degrees per second, in
 * either local or world space.
 */
using UnityEngine;

namespace Game
{
    public class SciFiFXRotation : MonoBehaviour
    {
        public enum spaceEnum { Local, World }

        [SerializeField]
        private spaceEnum m_RotateSpace;

        [SerializeField, Header("Rotate axises by degrees per second")]
        private Vector3 m_RotateVector = Vector3.zero;

        void Start()
		{

        }
        

        void Update()
        {
            switch (m_RotateSpace){
                case spaceEnum.Local:
                    // Scaling by Time.deltaTime keeps the speed independent of frame rate: (0, 90,
                    // 0) turns a quarter turn each second.
                    transform.Rotate(m_RotateVector * Time.deltaTime);
                break;

                case spaceEnum.World:
                    transform.Rotate(m_RotateVector * Time.deltaTime, Space.World);
                break;
            }



        }
    }
}

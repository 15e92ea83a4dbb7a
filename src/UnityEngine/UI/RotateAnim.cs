/*
 * Spins the object continuously around a local axis, every frame after updates run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RotateAnim : UIBehaviour
    {
        private Transform _t;

        public Vector3 axis = Vector3.forward;
        public float speed = 1f;

        private void LateUpdate()
        {
            if (_t == null)
            {
                _t = transform;
            }
            // Uses unscaled time, so the spin continues while the game is paused; speed is degrees
            // per second, so 90 gives one quarter-turn each second.
            _t.Rotate(axis, speed * Time.unscaledDeltaTime, Space.Self);
        }
    }
}

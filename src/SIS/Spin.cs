/*
 * Each frame lowers the object's local z angle by rotationsPerSecond × 360 × frame time, so 0.1
 * gives one turn per ten seconds.
 */
namespace SIS {
    using UnityEngine;

    public class Spin : MonoBehaviour {
        public float rotationsPerSecond = 0.1f;

        private void Update() {
            Vector3 angles = this.transform.localEulerAngles;
            angles.z -= rotationsPerSecond * 360 * Time.deltaTime;
            this.transform.localEulerAngles = angles;
        }
    }
}

/*
 * Shows a currency balance in a Text label and animates it toward each new total. While enabled,
 * it listens to static IAPManager purchase events and DBManager data-update events. Each event
 * restarts the CountTo coroutine, which counts from the number currently shown to the fund total
 * over duration seconds. curValue is shared by OnEnable and the coroutine, so an interrupted count
 * continues from what is on screen instead of jumping.
 */
namespace SIS {
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class UpdateFunds : MonoBehaviour {
        public Text label;
        /// <summary>
        /// Time in seconds to take when we update
        /// </summary>
        public float duration = 2;
        //Is there a LABEL SET currency?
        public string currency;

        //Current value shown
        private int curValue;

        /// <summary>
        /// Subscription happens before the instance check, so later events are still handled when
        /// the initial read is skipped.
        /// </summary>
        private void OnEnable() {
            IAPManager.purchaseSucceededEvent += UpdateValue;
            DBManager.updatedDataEvent += UpdateValue;
            if (!DBManager.GetInstance()) return;
            var funds = DBManager.GetFunds(currency);
            this.label.text = funds.ToString();
            this.curValue = funds;
        }

        /// <summary>
        /// Removes both handlers so the static events stop calling this component once it is
        /// disabled.
        /// </summary>
        private void OnDisable() {
            IAPManager.purchaseSucceededEvent -= UpdateValue;
            DBManager.updatedDataEvent -= UpdateValue;
        }

        /// <summary>
        /// Overload for an event whose delegate takes no argument; it forwards to the string
        /// version so both events share one path.
        /// </summary>
        private void UpdateValue() {
            UpdateValue(null);
        }

        private void UpdateValue(string s) {
            // Cancels any running count so only one coroutine writes curValue; stopping by name
            // works because the coroutine is started by name below.
            StopCoroutine("CountTo");
            // Coroutines can't run on an inactive object, so the update is dropped here and
            // OnEnable reads the fresh total when the object is shown again.
            if (!this.gameObject.activeInHierarchy) return;
            var fund = DBManager.GetFunds(currency);
            StartCoroutine("CountTo", fund);
        }

        private IEnumerator CountTo(int target) {
            //Start last value
            var start = this.curValue;
            //Our timer
            var timer = 0f;

            // Example: start 100, target 200, duration 2; at timer 0.5 progress is 0.25, which
            // gives 125, and the int cast truncates any fraction.
            while (timer < this.duration) {
                //Get the current progress (0-1)
                var progress = timer / this.duration;
                //Update current value, set text
                this.curValue = (int)Mathf.Lerp(start, target, progress);
                this.label.text = this.curValue + string.Empty;
                //Skip a frame
                yield return null;
                // Time is added after the yield, so the first frame always shows the start value.
                timer += Time.deltaTime;
            }
            //Cleanly set to end value
            this.curValue = target;
            this.label.text = this.curValue + string.Empty;
        }
    }
}

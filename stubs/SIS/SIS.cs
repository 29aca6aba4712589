/*
 * Stand-in for the SIS in-app purchase package, written for this project. Billing answers unpaid:
 * purchaseSucceededEvent is never raised. DBManager keeps funds in memory; SetFunds is the
 * stand-in's own, for the tests and a try. Only the members called here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SIS {
    public class IAPContainer { }

    public static class IAPManager {
#pragma warning disable CS0067 // never raised: billing answers unpaid
        public static event Action<string> purchaseSucceededEvent;
#pragma warning restore CS0067
    }

    public class DBManager : MonoBehaviour {
        static DBManager instance;
        static readonly Dictionary<string, int> funds = new Dictionary<string, int>();

        public static event Action updatedDataEvent;

        void Awake() {
            instance = this;
        }

        public static DBManager GetInstance() => instance ? instance : null;

        public static int GetFunds(string currency) => funds.TryGetValue(currency, out var value) ? value : 0;

        public static void SetFunds(string currency, int value) {
            funds[currency] = value;
            updatedDataEvent?.Invoke();
        }
    }
}

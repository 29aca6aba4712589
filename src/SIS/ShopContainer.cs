/*
 * Serializable holder of an id string, a prefab GameObject and its parent IAPContainer, with no
 * logic.
 */
namespace SIS {
    using System;
    using UnityEngine;

    /// <summary>
    /// Simple container class of ID, object prefab, and parent IAP
    /// </summary>
    [Serializable]
    public class ShopContainer {
        public string id;
        public GameObject prefab;
        public IAPContainer parent;
    }
}

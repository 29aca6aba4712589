/*
 * Holds a UI Text reference for a button; its Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringButton : MonoBehaviour
{
    public Text text;

    void Start()
    {

    }

    void Update()
    {

    }
}

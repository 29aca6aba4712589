/*
 * Carries a button's index, set by ReverseOrganicPositionScript and compared with stored targets.
 */
using UnityEngine;

public class StimButtonScript : MonoBehaviour
{
    public int buttonNumber;

    void Start()
    {

    }

    void Update()
    {

    }
}

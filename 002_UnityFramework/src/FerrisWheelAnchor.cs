/*
 * Empty component, usable only as a marker on an object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FerrisWheelAnchor : MonoBehaviour
{
        
}

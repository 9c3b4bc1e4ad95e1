/*
 * Has no fields or methods, so adding it only adds an empty component.
 */
using UnityEngine;

public class CarMain : MonoBehaviour
{
}

/*
 * Gives a panel component one of four directions: right, left, top or down.
 */
using UnityEngine;

public class PanelAnimation : MonoBehaviour
{
	public enum AnimationDirections { right, left, top, down }
	public AnimationDirections animationDirection;
}

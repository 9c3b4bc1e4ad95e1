/*
 * Serializable entry that ties a direction to an Intersection, with flags and an id for bends.
 */
using UnityEngine;

[System.Serializable]
public class IntersectionSetup
{
  public enum IntersectionDirections
  {
    top,
    left,
    right,
    bottom
  }

  public IntersectionDirections direction;

  public Intersection intersection;

  public bool bend;

  public int bendId;

  public bool bendStart;
}

/*
 * Marks a scene object as an intersection and exposes its position on the ground plane along with
 * its list of setup entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class Intersection : MonoBehaviour
{
  public List<IntersectionSetup> setup;

  public Vector3 position
  {
    get
    {
      return new Vector3(transform.position.x, 0, transform.position.z);
    }
  }
}

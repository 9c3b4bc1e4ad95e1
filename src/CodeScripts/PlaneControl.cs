/*
 * After SetStartThrotle, sets the body's velocity to forward × maxSpeed × throttle each frame
 * until fuel runs out. Fuel drains at throttle per second, so throttle 0.5 lasts 120 s.
 */
using UnityEngine;

public class PlaneControl : MonoBehaviour
{
  public float fuelTime = 60;
  public float maxSpeed = 30;

  float throttle;
  float fuel;

  public void SetStartThrotle(float value)
  {
    throttle = value;
    fuel = fuelTime;
  }

  void Update()
  {
    if (fuel > 0)
    {
      rigidbody.velocity = transform.forward * maxSpeed * throttle;
      fuel -= throttle * Time.deltaTime;
    }
  }
}

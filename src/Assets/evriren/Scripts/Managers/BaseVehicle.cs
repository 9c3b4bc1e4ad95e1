/*
 * Wraps a vehicle's engine sound and rigidbody and turns a collision with a CollisionRespawn
 * object during a running game into a pending respawn. It records the respawn type and asks
 * GameManager to show the continue prompt. When ResumeFromContinue later runs, the vehicle is
 * stopped and moved to VehicleManager's spawn point if that type was spawnPoint; otherwise the
 * flag is just cleared.
 */
using UnityEngine;

public class BaseVehicle : MonoBehaviour{

	public float speed;

	public float minParkingSpeed = 1.0f;

	public AudioSource engineSound;
	public AudioSource crashSound;

	protected bool respawnAfterContinue;
	protected CollisionRespawn.RespawnTypes respawnPlace;


	public void SoundOff ()
	{
		engineSound.mute = true;
	}
		
	public void SoundOn ()
	{
		engineSound.mute = GameManager.instance.settings.muteFX;
		engineSound.Play();
	}


    public void RespawnAfterContinue()
    {
        if (respawnAfterContinue)
        {
            if (respawnPlace == CollisionRespawn.RespawnTypes.spawnPoint)
            {
                Stop();
				rigidbody.MovePosition(VehicleManager.instance.spawnPoint.position);
                transform.position = VehicleManager.instance.spawnPoint.position;
                transform.rotation = VehicleManager.instance.spawnPoint.rotation;
            }

            respawnAfterContinue = false;
        }
    }


    public void Stop()
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }



    /// <summary>
    /// True when speed is below minParkingSpeed; with the default 1.0, a velocity of 0.8 counts as
    /// stopped and 1.0 does not.
    /// </summary>
    public virtual bool MostlyStopped()
    {
        return rigidbody.velocity.magnitude < minParkingSpeed;
    }


    void OnCollisionEnter(Collision collision)
    {
        CollisionRespawn respawn = collision.gameObject.GetComponent<CollisionRespawn>();

        if (respawn != null && GameManager.instance.inGame && !GameManager.instance.gameEnded)
        {
            respawnAfterContinue = true;
            respawnPlace = respawn.respawnType;
            GameManager.instance.ShowContinue();
        }
    }


    public virtual void ResumeFromContinue()
    {
        RespawnAfterContinue();
    }
    

}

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
		engineSound.mute = SingletonBehaviour<GameManager>.instance.settings.muteFX;
		engineSound.Play();
	}


    public void RespawnAfterContinue()
    {
        if (respawnAfterContinue)
        {
            if (respawnPlace == CollisionRespawn.RespawnTypes.spawnPoint)
            {
                Stop();
				rigidbody.MovePosition(SingletonBehaviour<VehicleManager>.instance.spawnPoint.position);
                transform.position = SingletonBehaviour<VehicleManager>.instance.spawnPoint.position;
                transform.rotation = SingletonBehaviour<VehicleManager>.instance.spawnPoint.rotation;
            }

            respawnAfterContinue = false;
        }
    }


    public void Stop()
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }



    public virtual bool MostlyStopped()
    {
        return rigidbody.velocity.magnitude < minParkingSpeed;
    }


    void OnCollisionEnter(Collision collision)
    {
        CollisionRespawn respawn = collision.gameObject.GetComponent<CollisionRespawn>();

        if (respawn != null && SingletonBehaviour<GameManager>.instance.inGame && !SingletonBehaviour<GameManager>.instance.gameEnded)
        {
            respawnAfterContinue = true;
            respawnPlace = respawn.respawnType;
            SingletonBehaviour<GameManager>.instance.ShowContinue();
        }
    }


    public virtual void ResumeFromContinue()
    {
        RespawnAfterContinue();
    }
    

}

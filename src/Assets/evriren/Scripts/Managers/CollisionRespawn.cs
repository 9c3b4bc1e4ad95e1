/*
 * Unity component that only stores which of two respawn kinds applies.
 */
using UnityEngine;

public class CollisionRespawn : MonoBehaviour
{

    public RespawnTypes respawnType;

    public enum RespawnTypes { spawnPoint, checkpoint };

}

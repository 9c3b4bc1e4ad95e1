/*
 * Each LateUpdate, unless target is null: during play the camera eases toward a point distance
 * behind and height above the target; after a normal game over it eases toward target plus
 * topCameraOffset; after a crash it stays where it is. In every case it looks at
 * height·targetHeightRatio above the target. Awake keeps the starting settings so ResetToDefaults
 * can restore them, and each game start clears the game-over state.
 */
using UnityEngine;

public class CamSmoothFollow : MonoBehaviour
{
  public enum GameOverCameraTypes
  {
    normal,
    crash
  }

  public Transform target;
  public Transform vehicleFront;

  public float distance = 8f;
  public float height = 4f;
  public float targetHeightRatio = 0.5f;
  public Vector3 topCameraOffset = new Vector3(0, 20, -5);
  public float damping = 5f;

  float defaultDistance;
  float defaultHeight;
  float defaultTargetHeightRatio;
  Vector3 defaultTopCameraOffset;

  bool gameOver;
  GameOverCameraTypes gameOverCamera;

  void Awake()
  {
    defaultDistance = distance;
    defaultHeight = height;
    defaultTargetHeightRatio = targetHeightRatio;
    defaultTopCameraOffset = topCameraOffset;

    GameManager.OnGameStart += OnGameStart;
  }

  void OnGameStart()
  {
    gameOver = false;
  }

  public void ResetToDefaults()
  {
    distance = defaultDistance;
    height = defaultHeight;
    targetHeightRatio = defaultTargetHeightRatio;
    topCameraOffset = defaultTopCameraOffset;
  }

  public void SwitchToGameOverCamera(GameOverCameraTypes type)
  {
    gameOver = true;
    gameOverCamera = type;
  }

  void LateUpdate()
  {
    if (target == null)
      return;

    if (!gameOver || gameOverCamera == GameOverCameraTypes.normal)
    {
      Vector3 wanted = gameOver ? target.position + topCameraOffset : target.position - target.forward * distance + Vector3.up * height;
      // Lerp closes damping·deltaTime of the remaining gap each frame: 5 × 0.02 = 0.1, a tenth.
      transform.position = Vector3.Lerp(transform.position, wanted, damping * Time.deltaTime);
    }

    transform.LookAt(target.position + Vector3.up * height * targetHeightRatio);
  }
}

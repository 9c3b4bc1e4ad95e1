/*
 * Keeps a minimap: moves, shows and hides one parking marker, and keeps one marker object per
 * checkpoint. SetCheckpoints destroys the previous markers and creates new ones at the
 * checkpoints' positions in list order. RemoveCheckpoint's index is therefore a position in the
 * last list given, and removing a checkpoint only hides its marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    public GameObject parkingMarker;

    List<GameObject> checkpointMarkers = new List<GameObject>();

    public void UpdateParkingAreaPosition(Vector3 position)
    {
        parkingMarker.transform.position = position;
    }

    public void ShowParkingArea()
    {
        parkingMarker.SetActive(true);
    }

    public void HideParkingArea()
    {
        parkingMarker.SetActive(false);
    }

    public void SetCheckpoints(List<Transform> checkpoints)
    {
        foreach (GameObject marker in checkpointMarkers)
            Destroy(marker);

        checkpointMarkers.Clear();

        foreach (Transform checkpoint in checkpoints)
        {
            GameObject marker = new GameObject("Marker " + checkpoint.name);
            marker.transform.parent = transform;
            marker.transform.position = checkpoint.position;
            checkpointMarkers.Add(marker);
        }
    }

    public void RemoveCheckpoint(int index)
    {
        checkpointMarkers[index].SetActive(false);
    }
}

using UnityEngine;

/// <summary>
/// Sits on the orthographic camera; screenWidth is half the visible width.
/// </summary>
public class CameraController : MonoBehaviour
{
    public float screenWidth;

    private void Awake()
    {
        Camera cam = GetComponent<Camera>();
        screenWidth = cam.orthographicSize * cam.aspect;
    }
}

using UnityEngine;

/// <summary>
/// Scene root that the scripts reach the scene's controllers through.
/// </summary>
public class MainObjControl : MonoBehaviour
{
    public static MainObjControl Instance;
    public CameraController camCtr;
    public GifController gifCtr;
    public BoomController boomCtr;
    public Grid grid;

    private void Awake()
    {
        Instance = this;
    }
}

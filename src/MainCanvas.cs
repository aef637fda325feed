using UnityEngine;

/// <summary>
/// UI root that the scripts reach the screens through.
/// </summary>
public class MainCanvas : MonoBehaviour
{
    public static MainCanvas Main;
    public InGameScript inGameScript;
    public LostScript lostScript;

    private void Awake()
    {
        Main = this;
    }
}

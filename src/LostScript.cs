using UnityEngine;

/// <summary>
/// The lost screen, shown when the run ends.
/// </summary>
public class LostScript : MonoBehaviour
{
    public GameObject lostPanel;

    public void GameOver()
    {
        MainState.SetState(MainState.State.GameOver);
        lostPanel.SetActive(true);
    }
}

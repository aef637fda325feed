using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game screen: the level label, the stars, and the continue panel whose buttons call
/// ContinueWithStar, ContinueWithAd and NoThanks.
/// </summary>
public class InGameScript : MonoBehaviour
{
    public Text levelText;
    public int starInt;
    public GameObject continuePanel;
    public GameObject starButton;
    public GameObject adButton;
    private int starCost;

    public void SetLevelText(int level)
    {
        levelText.text = level.ToString();
    }

    /// <summary>
    /// Opens the continue panel with the star button only when hasStar and the ad button only
    /// when canWatchAds; the star button costs `level` stars.
    /// </summary>
    public void AskContinue(bool canWatchAds, bool hasStar, int level)
    {
        starCost = level;
        starButton.SetActive(hasStar);
        adButton.SetActive(canWatchAds);
        continuePanel.SetActive(true);
    }

    public void ContinueWithStar()
    {
        starInt -= starCost;
        Continue();
    }

    public void ContinueWithAd()
    {
        AdsController.Instance.ShowRewardedAd(Continue);
    }

    public void NoThanks()
    {
        continuePanel.SetActive(false);
        MainCanvas.Main.lostScript.GameOver();
    }

    void Continue()
    {
        continuePanel.SetActive(false);
        MainObjControl.Instance.grid.PlayAgain();
    }
}

/*
 * Keeps hidden ball and star pickups in two lists for reuse: Get takes the last one added and
 * turns it on, or instantiates the prefab under this object when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the ball and star pickups as Grid pools bricks: Get takes from the end and Set appends.
/// </summary>
public class GifController : MonoBehaviour
{
    public GameObject ballPrefab;
    public GameObject starPrefab;
    List<GameObject> listBallDisable = new List<GameObject>();
    List<GameObject> listStarDisable = new List<GameObject>();

    public GameObject GetBall()
    {
        return Get(listBallDisable, ballPrefab);
    }

    public GameObject GetStar()
    {
        return Get(listStarDisable, starPrefab);
    }

    /// <summary>
    /// Only appends and does not hide the object; Get turns it back on when it is reused.
    /// </summary>
    public void SetBall(GameObject ball)
    {
        listBallDisable.Add(ball);
    }

    public void SetStar(GameObject star)
    {
        listStarDisable.Add(star);
    }

    GameObject Get(List<GameObject> listDisable, GameObject prefab)
    {
        GameObject go;
        if (listDisable.Count == 0)
        {
            go = Instantiate(prefab);
            go.transform.SetParent(transform);
        }
        else
        {
            go = listDisable[listDisable.Count - 1];
            listDisable.RemoveAt(listDisable.Count - 1);
            go.SetActive(true);
        }

        return go;
    }
}

/*
 * Shows a coloured effect at a position for timeShow seconds, reusing any hidden object in
 * listBoom before instantiating a new one from boomPrefab, which must carry a SpriteRenderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the break effect where a brick broke, in its colour, for timeShow seconds.
/// </summary>
public class BoomController : MonoBehaviour
{
    public GameObject boomPrefab;
    public float timeShow = 0.3f;
    public List<GameObject> listBoom = new List<GameObject>();

    public void ShowBoom(Vector3 position, Color color)
    {
        GameObject boom = listBoom.Find(b => !b.activeSelf);
        if (boom == null)
        {
            boom = Instantiate(boomPrefab);
            boom.transform.SetParent(transform);
            listBoom.Add(boom);
        }

        boom.SetActive(true);
        boom.transform.position = position;
        boom.GetComponent<SpriteRenderer>().color = color;
        // Hide turns the object off after timeShow, which is what lets a later ShowBoom pick it
        // again.
        StartCoroutine(Hide(boom));
    }

    IEnumerator Hide(GameObject boom)
    {
        yield return new WaitForSeconds(timeShow);
        boom.SetActive(false);
    }
}

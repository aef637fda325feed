/*
 * A board cell that is a numbered brick, a ball pickup or a star pickup. The grid sets its row,
 * col, type and point count, and each DownPoint lowers the count until the brick is deactivated,
 * returned to the grid's pool and its map cell cleared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Unit : MonoBehaviour {
    public int point;
    public int row;
    public int col;
    public Type type;
    public Color[] colorState;
    bool isType1;
    private int maxPoint;
    private Grid grid;
    private SpriteRenderer spriteRender;
    public TextMesh text;
    public enum Type
    {
        Brick,BallGif,StarGif
    }

    private void Awake()
    {
        grid = MainObjControl.Instance.grid;
        spriteRender = GetComponent<SpriteRenderer>();
    }

    public void SetLayer(int  layer)
     {
        spriteRender.sortingOrder = layer;
     }
    
    void UpdateText()
    {
        text.text = point.ToString();
    }

    void UpdateColor()
    {
        // Every 5 points moves one entry along colorState and wraps after Length × 5; e.g. with 4
        // colours, point 7 gives 14 % 40 = 14, so index 1.
        int i = (point * 2) % (colorState.Length * 10);
        spriteRender.color = colorState[i / 10];
    }

    public void DownPoint()
    {
        // A brick already at zero ignores hits; the hit that reaches 0 removes the brick instead
        // of redrawing it.
        if (point <= 0) return;
        point--;
        if (point > 0)
        {
            UpdateText();
            UpdateColor(); 
            MainAudio.Main.PlaySound(TypeAudio.HitBrick);
        }
        else
        {
            DisableBrick();
            MainAudio.Main.PlaySound(TypeAudio.BrickBreak);
        }
    }
    

    void DisableBrick()
    {
        gameObject.SetActive(false);
        grid.SetBrick(this);
        grid.map[row, col] = null;
        MainObjControl.Instance.boomCtr.ShowBoom(transform.position,spriteRender.color);
    }

    /// <summary>
    /// Unlike DisableBrick, this leaves the map cell alone, since PlayAgain has already cleared it.
    /// </summary>
    public void Boom()
    {
        gameObject.SetActive(false);
        grid.SetBrick(this);
        MainObjControl.Instance.boomCtr.ShowBoom(transform.position, spriteRender.color);
    }

    public void SetPoint(int newPoint, bool typeColor)
    {
        point = newPoint;
        maxPoint = newPoint;
        isType1 = typeColor;
        UpdateText();
        UpdateColor();
    }


}

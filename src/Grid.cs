/*
 * Builds and advances a falling-brick board. Start sizes the row-by-col map and precomputes a
 * world position for each cell. Each NewLevel call raises the level, spawns a random line of
 * bricks and pickups in the top row, shifts every occupied cell down one row and then checks the
 * bottom row. Bricks are pooled here in listBrickDisable, while ball and star pickups are fetched
 * from and returned to gifCtr. A brick reaching row 0 ends the run unless the player takes the
 * single continue, which clears the four lowest rows, and Reset empties the board so the next
 * NewLevel starts again at level 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour
{
    public GameObject brickPrefab;
    public int row;
    public int col;
    public float duration;
    public float delayNewLine;
    /// <summary>
    /// Pool of inactive bricks: GetBrick takes from its end and SetBrick appends, so the most
    /// recently freed brick is reused first.
    /// </summary>
    public List<Unit> listBrickDisable;
    public Vector2[,] listPos;
    /// <summary>
    /// Board occupancy indexed [row, col]; row 0 is the bottom and counts as the losing row, and
    /// row - 1 is where new lines appear.
    /// </summary>
    public Unit[,] map;
    /// <summary>
    /// Ball pickups on the board: GetListLine adds each new one, and CheckGameOver and PlayAgain
    /// subtract the ones they recycle, so the next line's pickup count depends on it.
    /// </summary>
    public int sizeBallGif;
    public Vector2 brickScale;
    public int level;
    /// <summary>
    /// Continues taken this run; WaitGameover only offers one while this is 0, and Reset zeroes it.
    /// </summary>
    public int replayCount;
    List<int> listRand = new List<int>();
    /// <summary>
    /// Sorting order for the next brick; it drops by one with every brick spawned, so newer bricks
    /// draw beneath older ones.
    /// </summary>
    private int brickLayer;
    private float screenWidth;
    void Start()
    {
        // Both arrays must exist before CreateMap fills listPos.
        map = new Unit[row, col];
        listPos = new Vector2[row, col];
        brickLayer = -1;     
        CreateMap();
    }

    void CreateMap()
    {
        screenWidth = MainObjControl.Instance.camCtr.screenWidth * 2f;
        // Seven brick widths span 96.5% of the doubled camera width; e.g. a width of 10 gives
        // bricks 1.3786 wide and an offsetX of 0.3786.
        float brickWidth = screenWidth * 0.965f / 7f;
        brickScale = new Vector2(brickWidth, 1.06f);
        brickPrefab.transform.localScale = brickScale;
        float offsetY = 0.02f;
        float offsetX = brickWidth - 1;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // Adjacent columns are 1 + offsetX = brickWidth apart and rows are 1.02 apart;
                // with col 7, both j - 3.5 + 0.5 and (j - 3) vanish at j = 3, which centres column
                // 3 on x = 0.
                listPos[i,j] = new Vector2((j - 0.5f * col + 0.5f)+(j-3) * offsetX, i + i*offsetY);
            }
        }
    }

    Unit GetBrick()
    {
        Unit newBrick;
        // Reuses a pooled brick when one exists, otherwise instantiates a new one under this
        // transform.
        if (listBrickDisable.Count == 0)
        {
            newBrick = Instantiate(brickPrefab).GetComponent<Unit>();
            newBrick.transform.SetParent(transform);
        }
        else
        {
            newBrick = listBrickDisable[listBrickDisable.Count - 1];
            listBrickDisable.RemoveAt(listBrickDisable.Count - 1);
            newBrick.gameObject.SetActive(true);
        }

        return newBrick;
    }

    /// <summary>
    /// Only records the brick as free; callers deactivate it themselves, as Unit and Reset do.
    /// </summary>
    public void SetBrick(Unit BrickSet)
    {
        listBrickDisable.Add(BrickSet);
    }

    public void NewLevel(int sizeBall)
    {   
        StartCoroutine(StartCreateNextLevel(sizeBall));
    }

    IEnumerator StartCreateNextLevel(int sizeBall)
    {
        // The level rises before anything else, so the first call after Reset works with level 1.
        level = level + 1;

        // A brick in row 1 will reach row 0 in this call's MoveDownMap; the state is set to
        // GameOver, but the coroutine still spawns and moves the line.
        if (PreCheckGameOver())
        {
            MainState.SetState(MainState.State.GameOver);
        }

        MainCanvas.Main.inGameScript.SetLevelText(level);
        
        // The first level skips both pauses, so the opening line appears at once.
        if (level!=1)             
        { 
         yield return new WaitForSeconds(0.05f);
        }

        CreateTopLine(sizeBall);
        
        if (level!=1)
        { 
         yield return new WaitForSeconds(delayNewLine);
        }

        
        MoveDownMap();
        
        // Runs only after the shift, so it inspects the row the move has just filled.
        CheckGameOver();
    }

    private void CreateTopLine(int sizeBall)
    {
        MainAudio.Main.PlaySound(TypeAudio.LevelUp);
        int[] listLine = GetListLine(sizeBall);

        // Counts the doubled bricks in this line against maxDouble.
        int point = 0;
        float probabilityDouble = DoubleWithLevel();
        int maxDouble = DoubleMaxWithLevel();

        for (int i = col-1; i >= 0; i--)
        {
            if (listLine[i] == 1)
            {
                map[row - 1, i] = GetBrick();
                map[row - 1, i].transform.position = listPos[row - 1, i];
                map[row - 1, i].row = row - 1;
                map[row - 1, i].col = i;

                map[row - 1, i].SetLayer(brickLayer);
                brickLayer--;
                int pointBrick;
                bool typeColor;
                // Doubling needs a level above 2, a free slot under maxDouble and a roll above
                // probabilityDouble; e.g. at level 12 each brick has a 30% chance to be worth 24
                // instead of 12, with at most 2 per line.
                if (point < maxDouble && level > 2 && Random.value > probabilityDouble)
                {
                    pointBrick = level * 2;
                    point++;
                    typeColor = false;
                }  
                else
                {
                    pointBrick = level;
                    typeColor = true;
                }

                map[row - 1, i].SetPoint(pointBrick, typeColor);
                map[row - 1, i].type = Unit.Type.Brick;
            }
            else if (listLine[i] == 2)
            {
                // Pickups come from gifCtr's pool and get no points or sorting layer here.
                GameObject go = MainObjControl.Instance.gifCtr.GetBall();
                go.transform.position = listPos[row - 1, i];
                
                map[row - 1, i] = go.GetComponent<Unit>();
                map[row - 1, i].row = row - 1;
                map[row - 1, i].col = i;
                map[row - 1, i].type = Unit.Type.BallGif;
            }
            else if (listLine[i] == 3)
            {
                GameObject go = MainObjControl.Instance.gifCtr.GetStar();
                go.transform.position = listPos[row - 1, i];
               
                map[row - 1, i] = go.GetComponent<Unit>();
                map[row - 1, i].row = row - 1;
                map[row - 1, i].col = i;
                map[row - 1, i].type = Unit.Type.StarGif;
            }
        }
    }

    int[] GetListLine(int sizeBall)
    {
        int[] listLine = new int[col];
        // New ball pickups = level - sizeBall - sizeBallGif, capped at col - 1 and at 4; e.g.
        // level 6, sizeBall 2, 1 on board: 3 new ones. A negative result places none and leaves
        // sizeBallGif as it is.
        int gifSize = Mathf.Min(level - sizeBall - sizeBallGif, col - 1);
        gifSize = Mathf.Min(gifSize, 4);
        gifSize = Mathf.Max(gifSize, 0);
        sizeBallGif += gifSize;
        int sizeStar = 0;
        int sizeBrick = 0;
        // Rolls the whole line again until it holds at least one brick; cells below gifSize are
        // always ball pickups.
        while (sizeBrick < 1)
        {
            sizeStar = 0;
            sizeBrick = 0;
            for (int i = 0; i < col; i++)
            {
                if (i < gifSize)
                {
                    listLine[i] = 2;
                }
                else
                {
                    // RandWithLevel is the chance a cell stays empty; e.g. at level 1 each cell is
                    // filled with chance 0.3.
                    if (Random.value > RandWithLevel())
                    {
                        // An 8% roll makes a star instead, from level 2 on; because sizeStar <= 2
                        // is checked before incrementing, up to 3 stars fit in a line.
                        if (Random.value > 0.92f && sizeStar <= 2 && level > 1)
                        {
                            listLine[i] = 3;
                            sizeStar++;
                        }
                        else
                        {
                            listLine[i] = 1;
                            sizeBrick++;
                            // Through level 3, any brick after the third is cleared to empty,
                            // though sizeBrick still counts it.
                            if (level == 1)
                            {
                               if(sizeBrick>3) listLine[i] = 0;
                            }
                            else if (level <= 3 && sizeBrick > 3)
                            {
                                listLine[i] = 0;
                            }
                        }
                    }
                    else listLine[i] = 0;
                }
            }

        }

        // Swaps each cell with a random one, so the pickups placed in the leftmost cells are
        // spread across the line.
        for (int i = 0; i < col; i++)
        {
            int rand = Random.Range(0, col);
            int n = listLine[i];
            listLine[i] = listLine[rand];
            listLine[rand] = n;
        }

        return listLine;
    }

    void MoveDownMap()
    {
        // At level 1 the first line drops from row - 1 to row - 2 instantly, with no animation.
        if (level == 1)
        {
            for (int i = 0; i < col; i++)
            {
                if (map[row - 1, i] != null)
                {
                    map[row - 1, i].transform.position = listPos[row - 2, i];
                    map[row - 1, i].row = row - 2;
                    map[row - 2, i] = map[row - 1, i];
                    map[row - 1, i] = null;
                }
            }

            return;
        }

        // Scanning upward from row 1 frees each destination before the row above moves into it;
        // scanning downward would overwrite units that have not yet moved.
        for (int i = 1; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (map[i, j] != null)
                {
                    // The map and row are updated at once, while the sprite glides over duration
                    // seconds.
                    StartCoroutine(Move(map[i, j], listPos[i, j], listPos[i - 1, j]));
                    map[i, j].row = i - 1;
                    map[i - 1, j] = map[i, j];
                    map[i, j] = null;
                }
            }
        }
    }

    void CheckGameOver()
    {
        // Pickups that reach row 0 are returned to gifCtr and cleared; the first brick found
        // starts WaitGameover and ends the scan, so it starts only once.
        for (int i = 0; i < col; i++)
        {
            if (map[0, i] != null)
            {
                if (map[0, i].type == Unit.Type.BallGif)
                {
                    map[0, i].gameObject.SetActive(false);
                    MainObjControl.Instance.gifCtr.SetBall(map[0, i].gameObject);
                    map[0, i] = null;
                    sizeBallGif--;
                }

                else if (map[0, i].type == Unit.Type.StarGif)
                {
                    map[0, i].gameObject.SetActive(false);
                    MainObjControl.Instance.gifCtr.SetStar(map[0, i].gameObject);
                    map[0, i] = null;
                    
                }
                else
                {
                    StartCoroutine(WaitGameover());
                    break;
                }
            }
        }
    }

    bool PreCheckGameOver()
    {
        for (int i = 0; i < col; i++)
        {
            if (map[1, i] != null)
            {
                if (map[1, i].type == Unit.Type.Brick)
                {
                    return true;
                }
            }
        }

        return false;
    }

    IEnumerator WaitGameover()
    {
        MainState.state = MainState.State.Waiting;
        yield return new WaitForSeconds(0.25f);
        // A continue is offered only on the first loss of a run, when the stars held are at least
        // the level or a rewarded ad is ready; otherwise the lost screen opens.
        if (replayCount < 1)
        {
            bool hasStar = MainCanvas.Main.inGameScript.starInt >= level;
            bool canWatchAds = AdsController.Instance.IsRewardedAdReady();
            if (hasStar || canWatchAds)
            {
                MainCanvas.Main.inGameScript.AskContinue(canWatchAds,hasStar,level);
            }
            else
            {
                
                MainCanvas.Main.lostScript.GameOver();
            }
        }
        else MainCanvas.Main.lostScript.GameOver();
    }

    public void PlayAgain()
    {
        MainState.SetState(MainState.State.Waiting);
        replayCount++;
        MainAudio.Main.PlaySound(TypeAudio.BrickBreak);
        List<Unit> listUnit = new List<Unit>();
        // Clears the four lowest rows: pickups go straight back to gifCtr, and bricks are gathered
        // for AnimReplay.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (map[i, j] != null)
                {
                    if (map[i, j].type == Unit.Type.BallGif)
                    {
                        map[i, j].gameObject.SetActive(false);
                        MainObjControl.Instance.gifCtr.SetBall(map[i, j].gameObject);
                        sizeBallGif--;
                    }

                    else if (map[i, j].type == Unit.Type.StarGif)
                    {
                        map[i, j].gameObject.SetActive(false);
                        MainObjControl.Instance.gifCtr.SetStar(map[i, j].gameObject);
                    }
                    else
                    {
                        listUnit.Add(map[i, j]);
                    }

                    map[i, j] = null;
                }
            }
        } 
        StartCoroutine(AnimReplay(listUnit));
    }

    IEnumerator AnimReplay(List<Unit> listUnit)
    {
        // Explodes the gathered bricks one at a time in random order, 0.1 s apart, then returns
        // play to Ingame; e.g. 8 bricks take about 0.8 s, and Boom pools each one.
        while (listUnit.Count > 0)
        {
            int rand = Random.Range(0, listUnit.Count);
            listUnit[rand].Boom();
            listUnit.RemoveAt(rand);
            yield return new WaitForSeconds(0.1f);
        }

        MainState.SetState(MainState.State.Ingame);
    }

    public void Reset()
    {
        // A level of 0 makes the next NewLevel produce level 1; every unit is deactivated and
        // returned to its pool.
        sizeBallGif = 0;
        level = 0;
        replayCount = 0;
        brickLayer = -1;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (map[i, j] != null)
                {
                    map[i, j].gameObject.SetActive(false);
                    if (map[i, j].type == Unit.Type.BallGif)
                    {
                        MainObjControl.Instance.gifCtr.SetBall(map[i, j].gameObject);
                    }
                    else if (map[i, j].type == Unit.Type.StarGif)
                    {
                        MainObjControl.Instance.gifCtr.SetStar(map[i, j].gameObject);
                    }
                    else
                    {
                        SetBrick(map[i, j]);
                    }
                    map[i, j] = null;
                }
            }
        }

    }

    bool CheckGetStar()
    {
        // True 20% of the time from level 2 on.
        if (Random.value > 0.8f && level > 1) return true;
        return false;

    }

    IEnumerator Move(Unit unit, Vector2 start, Vector2 target)
    {
        float timer = 0f;
        var trans = unit.transform;
        // Lerp's t reaches 1 on the last frame; the assignment after the loop still places the
        // unit when duration is 0 or less and the loop never runs.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            trans.position = Vector2.Lerp(start, target, timer / duration);
            yield return null;
        }

        trans.position = target;
    }

    int GetRandNumber()
    {
        // Draws columns without replacement and refills 0..col-1 when the list is empty, so after
        // a refill the next col calls yield each column once.
        if (listRand.Count == 0)
        {
            for (int i = 0; i < col; i++)
            {
                listRand.Add(i);
            }
        }

        int rand = Random.Range(0, listRand.Count);
        int number = listRand[rand];
        listRand.RemoveAt(rand);

        return number;
    }

    /// <summary>
    /// Values are thresholds a roll must exceed, so a cell's fill chance is one minus them: 30% at
    /// level 1, 50% below 10, rising to 90% from level 200.
    /// </summary>
    private float RandWithLevel()
    {
        if (level == 1) return 0.7f;
        if (level < 10) return 0.5f;
        
        if (level < 20) return 0.4f;
        
        if (level < 40) return 0.35f;
        
        if (level < 60) return 0.35f;
        
        if (level < 80) return 0.35f;
        
        if (level < 110) return 0.3f;
        
        if (level < 200) return 0.2f;
        
        return 0.1f;
    }

    /// <summary>
    /// Chance a brick is not doubled; one minus it is the doubling chance, e.g. 0.2 below level 10
    /// and 0.7 from level 200.
    /// </summary>
    private float DoubleWithLevel()
    {
        if (level < 10) return 0.8f;
        if (level < 20) return 0.7f;
        if (level < 40) return 0.6f;
        if (level < 60) return 0.55f;
        if (level < 80) return 0.5f;
        if (level < 150) return 0.45f;
        if (level < 200) return 0.35f;
        return 0.30f;
    }

    /// <summary>
    /// Caps doubled bricks per line: 2 below level 25, 3 below 60, then 4.
    /// </summary>
    private int DoubleMaxWithLevel()
    {
        if (level < 25) return 2;
        if (level < 60) return 3;
        return 4;
    }
}

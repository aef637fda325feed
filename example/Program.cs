// The start: does the engine's part. It builds the objects the game's scene would hold, then reads the
// player's actions from standard input and prints the board after each.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The optional first argument is the starting star count; without it the player starts with 0
// stars, and a non-numeric argument makes int.Parse throw before anything is built.
Scene.Build(args.Length > 0 ? int.Parse(args[0]) : 0);
string line;
// ReadLine gives null only at the end of input, which ends the loop; an empty line still reaches
// Act and gets the help text.
while ((line = Console.ReadLine()) != null)
{
    Scene.Act(line);
    Console.Write(Scene.Show());
}

public static class Scene
{
    /// <summary>
    /// Simulated seconds per frame: a WaitForSeconds(0.3f) is counted down by this step and resumes
    /// after about 15 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Builds the scene's objects in code, art left blank, and plays the first frame.
    /// </summary>
    public static void Build(int stars)
    {
        GameObject camera = new GameObject();
        Camera cam = camera.AddComponent<Camera>();
        // Both values must be set before CameraController is added, because adding a behaviour
        // runs its Awake at once and that Awake reads them: 5 × 9/16 gives a screenWidth of
        // 2.8125.
        cam.orthographicSize = 5f;
        cam.aspect = 9f / 16f;
        camera.AddComponent<None>();

        // Each root's Awake runs as it is added and sets its static Instance or Main, but Start
        // waits for the first frame, so every field below must be wired before Settle runs.
        MainObjControl main = new GameObject().AddComponent<MainObjControl>();
        main.grid = new GameObject().AddComponent<Grid>();
        main.grid.row = 9;
        main.grid.col = 7;
        main.grid.duration = 0.3f;
        main.grid.delayNewLine = 0.2f;
        main.grid.listBrickDisable = new List<Unit>();
        main.camCtr = camera.AddComponent<CameraController>();
        main.gifCtr = main.gameObject.AddComponent<GifController>();
        main.gifCtr.ballPrefab = Prefab().gameObject;
        main.gifCtr.starPrefab = Prefab().gameObject;
        main.boomCtr = main.gameObject.AddComponent<BoomController>();
        main.boomCtr.boomPrefab = new GameObject();
        main.boomCtr.boomPrefab.AddComponent<SpriteRenderer>();
        Unit brick = Prefab();
        brick.text = brick.gameObject.AddComponent<TextMesh>();
        // The tests expect the second colour at 5 points, the third at 14 and the first again at
        // 15.
        brick.colorState = new Color[] { new Color(1f, 0.8f, 0.2f), new Color(1f, 0.4f, 0.2f), new Color(0.9f, 0.2f, 0.5f) };
        main.grid.brickPrefab = brick.gameObject;

        MainCanvas canvas = new GameObject().AddComponent<MainCanvas>();
        canvas.inGameScript = canvas.gameObject.AddComponent<InGameScript>();
        canvas.inGameScript.levelText = canvas.gameObject.AddComponent<Text>();
        canvas.inGameScript.starInt = stars;
        canvas.inGameScript.continuePanel = Panel();
        canvas.inGameScript.starButton = new GameObject();
        canvas.inGameScript.adButton = new GameObject();
        canvas.lostScript = canvas.gameObject.AddComponent<LostScript>();
        canvas.lostScript.lostPanel = Panel();

        MainAudio audio = new GameObject().AddComponent<MainAudio>();
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        // One clip for each TypeAudio name in value order, so clips[(int)type] finds the matching
        // clip and AudioSource prints its name, such as sound HitBrick.
        audio.clips = Array.ConvertAll(Enum.GetNames<TypeAudio>(), name => new AudioClip { name = name });
        Settle();
    }

    static Unit Prefab()
    {
        GameObject go = new GameObject();
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<Unit>();
    }

    static GameObject Panel()
    {
        GameObject panel = new GameObject();
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Runs frames until no routine is left running.
    /// </summary>
    public static void Settle()
    {
        // RunFrame returns how many routines are still running, so this stops on the first frame
        // that leaves none; a routine that keeps yielding keeps the loop going.
        while (MonoBehaviour.RunFrame(FrameTime) > 0) { }
    }

    /// <summary>
    /// Does one typed action, standing in for the ball code and for clicks, then settles.
    /// </summary>
    public static void Act(string line)
    {
        // Extra spaces are dropped; a missing argument makes word[1] or word[2] throw, as does a
        // non-number in int.Parse, and nothing here catches it.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Grid grid = MainObjControl.Instance.grid;
        InGameScript inGame = MainCanvas.Main.inGameScript;
        // Read before the action, so star, ad and no do nothing unless the continue panel was
        // already open.
        bool asking = inGame.continuePanel.activeSelf;
        switch (word.Length > 0 ? word[0] : "")
        {
            case "next":
                grid.NewLevel(int.Parse(word[1]));
                break;
            case "hit":
                Unit unit = grid.map[int.Parse(word[1]), int.Parse(word[2])];
                if (unit == null) Console.WriteLine("nothing at " + word[1] + " " + word[2]);
                else unit.DownPoint();
                break;
            case "star":
                if (asking && inGame.starButton.activeSelf) inGame.ContinueWithStar();
                break;
            case "ad":
                if (asking && inGame.adButton.activeSelf) inGame.ContinueWithAd();
                break;
            case "no":
                if (asking) inGame.NoThanks();
                break;
            case "reset":
                grid.Reset();
                break;
            default:
                Console.WriteLine("actions: next N, hit R C, star, ad, no, reset");
                break;
        }
        // Frames run after every action, even the help text, so routines it started, such as the
        // break effect's hide, finish before the board is printed.
        Settle();
    }

    /// <summary>
    /// The board, top row first, then the status line and the open panel.
    /// </summary>
    public static string Show()
    {
        Grid grid = MainObjControl.Instance.grid;
        InGameScript inGame = MainCanvas.Main.inGameScript;
        StringBuilder board = new StringBuilder();
        // Rows print from the top down, each led by its index: with 9 rows the first line is row 8
        // and the last is row 0.
        for (int i = grid.row - 1; i >= 0; i--)
        {
            board.Append(i);
            for (int j = 0; j < grid.col; j++)
            {
                Unit unit = grid.map[i, j];
                // A brick shows its number text, a ball pickup o, any other unit *, and an empty
                // cell a dot.
                string cell = unit == null ? "." : unit.type == Unit.Type.Brick ? unit.text.text : unit.type == Unit.Type.BallGif ? "o" : "*";
                // Cells are right-aligned in 4 characters, so 12 gets two leading spaces; a text
                // of 4 or more characters gets no gap.
                board.Append(cell.PadLeft(4));
            }
            board.AppendLine();
        }
        board.AppendLine("level " + inGame.levelText.text + "  state " + MainState.GetState + "  stars " + inGame.starInt);
        if (inGame.continuePanel.activeSelf)
        {
            board.AppendLine("continue:" + (inGame.starButton.activeSelf ? " star" : "") + (inGame.adButton.activeSelf ? " ad" : "") + " no");
        }
        if (MainCanvas.Main.lostScript.lostPanel.activeSelf) board.AppendLine("lost");
        return board.ToString();
    }
}

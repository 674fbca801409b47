/*
 * Drives the arena selection screen. A grid of arena entries is filled once from SetupManager's
 * multiplayer arena list, and each frame the preview image follows whichever page the snap
 * scroller is on. Init must run before the grid has content, and RefreshScrollRects sets
 * currentArena to -1 so that the next Update reloads the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ArenaSelectManager : MonoBehaviour 
{
    public static ArenaSelectManager sInst;
    public GridFiller arenas;
    public ScrollSnap arenaSelector;
    public ImageLoader arenaPreviewImage;    
    private int currentArena;
    private bool initialised;

    // Use this for initialization
    void Awake () 
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;
    }

    // Use this for initialization
    void Start () 
    {
        
    }

    public void Init()
    {
        if (!initialised)
        {
            FillArenaGrid();
            initialised = true;
        }
    }

    private void FillArenaGrid()
    {
        arenas.FillGrid(SetupManager.sInst.arenasMP);
        RefreshScrollRects();
    }

    public void RefreshScrollRects()
    {
        arenaSelector.Init();
        arenas.UpdateGrid();
        currentArena = -1;
    }

    public void RefreshItems()
    {
        arenas.UpdateGrid();
    }

    // Update is called once per frame
    void Update () 
    {        
        if (currentArena != arenaSelector.CurrentScreen())
        {
            // The page index is clamped into the arena array, so a scroller reporting page 7 with
            // 5 arenas shows arena 4.
            currentArena = Mathf.Clamp(arenaSelector.CurrentScreen(), 0, SetupManager.sInst.arenasMP.Length-1);
            arenaPreviewImage.SetImage(SetupManager.sInst.arenasMP[currentArena].largeImageName);
        }
    }
}

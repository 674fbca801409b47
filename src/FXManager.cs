/*
 * Keeps a fixed pool of instances for each effect type and reuses them in turn instead of creating
 * effects during play. Start fills the pools before ShowFX is used, and each call places, scales
 * and triggers the next instance.
 */
using UnityEngine;

public class FXManager : MonoBehaviour
{
    public enum eFX
    {
        EFX_MEDIUM_IMPACT = 0,
        EFX_JUMP,
        EFX_GOAL
    }

    public static FXManager sInst;

    public GameObject[] fxPrefabs;
    public int[] fxPrefabCount;

    GameObject[][] fxs;
    int[] currFX;

    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;
    }

    // Use this for initialization
    void Start ()
    {
        fxs = new GameObject[fxPrefabs.Length][];
        currFX = new int[fxPrefabs.Length];

        for (int i=0; i<fxPrefabs.Length; i++)
        {
            // fxPrefabCount is read in step with fxPrefabs, so it needs an entry for each prefab.
            fxs[i] = new GameObject[fxPrefabCount[i]];

            for (int j=0; j<fxPrefabCount[i]; j++)
            {
                fxs[i][j] = Instantiate(fxPrefabs[i]);
                fxs[i][j].SetActive(false);
            }
        }
    }

    public void ShowFX(eFX fx, UnityEngine.Vector3 pos, Quaternion rot, float size)
    {
        // The enum value is the index into fxPrefabs, so the enum order has to match the prefab
        // array order.
        fxs[(int)fx][currFX[(int)fx]].SetActive(true);
        fxs[(int)fx][currFX[(int)fx]].transform.position = pos;
        fxs[(int)fx][currFX[(int)fx]].transform.localRotation = rot;
        fxs[(int)fx][currFX[(int)fx]].transform.localScale = new Vector3(size, size, size);
        fxs[(int)fx][currFX[(int)fx]].GetComponent<Animator>().SetTrigger("Start");

        // Round-robin: with a count of 3 the index goes 0, 1, 2, 0, so the fourth call reuses the
        // first instance.
        currFX[(int)fx] = (currFX[(int)fx] + 1) % fxPrefabCount[(int)fx];
    }
}

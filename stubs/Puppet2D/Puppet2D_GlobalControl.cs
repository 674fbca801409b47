// Stand-in for Puppet2D's rig control component: only the flip field the game sets.

public class Puppet2D_GlobalControl : UnityEngine.MonoBehaviour
{
    public bool flip;
}

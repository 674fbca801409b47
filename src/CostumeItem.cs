/*
 * Tags an object with a CostumeManager target node.
 */
using UnityEngine;

public class CostumeItem : MonoBehaviour 
{
    public CostumeManager.eTargetNode targetNode;
}

/*
 * On Start, puts this object's renderer on the sortLayer sorting layer, checking a legacy
 * ParticleRenderer first, then a ParticleSystem's renderer, then a plain Renderer.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour
{
    public string sortLayer = "Foreground";

    void Start()
    {
        if(GetComponent<ParticleRenderer>()) {
            (GetComponent<ParticleRenderer>()).sortingLayerName = sortLayer;
        } else if(GetComponent<ParticleSystem>()) {
            (GetComponent<ParticleSystem>()).GetComponent<Renderer>().sortingLayerName = sortLayer;
        } else {
            GetComponent<Renderer>().sortingLayerName = sortLayer;
        }
    }
}

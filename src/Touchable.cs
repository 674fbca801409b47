/*
 * An invisible UI graphic that builds no vertices yet accepts every raycast, so it catches input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Touchable : Graphic
{
 	public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        return true;
    }


	protected override void OnFillVBO(List<UIVertex> vbo)
	{
	    return;
	}
}

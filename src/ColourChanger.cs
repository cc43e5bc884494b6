/*
 * At start, puts one randomly picked material from the list into the chosen slot of the renderer's
 * shared materials.
 */
using System;
using UnityEngine;

public class ColourChanger : MonoBehaviour
{
	public int MaterialElement = 0;
	public Material[] MaterialsToApply;
	
	// Use this for initialization
	void Start ()
	{
		Material[] mats = renderer.sharedMaterials;
		
		int i = UnityEngine.Random.Range (0,MaterialsToApply.Length);
		mats[MaterialElement] = MaterialsToApply[i];
		renderer.sharedMaterials = mats;
	}
}

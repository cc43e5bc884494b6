/*
 * Assigns one material to the renderer of each listed object on wake, skipping null objects and
 * objects without a renderer.
 */
using UnityEngine;

public class AnimateNormalBlendSpecular : MonoBehaviour
{
	public Material materialToAnimate;
	public GameObject[] objectsToAssignMaterialTo;
	
	
	void Awake ()
	{
		if (objectsToAssignMaterialTo.Length > 0)
		{
			foreach(GameObject go in objectsToAssignMaterialTo)
			{
				if (go != null && go.renderer != null)
				{						
					go.renderer.material = materialToAnimate;
				}
			}
		}
		
	}
}

/*
 * Assigns one material to the listed objects' renderers on wake, then scrolls that material's
 * "_Scroll" vector every frame by speeds scaled by frame time.
 */
using UnityEngine;

public class AnimateNormalBlendWake : MonoBehaviour
{
	public Material materialToAnimate;
	public GameObject[] objectsToAssignMaterialTo;
	public Vector2	bumpOffsetASpeed;
	public Vector2	bumpOffsetBSpeed;

	private Vector4 setVectorA;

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

		setVectorA = new Vector4(0.0f, 0.6f, 0.0f, 0.6f);
		materialToAnimate.SetVector("_Scroll", setVectorA);
	}
	
	void Update ()
	{
		// x and y move with bump A's speed, z and w with bump B's; a speed of 2 over a 0.02 s
		// frame adds 0.002.
		setVectorA.x += 0.05f * (Time.deltaTime * bumpOffsetASpeed.x);
		setVectorA.y += 0.05f * (Time.deltaTime * bumpOffsetASpeed.y);
		setVectorA.z += 0.05f * (Time.deltaTime * bumpOffsetBSpeed.x);
		setVectorA.w += 0.05f * (Time.deltaTime * bumpOffsetBSpeed.y);
	    materialToAnimate.SetVector("_Scroll", setVectorA);
	}
}

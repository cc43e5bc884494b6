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
					// Assigns the same material to every object so one scroll update drives them
					// all.
					go.renderer.material = materialToAnimate;
				}
			}
		}

		setVectorA = new Vector4(0.0f, 0.6f, 0.0f, 0.6f);
		materialToAnimate.SetVector("_Scroll", setVectorA);
	}
	
	void Update ()
	{
		// Time.time grows each frame, so the added offset grows too and scrolling speeds up over
		// time rather than moving at a fixed rate.
		setVectorA.x += 0.05f * (Time.time * bumpOffsetASpeed.x);
		setVectorA.y += 0.05f * (Time.time * bumpOffsetASpeed.y);
		setVectorA.z += 0.05f * (Time.time * bumpOffsetBSpeed.x);
		setVectorA.w += 0.05f * (Time.time * bumpOffsetBSpeed.y);
	    materialToAnimate.SetVector("_Scroll", setVectorA);
	}
}

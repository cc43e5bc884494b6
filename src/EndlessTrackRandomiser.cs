/*
 * Builds an endless road out of prefab tiles. Awake sorts the tile templates in oTiles into lists
 * by which start anchors they contain, then hides them, and Start clones one tile that has a
 * StartOne anchor at the origin. When this object's trigger touches a tile's collider,
 * OnTriggerEnter makes that tile current, destroys older spawned tiles and spawns a random
 * matching tile at each end anchor of the new current tile. GetAnchorsFromTile fills eight shared
 * anchor fields, so each caller reads them straight after calling it, before the next call resets
 * them. Colliders tagged as police roadblocks instead get roadblock clones at their marked
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTrackRandomiser : MonoBehaviour
{
	public GameObject[] oTiles;
	public GameObject oRoadblock;

	GameObject oRoadblockInstance;

	int iRandomStartTile;

	Transform tCurrentTile;
	/// <summary>
	/// Spawned tiles kept alive besides the current one; on each tile change, OnTriggerEnter
	/// destroys every entry except the tile just entered and the tile being left.
	/// </summary>
	List<Transform> tSatelliteTiles;
	/// <summary>
	/// Template tiles grouped by the start anchor they contain; a template with several start
	/// anchors sits in several lists.
	/// </summary>
	List<Transform> tTilesStartOne;
	List<Transform> tTilesStartTwo;
	List<Transform> tTilesStartLeft;
	List<Transform> tTilesStartRight;

	/// <summary>
	/// Scratch results of GetAnchorsFromTile, reset to null on every call, so they only describe
	/// the last tile scanned.
	/// </summary>
	Transform tStartOneAnchor;
	Transform tStartTwoAnchor;
	Transform tStartLeftAnchor;
	Transform tStartRightAnchor;
	Transform tEndOneAnchor;
	Transform tEndTwoAnchor;
	Transform tEndLeftAnchor;
	Transform tEndRightAnchor;

	// Use this for initialization
	void Awake()
	{
		tTilesStartOne = new List<Transform>();
		tTilesStartTwo = new List<Transform>();
		tTilesStartLeft = new List<Transform>();
		tTilesStartRight = new List<Transform>();

		tSatelliteTiles = new List<Transform>();

		for (int i = 0; i < oTiles.Length; i ++)
		{
			GetAnchorsFromTile(oTiles[i].transform);

			if (tStartOneAnchor)
			{
				tTilesStartOne.Add(oTiles[i].transform);
			}
			if (tStartTwoAnchor)
			{
				tTilesStartTwo.Add(oTiles[i].transform);
			}
			if (tStartLeftAnchor)
			{
				tTilesStartLeft.Add(oTiles[i].transform);
			}
			if (tStartRightAnchor)
			{
				tTilesStartRight.Add(oTiles[i].transform);
			}

			// Templates are hidden so they don't appear in the scene; clones made from them are
			// switched back on after Instantiate.
			oTiles[i].SetActiveRecursively(false);
		}
	}

	void Start()
	{
		iRandomStartTile = Random.Range(1, tTilesStartOne.Count) - 1;
		GameObject gRandomStartTile = tTilesStartOne[iRandomStartTile].gameObject;

		((GameObject)Instantiate(gRandomStartTile, Vector3.zero, Quaternion.identity)).SetActiveRecursively(true);
	}

	void OnTriggerEnter(Collider cBaseCollider)
	{
		// Every descendant of the collider, and its own transform, whose name starts with
		// RoadblockPosition gets a roadblock clone parented to the collider, so the clone is
		// destroyed along with that object. Disabling the collider stops a second touch from
		// spawning a duplicate set.
		if (cBaseCollider.gameObject.tag == "Police Roadblock")
		{
			Transform[] tChildren = cBaseCollider.GetComponentsInChildren<Transform>();
			foreach (Transform tChild in tChildren)
			{
				if (tChild.gameObject.name.StartsWith("RoadblockPosition"))
				{
					oRoadblockInstance = (GameObject)Instantiate(oRoadblock, tChild.position, tChild.rotation);
					oRoadblockInstance.transform.parent = cBaseCollider.transform;
				}

			}
			cBaseCollider.enabled = false;
		}
		else
		{
			// The collider sits on a child of the tile, so its parent is the tile itself.
			Transform tNewCurrentTile = cBaseCollider.transform.parent;

			if (tNewCurrentTile.gameObject.tag == "Environment Tile")
			{
				// Candidates are gathered first and removed in a second loop, because a List
				// cannot be changed while foreach walks it; this runs before the old current tile
				// is added to the list.
				List<Transform> tSatelliteTilesToRemove = new List<Transform>();
				foreach (Transform tSatelliteTile in tSatelliteTiles)
				{
					if (tSatelliteTile != tNewCurrentTile && tSatelliteTile != tCurrentTile)
					{
						tSatelliteTilesToRemove.Add(tSatelliteTile);
					}
				}

				if (tSatelliteTilesToRemove.Count > 0)
				{
					foreach (Transform tSatelliteTileToRemove in tSatelliteTilesToRemove)
					{
						tSatelliteTiles.Remove(tSatelliteTileToRemove);
		
						Destroy(tSatelliteTileToRemove.gameObject);
					}
				}



				if (tCurrentTile)
				{
					tSatelliteTiles.Add(tCurrentTile);
				}

				tCurrentTile = tNewCurrentTile;
												
				Transform tNewEndOneAnchor = null;
				Transform tNewEndTwoAnchor = null;
				Transform tNewEndLeftAnchor = null;
				Transform tNewEndRightAnchor = null;

				GetAnchorsFromTile(tNewCurrentTile);

				if (tEndOneAnchor)
				{
					tNewEndOneAnchor = tEndOneAnchor;
				}
				if (tEndTwoAnchor)
				{
					tNewEndTwoAnchor = tEndTwoAnchor;
				}
				if (tEndLeftAnchor)
				{
					tNewEndLeftAnchor = tEndLeftAnchor;
				}
				if (tEndRightAnchor)
				{
					tNewEndRightAnchor = tEndRightAnchor;
				}

				// Each end anchor takes a tile with the same kind of start anchor, except that
				// left ends take tiles with a right start and right ends take tiles with a left
				// start.
				if (tNewEndOneAnchor)
				{
					CreateNewTile(tNewEndOneAnchor, tTilesStartOne);
				}
				if (tNewEndTwoAnchor)
				{
					CreateNewTile(tNewEndTwoAnchor, tTilesStartTwo);
				}
				if (tNewEndLeftAnchor)
				{
					CreateNewTile(tNewEndLeftAnchor, tTilesStartRight);
				}
				if (tNewEndRightAnchor)
				{
					CreateNewTile(tNewEndRightAnchor, tTilesStartLeft);
				}

				// Disabling the trigger keeps this tile from running the change again when touched
				// later.
				cBaseCollider.enabled = false;
			}
		}
	}

	void GetAnchorsFromTile(Transform tTile)
	{
		tStartOneAnchor = null;
		tStartTwoAnchor = null;
		tStartLeftAnchor = null;
		tStartRightAnchor = null;
		tEndOneAnchor = null;
		tEndTwoAnchor = null;
		tEndLeftAnchor = null;
		tEndRightAnchor = null;
											
		Transform[] tFoundChildTransforms = tTile.GetComponentsInChildren<Transform>();

		// If several children match one prefix, the last one in hierarchy order wins.
		foreach (Transform tChildTransform in tFoundChildTransforms)
		{
			if (tChildTransform.gameObject.name.StartsWith("AnchorStartOne"))
			{
				tStartOneAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorStartTwo"))
			{
				tStartTwoAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorStartLeft"))
			{
				tStartLeftAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorStartRight"))
			{
				tStartRightAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorEndOne"))
			{
				tEndOneAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorEndTwo"))
			{
				tEndTwoAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorEndLeft"))
			{
				tEndLeftAnchor = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("AnchorEndRight"))
			{
				tEndRightAnchor = tChildTransform;
			}
		}
	}

	void CreateNewTile(Transform tAnchorThis, List<Transform> tStartList)
	{
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1; an
		// empty list makes the indexing throw. The clone's origin, not its start anchor, is put on
		// the end anchor, with no rotation.
		int iRandomStartTile = Random.Range(0, tStartList.Count);
		Transform tSatellite = tStartList[iRandomStartTile];
		GameObject gTemp = (GameObject)Instantiate(tSatellite.gameObject, tAnchorThis.position, Quaternion.identity);
		gTemp.SetActiveRecursively(true);
		tSatelliteTiles.Add(gTemp.transform);
	}
}

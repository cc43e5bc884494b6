/*
 * Builds an endless city road from prefab tiles joined at anchors named Anchor1000, Anchor0100,
 * Anchor0010, Anchor0001 and their 2 counterparts, where 1000 pairs with 0010, 0100 with 0001,
 * 2000 with 0020 and 0200 with 0002. Awake sorts the templates by the anchors they contain, and
 * Start clones one that has a 1000 anchor at the origin. Each time this object's trigger enters a
 * tile tagged Environment Tile, OnTriggerEnter destroys older tiles and spawns a random matching
 * tile at each of the entered tile's anchors except the one it was joined by. A four-digit suffix
 * added to each clone's name records that joining anchor and is rewritten as the current tile
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessTrackRandomiserCity : MonoBehaviour
{
	public GameObject[] oTiles;
	public GameObject oRoadblock;

	GameObject oRoadblockInstance;

	int iRandomStartTile;

	Transform tCurrentTile;
	List<Transform> tSatelliteTiles;
	/// <summary>
	/// Templates grouped by the anchors they contain; one template can sit in several lists.
	/// </summary>
	List<Transform> tTilesStart1000;
	List<Transform> tTilesStart0100;
	List<Transform> tTilesStart0010;
	List<Transform> tTilesStart0001;
	List<Transform> tTilesStart2000;
	List<Transform> tTilesStart0200;
	List<Transform> tTilesStart0020;
	List<Transform> tTilesStart0002;

	/// <summary>
	/// Scratch results of GetAnchorsFromTile, all reset to null on each call and read straight
	/// afterwards.
	/// </summary>
	Transform tTilesAnchor1000;
	Transform tTilesAnchor0100;
	Transform tTilesAnchor0010;
	Transform tTilesAnchor0001;
	Transform tTilesAnchor2000;
	Transform tTilesAnchor0200;
	Transform tTilesAnchor0020;
	Transform tTilesAnchor0002;

	// Use this for initialization
	void Awake()
	{
		tTilesStart1000 = new List<Transform>();
		tTilesStart0100 = new List<Transform>();
		tTilesStart0010 = new List<Transform>();
		tTilesStart0001 = new List<Transform>();
		tTilesStart2000 = new List<Transform>();
		tTilesStart0200 = new List<Transform>();
		tTilesStart0020 = new List<Transform>();
		tTilesStart0002 = new List<Transform>();

		tSatelliteTiles = new List<Transform>();

		for (int i = 0; i < oTiles.Length; i ++)
		{
			GetAnchorsFromTile(oTiles[i].transform);

			if (tTilesAnchor1000)
			{
				tTilesStart1000.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0100)
			{
				tTilesStart0100.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0010)
			{
				tTilesStart0010.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0001)
			{
				tTilesStart0001.Add(oTiles[i].transform);
			}
			if (tTilesAnchor2000)
			{
				tTilesStart2000.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0200)
			{
				tTilesStart0200.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0020)
			{
				tTilesStart0020.Add(oTiles[i].transform);
			}
			if (tTilesAnchor0002)
			{
				tTilesStart0002.Add(oTiles[i].transform);
			}

			oTiles[i].SetActiveRecursively(false);
		}
	}

	void Start()
	{
		iRandomStartTile = Random.Range(1, tTilesStart1000.Count) - 1;
		GameObject gRandomStartTile = tTilesStart1000[iRandomStartTile].gameObject;

		GameObject gFirstTile = (GameObject)Instantiate(gRandomStartTile, Vector3.zero, Quaternion.identity);
		gFirstTile.SetActiveRecursively(true);
		// The _1000 suffix marks the first tile's 1000 anchor as used, so entering this tile
		// spawns nothing there.
		gFirstTile.name += "_1000";
	}

	void OnTriggerEnter(Collider cBaseCollider)
	{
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
			// The collider sits on the tile's root object, so the collider's own transform is the
			// tile.
			Transform tNewCurrentTile = cBaseCollider.transform;

			if (tNewCurrentTile.gameObject.tag == "Environment Tile")
			{
				// Destroys every spawned tile except the one entered and the one being left;
				// removal happens in a second loop because the list cannot change during foreach.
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
					// The tile being left gets its trigger back, since its collider was disabled
					// when it was entered; walking back into it runs this method again.
					tCurrentTile.collider.enabled = true;

					// The last four characters of the old tile's name are its current suffix.
					string sCurrentTileString = tCurrentTile.name.Substring(tCurrentTile.name.Length - 4, 4);

					Debug.Log(sCurrentTileString);
				}

				// The entered tile's suffix names the anchor it was attached by. 0000 matches no
				// anchor, so a tile without a suffix skips none.
				string sNewCurrentTile = "0000";

				if (tNewCurrentTile.name.EndsWith("_1000"))
				{
					sNewCurrentTile = "1000";
				}
				if (tNewCurrentTile.name.EndsWith("_0100"))
				{
					sNewCurrentTile = "0100";
				}
				if (tNewCurrentTile.name.EndsWith("_0010"))
				{
					sNewCurrentTile = "0010";
				}
				if (tNewCurrentTile.name.EndsWith("_0001"))
				{
					sNewCurrentTile = "0001";
				}
				if (tNewCurrentTile.name.EndsWith("_2000"))
				{
					sNewCurrentTile = "2000";
				}
				if (tNewCurrentTile.name.EndsWith("_0200"))
				{
					sNewCurrentTile = "0200";
				}
				if (tNewCurrentTile.name.EndsWith("_0020"))
				{
					sNewCurrentTile = "0020";
				}
				if (tNewCurrentTile.name.EndsWith("_0002"))
				{
					sNewCurrentTile = "0002";
				}

				if (tCurrentTile)
				{
					// Gives the tile being left the partner of the entered tile's suffix, made by
					// swapping its two halves: an entered tile tagged 0010 gives 10 + 00 = 1000.
					// If the player goes back into the old tile, that anchor is then skipped.
					// Replace swaps every occurrence of those four characters in the name.
					tCurrentTile.name = tCurrentTile.name.Replace(tCurrentTile.name.Substring(tCurrentTile.name.Length - 4, 4), sNewCurrentTile.Substring(2, 2) + sNewCurrentTile.Substring(0, 2));
				}
				
				Transform tNew1000Anchor = null;
				Transform tNew0100Anchor = null;
				Transform tNew0010Anchor = null;
				Transform tNew0001Anchor = null;
				Transform tNew2000Anchor = null;
				Transform tNew0200Anchor = null;
				Transform tNew0020Anchor = null;
				Transform tNew0002Anchor = null;

				GetAnchorsFromTile(tNewCurrentTile);

				if (tTilesAnchor1000)
				{
					tNew1000Anchor = tTilesAnchor1000;
				}
				if (tTilesAnchor0100)
				{
					tNew0100Anchor = tTilesAnchor0100;
				}
				if (tTilesAnchor0010)
				{
					tNew0010Anchor = tTilesAnchor0010;
				}
				if (tTilesAnchor0001)
				{
					tNew0001Anchor = tTilesAnchor0001;
				}
				if (tTilesAnchor2000)
				{
					tNew2000Anchor = tTilesAnchor2000;
				}
				if (tTilesAnchor0200)
				{
					tNew0200Anchor = tTilesAnchor0200;
				}
				if (tTilesAnchor0020)
				{
					tNew0020Anchor = tTilesAnchor0020;
				}
				if (tTilesAnchor0002)
				{
					tNew0002Anchor = tTilesAnchor0002;
				}

				// Each anchor gets a template that has the partner anchor (1000 takes a 0010 tile,
				// and so on), and the partner ID becomes the clone's suffix. The anchor named by
				// the entered tile's suffix is skipped because the entered tile is attached there.
				if (tNew1000Anchor && sNewCurrentTile != "1000")
				{
					CreateNewTile(tNew1000Anchor, tTilesStart0010, "0010");
				}
				if (tNew0100Anchor && sNewCurrentTile != "0100")
				{
					CreateNewTile(tNew0100Anchor, tTilesStart0001, "0001");
				}
				if (tNew0010Anchor && sNewCurrentTile != "0010")
				{
					CreateNewTile(tNew0010Anchor, tTilesStart1000, "1000");
				}
				if (tNew0001Anchor && sNewCurrentTile != "0001")
				{
					CreateNewTile(tNew0001Anchor, tTilesStart0100, "0100");
				}
				if (tNew2000Anchor && sNewCurrentTile != "2000")
				{
					CreateNewTile(tNew2000Anchor, tTilesStart0020, "0020");
				}
				if (tNew0200Anchor && sNewCurrentTile != "0200")
				{
					CreateNewTile(tNew0200Anchor, tTilesStart0002, "0002");
				}
				if (tNew0020Anchor && sNewCurrentTile != "0020")
				{
					CreateNewTile(tNew0020Anchor, tTilesStart2000, "2000");
				}
				if (tNew0002Anchor && sNewCurrentTile != "0002")
				{
					CreateNewTile(tNew0002Anchor, tTilesStart0200, "0200");
				}

				// Set only after the old current tile has been kept and renamed, because those
				// steps still need the old reference.
				tCurrentTile = tNewCurrentTile;

				// The entered tile stays silent until another tile is entered and this one's
				// collider is re-enabled above.
				cBaseCollider.enabled = false;
			}
		}
	}

	void GetAnchorsFromTile(Transform tTile)
	{
		tTilesAnchor1000 = null;
		tTilesAnchor0100 = null;
		tTilesAnchor0010 = null;
		tTilesAnchor0001 = null;
		tTilesAnchor2000 = null;
		tTilesAnchor0200 = null;
		tTilesAnchor0020 = null;
		tTilesAnchor0002 = null;
															
		Transform[] tFoundChildTransforms = tTile.GetComponentsInChildren<Transform>();

		foreach (Transform tChildTransform in tFoundChildTransforms)
		{
			// If several children share a prefix, the last one in hierarchy order wins.
			if (tChildTransform.gameObject.name.StartsWith("Anchor1000"))
			{
				tTilesAnchor1000 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0100"))
			{
				tTilesAnchor0100 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0010"))
			{
				tTilesAnchor0010 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0001"))
			{
				tTilesAnchor0001 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor2000"))
			{
				tTilesAnchor2000 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0200"))
			{
				tTilesAnchor0200 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0020"))
			{
				tTilesAnchor0020 = tChildTransform;
			}

			if (tChildTransform.gameObject.name.StartsWith("Anchor0002"))
			{
				tTilesAnchor0002 = tChildTransform;
			}
		}
	}

	void CreateNewTile(Transform tAnchorThis, List<Transform> tStartList, string sTileID)
	{
		int iRandomStartTile = Random.Range(0, tStartList.Count);
		Transform tSatellite = tStartList[iRandomStartTile];
		GameObject gTemp = (GameObject)Instantiate(tSatellite.gameObject, tAnchorThis.position, Quaternion.identity);
		gTemp.SetActiveRecursively(true);
		gTemp.name += "_" + sTileID;

		// The path lookup needs the anchor to be a direct child of the clone, named exactly Anchor
		// plus the ID.
		GameObject gAnchor = GameObject.Find(gTemp.name + "/Anchor" + sTileID);

		// Shifts the clone so that its joining anchor, not its origin, lands on the parent tile's
		// anchor: with that anchor at local (0,0,5) and the target at (10,0,20), the origin moves
		// to (10,0,15). Subtracting the local offset works because the clone was created with
		// identity rotation.
		gTemp.transform.position -= gAnchor.transform.localPosition;

		tSatelliteTiles.Add(gTemp.transform);
	}
}

/*
 * Turns each wardrobe in CADVariables.AllWBS into a 2D drawing page and writes every page to one
 * JSON file. For one wardrobe it places the front camera and the model, puts marker objects on
 * plank vertices, pairs vertices, and fills each pair with evenly spaced intermediate points,
 * which then check themselves. Unbroken runs of the remaining points become 3D line segments,
 * which are projected through the front camera into 2D points with a bounding box and two
 * dimension lines. The steps share state through the lists in CADVariables._3D_operations, which
 * are reset for each wardrobe, and the chain moves on one wardrobe at a time until the last one
 * triggers the file write.
 */
using RALMEREL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CAD_2D_Logic : MonoBehaviour
{
	/// <summary>
	/// Holds every page built in one run; it is replaced by ResetThis at the start of each
	/// LoadModel and serialized by SaveIntoJson.
	/// </summary>
	public JsonData JsonData;
	/// <summary>
	/// Yields only once; the actual processing continues in the coroutines started from LoadCADNow,
	/// so finishing this enumerator does not mean the JSON file exists yet.
	/// </summary>
	public IEnumerator LoadModel()
	{
		ResetThis();
		LoadCADNow(0);
		yield return null;
	}

	void LoadCADNow(int cab_now)
	{
		// Each call after the first removes the wardrobe processed just before, so only the
		// current one is in the scene while its points are projected.
		if(cab_now > 0){Destroy(CADVariables.AllWBS[cab_now - 1].gameObject);};
		CADData.SaveLogs("Working at Wardrobe "+(1+cab_now), true, false);
		Pages page = new Pages(cab_now);
		page.Data.Cabinet_Time = CADVariables.commandLine.TimeCalculate();
		// The shared operation lists start empty for every wardrobe, so points and lines from the
		// previous one cannot leak into this page.
		CADVariables._3D_operations.series = new List<CADSeries>();
		CADVariables._3D_operations.Extras = new List<Transform>();
		CADVariables._3D_operations.Vertices = new List<Transform>();
		CADVariables._3D_operations.lines3D = new List<Lines3D>();
		CADVariables._3D_operations.lines2D = new List<Lines2D>();

		Camera cam = CADVariables.lookingPoints.FrontCamera;
		Transform ward = CADVariables.AllWBS[cab_now];
		GG_Model_Data cabData = ward.GetComponent<GG_Model_Data>();
		Vector3 centre = new RalmeRel().Centroid(ward);
		// The camera position comes from the centroid and size, computed before the wardrobe is
		// moved. Example: centre (0.3, 1, 0), width 0.6 and height 2 give (0.75, 1, 5.2).
		Vector3 cam_position = new Vector3((centre.x/2)+cabData.width, centre.y, centre.z+((cabData.width*2)+(cabData.height*2)));
		cam.transform.position = cam_position;
		MeshRenderer[] renderers = ward.GetComponentsInChildren<MeshRenderer>(true);

		Vector3 fixedPosition = new Vector3(cabData.width,0,-cabData.depth*2);
		// Detaching first makes localPosition a world position, so the wardrobe lands exactly at
		// (width, 0, -2·depth).
		ward.parent = null;
		ward.localPosition = fixedPosition;
		ward.localRotation = Quaternion.identity;

		CADData.SaveLogs("Meshes = "+renderers.Length, true, false);
		page.name = cabData.name;
		page.anchor = cabData.anchor;
		page.width = cabData.width;
		page.height = cabData.height;
		page.depth = cabData.depth;

		StartCoroutine(Draw_Vertices_And_Extras(renderers,cab_now,page));
	}
	
	/// <summary>
	/// StartCoroutine runs each started body up to its first yield, and the vertex, pairing and
	/// extra-point coroutines do not yield before finishing their work, so all planks are fully
	/// prepared before the first WaitForEndOfFrame.
	/// </summary>
	IEnumerator Draw_Vertices_And_Extras(MeshRenderer[] renderers, int cab_now, Pages page)
	{
		foreach (MeshRenderer renderer in renderers)
		{
			StartCoroutine(SetSinglePlankVertices(renderer.transform));
		}
		yield return new WaitForEndOfFrame();

		// Runs CheckPoint on every extra point before RemoveExtra reads the point series;
		// SplitList treats entries that have become null as gaps.
		StartCoroutine(CheckNotLookingPoints());
		yield return new WaitForEndOfFrame();
		
		// RemoveExtra's body runs to its final yield before DrawLines2_5D is called, so lines3D is
		// complete at that point; the Destroy calls it makes only take effect at the end of the
		// frame.
		StartCoroutine(RemoveExtra(renderers));
		DrawLines2_5D(page);
		// Must follow DrawLines2_5D because it reads the minX, maxX, minY and maxY that the
		// projection computes.
		CheckDimensions(page);
		// Recurses through the wardrobes by index; only the last one writes the file.
		if(cab_now<CADVariables.total-1)
		{
			CADVariables.ViewLoaded();
			cab_now++;
			LoadCADNow(cab_now);
		}
		else
		{
			SaveIntoJson();
		} 
	}
	void CheckDimensions(Pages page)
	{
		float scale = 1000f;
		// Offsets the dimension lines by 15% of the page edge coordinate; multiplying by 1.15
		// moves a value away from zero, so a negative minX moves further left.
		float fraction = 15f/100f;//Margin Space for Dimensions
		
		// Text is in units of a thousandth of the model size, rounded to two decimals; a width of
		// 0.6 becomes "600".
		float width = (float)Math.Round((page.width*scale),2);
		float height = (float)Math.Round((page.height*scale),2);
		Dimensions height_dimension = new Dimensions();
		DimenstionLines lines1 = new DimenstionLines();
		lines1.text = height.ToString();
		float line1_maxX = page.minX;

		float line1_maxY = page.minY/10;
		float line1_minY =line1_maxY + page.height;//Height

		line1_maxX = line1_maxX +(line1_maxX * fraction);
		// The vertical height line sits at x = 1.15·minX and spans height·84 on either side of
		// minY/10 + height.
		float[] start1 = { line1_maxX, line1_minY - ((page.height * 84))};
		float[] end1 = { line1_maxX, line1_minY + ((page.height * 84))};
		float[] textPos1 = {start1[0],page.height/2};

		lines1.start = start1;
		lines1.end = end1;
		lines1.textPos = textPos1;
		height_dimension.DimenstionLines.Add(lines1);
		page.Dimensions.Add(height_dimension);

		Dimensions width_dimension = new Dimensions();
		DimenstionLines lines = new DimenstionLines();
		lines.text = width.ToString();
		float line_maxY = page.maxY;
		float line_maxX = -page.maxX;

		// Example: maxY 300 places the width line at y = 345.
		line_maxY = line_maxY +(line_maxY * fraction);
		// Works out to 2·width − 1.5·maxX; the horizontal line spans width·84 on either side of
		// that x.
		line_maxX = line_maxX + page.width*2 + line_maxX/2;
		float[] start = { line_maxX - ((page.width * 84)), line_maxY};
		float[] end = { line_maxX + ((page.width * 84)), line_maxY};
		float[] textPos = {start[0],page.width/2};

		lines.start = start;
		lines.end = end;
		lines.textPos = textPos;
		width_dimension.DimenstionLines.Add(lines);
		page.Dimensions.Add(width_dimension);
	}
	/// <summary>
	/// Runs once after the last wardrobe; after writing, it rebuilds root and AllWBS from rootCopy,
	/// because LoadCADNow has destroyed the wardrobes it processed.
	/// </summary>
	void SaveIntoJson()
	{
		string TotalPath = CADData.FilePath2D;
		print(TotalPath);
		CADData.SaveLogs(TotalPath, false, false);

		string json = JsonUtility.ToJson(JsonData);
		File.WriteAllText(TotalPath, json);
		CADVariables.root = CADVariables.rootCopy.transform;
		CADVariables.AllWBS = CADVariables.GetWbs(CADVariables.root);
		CADVariables.ViewLoaded();
	}

	/// <summary>
	/// Projects every 3D line into page coordinates, records a Points entry per line and widens the
	/// page's bounding box to cover both ends of every line.
	/// </summary>
	void DrawLines2_5D(Pages page)
	{
		print("Loading 2D");
		page.Data.TotalPoints = CADVariables._3D_operations.lines3D.Count;
		page.Data.TimeElapsed = CADVariables.commandLine.TimeCalculate();

		for (int i = 0; i < CADVariables._3D_operations.lines3D.Count; i++)
		{
			Lines3D line = CADVariables._3D_operations.lines3D[i];
			Vector2 start = V3ToV25(line.start.position);
			Vector2 end = V3ToV25(line.end.position);
			Lines2D l2d = new Lines2D();
			l2d.start = start;
			l2d.end = end;

			// The first line seeds the box so it does not start from the Pages defaults; with no
			// lines the box keeps whatever Pages starts with.
			if(i == 0)
			{
				page.minX = start.x;
				page.maxX = start.x;
				page.minY = start.y;
				page.maxY = start.y;
			}
			else
			{
				if(start.x < page.minX)
				{
					page.minX = start.x;
				}
				if(start.x > page.maxX)
				{
					page.maxX = start.x;
				}
				if(start.y < page.minY)
				{
					page.minY = start.y;
				}
				if(start.y > page.maxY)
				{
					page.maxY = start.y;
				}
			}
			// End points are always included, so the box covers both ends of each line.
			page.minX = Math.Min(page.minX, end.x);
			page.maxX = Math.Max(page.maxX, end.x);
			page.minY = Math.Min(page.minY, end.y);
			page.maxY = Math.Max(page.maxY, end.y);

			CADVariables._3D_operations.lines2D.Add(l2d);

			Points point = new Points();
			float[] P1 = { start.x, start.y };
			float[] P2 = { end.x, end.y };

			point.start = P1;
			point.end = P2;
			page.Data.Points.Add(point);
		}
		// The endpoint objects are removed only after all lines are projected, since V3ToV25 reads
		// their positions.
		for (int i = 0; i < CADVariables._3D_operations.lines3D.Count; i++)
		{
			Destroy(CADVariables._3D_operations.lines3D[i].start.gameObject);
			Destroy(CADVariables._3D_operations.lines3D[i].end.gameObject);
		}

		JsonData.Pages.Add(page);
	}
	/// <summary>
	/// Maps a world point to screen pixels via the front camera and shifts it so the centre of a
	/// 1180×840 frame is the origin; screen (590, 420) becomes (0, 0).
	/// </summary>
	public Vector2 V3ToV25(Vector3 point)
	{
		float scale = 100f;
		Vector2 frame = new Vector2(1180, 840);
		Vector2 pos_2D;
		pos_2D = CADVariables.lookingPoints.FrontCamera.WorldToScreenPoint(point);
		// Dividing and then multiplying by the same scale leaves the value unchanged apart from
		// float rounding.
		pos_2D = pos_2D/scale;
		pos_2D = new Vector2(pos_2D.x*scale - frame.x/2,pos_2D.y*scale - frame.y/2);
		return pos_2D;
	}
	IEnumerator CheckNotLookingPoints()
	{
		foreach (Transform extra in CADVariables._3D_operations.Extras)
		{
			CAD_Profile cad_extra = extra.GetComponent<CAD_Profile>();
			cad_extra.CheckPoint();
		}
		yield return null;
	}

	/// <summary>
	/// The first pass turns point series into lines, the second destroys the vertex and extra
	/// markers, and the last frees the line endpoints before the planks themselves are destroyed.
	/// </summary>
	IEnumerator RemoveExtra(MeshRenderer[] renderers)
	{ 
		List<CADSeries> series = CADVariables._3D_operations.series;
		foreach (CADSeries element in series)
		{
			foreach (Transform transform in element.Series)
			{
				CAD_Profile profile = transform.GetComponent<CAD_Profile>();
				List<MyPointsData> _pointsData = profile.myPointsDatas;
				foreach (MyPointsData datas in _pointsData)
				{
					foreach (Series s in datas.Series)
					{
						// The returned list is not used; SplitList matters here for the Lines3D
						// entries it adds to lines3D.
						SplitList(s.Data);
					}
				}
			}
		}

		//Separating Each Parent and clearing of redundant ones. 
		foreach (CADSeries element in CADVariables._3D_operations.series)
		{
			// Destroys every extra point of every pair held in a vertex's profile, then the vertex
			// marker itself.
			for (int i = 0; i < element.Series.Count; i++)
			{
				Transform transform = element.Series[i];
				foreach (MyPointsData datas in transform.GetComponent<CAD_Profile>().myPointsDatas)
				{
					List<Series> listOS = datas.Series;
					foreach (Series s in listOS)
					{
						List<GameObject> listO = s.Data;
						for (int j = 0; j < listO.Count; j++)
						{
							GameObject game = listO[j];
							if(game!=null)
							{
								Destroy(game);
							}
						}
					}
				}
				
				Destroy(transform.gameObject);
			}
		}
		

		// Line endpoints are children of the planks; unparenting keeps their world positions and
		// stops them from being destroyed with the plank objects below, which DrawLines2_5D still
		// needs.
		foreach (Lines3D l in CADVariables._3D_operations.lines3D)
		{
			l.start.transform.parent = null;
			l.end.transform.parent = null;
		}

		for (int i = 0; i < renderers.Length; i++)
		{
			if(renderers[i]!=null)
			{
				Destroy(renderers[i].gameObject);
			}
		}
		yield return new WaitForEndOfFrame();
	}
//Finding Pairs, arrange them in logical manners. 
	public List<List<GameObject>> SplitList(List<GameObject> oldList)
	{
		// Collects [first, last] of each unbroken run of non-null entries. Example [A, B, C, null,
		// D, E]: at index 3 the run starting at A closes as [A, C] and startRef becomes -1, D
		// reopens a run, and the last index closes it as [D, E]. The scan starts at 1 with
		// startRef 0, so index 0 begins the first run.
		List<List<GameObject>> listOfLists = new List<List<GameObject>>();
		int startRef = 0;
		for (int i = 1; i < oldList.Count; i++)
		{
			if(oldList[i] != null)
			{
				// At the last index a still-open run is closed on this element.
				if(i == oldList.Count-1)
				{
					if(startRef >= 0 && startRef != i)
					{
						if(oldList[startRef]==null)
						{
							// If the run start has become null, the run is moved forward to the
							// next non-null entry.
							for (int j = startRef+1; j < oldList.Count; j++)
							{
								if(oldList[j] != null)
								{
									startRef = j;
									break;
								}
							}
						}

						if(oldList[startRef] != null)
						{
							List<GameObject> newF = new List<GameObject>();
							newF.Add(oldList[startRef]);
							newF.Add(oldList[i]);
							listOfLists.Add(newF);
						}
					}
				}
				else if(startRef < 0)
				{
					startRef = i;
				}
			}
			else
			{
				if(oldList[i] == null)
				{
					if(i == oldList.Count-1)
					{
						// The list ends in null, so the open run is closed on the element before
						// it; [A, B, null] yields [A, B].
						if(startRef >= 0 && startRef != i-1)
						{
							if(oldList[startRef]==null)
							{
								for (int j = startRef+1; j < oldList.Count; j++)
								{
									if(oldList[j] != null)
									{
										startRef = j;
										break;
									}
								}
							}

							if(oldList[startRef] != null)
							{
								List<GameObject> newF = new List<GameObject>();
								newF.Add(oldList[startRef]);
								newF.Add(oldList[i-1]);
								listOfLists.Add(newF);
							}
						}
					}
					else if(oldList[i-1]!=null && startRef < 0)
					{
						startRef = i-1;
					}
					else if(startRef >= 0)
					{
						if(oldList[startRef]==null)
						{
							for (int j = startRef+1; j < oldList.Count; j++)
							{
								if(oldList[j] != null)
								{
									startRef = j;
									break;
								}
							}
						}

						if(oldList[startRef] != null)
						{
							List<GameObject> newF = new List<GameObject>();
							newF.Add(oldList[startRef]);
							newF.Add(oldList[i-1]);
							startRef = -1;
							listOfLists.Add(newF);
						}
					}
				}
			}
		}
		int length = listOfLists.Count;
		for (int i = 0; i < length; i++)
		{
			List<GameObject> temp = listOfLists[i];
			// A run of a single point yields a pair of the same object, such as [A, A], and pairs
			// holding a null are dropped too; neither produces a line.
			if(temp[0] == temp[1])
			{
				listOfLists[i] = null;
			}
			else if(temp[0] == null || temp[1] == null)
			{
				listOfLists[i] = null;
			}
			else
			{
				// Each endpoint's Lines3DData points at the other end; the new objects take their
				// parent and local position from the pair's points, so they sit at the same place
				// in the wardrobe.
				GameObject startReference = new GameObject("Start");
				GameObject endReference = new GameObject("End");
				startReference.AddComponent<Lines3DData>().SetData(endReference.transform);
				endReference.AddComponent<Lines3DData>().SetData(startReference.transform);
				startReference.transform.parent = temp[0].transform.parent;
				endReference.transform.parent = temp[1].transform.parent;

				startReference.transform.localPosition = temp[0].transform.localPosition;
				endReference.transform.localPosition = temp[1].transform.localPosition;
				Lines3D line_class = new Lines3D();
				line_class.start = startReference.transform;
				line_class.end = endReference.transform;
				CADVariables._3D_operations.lines3D.Add(line_class);
			}
		}

		// Clears the entries that were nulled above, so only pairs that produced a line remain.
		listOfLists.RemoveAll(item => item == null);

		return listOfLists;
	}


	/// <summary>
	/// For each vertex pair stored on this vertex, fills the span between them with "extra" markers
	/// along the pair's axis and stores them as one Series on the pair.
	/// </summary>
	IEnumerator DrawExtraPoints(Transform start)
	{
		CAD_Profile startCastProfile = start.GetComponent<CAD_Profile>();
		if(startCastProfile)
		{
			List<MyPointsData> paires = startCastProfile.myPointsDatas;
			// Spacing between extra points, in model units.
			float increment = 12.5f/1000;
			string name_of_extra = "extra";

			foreach (MyPointsData pair in paires)
			{
				Transform lookingPoint = pair.LookingPoint; 
				// Uses the same axis rule as getAxis: x if the x difference is non-zero, else y,
				// else z through the default branch.
				string axis = getAxis(pair.difference);
				float startPos = 0;
				float endPos;
				Vector3 incrementVector = new Vector3(0,0,0);
				// Orders the pair so the loop always walks from the lower to the higher coordinate
				// on the axis.
				Transform[] transforms = AlignPoints(start, lookingPoint, axis);
				Transform startPosition = transforms[0], endPosition = transforms[1];
				
				switch (axis)
				{
					case "x":
						incrementVector.x = increment;
						startPos = startPosition.transform.localPosition.x;
						endPos = endPosition.transform.localPosition.x;
						break;
					case "y":
						incrementVector.y = increment;
						startPos = startPosition.transform.localPosition.y;
						endPos = endPosition.transform.localPosition.y;
						break;
					default:
						incrementVector.z = increment;
						startPos = startPosition.transform.localPosition.z;
						endPos = endPosition.transform.localPosition.z;
						break;
				}
				// The first extra sits one step past the lower point; startPos lags behind it by
				// one step, so the loop stops after the first point placed at or beyond endPos.
				Vector3 currentPoint = startPosition.transform.localPosition + incrementVector;
				List<GameObject> extras = new List<GameObject>();
				

				while (startPos < endPos)
				{
					GameObject extra = new GameObject(name_of_extra);
					// Extras share the vertex's parent (the plank), so local positions match the
					// vertex markers.
					extra.transform.parent = start.parent;
					extra.transform.localPosition = currentPoint;
					extra.AddComponent<CAD_Profile>().SetProfile(currentPoint, CADVariables.lookingPoints.FrontCamera, true);
					extras.Add(extra);
					currentPoint = currentPoint + incrementVector;
					startPos += increment;
					CADVariables._3D_operations.Extras.Add(extra.transform);
				}
				
				Series _series = new Series();
				_series.Data = extras;
				pair.Series.Add(_series);
			}
		}
		yield return null;
	}

	public static Transform[] AlignPoints(Transform start, Transform end, string axis)
	{
		// Returns the two transforms ordered by local coordinate on the axis; on a tie the second
		// argument comes first.
		Transform[] transforms = new Transform[2];
		Vector3 startRef = start.localPosition, endRef = end.localPosition;
		switch (axis)
		{
			case "x":
				if (startRef.x < endRef.x)
				{
					transforms[0] = start;
					transforms[1] = end;
				}
				else
				{
					transforms[1] = start;
					transforms[0] = end;
				}
				break;
			case "y":
				if (startRef.y < endRef.y)
				{
					transforms[0] = start;
					transforms[1] = end;
				}
				else
				{
					transforms[1] = start;
					transforms[0] = end;
				}
				break;
			default:
				if (startRef.z < endRef.z)
				{
					transforms[0] = start;
					transforms[1] = end;
				}
				else
				{
					transforms[1] = start;
					transforms[0] = end;
				}
				break;
		}
		
		
		return transforms;
	}

	//Find the axis that's not equal. x,y,z => Looking Axis
	public static string getAxis(Vector3 point)
	{
		// Returns an empty string when both x and y are zero; callers treat that as the z axis.
		string axis = "";
		if (point.x != 0)
		{
			axis = "x";
		}
		else if (point.y != 0)
		{
			axis = "y";
		}
		return axis;
	}

	
	public IEnumerator SetSinglePlankVertices(Transform plank)
	{
		// Every renderer passed in must also carry Children_Data and a MeshFilter.
		Children_Data child = plank.GetComponent<Children_Data>();
		Mesh mesh = plank.GetComponent<MeshFilter>().sharedMesh;
		List<Vector3> verticesRef = new List<Vector3>();
		List<Transform> currentVertices = new List<Transform>();
		// Curve planks get a marker on every distinct mesh vertex; other planks only on the first
		// four vertices, named "0" to "3".
		if(child.partType == "CurvePlank")
		{
			foreach (Vector3 vertexn_now in mesh.vertices)
			{
				// Skips positions already seen, so shared vertices produce one marker.
				if(!verticesRef.Contains(vertexn_now))
				{
					GameObject vertexClass = new GameObject("vertex");
					vertexClass.transform.parent = plank;
					vertexClass.transform.localPosition = vertexn_now;
					verticesRef.Add(vertexn_now);
					currentVertices.Add(vertexClass.transform);
					vertexClass.AddComponent<CAD_Profile>().SetProfile(vertexn_now,CADVariables.lookingPoints.FrontCamera, false);
				}
			}
		}
		else
		{
			// FindLookingPoints indexes these four markers by position, so their order follows the
			// mesh's vertex order.
			for (int i = 0; i < 4; i++)
			{
				Vector3 vertexn_now = mesh.vertices[i];
				if(!verticesRef.Contains(vertexn_now))
				{
					GameObject vertexClass = new GameObject(i.ToString());
					vertexClass.transform.parent = plank;
					vertexClass.transform.localPosition = vertexn_now;
					verticesRef.Add(vertexn_now);
					currentVertices.Add(vertexClass.transform);
					vertexClass.AddComponent<CAD_Profile>().SetProfile(vertexn_now,CADVariables.lookingPoints.FrontCamera, false);
				}
			}
		}
		CADSeries series = new CADSeries();
		series.Series = currentVertices;
		CADVariables._3D_operations.series.Add(series);

		currentVertices.ForEach(p_now =>
		{
			CADVariables._3D_operations.Vertices.Add(p_now);
		});
		
		// Pairing, and through it the extra points, runs for this plank before the coroutine
		// yields.
		StartCoroutine(FindLookingPoints(currentVertices,child.partType));
		yield return null;
	}
	/// <summary>
	/// Records, on each vertex's profile, the vertices it is paired with and their position
	/// differences.
	/// </summary>
	IEnumerator FindLookingPoints(List<Transform> CurrentPoints,string partType)
	{
		
		// Curve planks test every ordered pair; IsLooking keeps only axis-aligned pairs not
		// already stored from the other side.
		if(partType == "CurvePlank")
		{
			for (int i = 0; i < CurrentPoints.Count; i++)
			{	
				Transform start = CurrentPoints[i];
				CAD_Profile startCastProfile = start.GetComponent<CAD_Profile>();
				for (int j = 0; j < CurrentPoints.Count; j++)
				{
					if(i != j)
					{
						Transform lookingPoint = CurrentPoints[j];
						Vector3 difference = getDifference(start,lookingPoint);

						if(IsLooking(start,lookingPoint,difference))
						{	
							MyPointsData data = new MyPointsData(lookingPoint,difference);
							startCastProfile.myPointsDatas.Add(data);
						}
						else
						{
							continue;
						}
					}
				}
			}
		}
		else{
			// Other planks pair vertex i with the vertex indices listed in lookingRules[i], with
			// no alignment check.
			List<LookingRules> rules = CADVariables.lookingPoints.lookingRules;
			for (int i = 0; i < 4; i++)
			{
				List<int> rule = rules[i].rule;
				
				Transform start = CurrentPoints[i];
				CAD_Profile startCastProfile = start.GetComponent<CAD_Profile>();
				for (int j = 0; j < rule.Count; j++)
				{
					int currentRule = rule[j];
					Transform lookingPoint = CurrentPoints[currentRule];
					Vector3 difference = getDifference(start,lookingPoint);
					MyPointsData data = new MyPointsData(lookingPoint,difference);
					startCastProfile.myPointsDatas.Add(data);
				}
			}
		}
		foreach (Transform transform in CurrentPoints)
		{
			StartCoroutine(DrawExtraPoints(transform));
		}
		yield return null;
	}
	public static Vector3 getDifference(Transform start, Transform end)
	{
		// Start minus end in local space; both transforms are expected to share a parent.
		Vector3 startRef = start.transform.localPosition,
		endRef = end.transform.localPosition;
		Vector3 difference = startRef-endRef;
		return difference;
	}
	//Only X,Y,Pr Z is Looking Axis
	public static bool IsLooking(Transform start, Transform end,Vector3 difference)
	{
		// A pair is looking when exactly one component of the difference is non-zero and the
		// reverse pair is not yet recorded. Example: (0, 0.5, 0) has two zeros and qualifies;
		// (0.5, 0.5, 0) does not.
		bool looking = false;
		if(!alreadyDrawn(start,end))
		{
			looking = (3-getZeros(difference)) == 1 ;;
		}
		return looking;
	}
	/// <summary>
	/// True when end already lists start as one of its looking points, so each axis-aligned pair is
	/// stored only once. Without a CAD_Profile on end it also returns true, which rules the pair
	/// out.
	/// </summary>
	static bool alreadyDrawn(Transform start, Transform end)
	{
		if(end.GetComponent<CAD_Profile>())
		{
			CAD_Profile profile = end.GetComponent<CAD_Profile>();
			bool status = false;
			foreach (MyPointsData data in profile.myPointsDatas)
			{
				if(data.LookingPoint == start)
				{
					status = true;
					break;
				}
			}
			return status;
		}
		return true;
	}
	/// <summary>
	/// Counts components exactly equal to zero; a zero vector gives 3.
	/// </summary>
	public static int getZeros(Vector3 point)
	{
		int count = 0;
		if(point.x == 0)
		{
			count++;
		}
		if(point.y == 0)
		{
			count++;
		}
		if(point.z == 0)
		{
			count++;
		}
		return count;
	}

	void ResetThis()
	{
		JsonData = new JsonData();
	}
}

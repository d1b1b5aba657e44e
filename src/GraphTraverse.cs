/*
 * Finds closed cycles of vertices (polygons) in a graph whose vertices and edges are matched by
 * their key string. AppendGraphData merges vertices and edges while dropping duplicates, and
 * DFSTraverse builds an adjacency matrix indexed by position in items. It then runs a depth-first
 * search from each vertex, keeping the current path on a shared stack, and records that stack as a
 * polygon whenever the search reaches its start vertex again. GetMinPolygon, GetExternalPolygon
 * and getPolygon read the stored result, so DFSTraverse must run first. Visited marks are stored
 * on the Vertex objects themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GraphTraverse<T>
{
	public class Vertex
	{
		public string name;
		public T data;
		public string key;
		public bool isVisited = false;

		public Vertex(T Vertexdata)
		{
			this.data = Vertexdata;
			// All lookups compare this key, so two data values with the same ToString text count
			// as one vertex.
			this.key = Vertexdata.ToString();
		}
	}

	public class Edge
	{
		public Vertex startVertex;
		public Vertex endVertex;
	}

	List<Vertex> items = new List<Vertex>();
	private int[,] AdjacentMatrix;
	List<Edge> edgeList = new List<Edge>();
	List<List<Vertex>> myPolygonSet = new List<List<Vertex>>();
	List<List<Vertex>> Holes = new List<List<Vertex>>();
	private int innerStep;
	/// <summary>
	/// Set to 1 when a DFS call ends or ShouldRecall stops it; the caller then pops that child off
	/// loop_stack, unmarks it and resets this to 0, so the vertex can appear again on other paths.
	/// </summary>
	private int isRecall = 0;
	private Stack<Vertex> loop_stack;
	/// <summary>
	/// Start vertex of the current search; a cycle is closed when the search meets it again.
	/// </summary>
	private Vertex heap;
	private bool bNewPolygonFound;
	/// <summary>
	/// Optional check on the current path; returning true abandons the current branch.
	/// </summary>
	public Func<Stack<Vertex>, bool> ShouldRecall;

	public void AddHole(List<Vertex> aHole)
	{
		// Holes with three or fewer vertices are silently ignored.
		if (aHole.Count > 3)
		{
			this.Holes.Add(aHole);
		}
	}

	public void AddHoles(List<List<Vertex>> Holes)
	{
		foreach (var hole in Holes)
		{
			this.AddHole(hole);
		}
	}

	public void RemoveAllHoles()
	{
		this.Holes.Clear();
	}

	/// <summary>
	/// 根据hole是否包含相同的顶点来判定同一个洞.
	/// </summary>
	public void RemoveHole(List<Vertex> aHole)
	{
		// Matches by equal count and shared keys, ignoring order; only the first match is removed,
		// and the method returns at once after Remove so the loop never continues over the changed
		// list.
		bool find = true;
		foreach (var hole in Holes)
		{
			if (hole.Count == aHole.Count)
			{
				find = true;
				foreach (var vertex in aHole)
				{
					if (hole.Find((Vertex) => Vertex.key == vertex.key) == null)
					{
						find = false;
						break;
					}
				}

				if (find)
				{
					Holes.Remove(hole);
					return;
				}
			}
		}
	}

	public List<List<Vertex>> GetHoles()
	{
		return Holes;
	}

	public List<Vertex> GetVertexes()
	{
		return items;
	}

	public bool hasVertex(Vertex v)
	{
		if (items.Find((Vertex) => Vertex.key == v.key) == null)
			return false;
		return true;
	}
	public void AppendGraphData(List<Vertex> theVertexList, List<Edge> theEdgeList)
	{
		foreach (var item in theVertexList)
		{
			if (items.Find((Vertex) => Vertex.key == item.key) == null)
				items.Add(item);
		}
		foreach (var item in theEdgeList)
		{
			// Duplicates are judged by direction, so edges (a,b) and (b,a) are both kept.
			if (edgeList.Find((Edge) => { if (Edge.startVertex.key == item.startVertex.key && Edge.endVertex.key == item.endVertex.key) return true; ; return false; }) == null)
				edgeList.Add(item);

		}
	}

	public void ClearGraphData()
	{
		items.Clear();
		edgeList.Clear();
	}

	private void createAdjacentMatrix(bool unDirected = true)
	{
		int len = items.Count;
		//初始化邻接矩阵
		AdjacentMatrix = new int[len, len];
		for (int i = 0; i < len; i++)
		{
			for (int j = 0; j < len; j++)
			{
				AdjacentMatrix[i, j] = 0;
			}
		}

		for (int i = 0; i < edgeList.Count; i++)
		{
			// Every edge endpoint key must exist in items, otherwise IndexOf gives -1 and the
			// matrix write throws.
			var start = items.Find((p) => p.key == edgeList[i].startVertex.key);
			var end = items.Find((p) => p.key == edgeList[i].endVertex.key);

			var startIndex = items.IndexOf(start);
			var endIndex = items.IndexOf(end);
			AdjacentMatrix[startIndex, endIndex] = 1;
			if (unDirected)
				AdjacentMatrix[endIndex, startIndex] = 1;
		}
	}

	public void DFSTraverse(bool unDirected = true)
	{

		// With fewer than three vertices, myPolygonSet is not cleared and keeps any earlier
		// result.
		if (items.Count < 3) return;

		createAdjacentMatrix(unDirected);
		if (myPolygonSet == null)
			myPolygonSet = new List<List<Vertex>>();
		myPolygonSet.Clear();
		loop_stack = new Stack<Vertex>();
		int len = items.Count;
		for (int i = 0; i < len; i++)
		{
			// Marks are reset before each start vertex, so every vertex starts its own search; the
			// same cycle found from several starts is filtered by containLoopPath.
			InitVisited();
			if (!isMarked(items[i]))
			{
				loop_stack = new Stack<Vertex>();
				innerStep = 0;
				isRecall = 0;
				heap = items[i];
				DFS(heap);
			}
		}
	}

	bool isMarked(Vertex v) { return v.isVisited; }
	void unMark(Vertex v) { v.isVisited = false; }
	void Mark(Vertex v) { v.isVisited = true; }
	void DFS(Vertex startVertex)
	{
		Mark(startVertex);
		loop_stack.Push(startVertex);
		Vertex Indvertex = firstAdjacentVertax(startVertex);//返回集合中与出发顶点相邻接的第一个顶点
		innerStep++;

		while (Indvertex != null)
		{
			if (ShouldRecall != null)
			{
				if (ShouldRecall(loop_stack))
				{
					isRecall = 1;
					return;
				}
			}
			///如果相等说明找到包含出发顶点的一个圈了
			if (isMarked(Indvertex) && Indvertex == heap && innerStep == 2)
			{
				Indvertex = nextAdjacentVertax(startVertex, Indvertex);
			}

			else if (isMarked(Indvertex) && Indvertex == heap && innerStep != 2)
			{
				// Example: path A→B→C with C adjacent to heap A at depth 3 gives the stack C,B,A,
				// which is stored in that top-first order as [C,B,A].
				if (loop_stack.Count >= 3)
				{
					List<Vertex> vertexloop = new List<Vertex>();
					foreach (var item in loop_stack)
					{
						vertexloop.Add(item);
					}
					if (!containLoopPath(vertexloop))
					{
						myPolygonSet.Add(vertexloop);
					}
				}
				Indvertex = nextAdjacentVertax(startVertex, Indvertex);

			}
			else
			{
				if (!isMarked(Indvertex))
				{
					DFS(Indvertex);
				}
				if (isRecall == 1)
				{
					innerStep--;
					Vertex Indvertex1 = Indvertex;
					Indvertex = nextAdjacentVertax(startVertex, Indvertex);
					if (loop_stack.Count > 0)
						loop_stack.Pop();
					unMark(Indvertex1);
					isRecall = 0;
				}
				else
				{
					Indvertex = nextAdjacentVertax(startVertex, Indvertex);
				}
			}
		}
		isRecall = 1;
	}

	/// <summary>
	/// Compares vertex sets only, so [A,B,C,D] and [A,C,B,D] count as the same loop.
	/// </summary>
	bool containLoopPath(List<Vertex> s)
	{

		bool containSamePath = false;
		foreach (var item in myPolygonSet)
		{
			if (item.Count == s.Count)
			{
				foreach (var m in s)
				{
					containSamePath = true;
					if (!item.Contains(m))
					{
						containSamePath = false;
						break;
					}
				}
				if (containSamePath)
					return true;
			}
		}


		return false;
	}

	//返回startvertex所邻接的第一个顶点
	Vertex firstAdjacentVertax(Vertex startVertex)
	{
		Vertex start = items.Find((p) => p.key == startVertex.key);
		int vertexIndex = items.IndexOf(start);
		for (int i = 0; i < items.Count; i++)
		{
			if (AdjacentMatrix[vertexIndex, i] == 1)
			{
				return items[i];
			}
		}
		return null;
	}

	Vertex nextAdjacentVertax(Vertex startVertex, Vertex nextVertax)
	{
		Vertex start = items.Find((p) => p.key == startVertex.key);
		Vertex next = items.Find((p) => p.key == nextVertax.key);
		int vertexIndex = items.IndexOf(start);
		int nextIndex = items.IndexOf(next);
		// Scanning resumes after nextVertax, so neighbours come in ascending items order and null
		// ends the walk.
		for (int i = nextIndex + 1; i < items.Count; i++)
		{
			if (AdjacentMatrix[vertexIndex, i] == 1)
				return items[i];
		}
		return null;
	}

	void InitVisited()
	{
		foreach (Vertex item in items)
		{
			item.isVisited = false;
		}
	}

	public List<List<Vertex>> getPolygon()
	{
		return myPolygonSet;
	}

	/// <summary>
	/// Keeps each polygon that holds no other polygon's full vertex set; [A,B,C,D,E] is dropped if
	/// [A,B,C] was also found.
	/// </summary>
	public List<List<Vertex>> GetMinPolygon()
	{
		List<List<Vertex>> aMinPolygon = new List<List<Vertex>>();
		for (int i = 0; i < myPolygonSet.Count; i++)
		{
			var temp = myPolygonSet[i];
			if (IsMinPolygon(temp, i))
			{
				aMinPolygon.Add(temp);
			}
		}
		return aMinPolygon;
	}

	/// <summary>
	/// Returns the polygon with the most vertices, the first one on ties, or null if none were
	/// found.
	/// </summary>
	public List<Vertex> GetExternalPolygon()
	{
		int maxCount = int.MinValue;
		List<Vertex> theExternalPolygon = null;
		for (int i = 0; i < myPolygonSet.Count; i++)
		{
			var temp = myPolygonSet[i];
			if (temp.Count > maxCount)
			{
				theExternalPolygon = temp;
				maxCount = temp.Count;

			}
		}

		return theExternalPolygon;
	}

	bool IsMinPolygon(List<Vertex> list, int index)
	{
		for (int i = 0; i < myPolygonSet.Count; i++)
		{
			if (!(i == index))
				if (IsContainOtherPlygon(list, myPolygonSet[i]))
				return false;
		}
		return true;
	}

	bool IsContainOtherPlygon(List<Vertex> pa, List<Vertex> pb)
	{
		foreach(Vertex v in pb){
			if(!pa.Contains(v))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Needs at least one vertex; the result is only the isVisited marks of the vertices reachable
	/// from items[0].
	/// </summary>
	public void BFSTraverse()
	{
		InitVisited();
		BFS(items[0]);
	}
	void BFS(Vertex v)
	{
		// Always rebuilds the matrix as undirected.
		createAdjacentMatrix();
		Queue<Vertex> queue = new Queue<Vertex>();
		Mark(v);
		queue.Enqueue(v);
		while (queue.Count > 0)
		{
			Vertex current = queue.Dequeue();
			for (Vertex next = firstAdjacentVertax(current); next != null; next = nextAdjacentVertax(current, next))
			{
				if (!isMarked(next))
				{
					Mark(next);
					queue.Enqueue(next);
				}
			}
		}
	}

	public class Triangle
	{
		public Vertex Q0, Q1, Q2;
		public Triangle() { }
	}
}

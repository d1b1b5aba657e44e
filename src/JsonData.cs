/*
 * Plain serializable classes model a paged drawing, with the small MonoBehaviours that store scene
 * links for drawn lines and sample points. JsonData holds Pages; each page has bounds, a list of
 * Dimensions with text and line ends, and a Data block of start/end float arrays. The profile
 * components find their target through a camera's first child, test line of sight with
 * CADOperations.See, and destroy their GameObject when the first collider hit is not the one with
 * the expected name.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
[System.Serializable]
public class JsonData
{
    public List<Pages> Pages;

    /// <summary>
    /// Starts with an empty page list, so callers can add pages without a null check.
    /// </summary>
    public JsonData()
    {
        Pages = new List<Pages>();
    }
}
[System.Serializable]
public class Dimensions
{
    public List<DimenstionLines> DimenstionLines;

    public Dimensions()
    {
        DimenstionLines = new List<DimenstionLines>();
    }
}
[System.Serializable]
public class DimenstionLines
{
    public string text;
    public float[] textPos;
    public float[] start;
    public float[] end;
}
[System.Serializable]
public class Pages
{
    public int page;
    public float width;
    public float height;
    public float depth;
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;
    public string name;
    public string anchor;
    public List<Dimensions> Dimensions;
    public Data Data;

    /// <summary>
    /// Sets only the page number, zero bounds and empty Data and Dimensions; width, height, depth,
    /// name and anchor keep their defaults of 0 or null.
    /// </summary>
    public Pages(int page)
    {
        this.page = page;
        minX = 0;
        maxX = 0;
        minY = 0;
        maxY = 0;
        Data = new Data();
        Dimensions = new List<Dimensions>();
    }
}
[System.Serializable]
public class Data
{
    public int TotalPoints;
    public float TimeElapsed;
    public float Cabinet_Time;
    public List<Points> Points = new List<Points>();
}
[System.Serializable]
public class Points
{
    public float[] start;
    public float[] end;
}
[System.Serializable]
public class Lines2D
{
    public Vector2 start;
    public Vector2 end;
}
[System.Serializable]
public class Lines2DData : MonoBehaviour
{
    public Transform joint;
    public Transform hittedAt;
    public Vector3 _3D_Position;
    /// <summary>
    /// Stores the given links as-is; nothing here checks them for null.
    /// </summary>
    public void SetData(Transform joint,Transform hittedAt,Vector3 _3D_Position)
    {
        this.joint = joint;
        this.hittedAt = hittedAt;
        this._3D_Position = _3D_Position;
    }
}
[System.Serializable]
public class Lines3D
{
    public Transform start;
    public Transform end;
}

[System.Serializable]
public class Lines3DData : MonoBehaviour
{
    public Transform joint;
    public Transform _2D_Start;
    public Transform _2D_End;

    public bool test = false;
    public void SetData(Transform joint)
    {
        this.joint = joint;
    }

    /// <summary>
    /// Runs only while test is set. Each frame it draws the segment to joint, red and logging the
    /// hit object's name when a collider is in the way, white when the line is clear. joint must be
    /// assigned, or reading its position throws.
    /// </summary>
    private void Update()
    {
        if (test)
        {
            Vector3 p1 = this.transform.position;
            Vector3 p2 = joint.position;
            RaycastHit hit;
            if (Physics.Linecast(p1, p2, out hit))
            {
                print(hit.transform.name);
                Debug.DrawLine(p1, p2, Color.red);
            }
            else
            {
                Debug.DrawLine(p1, p2, Color.white);
            }
        }
    }
}
[System.Serializable]
public class Series
{
    public List<GameObject> Data = new List<GameObject>();
}
[System.Serializable]
public class CADSeries
{
    public List<Transform> Series = new List<Transform>();
}


[System.Serializable]
public class MyPointsData
{
    public Vector3 difference;
    public Transform LookingPoint;
    public List<Series> Series;

    public MyPointsData(Transform LookingPoint, Vector3 difference)
    {
        this.LookingPoint = LookingPoint;
        this.difference = difference;
        Series = new List<Series>();
    }
}
[System.Serializable]
public class CAD_2D_Profile : MonoBehaviour
{
    /// <summary>
    /// Each entry pairs a looking point and offset with its Series; AddSeries appends to whichever
    /// entry it is given, whether or not that entry is in this list.
    /// </summary>
    public List<MyPointsData> myPointsDatas = new List<MyPointsData>();
    public Vector3 position;
    [HideInInspector]
    public Transform target;
    public Transform lookingAt;
    public bool isExtra;
    /// <summary>
    /// Target is the first child of the front camera held in CADVariables.lookingPoints, so that
    /// camera needs at least one child, or GetChild throws.
    /// </summary>
    public void SetProfile(Vector3 position,  bool isExtra)
    {
        this.position = position;
        this.isExtra = isExtra;
        this.target = CADVariables.lookingPoints.FrontCamera.transform.GetChild(0);
    }
    public void AddSeries(Series series, MyPointsData pointsData)
    {
        pointsData.Series.Add(series);
    }

    /// <summary>
    /// Keeps this object only when the first collider on the line to target is named GARVEDEX; a
    /// miss or any other hit destroys the GameObject at the end of the frame. SetProfile must run
    /// first so that target is set.
    /// </summary>
    public void CheckPoint()
    {
        lookingAt = new CADOperations().See(this.transform, target);

        // The ternary checks for a null result before reading its name; Unity's bool conversion
        // also treats destroyed objects as false.
        if (!(lookingAt ? lookingAt.name == "GARVEDEX" : false))
        {
            Destroy(this.gameObject);
        }
    }
}
[System.Serializable]
public class CAD_Profile : MonoBehaviour
{
    public List<MyPointsData> myPointsDatas = new List<MyPointsData>();
    public Vector3 position;
    public Camera MyCamera;
    [HideInInspector]
    public Transform target;
    public Transform lookingAt;
    public bool isExtra;
    /// <summary>
    /// Same as CAD_2D_Profile.SetProfile, except the target is the first child of the camera passed
    /// in, which must not be null and needs a child.
    /// </summary>
    public void SetProfile(Vector3 position,Camera MyCamera, bool isExtra)
    {
        this.position = position;
        this.isExtra = isExtra;
        this.MyCamera = MyCamera;
        this.target = MyCamera.transform.GetChild(0);
    }
    public void AddSeries(Series series, MyPointsData pointsData)
    {
        pointsData.Series.Add(series);
    }

    /// <summary>
    /// Same keep-or-destroy rule as CAD_2D_Profile.CheckPoint, tested against this profile's own
    /// camera target.
    /// </summary>
    public void CheckPoint()
    {
        lookingAt = new CADOperations().See(this.transform, target);

        if (!(lookingAt ? lookingAt.name == "GARVEDEX" : false))
        {
            Destroy(this.gameObject);
        }
    }
}

/*
 * Turns the design JSON into a Unity object tree. LoadJSON removes the quoted token "none" from
 * the raw text and deserializes the rest with Newtonsoft. Load or LoadCADCabinet then makes a root
 * object and calls Wardrobe once per model. Wardrobe places the model at its parsed anchor and
 * calls Plank recursively on every child record. Plank asks GetPartType to classify each record,
 * builds an empty node, a box or a curved panel through RalmeRel, and applies PartAdjustment where
 * needed. It tags the part with its type and repeats for the record's own children, using the new
 * part as their parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

/// ObjectData
namespace RALMEREL
{
  public class RalmeRelModel{
    // Json Data
    public GG_JSON LoadJSON(string json_data){
      // The string is treated as JSON text, not fetched; a malformed document makes JsonConvert
      // throw here.
      return JsonConvert.DeserializeObject<GG_JSON>(ProcessJSON(json_data));
    }
    // GameObject
    public GameObject Load(GG_JSON _JSON){
      // Models keep the raw anchor position that Wardrobe gives them; unlike LoadCADCabinet,
      // nothing here rescales or mirrors them.
      GameObject _Model = new GameObject();
      
      foreach(GG_Model _Wardrobe in _JSON.models){
        Wardrobe(_Wardrobe).transform.parent = _Model.transform;
      }
      
      return _Model;
    }
    // Transform
    public Transform LoadCADCabinet(string url){
      // The string argument goes straight to LoadJSON as JSON text.
      GG_JSON G = LoadJSON(url);
      // Stores the parsed design on the main camera's RalmeRelClass; this needs a main camera
      // carrying that component, or the call throws.
      Camera.main.GetComponent<RalmeRelClass>().Json_Data = G;
      GameObject _Cabinet = new GameObject("柜柜");
      foreach(GG_Model _Wardrobe in G.models){
        GameObject Ward = Wardrobe(_Wardrobe);
        var point = new RalmeRel().LocalPostion(_Wardrobe.anchor);
        // Replaces the raw anchor that Wardrobe set with a doubled point mirrored in x and z: if
        // LocalPostion gives (1,2,3), the model is placed at (-2,4,-6).
        point.x = -point.x * 2;
        point.y = point.y * 2;
        point.z = -point.z * 2;
        
        Ward.transform.position = point;
        Ward.transform.parent = _Cabinet.transform;
      }
      
      return _Cabinet.transform;
    }

    /// <summary>
    /// Moves the children of a "Drawer" or "WLineBottom" node up to that node's own parent.
    /// </summary>
    private void AddExtra(Transform parent){
      // Drawer are mount on Parent, Grandpa.
      if(parent.name == "Drawer" || parent.name == "WLineBottom"){
        foreach(Transform child in parent.transform){
          child.parent = parent.parent;
        }
      }
    }
    
    /// <summary>
    /// A classification result. It defaults to a plain panel with no door type, so GetPartType only
    /// overrides the fields that differ.
    /// </summary>
    public class DefineType{
      public PartType partType;
      public DoorType doorType;
      public GameObject dependPart;
      public DefineType(){
        partType = PartType.Plank;
        doorType = DoorType.None;
      }
    }

    public Quaternion CameraAngle(){
      // A half turn about Y, so the view faces back along -Z.
      return Quaternion.Euler(0,180,0);
    }
    
    public Vector3 Centroid(Transform root,float camera_distance = 10){
      Vector3 centroid = AbsoluteCentroid(root);
      // Moves the centroid forward by camera_distance along +Z, to give a camera position in front
      // of the model.
      centroid = new Vector3(centroid.x,centroid.y,centroid.z + camera_distance);
      return centroid;
    }
    
    /// <summary>
    /// The mean of the world positions of all the descendants: each child's position, plus each
    /// child's own recursive result weighted by the number of its descendants. So two leaf
    /// children at x=0 and x=3 give x=1.5. A node with no children returns the zero vector.
    /// </summary>
    public Vector3 AbsoluteCentroid(Transform root){
        Vector3 centroid = Vector3.zero;
        if(root.childCount > 0){
          int count = root.childCount;
          foreach(Transform child in root){
            centroid +=  child.transform.position;
            if(child.childCount > 0){
              int below = child.GetComponentsInChildren<Transform>(true).Length - 1;
              centroid += AbsoluteCentroid(child) * below;
              count += below;
            }
          }
          centroid = centroid/count;
        }
        return centroid;
    }
    
    // Return MeshRenderers
    private List<MeshRenderer> GetMeshes(Transform root){
        List<MeshRenderer> meshes = new List<MeshRenderer>();

        // Starts one level down: setMeshes looks at the children of each child, so the root's
        // direct children are never added themselves.
        foreach(Transform child in root.transform){
            setMeshes(child,meshes);
        }

        return meshes;
    }
    
    private void setMeshes(Transform node,List<MeshRenderer> meshes){
      foreach(Transform child in node.transform){
        // Whole "Front Face" and "Side Face" branches are skipped, including everything beneath
        // them.
        if(child.name != "Front Face" && child.name != "Side Face"){
          if(haveMeshRenderer(child)){
            meshes.Add(child.GetComponent<MeshRenderer>());
          }
          setMeshes(child.transform,meshes);
        }
      }
    }
    
    private bool haveMeshRenderer(Transform node){
      // Hole markers are never collected, but setMeshes still walks down into their children.
      if(node.name == "Part Hole")
          return false;
      if(node.GetComponent<MeshRenderer>())
      {
          return true;
      }
      return false;
    }

    //  JSON from WEB.
    private string ProcessJSON(string jsonData){
      // A null replacement makes string.Replace delete every "none" token, quotes included.
      return jsonData.Replace("\"none\"", null);
    }
    
    /*  POSITION
    **-------------------------------- */
    // Create
    private GameObject Wardrobe(GG_Model model){
      // The anchor must have at least three comma-separated numbers, or indexing or float.Parse
      // throws.
      string[] _array = model.anchor.Split(',');
      string _name    = "Wardrobe";
      string x     = _array[0];
      string y     = _array[1];
      string z     = _array[2];
      float _x     = float.Parse(x, CultureInfo.InvariantCulture);
      float _y     = float.Parse(y, CultureInfo.InvariantCulture);
      float _z     = float.Parse(z, CultureInfo.InvariantCulture);
      Vector3 _anchor = new Vector3(_x,_y,_z);
      
      GameObject wardrobe = new GameObject(_name);
      wardrobe.AddComponent<GG_Model_Data>().setData(model);
      // Each record is built under this object, so every child's placement is local to the model's
      // anchor.
      wardrobe.transform.localPosition = _anchor;
      foreach(Children child in model.children){
        Plank(child,wardrobe);
      };
      return wardrobe;
    }
    
    private void Plank(Children Child,GameObject Parent){
      GameObject Part =null;
      RalmeRel gg = new RalmeRel();
      PartAdjustment adjustment = new PartAdjustment();
      var type = GetPartType(Child,Parent);
      PartType partType = type.partType;
      // Flume and Ignore match no case, so Part stays null and the whole subtree under that record
      // is never built.
      switch(partType){
        case PartType.Parent:
          Part = gg.AddEmptyGameObject(Child.partName);
          gg.SetParent(Child,Part,Parent);
          break;
        case PartType.Plank:
          Part = gg.BoxGeometry(Child,Parent);
          if(Child.rotateEdge != null){
            // Called after BoxGeometry because SetEdgeAngle starts from the position the box
            // already has.
            adjustment.SetEdgeAngle(Part,Parent,Child);
          }
          break;
        case PartType.CurvePlank:
          Part = gg.CurveGeometry(Child,Parent);
          // Sets the curved panel's rotation and position from scratch, overwriting whatever
          // CurveGeometry set.
          adjustment.LastCurve(Part,Parent,Child);
          break;
        case PartType.Door:
          Part = gg.BoxGeometry(Child,Parent);
          break;
      }
      if(Part != null){
        // 把零件类型分配InJSON
        if(Part.GetComponent<Children_Data>()){
          Part.GetComponent<Children_Data>().partType = partType.ToString();
        }
        
        if(Child.children != null)
        {
          foreach(Children child in Child.children)
          {
            // The new part becomes the parent, so the children's mount axes are read against it.
            Plank(child,Part);
          }
        }
      }
    }
    
    /// <summary>
    /// The checks run in a set order, and the first match wins. The order is: a missing mount, then
    /// a sink or cooker material, then a handle, then a curve, then having children, and otherwise
    /// a plain panel. A SingleDoor is marked Door but still runs the curve and children checks, so
    /// it stays a Door only when it is not curved and its children were cleared.
    /// </summary>
    private DefineType GetPartType(Children Child,GameObject parent){
      // Changes the record itself, so later reads and the built part's name see "NoName".
      if(Child.partName == null) Child.partName = "NoName";

      // Don't have Mount Paramter, Don't have size.
      if(Child.anchor != null && Child.axis != null){
        float width  = Child.width;
        float height = Child.height;
        float depth  = Child.depth;
      }else{
        // A record without both anchor and axis cannot be placed, so it and all its descendants
        // are skipped.
        return new DefineType(){ partType = PartType.Ignore };
      }
      
      // Part Parameter.
      string partName       = Child.partName;
      string parentName     = parent.name;
      string partMatCode    = Child.matCode == null ? "none" : Child.matCode.ToLower();
      DefineType partType   = new DefineType();

      // True only when lastCurve and its vertex list exist and hold points, and the part is not
      // named "Door".
      bool isCurve = Child.lastCurve == null ? false : Child.lastCurve.vertex == null ? false : Child.lastCurve.vertex.Count > 0 && partName != "Door";

      // The material code is lowercased first, so the match ignores case; any of these codes turns
      // the part into a Flume, which Plank does not build.
      if(partMatCode.Contains("singleflume") || partMatCode.Contains("doubleleflume") || partMatCode.Contains("cooker")){
        partType.partType = PartType.Flume;
        return partType;
      }
      
      // Door的临时处理方案 -2020-0623
      if(partName == "SingleDoor")
      {
        bool have_fm_str = false;
        var door_hand_type = Child.handleType;
        var door_style = Child.style;
        // A SingleDoor record must have a non-null children array, or this loop throws.
        foreach(var sub in Child.children){
          var name = sub.partName;
          if(name == null) name = "NoName";
          // Reassigned on each pass and ended at the first match, so it ends up true only if some
          // sub-part name holds 平 or 门.
          have_fm_str   = name.Contains("平") || name.Contains("门");
          //... 没有前门板，转一个板式的模型赋值给门板
          if(have_fm_str) break;
        }
        if(!have_fm_str){
          // If no sub-part matched, the door's children are dropped. It then falls to the box
          // case, with no sub-parts built.
          Child.children = new Children[0];
        }
        partType.partType = PartType.Door;

      }else if (partName == "Handle"){
          // Handles are never built as parts here; SetHandle places them separately.
          partType.partType = PartType.Ignore;
          return partType;
      }
      
      // 曲面背板的特殊处理
      if(isCurve)
      {
        if(parentName == "WineRack")
        {
          // Inside a WineRack, a curved record is still built as a flat box.
          partType.partType = PartType.Plank;
        }else{
          partType.partType = PartType.CurvePlank;
        }
        return partType;
      }
      
      // 有子件 -> 柜体Part，即容器的概念。
      if(Child.children != null && Child.children.Length > 0)
      {
        // Any record with children becomes an empty container node, even one that has its own
        // size.
        partType.partType = PartType.Parent;
        return partType;
      }
      
      // 默认情况 - PLANK
      return partType;
    }
    
    // Part Type
    public enum PartType{
        // Create Empty Node
        Parent,
        // Flat plank
        Plank,
        // Plank with curve
        CurvePlank,
        // Door
        Door,
        // Flume for machine
        Flume,
        // That part is skipped.
        Ignore
    }
    
    
    public enum DoorType{
      板式门,
      玻璃门,
      吸塑门,
      None
    }
  }
}

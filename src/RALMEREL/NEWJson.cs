/*
 * Holds the data types that the design JSON is read into. A root record holds a room string and a
 * list of models, and each model holds a mount anchor, an axis, a size and a tree of Children
 * records with holes and curve points. The MonoBehaviour twins copy one parsed record onto a scene
 * object through setData, so each built part carries its source values at runtime. A small static
 * logger wraps Unity console output in color tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RALMEREL
{

  public static class 柜柜{
    /// <summary>
    /// Wraps the message in a Unity rich-text color tag so it shows colored in the console; the
    /// color defaults to blue.
    /// </summary>
    public static void Log(string log,  string color = "blue"){
    Debug.Log("<color="+color+">"+log+"</color>");
    }
    public static void Error(string log){
    // Goes through Debug.Log, not Debug.LogError, so the entry is only colored red and is still
    // logged at the normal level.
    Debug.Log("<color=red>"+log+"</color>");
    }
  }

  /*-------------------------------------*/
  /*   Wardrobe
     
   -------------------------------------*/
  [System.Serializable]
  public class GG_Model{
    public string partName;
    /// <summary>
    /// Held as one comma-separated "x,y,z" string, which Wardrobe splits and parses into the
    /// model's position.
    /// </summary>
    public string anchor;
    public string axis;
    public float  width;
    public float  height;
    public float  depth;
    
    /// <summary>
    /// Each entry becomes a part under the model; Wardrobe walks this array without a null check,
    /// so it must be present.
    /// </summary>
    public Children[] children;
  }
  
  /*-------------------------------------*/
  /*   插件的数据结构
   
   -------------------------------------*/
  [System.Serializable]
  public class GG_Model_Data : MonoBehaviour{
    public string partName;
    public string anchor;
    public string axis;
    public float  width;
    public float  height;
    public float  depth;
    
    /// <summary>
    /// Copies field by field; children is an array reference, so the component and the parsed model
    /// share the same array.
    /// </summary>
    public void setData(GG_Model _Model){
      partName = _Model.partName;
		  anchor   = _Model.anchor;
		  axis     = _Model.axis;
		  width    = _Model.width;
		  height   = _Model.height;
		  depth    = _Model.depth;
		  children = _Model.children;
    }

    public Children[] children;
  }

  /*-------------------------------------*/
  /*   Json接口 -  New JSON
   
   -------------------------------------*/
  [System.Serializable]
  public class GG_JSON{
    public string room;
    public GG_Model[] models;
  }

  /*-------------------------------------*/
  /*  Part Children
   
   -------------------------------------*/
  [System.Serializable]
  public class Children{
    public string partName;
		public string anchor;
		public string axis;
		/// <summary>
		/// SetHandle lowercases this and acts only on "right" or "left"; any other value leaves the
		/// handle at its default place.
		/// </summary>
		public string openway;
		public string texDir;
		public string texImg;
		public string textureId;
		public string colorId;
		public string plankThick;
		public string matCode;
		/// <summary>
		/// When null, Plank skips the edge rotation entirely; SetEdgeAngle looks for "right",
		/// "left" and "auto" and treats anything else as a plain Z rotation.
		/// </summary>
		public string rotateEdge;
		/// <summary>
		/// Starts as an empty string rather than null when the JSON leaves the field out.
		/// </summary>
		public string curveString = "";
		public float  width;
		public float  height;
		public float  depth;
		public float  wrackRotate;
		/// <summary>
		/// Zero makes SetEdgeAngle return without touching the part.
		/// </summary>
		public float  rotateAngle;
		public Children[] children;
		public Holes[] holes;
		public Holes[] sholes;
		/// <summary>
		/// A non-empty vertex list makes GetPartType treat the part as curved, except when the part
		/// is named "Door".
		/// </summary>
		public LastCurve lastCurve;
		public string handleType;
		public string style;
  }
  
  /*-------------------------------------*/
  /*  Holes
   
   -------------------------------------*/
  [System.Serializable]
  public class Holes{
      public string type;
      public string holeType;
      public float  deep;
      public float  diameter;
      public int    side;
      public Center center;
      public Center ocenter;
      /// <summary>
      /// Nests a second hole record inside this one.
      /// </summary>
      public Holes  sideData;
  }
  
  [System.Serializable]
  // Plugin
  public class Holes_Data : MonoBehaviour{
      public string type;
      public string holeType;
      public float  deep;
      public float  diameter;
      public int    side;
      public Center center;
      public Center ocenter;
      public Holes  sideData;
      public void setData(Holes holes){
      type    = holes.type;
      holeType= holes.holeType;
      deep    = holes.deep;
      diameter= holes.diameter;
      center  = holes.center;
      ocenter = holes.ocenter;
      sideData= holes.sideData;
      side    = holes.side;
    }
  }

  /*-------------------------------------*/
  /*  Hole center
   
   -------------------------------------*/
  [System.Serializable]
  public class Center{
      public float x;
      public float y;
  }
  
  /*-------------------------------------*/
  /*  TextureStyle 
   
   -------------------------------------*/
  [System.Serializable]
  public class TextureStyle{
    public enum TextureMethod{
      None,
      ID,
      Public,
      Door,
      Image,
    }
    
    public TextureMethod textureMethod;
    /// <summary>
    /// New styles start at None until the plugin sets a method.
    /// </summary>
    public TextureStyle(){
        textureMethod = TextureMethod.None;
    }
  }
  
  /*-------------------------------------*/
  /*   Part Plank JSON Data 
   
   -------------------------------------*/
  [System.Serializable]
  public class Children_Data : MonoBehaviour{
    public string partName;
		public string anchor;
		public string axis;
		public string openway;
		public string texDir;
		public string texImg;
		public string textureId;
		public string colorId;
		public string plankThick;
		public string matCode;
		public string rotateEdge;
		public string curveString = "";
		public float  width;
		public float  height;
		public float  depth;
		public float  wrackRotate;
		public float  rotateAngle;
		public Children[] children;
		public LastCurve lastCurve;
		public string handleType;
		public string style;
		
    // For plugin usages
		public TextureStyle TextureStyle = new TextureStyle();
		/// <summary>
		/// Filled by Plank with the name of the PartType chosen for this part, once the part
		/// exists.
		/// </summary>
		public string partType ;

    /// <summary>
    /// Copies the parsed record's values by reference; array and curve fields stay shared with the
    /// Children object.
    /// </summary>
    public void setData(Children Child){
      partName     = Child.partName;
		  anchor       = Child.anchor;
		  axis         = Child.axis;
		  width        = Child.width;
		  height       = Child.height;
		  depth        = Child.depth;
		  openway      = Child.openway;
		  texDir       = Child.texDir;
		  texImg       = Child.texImg;
		  textureId    = Child.textureId;
		  colorId      = Child.colorId;
		  plankThick   = Child.plankThick ;
		  matCode      = Child.matCode;
		  rotateAngle  = Child.rotateAngle;
		  rotateEdge   = Child.rotateEdge;
		  wrackRotate  = Child.wrackRotate;
		  lastCurve    = Child.lastCurve;
		  curveString  = Child.curveString;
		  handleType   = Child.handleType;
		  style        = Child.style;
		  children     = Child.children;
    }
  }


  [System.Serializable]
  public class LastCurve{
    /// <summary>
    /// Starts as an empty list, so a curve with no points has Count 0 and GetPartType does not
    /// treat it as curved.
    /// </summary>
    public List<CurveData> vertex  =  new List<CurveData>();
    /// <summary>
    /// Extra point lists, kept apart from the main outline in vertex.
    /// </summary>
    public List <List<CurveData>> extras = new List<List<CurveData>>();
  }

  [System.Serializable]
  public class CurveData{
    public float x;
    public float y;
    public float b;
  }
}

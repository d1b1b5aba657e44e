/*
 * Places parts relative to their parent after their geometry is built. Each method builds a
 * lowercase mount key from the parent's axis (through RalmeRel.ParentAxis) and the part's own axis,
 * such as "x.-y". A switch on that key or on the opening side then picks Euler angles and offsets.
 * LastCurve places a curved panel from its anchor, SetHandle sets a handle's scale, turn and
 * place, and SetEdgeAngle tilts a flat panel from where it already sits. Sizes are doubled from
 * the JSON values, matching the doubled anchors used in loading.
 */
using UnityEngine;
using System;

namespace RALMEREL
{
  public class PartAdjustment
  {
    /// <summary>
    /// Builds the place from the record, not from the part's current pose. The anchor point is
    /// doubled and mirrored in x and z, then shifted per mount key. For example, if LocalPostion
    /// gives (5,0,2) and the thickness is 1, key "x.-y" gives point (10,0,4), a 90° X turn and
    /// position (-10,1,-4). Keys not listed keep a zero rotation and the bare mirrored anchor.
    /// </summary>
    public void LastCurve(GameObject part,GameObject parent,Children json_data){
      RalmeRel gg = new RalmeRel();
      string axis        = json_data.axis;
      string parentAxis  = gg.ParentAxis(parent).ToLower();
      string mountWay    = parentAxis + "." + axis.ToLower();
      string anchor      = json_data.anchor;
      float width        = json_data.width * 2;
      float height       = json_data.height * 2;
      float depth        = json_data.depth * 2;
      
      float rotateX      = 0;
      float rotateY      = 0;
      float rotateZ      = 0;
      
      float curveThick   = gg.GetMin(json_data,2);
      
      Vector3 point      = ( gg.LocalPostion(anchor) * 2 );
      float anchorX      = - point.x;
      float anchorY      = point.y;
      float anchorZ      = - point.z;
      
      Vector3 local      = new Vector3(part.transform.localPosition.x,part.transform.localPosition.y,part.transform.localPosition.z);
      
      // 和方向无关
      part.transform.localScale = new Vector3(1,1,1);
      switch (mountWay)
      {
        case "x.-x":
          rotateY = 90;
          anchorX = anchorX - curveThick;
          break;
        case "x.-y":
          rotateX = 90;
          anchorY = anchorY + curveThick;
          break;
        case "x.-z":
          rotateX = 180;
          anchorY = anchorY + height;
          anchorZ = anchorZ + (3 * curveThick)/2;
          break;
        case "-x.-x":
          rotateY = 90;
          rotateZ = 180;
          anchorX = anchorX - width;
          anchorY = anchorY + height;
          anchorZ = anchorZ + depth;
          break;
        case "-x.-y":
          rotateX = -90;
          rotateY = 180;
          anchorX = anchorX - width;
          anchorY = anchorY - curveThick/2;
          break;
        case "-x.-z":
          rotateZ = 180;
          anchorX = anchorX - width;
          anchorY = anchorY + height;
          anchorZ = anchorZ - curveThick/2;
          break;
        case "y.-x":
          rotateY = 90;
          rotateZ = 90;
          anchorY = anchorY + height;
          anchorX = anchorX - curveThick;
          break;
        case "y.y":
          rotateX = 90;
          break;
        case "y.-y":
          rotateX = 90;
          rotateY = 90;
          anchorX = anchorX - width;
          break;
        case "y.z":
          rotateZ = 90;
          anchorY = anchorY + height;
          break;
        case "y.-z":
          rotateZ = 90;
          anchorY = anchorY + height;
          break;
        case "z.-x":
          rotateY = -90;
          rotateZ = 180;
          anchorY = anchorY + height;
          anchorZ = anchorZ + curveThick;
          break;
        case "z.y":
          rotateX = 90;
          rotateZ = -90;
          anchorX = anchorX - width;
          break;
        
        case "z.-y":
          rotateX = 90;
          rotateZ = -90;
          anchorY = anchorY + curveThick * 2;
          anchorX = anchorX - width;
          break;
        
        case "z.z":
          rotateX = 180;
          rotateY = 180;
          anchorY = anchorY + height;
          anchorX = anchorX - width;
          break;
        
        case "-z.-y":
          rotateX = 90;
          rotateZ = 90;
          anchorY = anchorY + curveThick;
          // This case alone takes z from the part's current local z plus depth, rather than from
          // the anchor.
          anchorZ = local.z + depth;
          break;
      }
      part.transform.localRotation = Quaternion.Euler(new Vector3(rotateX,rotateY,rotateZ));
      part.transform.localPosition = new Vector3(anchorX,anchorY,anchorZ);
    }
    
    /// <summary>
    /// Puts the handle under the parent first, so all the values below are local to it. Sizes are
    /// doubled and offsets come from iLength as percentages: by default x = -width + 15% of width,
    /// y = half the height and z = depth + 100% of depth. For JSON width 10 and depth 1, that gives
    /// x = -17 and z = 4. The record's openway must not be null, or ToLower throws.
    /// </summary>
    public void SetHandle(Transform handle,Transform parent,Children Child){
      handle.parent   = parent;
      RalmeRel gg          = new RalmeRel();
      string axis        = Child.axis;
      string parentAxis  = gg.ParentAxis(parent.gameObject).ToLower();
      string mountWay    = parentAxis + "." + Child.axis.ToLower();
      string openWay     = Child.openway.ToLower();
      float width  = Child.width * 2;
      float height = Child.height * 2;
      float depth  = Child.depth * 2;
      
      float handleLength = 15f; // 长度
      float handleX      = 100; // 离边宽度;
      float handleScale  = 0.25f;
      
      float angleX = 0;
      float angleY = 0;
      float angleZ = 0;
      
      float PositionX = - width + iLength(handleLength,width);
      float PositionY = height / 2;
      float PositionZ = depth + iLength(handleX,depth);

      if(mountWay == "x.x"){
        // For an "x.x" mount the handle is turned -90° about Y, and the right and left cases then
        // move it along z instead of x.
        angleY = -90;
      }
      
      switch (openWay)
      {
        case "right":
          if(mountWay == "x.x")
          {
            PositionX = - width - iLength(handleX,width);
            PositionZ = depth - iLength(handleLength,depth);
          }
          else
          {
            // On other mounts a right-opening handle sits 15% of the width in from the origin, for
            // example x = -3 for width 20.
            PositionX = - iLength(handleLength,width);
          }
          break;
        case "left":
          if(mountWay == "x.x")
          {
            PositionX = - width - iLength(handleX,width);
            PositionZ = iLength(handleLength,depth);
          }
          break;
      }
      // The handle is always shown at a quarter of its own size.
      handle.localScale = new Vector3(handleScale,handleScale,handleScale);
      handle.transform.localRotation  = Quaternion.Euler(new Vector3(angleX,angleY,angleZ));
      handle.localPosition = new Vector3(PositionX, PositionY ,PositionZ);
    }

    /// <summary>
    /// 设置平板的旋转信息
    /// </summary>
    /// <param name="part">零件</param>
    /// <param name="parent">父件对象</param>
    /// <param name="jsonData">零件Json数据</param>
    public void SetEdgeAngle(GameObject part, GameObject parent, Children jsonData)
    {
        RalmeRel gg = new RalmeRel();
        string parentAxis = (gg.ParentAxis(parent)).ToLower();
        string selfAxis = jsonData.axis.ToLower();
        string mountWay = parentAxis + "." + selfAxis;
        // A zero angle leaves the part untouched. Otherwise the rotation is replaced, not added
        // to, so any rotation BoxGeometry set is lost. Position starts from the part's current
        // local place. For example, rotateEdge "right" on key "z.y" with angle 30 and thickness 2
        // gives rotation (0,0,30) and raises y by 1. A key that no case matches under "right",
        // "left" or "auto" resets the rotation to zero.
        if (jsonData.rotateAngle != 0)
        {
            float angle = jsonData.rotateAngle;
            string rotateEdge = jsonData.rotateEdge;
            
            float rotateX = 0;
            float rotateY = 0;
            float rotateZ = 0;

            float curveThick = gg.GetMin(jsonData, 2);
            
            Vector3 local = part.transform.localPosition;
            float anchorX = local.x;
            float anchorY = local.y;
            float anchorZ = local.z;

            switch (rotateEdge)
            {
                case "right":
                    switch (mountWay)
                    {
                        case "-x.y":
                        case "-x.-y":
                            rotateX = angle;
                            anchorY = anchorY - curveThick;
                            break;
                        case "z.y":
                        case "z.-y":
                            rotateZ = angle;
                            anchorY = anchorY + curveThick/2;
                            break;
                    }
                    break;
                case "left":
                    if (mountWay == "-x.y" || mountWay == "-x.-y")
                    {
                        rotateX = -angle;
                        // Here the shifts mix units: y drops by twice the JSON width, while z
                        // grows by half the JSON depth plus 1.5 times the thickness.
                        anchorY = anchorY - (jsonData.width * 2);
                        anchorZ = anchorZ + (jsonData.depth/2 + (3 * curveThick)/2);
                    }
                    break;
                case "auto":
                    if (mountWay == "-x.y" || mountWay == "-x.-y")
                    {
                        rotateZ = angle;
                    }
                    break;
                default:
                    // Any other edge value gets a plain Z rotation, whatever the mount key.
                    rotateZ = angle;
                    break;
            }

            part.transform.localRotation =
                Quaternion.Euler(new Vector3(rotateX, rotateY, rotateZ));
                part.transform.localPosition =
                    new Vector3(anchorX, anchorY, anchorZ);
        }
    }
    private float iLength(float percent,float length)
    {
      // Returns percent of length, so iLength(15, 20) gives 3.
      return (percent * length)/100;
    }
  }
}

/*
 * Describes placed furniture parts as plain property records. A ModelData carries a part's names,
 * opening data, sizes, material and texture references and a vertex list. It also holds child
 * parts and room door or window entries, all as ModelData again, so a whole arrangement forms a
 * tree. DiscreteData groups lists of vertex records with size values, and DiscreteVertexData can
 * rescale its coordinates in place. Apart from SetData and one computed center, nothing here has
 * behavior.
 */
using System.Collections.Generic;
using UnityEngine;
//家具摆放数据结构
namespace RALMEREL {
    [System.Serializable]
    public class ModelData {
        public string PartName  {
            get;
            set;
        }
        public string TypeName {
            get;
            set;
        } //家具的类型Id
        //开合信息
        public string OpenWay{
            get;
            set;
        }
        public string Axis{ // 局部的轴
            get;
            set;
        } 
        /// <summary>
        /// AxisWorld and parentAxis are vectors while Axis is a string, so the local axis needs
        /// parsing before it can be combined with them.
        /// </summary>
        public Vector3 AxisWorld { // 全局坐标系下的轴
            get;
            set;
        } 
        public string childIdx{ //开门的子对象索引
            get;
            set;
        } 
        public string matLeftAngle { //左门开合的最大角度
            get;
            set;
        } 
        public string matRightAngle {//右门开合的最大角度
            get;
            set;
        } 
        public string wrackRotate {//机架的旋转方向
            get;
            set;
        } 
        public Vector3 parentAxis { 
            get;
            set;
        } //机架的对象的旋转轴
        public float DrawerGroup_WidthM {
            get;
            set;
        }
        public float DrawerGroup_HeightM {
            get;
            set;
        }
        /// <summary>
        /// Together with width and height, the depth feeds the computed drawer-group center below.
        /// That center is half of each size with the depth negated, so sizes 0.8, 0.6 and 0.5 give
        /// (0.4, 0.3, -0.25).
        /// </summary>
        public float DrawerGroup_DepthM {
            get;
            set;
        }
        // 抽屉组中心点的局部坐标
        public Vector3 DrawerGroup_CenterPtLocal=>0.5f * new Vector3(DrawerGroup_WidthM, DrawerGroup_HeightM, -DrawerGroup_DepthM);
        /// <summary>
        /// A stored center set by the caller, separate from the drawer-group center computed from
        /// the three sizes above.
        /// </summary>
        public Vector3 CenterPtLocal{
            get;
            set;
        }
        //击中碰撞器的局部几何向量
        public Vector3 Normal {
            get;
            set;
        }
        public float WidthM  {
            get;
            set;
        }
        public float DepthM {
            get;
            set;
        }
        public float LenghtM  {
            get;
            set;
        }
        public Vector3 Anchor  {
            get;
            set;
        }
        //抽屉的偏移量
        public Vector3 DrawerOffsetWorld  {
            get;
            set;
        }
        public string matCode {
            get;
            set;
        } 
        public string texImg {
            get;
            set;
        } 
        public string texDir {
            get;
            set;
        } 
        public string useFor {
            get;
            set;
        } 
        public string guid {
            get;
            set;
        } 
        /// <summary>
        /// The constructor does not create this, so it stays null until assigned.
        /// </summary>
        public DiscreteData discreteData {
            get;
            set;
        }
        public List<Vector3> Vertices {
            get;
            set;
        }
        public List<ModelData> Children {
            get;
            set;
        }
        public List<ModelData> RoomDoorwindow {
            get;
            set;
        }

        /// <summary>
        /// The three lists start empty, so a newly built part can be added to without null checks.
        /// </summary>
        public ModelData () {
            Vertices = new List<Vector3> ();
            Children = new List<ModelData> ();
            RoomDoorwindow = new List<ModelData> ();
        }

    }

    public class DiscreteData {
        public List<List<DiscreteVertexData>> extras {
            get;
            set;
        }
        public DiscreteSize props {
            get;
            set;
        }
        public List<DiscreteVertexData> vertex {
            get;
            set;
        }
    }
    public class DiscreteVertexData {
        public float b {
            get;
            set;
        }
        public float x {
            get;
            set;
        }
        public float y {
            get;
            set;
        }

        // 设置缩放比例，用于室内外空间输出结果的处理：
        public void SetData(float sca)
        {
            x *= sca;
            y *= sca;
        }

    }
    
    public class MaxMinData {
        public float minX {
            get;
            set;
        }
        public float maxX {
            get;
            set;
        }
        public float minY {
            get;
            set;
        }
        public float maxY {
            get;
            set;
        }
        public float widthver {
            get;
            set;
        }
        public float heightver {
            get;
            set;
        }
    }
    public class DiscreteSize {
        public float centerHeight {
            get;
            set;
        }
        public float centerOffset {
            get;
            set;
        }
        public float height {
            get;
            set;
        }
        public float solidWidth {
            get;
            set;
        }
        public float width {
            get;
            set;
        }
    }
}

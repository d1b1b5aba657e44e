/*
 * Builds Unity objects from part data. Box parts get an invisible 24-vertex box mesh, a pivot
 * moved to a corner, a position taken from the anchor, and four box colliders. Curved parts turn
 * their vertex and bulge lists into a JSON string, read it back, and expand each bulge into arc
 * points. The resulting outline and its holes are triangulated and extruded by the part's
 * thickness, then combined into one hidden mesh. Both paths end in SetParent, which must run
 * before colliders are added so the colliders fit the shifted mesh. Other helpers merge frame
 * pieces after a boolean subtraction, compute descendant centroids and read axis data from parent
 * components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.SceneManagement;

namespace RALMEREL
{
    /// <summary>
    /// The class has no fields, so its methods keep no state between calls, and some of them create
    /// fresh instances just to call AddGameObject.
    /// </summary>
    public class RalmeRel
    {
        /// <summary>
        /// 创建盒子(父物体，模块数据)
        /// </summary>
        public GameObject BoxGeometry(Children Child, GameObject Parent)
        {
            string Name = Child.partName;
            // The anchor must be a comma-separated "x,y,z" string. With fewer than three parts the
            // indexing throws, and invariant culture makes "." the decimal separator on every
            // locale.
            string[] strList = Child.anchor.Split(',');
            string strX = strList[0];
            string strY = strList[1];
            string strZ = strList[2];
            float x = float.Parse(strX, CultureInfo.InvariantCulture);
            float y = float.Parse(strY, CultureInfo.InvariantCulture);
            float z = float.Parse(strZ, CultureInfo.InvariantCulture);

            float width = Child.width;
            float height = Child.height;
            float depth = Child.depth;
            // These two kinds of part become bare nodes with no mesh, collider or Children_Data.
            // They sit at the raw anchor, which is not doubled or negated as Postion does for
            // meshed parts.
            if (Name == "外框" || Name.StartsWith("抽屉面板"))
            {
                GameObject g1 = new GameObject(Name);
                g1.transform.parent = Parent.transform;
                g1.transform.localPosition = new Vector3(x, y, z);
                return g1;
            }
            else
            {
                GameObject mesh = new RalmeRel().AddGameObject(Name);
                //基础体部件添加碰撞面
                Vector3[] vertices = Vertices(width, height, depth);
                Vector2[] texCoords = TexCoords();
                Vector3[] normals = Normals();
                int[] indexes = Indexes();
                mesh = MeshShape(mesh, vertices, texCoords, normals, indexes);
                // The mesh is hidden. It is only there to give ChangePivot and the colliders their
                // bounds.
                mesh.GetComponent<MeshRenderer>().enabled = false;


                // SetParent runs first because ChangePivot shifts only the first collider it
                // finds. Colliders added after the shift are sized from the recalculated bounds,
                // so all four fit.
                SetParent(Child, mesh, Parent);
                AddMeshFaces(mesh.transform);
                //玻璃需要旋转
                if (Child.wrackRotate != 0)
                {
                    // The key joins the parent's and the child's lowercased axes, for example
                    // "z.-y".
                    string ss = ParentAxis(Parent) + "." + Child.axis.ToLower();
                    float rot = Child.wrackRotate;

                    // When the parent axis is z, the child axis is -y and the rotation is
                    // negative, the part is first moved 3×height along local x. With height 0.01
                    // that is 0.03.
                    if (ss == "z.-y" && rot < 0)
                    {
                        mesh.transform.localPosition = new Vector3(mesh.transform.localPosition.x - 3 * height, mesh.transform.localPosition.y, mesh.transform.localPosition.z);
                    }
                    // This sets the world rotation, not the local one, to a rotation of rot
                    // degrees about Z only. Any rotation inherited from the parent is replaced.
                    mesh.transform.rotation = Quaternion.Euler(0, 0, rot);
                }
                return mesh;
            }
        }

        //基础体创建碰撞面
        void AddMeshFaces(Transform shape)
        {
            // factor cuts one axis to a tenth to make thin slab colliders. offset trims every
            // full-size axis by a tiny amount.
            float factor = 10f;
            float offset = 0.0001f;

            // A BoxCollider added to an object with a mesh starts sized to that mesh's bounds, so
            // each size read below begins as the full box size.
            BoxCollider col1 = shape.gameObject.AddComponent<BoxCollider>();
            BoxCollider col2 = shape.gameObject.AddComponent<BoxCollider>();
            BoxCollider col3 = shape.gameObject.AddComponent<BoxCollider>();
            BoxCollider col4 = shape.gameObject.AddComponent<BoxCollider>();

            // col1 is the whole box less 0.0001 per axis, and col2, col3 and col4 are slabs a
            // tenth as thick along x, y and z. For a 2×1×0.5 box, col2 is 0.2×0.9999×0.4999.
            col1.size = new Vector3(col1.size.x - offset, col1.size.y - offset, col1.size.z - offset);
            col2.size = new Vector3(col2.size.x / factor, col2.size.y - offset, col2.size.z - offset);
            col3.size = new Vector3(col3.size.x - offset, col3.size.y / factor, col3.size.z - offset);
            col4.size = new Vector3(col4.size.x - offset, col4.size.y - offset, col4.size.z / factor);
        }

        /// <summary>
        ///长方体
        /// </summary>
        public GameObject BoxGeometry(float width = 1, float height = 1, float depth = 1, string name = "Shape", Material material = default, bool fixPivot = true)
        {
            GameObject mesh = new RalmeRel().AddGameObject(name);

            Vector3[] vertices = Vertices(width, height, depth);
            Vector2[] texCoords = TexCoords();
            Vector3[] normals = Normals();
            int[] indexes = Indexes();
            mesh = MeshShape(mesh, vertices, texCoords, normals, indexes);

            // Unity's bool conversion on Material means a null material leaves the Standard
            // material from MeshShape in place.
            if (material)
                mesh.GetComponent<MeshRenderer>().material = material;
            // Pivot (1,-1,-1) shifts vertices by (-w,+h,+d), so x spans -2w..0, y 0..2h and z
            // 0..2d. The transform moves the other way, so the box stays where it is in the world.
            if (fixPivot)
                ChangePivot(mesh, new Vector3(1, -1, -1));

            return mesh;
        }

        /// <summary>
        /// 坐标顶点
        /// </summary>
        Vector3[] Vertices(float w, float h, float d)
        {
            // There are four vertices per face, in this order: z=+d (0–3), z=-d (4–7), x=-w
            // (8–11), x=+w (12–15), y=+h (16–19) and y=-h (20–23). No vertex is shared between
            // faces, so each face has its own UVs.
            return new Vector3[]
            {
              new Vector3(-w, h, d ),
              new Vector3( w, h, d),
              new Vector3(-w, -h, d ),
              new Vector3( w, -h, d),
              new Vector3( w, h, -d ),
              new Vector3(-w,  h, -d),
              new Vector3( w, -h, -d),
              new Vector3(-w, -h,- d),
              new Vector3(-w,  h, -d),
              new Vector3(-w, h, d),
              new Vector3(-w, -h, -d),
              new Vector3(-w, -h, d),
              new Vector3( w, h, d ),
              new Vector3( w, h , -d),
              new Vector3( w, -h, d),
              new Vector3( w,  -h, -d),
              new Vector3(-w, h, -d ),
              new Vector3( w, h,-d),
              new Vector3(-w, h, d ),
              new Vector3( w, h, d),
              new Vector3(-w, -h, d ),
              new Vector3( w, -h, d),
              new Vector3(-w, -h, -d ),
              new Vector3( w, -h, -d),
            };
        }

        /// <summary>
        /// 基础体生面
        /// </summary>
        GameObject MeshFace(string name, Vector3[] vertices, Vector2[] texCoords, Vector3[] normals, int[] indexes)
        {
            GameObject face = new RalmeRel().AddGameObject(name);
            // The name "Front Face" takes vertices 0–3, the z=+d face. Any other name takes 8–11,
            // the x=-w face.
            int i = name == "Front Face" ? 0 : 8;
            Vector3[] Vertices = new Vector3[4];
            Vector2[] TexCoords = new Vector2[4];
            Vector3[] Normals = new Vector3[4];
            int[] Indexes = new int[6];

            // Assign vertices
            for (int c = 0; c < 4; c++)
            {
                Vertices[c] = vertices[i + c];
                TexCoords[c] = texCoords[i + c];
                Normals[c] = normals[i + c];
            }
            // Assign indexes
            for (int t = 0; t < 6; t++)
            {
                // The first six indices 0,2,3,3,1,0 only reference positions 0–3, so they fit the
                // four-vertex face unchanged.
                Indexes[t] = indexes[t];
            }

            face = MeshShape(face, Vertices, TexCoords, Normals, Indexes);
            // The pivot is moved before the BoxCollider is added, so the collider fits the shifted
            // bounds.
            ChangePivot(face, new Vector3(1, -1, -1));
            face.GetComponent<MeshRenderer>().enabled = false;
            face.AddComponent<BoxCollider>();
            return face;
        }

        /// <summary>
        /// 坐标贴图
        /// </summary>
        Vector2[] TexCoords()
        {
            Vector2 p00 = new Vector2(0, 0);
            Vector2 p10 = new Vector2(-1, 0);
            Vector2 p01 = new Vector2(0, -1);
            Vector2 p11 = new Vector2(-1, -1);

            // Each group of four vertices gets the same four UVs in the same order.
            return new Vector2[] { p00, p10, p01, p11, p00, p10, p01, p11, p00, p10, p01, p11, p00, p10, p01, p11, p00, p10, p01, p11, p00, p10, p01, p11 };
        }

        /// <summary>
        /// 坐标生面
        /// </summary>
        Vector3[] Normals()
        {
            Vector3 up = Vector3.up;
            // These normals are placeholders. MeshShape calls RecalculateNormals, which replaces
            // them with face normals.
            return new Vector3[] { up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up, up };
        }

        int[] Indexes()
        {
            // Each run of six indices makes two triangles for one face, (a,a+2,a+3) and
            // (a+3,a+1,a), where a is that face's first vertex.
            return new int[]
            {
                0,2,3,3,1,0,
                4,6,7,7,5,4,
                8,10,11,11,9,8,
                12,14,15,15,13,12,
                16,18,19,19,17,16,
                20,22,23,23,21,20
            };
        }

        /// <summary>
        /// 拉伸
        /// </summary>
        GameObject MeshShape(GameObject newShape, Vector3[] vertices, Vector2[] texCoords, Vector3[] normals, int[] indexes)
        {
            // The object must already have a MeshFilter and a MeshRenderer, as AddGameObject
            // provides.
            MeshFilter mf = newShape.GetComponent<MeshFilter>();

            // An existing shared mesh is reused. Clear empties it first, so a new vertex count
            // cannot clash with old triangle indices.
            if (mf.sharedMesh == null)
                mf.sharedMesh = new Mesh();

            Mesh mesh = mf.sharedMesh;
            MeshRenderer mr = newShape.GetComponent<MeshRenderer>();
            // Every call creates a new Standard material for the renderer.
            Material newMaterial = new Material(Shader.Find("Standard"));
            Camera.main.GetComponent<RalmeRelClass>();

            mr.material = newMaterial;
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = texCoords;
            mesh.normals = normals;
            // Triangles are set after vertices because Unity checks the indices against the
            // current vertex count.
            mesh.triangles = indexes;
            mesh.RecalculateNormals();

            return newShape;
        }

        /// <summary>
        /// 儿子关联父物体
        /// </summary>
        public void SetParent(Children Child, GameObject Part, GameObject Parent)
        {
            // The position is worked out before parenting but applied after ChangePivot, so the
            // transform move ChangePivot makes is overwritten.
            Vector3 pos = Postion(Child, Parent);
            Part.transform.parent = Parent.transform;
            // Only meshed parts get a pivot shift, since ChangePivot reads the MeshFilter.
            if (Part.GetComponent<MeshFilter>())
            {
                //move pivot to left-back corner
                ChangePivot(Part, new Vector3(1, -1, -1));
            }
            // Setting localPosition last puts the moved pivot corner exactly on the anchor-derived
            // point.
            Part.transform.localPosition = pos;
            // The stored data is what ParentAxis reads when this part becomes the parent of later
            // parts.
            Part.AddComponent<Children_Data>().setData(Child);
        }

        /// <summary>
        /// 坐标位置
        /// </summary>
        Vector3 Postion(Children child, GameObject parent)
        {
            string[] strList = child.anchor.Split(',');
            string strX = strList[0];
            string strY = strList[1];
            string strZ = strList[2];
            // The anchor is doubled with x and z negated, so "1,0.5,-2" gives (-2, 1, 4).
            float x = -float.Parse(strX, CultureInfo.InvariantCulture) * 2;
            float y = float.Parse(strY, CultureInfo.InvariantCulture) * 2;
            float z = -float.Parse(strZ, CultureInfo.InvariantCulture) * 2;
            return new Vector3(x, y, z);
        }

        void ChangePivot(GameObject part, Vector3 pivot) // extends is the size factor. Left-Back-(bot = -1(full), 0(half), 1(none))
        {
            Mesh mesh = part.GetComponent<MeshFilter>().mesh;
            Collider collider = part.GetComponent<Collider>();

            Vector3 currPivot = Vector3.zero;
            // currPivot is zero, so localPivot is -extents×pivot. With extents (0.5,0.25,0.1) and
            // pivot (1,-1,-1) this gives (-0.5,0.25,0.1).
            Vector3 localPivot = Vector3.Scale(mesh.bounds.extents, currPivot - pivot);
            // The transform moves the opposite way, scaled, so the geometry stays in place in the
            // world.
            part.transform.position -= Vector3.Scale(localPivot, part.transform.localScale);

            Vector3[] v = mesh.vertices;
            for (int i = 0; i < v.Length; i++)
                v[i] += localPivot;
            mesh.vertices = v;
            // Bounds are recalculated so colliders added later size to the shifted vertices.
            mesh.RecalculateBounds();

            // Only the first collider found is moved, and only box, capsule and sphere colliders
            // are handled. A MeshCollider is left as it is.
            if (collider)
            {
                if (collider is BoxCollider)
                    ((BoxCollider)collider).center += localPivot;
                else if (collider is CapsuleCollider)
                    ((CapsuleCollider)collider).center += localPivot;
                else if (collider is SphereCollider)
                    ((SphereCollider)collider).center += localPivot;
            }
        }

        #region 贝塞尔曲线
        /// <summary>
        /// 贝塞尔曲线对象
        /// </summary>
        public GameObject CurveGeometry(Children child, GameObject parent)
        {
            string name = child.partName;//模块名称
            List<CurveData> vertex = child.lastCurve.vertex;//顶点数据
            List<List<CurveData>> extras = child.lastCurve.extras;//另外数据
            // The JSON string is also kept on the child as curveString.
            string curveString = SetCurveData(vertex, extras);//将贝塞尔数据合并成字符串
            child.curveString = curveString;
            // The extrusion thickness is twice the smallest dimension. Width 0.3, height 0.018 and
            // depth 0.6 give 0.036.
            float min = GetMin(child, 2);//父物体中最小数值
            ModelData modelData = getModelData(child, parent);//获取子物体数据
            GameObject newObject = Curve(curveString, parent.transform, Vector3.down, modelData, min);
            newObject.name = name;
            // Curve has already parented the node, and SetParent parents it again. SetParent also
            // moves the pivot, because MergeMesh left a MeshFilter on the node.
            SetParent(child, newObject, parent);
            // The MeshCollider is added after SetParent, so it is built from the pivot-shifted
            // mesh.
            newObject.AddComponent<MeshCollider>();//添加碰撞体
            newObject.GetComponent<MeshRenderer>().enabled = false;
            return newObject;
        }

        private ModelData getModelData(Children child, GameObject parent)
        {
            ModelData modelData = new ModelData();
            modelData.PartName = child.partName;//模块名称
            modelData.Axis = child.axis;//旋转
            modelData.WidthM = child.width;//宽度
            modelData.DepthM = child.depth;//深度
            // LenghtM takes the child's height.
            modelData.LenghtM = child.height;//高度
            // The anchor is stored raw, not doubled as in Postion.
            modelData.Anchor = LocalPostion(child.anchor);//坐标
            return modelData;
        }
        /// <summary>
        /// 获取坐标
        /// </summary>
        public Vector3 LocalPostion(string anchor)
        {
            // Fewer than three comma-separated parts makes the indexing throw.
            string[] strList = anchor.Split(',');//2,0,0
            string strX = strList[0];
            string strY = strList[1];
            string strZ = strList[2];
            float x = float.Parse(strX, CultureInfo.InvariantCulture);
            float y = float.Parse(strY, CultureInfo.InvariantCulture);
            float z = float.Parse(strZ, CultureInfo.InvariantCulture);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// 最小数值
        /// </summary>
        public float GetMin(Children child, int factor = 2)
        {
            float width = child.width;
            if (child.height < width)
            {
                width = child.height;
            }
            if (child.depth < width)
            {
                width = child.depth;
            }
            // The result is the smallest of width, height and depth times factor. Sizes 0.6, 0.02
            // and 0.3 with factor 2 give 0.04.
            return width * factor;
        }

        /// <summary>
        /// 取最小值
        /// </summary>
        public float GetMin(float[] arr)
        {
            // An empty array throws on arr[0]. A single element is returned as it is.
            float min = arr[0];
            for (int i = 1; i < arr.Length; i++)
            {
                if (arr[i] < min)
                {
                    min = arr[i];
                }
            }
            return min;
        }
        /// <summary>
        /// 将贝塞尔数据合并成字符串
        /// </summary>
        private string SetCurveData(List<CurveData> vertex, List<List<CurveData>> extras)
        {
            // The string is built by hand as {"vertex":[{x,y,b},…],"extras":[[…],…]}, the shape
            // Curve reads back as LastCurve.
            string str = "{";
            str += "\"vertex\":[";
            if (vertex.Count > 0)
            {
                foreach (var item in vertex)
                {
                    // x and y are divided by 500 and b is copied unchanged, so x=250 becomes 0.5.
                    float num = 500f;
                    float xData = item.x / num;
                    float yData = item.y / num;
                    float bData = item.b;
                    str += "{\"x\":" + xData.ToString(CultureInfo.InvariantCulture) + ",\"y\":" + yData.ToString(CultureInfo.InvariantCulture) + ",\"b\":" + bData.ToString(CultureInfo.InvariantCulture) + "},";
                }
            }
            // This removes the comma after the last vertex. With no vertices the string ends in
            // "[" and is left alone.
            if (str.EndsWith(","))
            {
                str = str.Substring(0, str.Length - 1);
            }
            str += "]";


            str += ",\"extras\":[";
            // Null extras produce an empty array.
            if (extras != null)
            {
                foreach (var items in extras)
                {
                    str += "[";
                    foreach (var item in items)
                    {
                        float num = 500f;
                        float xData = item.x / num;
                        float yData = item.y / num;
                        float bData = item.b;
                        str += "{\"x\":" + xData.ToString(CultureInfo.InvariantCulture) + ",\"y\":" + yData.ToString(CultureInfo.InvariantCulture) + ",\"b\":" + bData.ToString(CultureInfo.InvariantCulture) + "},";
                    }
                    str += "],";
                }
            }
            // This removes the comma after the last extras list.
            if (str.EndsWith(","))
            {
                str = str.Substring(0, str.Length - 1);
            }
            str += "]";
            str += "}";
            return str;
        }

        /// <summary>
        /// 生成贝塞尔面
        /// </summary>
        public GameObject Curve(string data, Transform partent, Vector3 axisWorld, ModelData modelData, float thickness)
        {
            // Null or empty data gives a bare GameObject with no mesh.
            if (string.IsNullOrEmpty(data))
            {
                return new GameObject();
            }
            //两点数据
            LastCurve lastData = Newtonsoft.Json.JsonConvert.DeserializeObject<LastCurve>(data);
            //最小X轴
            float baseX = lastData.vertex.Min(x => x.x);
            //最大X轴
            float baseXMax = lastData.vertex.Max(x => x.x);
            //最小Y轴
            float baseY = lastData.vertex.Min(y => y.y);
            //最大Y轴
            float baseYMax = lastData.vertex.Max(y => y.y);
            //YZ轴差值
            var AYZval = Mathf.Abs(baseXMax - baseX);
            var AXZval = Mathf.Abs(baseYMax - baseY);
            MaxMinData maxMinData = new MaxMinData()
            {
                minX = 0.0f,
                maxX = 0.0f,
                minY = 0.0f,
                maxY = 0.0f,
                widthver = 0.0f,
                heightver = 0.0f
            };
            // Scale 1 leaves the merged node's localScale at unity.
            float scole = 1;
            float height = thickness;
            //生成贝塞尔曲线数据
            var polygonVector2 = GetVector2s(getPolygon(lastData.vertex));
            List<List<Vector3>> extras = new List<List<Vector3>>();
            // Each extras list becomes a hole outline in the same way as the main outline.
            lastData.extras.ForEach((item) =>
            {
                extras.Add(GetVector2s(getPolygon(item)));
            });
            //生成模型
            GameObject gameObject = GenPolygon(polygonVector2, extras, height, scole, partent, modelData, axisWorld, maxMinData);
            // mainNode already has the MeshFilter from MergeMesh. This call adds the renderer and
            // material, and keeps the node's existing name because the object is not null.
            gameObject = NewGameObject(modelData.PartName, gameObject);
            gameObject.GetComponent<MeshRenderer>().enabled = false;//设置渲染器为不显示
            return gameObject;
        }

        //新建对象模型
        public GameObject NewGameObject(string _name = "Part", GameObject NewObject = null)
        {
            // Unity's bool conversion makes a null or destroyed object lead to a new one.
            if (!NewObject)
            {
                NewObject = new GameObject(_name);
            }
            if (NewObject.GetComponent<MeshFilter>() == null)
            {
                NewObject.AddComponent<MeshFilter>();
            }
            NewObject.AddComponent<MeshRenderer>();
            NewObject.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return NewObject;
        }

        /// <param name="polygonList">AA按坐标点数据 </param>
        /// <param name="holeListList">挖孔坐标点数据</param>
        /// <param name="height">高度</param>
        /// <param name="scole">最小数</param>
        /// <param name="partent">父物体</param>
        /// <param name="maxMinData">最大最小值</param>
        public GameObject GenPolygon(List<Vector3> polygonList, List<List<Vector3>> holeListList, float height, float scole, Transform partent, ModelData modelData, Vector3 axisWorld, MaxMinData maxMinData = null)
        {
            GameObject mainNode = new GameObject(modelData.PartName);
            // GraphUtils.GetAllTriangles receives the outline as the only polygon, together with
            // the hole lists.
            List<GraphTraverse<Vector3>.Triangle> allTriangles = GraphUtils.GetAllTriangles(new List<List<Vector3>> { polygonList }, holeListList);
            Vector3 faceForward = new Vector3(0, 0, -1);
            Vector4 tangents = new Vector4(1, 0, 0, -1);

            //生成正反面
            List<Vector3> Verticeslist = new List<Vector3>();
            List<Vector3> Normalslist = new List<Vector3>();
            List<Vector2> uvlist = new List<Vector2>();
            List<int> indiceslist = new List<int>();
            List<Vector4> tangentslist = new List<Vector4>();

            // Each triangle gets its own three vertices with no sharing, so the indices are just
            // 0..len-1 in order.
            int len = allTriangles.Count * 3;
            Vector3 heightV = new Vector3(0, 0, height);
            allTriangles.ForEach(tri =>
            {
                Verticeslist.Add(tri.Q0.data);
                Verticeslist.Add(tri.Q1.data);
                Verticeslist.Add(tri.Q2.data);
            });

            for (int i = 0; i < len; i++)
            {
                indiceslist.Add(i);
                // UVs are the vertex x and y, a planar mapping. The z value is dropped when
                // converting to Vector2.
                uvlist.Add(Verticeslist[i]);
                // Every cap normal is (0,0,-1). MergeMesh later recalculates normals on the
                // combined mesh.
                Normalslist.Add(faceForward);
                tangentslist.Add(tangents);
            }

            Mesh mesh = new Mesh
            {
                vertices = Verticeslist.ToArray(),
                triangles = indiceslist.ToArray(),
                uv = uvlist.ToArray(),
                normals = Normalslist.ToArray(),
                tangents = tangentslist.ToArray()
            };

            GameObject front = new GameObject("sectionforward");
            front.transform.SetParent(mainNode.transform);

            if (front.GetComponent<MeshFilter>() == null)
            {
                front.AddComponent<MeshFilter>();
            }

            front.GetComponent<MeshFilter>().mesh = mesh;

            // The second cap is the first one moved up by the thickness along z.
            for (int i = 0; i < len; i++)
            {
                Verticeslist[i] += heightV;
                uvlist[i] = Verticeslist[i];
            }
            // Reversing the whole list reverses each triple, so the same 0..len-1 indices give the
            // opposite winding for the far cap.
            Verticeslist.Reverse();
            uvlist.Reverse();
            Mesh mesh2 = new Mesh
            {
                vertices = Verticeslist.ToArray(),
                triangles = indiceslist.ToArray(),
                uv = uvlist.ToArray(),
                normals = Normalslist.ToArray(),
                tangents = tangentslist.ToArray()
            };

            GameObject back = new GameObject("sectionDown");
            back.transform.SetParent(mainNode.transform);
            back.AddComponent<MeshFilter>();
            back.GetComponent<MeshFilter>().mesh = mesh2;

            //生成侧侧边
            Verticeslist.Clear();
            indiceslist.Clear();
            uvlist.Clear();
            Normalslist.Clear();
            tangentslist.Clear();
            // Verticeslist now refers to polygonList itself, so the appends below grow the
            // caller's list. The loop reads only the first count entries, so indices 0..b-1 are
            // the base ring and b..2b-1 the raised ring.
            Verticeslist = polygonList;
            int bounds = polygonList.Count;
            for (int i = 0; i < bounds; i++)
            {
                Verticeslist.Add(polygonList[i] + heightV);
            }
            // Each edge gets two triangles. With b=4, edge 0 gives (0,5,1) and (4,5,0). The last
            // iteration closes the strip back to vertex 0 and its raised copy b.
            for (int i = 0; i < bounds; i++)
            {
                if (i != bounds - 1)
                {
                    indiceslist.Add(i);
                    indiceslist.Add(i + bounds + 1);
                    indiceslist.Add(i + 1);
                    indiceslist.Add(i + bounds);
                    indiceslist.Add(i + bounds + 1);
                    indiceslist.Add(i);
                    // Each iteration adds two UVs at u=i/b with v of 0 and 1, so there are 2b UVs
                    // for the 2b vertices.
                    uvlist.Add(new Vector2(1.0f / bounds * i, 0));
                    uvlist.Add(new Vector2(1.0f / bounds * i, 1));
                }
                else
                {
                    indiceslist.Add(bounds * 2 - 1);
                    indiceslist.Add(bounds);
                    indiceslist.Add(0);
                    indiceslist.Add(bounds * 2 - 2);
                    indiceslist.Add(bounds * 2 - 1);
                    indiceslist.Add(0);
                    uvlist.Add(new Vector2(1.0f / bounds * i, 0));
                    uvlist.Add(new Vector2(1.0f / bounds * i, 1));
                }
            }
            // bounds now counts all 2b vertices, so the normal and tangent arrays match the vertex
            // array in length.
            bounds = Verticeslist.Count;
            for (int i = 0; i < bounds; i++)
            {
                Normalslist.Add(faceForward);
                tangentslist.Add(tangents);
            }
            Mesh sideMesh = new Mesh
            {
                vertices = Verticeslist.ToArray(),
                triangles = indiceslist.ToArray(),
                normals = Normalslist.ToArray(),
                uv = uvlist.ToArray(),
                tangents = tangentslist.ToArray()
            };
            GameObject sideNode = new GameObject("sectionSide");
            sideNode.transform.SetParent(mainNode.transform);
            if (sideNode.GetComponent<MeshFilter>() == null)
            {
                sideNode.AddComponent<MeshFilter>();
            }
            sideNode.GetComponent<MeshFilter>().mesh = sideMesh;

            // The outer side strip moves under takehole so it is merged together with the hole
            // walls.
            if (holeListList != null)
            {
                //挖孔分组
                GameObject takeHoleNode = new GameObject("takehole");
                takeHoleNode.transform.SetParent(mainNode.transform);
                sideNode.transform.SetParent(takeHoleNode.transform);

                foreach (var holeList in holeListList)
                {
                    //挖孔侧边
                    Verticeslist.Clear();
                    indiceslist.Clear();
                    uvlist.Clear();
                    Normalslist.Clear();
                    tangentslist.Clear();
                    // As with the outer ring, this aliases the hole list, so the raised copies are
                    // appended to it.
                    Verticeslist = holeList;
                    int num = holeList.Count;
                    for (int i = 0; i < num; i++)
                    {
                        Verticeslist.Add(holeList[i] + heightV);
                    }
                    for (int i = 0; i < num; i++)
                    {
                        if (i != num - 1)
                        {
                            indiceslist.Add(i);
                            indiceslist.Add(i + num + 1);
                            indiceslist.Add(i + 1);
                            indiceslist.Add(i + num);
                            indiceslist.Add(i + num + 1);
                            indiceslist.Add(i);
                            uvlist.Add(new Vector2(1.0f / num * i, 0));
                            uvlist.Add(new Vector2(1.0f / num * i, 1));
                        }
                        else
                        {
                            indiceslist.Add(num * 2 - 1);
                            indiceslist.Add(num);
                            indiceslist.Add(0);
                            indiceslist.Add(num * 2 - 2);
                            indiceslist.Add(num * 2 - 1);
                            indiceslist.Add(0);
                            uvlist.Add(new Vector2(1.0f / num * i, 0));
                            uvlist.Add(new Vector2(1.0f / num * i, 1));
                        }
                    }
                    num = Verticeslist.Count;
                    for (int i = 0; i < num; i++)
                    {
                        Normalslist.Add(faceForward);
                        tangentslist.Add(tangents);
                    }
                    Mesh sideMesh_ = new Mesh
                    {
                        vertices = Verticeslist.ToArray(),
                        triangles = indiceslist.ToArray(),
                        uv = uvlist.ToArray(),
                        normals = Normalslist.ToArray(),
                        tangents = tangentslist.ToArray()
                    };
                    GameObject sideNode_ = new GameObject("takeholeItem");
                    sideNode_.transform.SetParent(takeHoleNode.transform);
                    if (sideNode_.GetComponent<MeshFilter>() == null)
                    {
                        sideNode_.AddComponent<MeshFilter>();
                    }
                    sideNode_.GetComponent<MeshFilter>().mesh = sideMesh_;
                }

                // Merging takehole first leaves one MeshFilter on it and deactivates its children,
                // so the mainNode merge picks up the combined walls once.
                MergeMesh(takeHoleNode);
            }

            //合并当前所有孩子成一个模型
            MergeMesh(mainNode);

            // The node is parented only after merging. SetParent keeps the world position.
            mainNode.transform.SetParent(partent);
            mainNode.transform.localScale = new Vector3(scole, scole, scole);

            return mainNode;
        }
        /// <summary>
        /// 获取数据点
        /// </summary>
        private List<Vector3> getPolygon(List<CurveData> mpoints)
        {
            //模型顶点构成的多边形，用于生成网格。第一步会求出这个多边形！
            var polygon = new List<Vector3>();
            var pts = mpoints;
            // An empty point list gives an empty polygon.
            if (pts.Count == 0) { return polygon; }
            int n = pts.Count;
            // The outline starts at the last point, so the first segment runs from the last point
            // to the first. Point i's bulge describes the arc ending at i. For points A, B, C the
            // polygon runs C, A, B, C.
            var lastPt = pts[n - 1];
            this.doLineTo(polygon, new Vector3(lastPt.x, lastPt.y));
            for (int i = 0; i < n; i++)
            {
                var pt = pts[i];
                // A bulge of zero or NaN means a straight segment.
                if (float.IsNaN(pt.b) || pt.b == 0)
                {
                    this.doLineTo(polygon, new Vector3(pt.x, pt.y));
                }
                else
                {
                    this.doBulgeTo(polygon, pt);
                }
            }
            return polygon;
        }


        /// <summary>
        /// 模型分解合并
        /// </summary>
        /// <param name="mesh"></param>
        private void MergeMesh(GameObject mesh)
        {
            // The node's own MeshFilter is included if it has one. Inactive children are skipped.
            MeshFilter[] meshFilters = mesh.GetComponentsInChildren<MeshFilter>();
            int length = meshFilters.Length;
            CombineInstance[] combinesMysel = new CombineInstance[length];

            for (int i = 0; i < length; i++)
            {
                combinesMysel[i].mesh = meshFilters[i].sharedMesh;
                combinesMysel[i].transform = meshFilters[i].transform.localToWorldMatrix;
            }

            MeshFilter meshFilter = mesh.AddComponent<MeshFilter>();
            // Combining with each child's world matrix merges everything into one submesh.
            meshFilter.mesh.CombineMeshes(combinesMysel);
            meshFilter.mesh.RecalculateBounds();
            meshFilter.mesh.RecalculateNormals();

            {
                var length1 = mesh.transform.childCount;
                for (int j = 0; j < length1; j++)
                {
                    // Destroy takes effect at the end of the frame. Deactivating first keeps these
                    // children out of any later GetComponentsInChildren call in the same frame.
                    mesh.transform.GetChild(j).gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(mesh.transform.GetChild(j).gameObject);
                }
            }
        }

        /// <summary>
        /// 门框几何
        /// </summary>
        public GameObject FrameGeometry(List<GameObject> doorFrames, Material newMaterial, string name = "DoorFrame", bool fourLines = true)
        {
            List<GameObject> meshObjectList = new List<GameObject>();
            List<GameObject> fourlinesList = new List<GameObject>();
            if (fourLines)
            {
                // Pieces are picked by name in the order 上, 右, 下, 左. getFrame returns null when
                // nothing matches.
                fourlinesList.Add(getFrame(doorFrames, "上"));
                fourlinesList.Add(getFrame(doorFrames, "右"));
                fourlinesList.Add(getFrame(doorFrames, "下"));
                fourlinesList.Add(getFrame(doorFrames, "左"));
            }
            else
            {
                fourlinesList = doorFrames;
            }
            for (int i = 0;i< fourlinesList.Count;i++)
            {
                var index = i;
                // Each piece is paired with the next one, and the last wraps to the first: with
                // four pieces that is 0–1, 1–2, 2–3 and 3–0. RalmeRelBool.Subtract gets them in
                // that order.
                var index2 = i == fourlinesList.Count - 1 ? 0 : i + 1;
                GameObject a0Forward = fourlinesList[index];
                GameObject a0Reverse = fourlinesList[index2];
                var out_mesh = RalmeRelBool.Subtract(a0Forward, a0Reverse);

                var newObject = new GameObject(a0Forward.name);
                newObject.AddComponent<MeshFilter>().sharedMesh = out_mesh.mesh;
                newObject.AddComponent<MeshRenderer>().material = newMaterial;
                meshObjectList.Add(newObject);
            }



            // The temporary per-piece objects are destroyed after merging. The objects in
            // doorFrames are left as they are.
            var meshFrame = MergeObjects(meshObjectList, newMaterial, name);
            for (int i = 0; i < meshObjectList.Count; i++)
            {
                UnityEngine.Object.Destroy(meshObjectList[i]);
            }
            return meshFrame;
        }

        private GameObject getFrame(List<GameObject> doorFrames, string name)
        {
            GameObject frame = null;
            foreach (GameObject doorFrame in doorFrames)
            {
                // The first object whose name contains the text is returned.
                if (doorFrame.name.Contains(name))
                {
                    frame = doorFrame;
                    break;
                }
            }
            return frame;
        }

        /// <summary>
        /// 合并对象
        /// </summary>
        public GameObject MergeObjects(List<GameObject> meshObjectList, Material newMaterial, string name = "Merge Object")
        {
            CombineInstance[] combine = new CombineInstance[meshObjectList.Count];
            int i = 0;
            for (; i < meshObjectList.Count; i++)
            {
                MeshFilter MeshFilter = meshObjectList[i].gameObject.GetComponent<MeshFilter>();
                combine[i].mesh = MeshFilter.sharedMesh;
                // World matrices are used and the new object is created at the origin, so the
                // merged geometry appears where the pieces were.
                combine[i].transform = MeshFilter.transform.localToWorldMatrix;
            }
            Mesh mesh = new Mesh();
            mesh.CombineMeshes(combine);

            GameObject newObject = new RalmeRel().AddGameObject(name);

            // The combined data is copied into the new object's mesh, and the temporary mesh is
            // then destroyed.
            Mesh sharedMesh = newObject.GetComponent<MeshFilter>().mesh;
            sharedMesh.Clear();
            sharedMesh.vertices = mesh.vertices;
            sharedMesh.uv = mesh.uv;
            sharedMesh.normals = mesh.normals;
            sharedMesh.triangles = mesh.triangles;
            sharedMesh.RecalculateNormals();
            UnityEngine.Object.Destroy(mesh);
            newObject.GetComponent<MeshRenderer>().material = newMaterial;
            return newObject;
        }
        #endregion

        /// <summary>
        /// b is the arc's sweep angle in degrees, and its sign picks the side. The arc starts at
        /// the polygon's last point, or at the origin when the polygon is empty.
        /// </summary>
        private void doBulgeTo(List<Vector3> poly, CurveData pt)
        {
            Vector3 startPt = Vector3.zero;//起始点
            CurveData endPt = pt;//结束点
            if (poly.Count > 0)
            {
                startPt = poly[poly.Count - 1];
            }
            var isRight = pt.b > 0;//是否向右拉伸
            var rangle = System.Math.Abs(pt.b);//目标拉伸角度

            Vector3 dir = new Vector3(endPt.x - startPt.x, endPt.y - startPt.y);//连接向量
            Vector3 center = new Vector3(((endPt.x + startPt.x) * 0.5f), ((endPt.y + startPt.y) * 0.5f));//中心点

            float len = iLengthOf(dir);
            if (float.IsNaN(len))//长度检查，长度为0，弄出来的图案有NAN
            {
                return;
            }

            // The segment count comes from the chord length rounded up to whole units. Length 0.3
            // gives 20 segments and 1.2 gives 40.
            double count = Mathf.Ceil(len) / 0.05f; //多边形边的数量

            var tangle = (rangle * Math.PI / 180) / 2;
            // The radius is half the chord divided by the sine of half the sweep. A 90° bulge on a
            // chord of 1 gives about 0.7071.
            var radias = (len * 0.5f) / Math.Sin(tangle);

            // dir is turned 90° off the chord, to the right for a positive bulge and to the left
            // otherwise.
            dir = isRight ? (new Vector3(dir.y, -dir.x)) : new Vector3(-dir.y, dir.x);//方向
            Vector3 dis = new Vector3(center.x - startPt.x, center.y - startPt.y);
            // This is the distance from the chord midpoint to the arc centre, √(r²−(len/2)²). With
            // r≈0.7071 and len 1 it is 0.5.
            var offset = iOffsetOf((float)radias, dis);
            var v = offset / iLengthOf(dir);
            dir.x = dir.x * v;
            dir.y = dir.y * v;
            Vector2 c = new Vector2(center.x + dir.x, center.y + dir.y); //原点
            var sa = iCalcAngle(startPt, c);
            var ea = iCalcAngle(new Vector3(endPt.x, endPt.y), c);

            // The end angle is moved by whole turns so the sweep runs clockwise for right bulges
            // and anticlockwise for left ones.
            if (isRight) { for (; ea > sa; ea -= Mathf.PI * 2) ; } //from start to end, clockwise
            else { while (ea < sa) { ea += Mathf.PI * 2; } }//from start to end, anti-clockwise

            // The angle step and the point coordinates are rounded to four decimals.
            double ab = Math.Round((ea - sa) / count * 10000) / 10000;
            // Only the interior points are generated here. The exact end point is added after the
            // loop.
            for (int i = 1; i < count; i++)
            {
                double aa = sa + ab * i;
                double x = Math.Round(Math.Cos(aa) * radias * 10000) / 10000;
                double y = Math.Round(Math.Sin(aa) * radias * 10000) / 10000;
                double _x = c.x + x;
                double _y = c.y + y;
                this.doLineTo(poly, new Vector3((float)_x, (float)_y));
            }
            this.doLineTo(poly, new Vector3(endPt.x, endPt.y));
        }

        private void doLineTo(List<Vector3> poly, Vector3 pt)
        {
            // Only points with a NaN coordinate are dropped. Points at zero are kept.
            if (float.IsNaN(pt.x) || float.IsNaN(pt.y))
            {
                return;//坐标检查，0坐标也不行
            }
            poly.Add(pt);
        }

        /// <summary>
        /// 计算长度
        /// </summary>
        private float iLengthOf(Vector3 dir)//计算长度
        {
            // The length is measured in x and y only, and z is ignored.
            return Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
        }

        private float iOffsetOf(float radias, Vector3 pt)
        {
            // The result is NaN when the radius is shorter than the point's distance.
            return Mathf.Sqrt((radias * radias) - (pt.x * pt.x + pt.y * pt.y));
        }
        //计算p1对p0的弧度值
        private float iCalcAngle(Vector3 pt1, Vector3 pt2)
        {
            // Asin gives an angle from -π/2 to π/2, and points to the left are mirrored to
            // π−angle, so results range from -π/2 to 3π/2. A point at (-1,0) from the centre gives
            // π. Equal points give NaN.
            var x1 = (pt1.x - pt2.x);
            var y1 = (pt1.y - pt2.y);
            var lent = iLengthOf(new Vector3(x1, y1));
            var angle = Mathf.Asin(y1 / lent);//反正玄，输入值是比例，输出值是弧度
            if (x1 < 0)
            {
                angle = Mathf.PI - angle;
            }
            return angle;
        }

        /// <summary>
        /// 坐标取反
        /// </summary>
        private List<Vector3> GetVector2s(List<Vector3> polyList)
        {
            // Mirroring Y flips the outline's winding and reversing the list flips it back.
            // (1,2),(3,4) becomes (3,-4),(1,-2).
            List<Vector3> vector2s = new List<Vector3>();
            for (int i = 0; i < polyList.Count; i++)
            {
                Vector3 vector2 = new Vector3(polyList[i].x, -polyList[i].y);
                vector2s.Add(vector2);
            }
            vector2s.Reverse();
            return vector2s;
        }

        public void CopyToClipboard(string str)
        {
            GUIUtility.systemCopyBuffer = str;
        }
        public Vector3 Centroid(Transform root)
        {
            // The result is the mean world position of all descendants, with the root itself
            // excluded. Each child's subtree adds its average times its size. Children A(0,0,0)
            // and B(2,0,0), where B has one child at (4,0,0), give 6/3 = (2,0,0). With no children
            // the result is the zero vector.
            Vector3 _position = new Vector3(0, 0, 0);
            var n = root.childCount;
            if (n > 0)
            {
                int count = n;
                foreach (Transform child in root)
                {
                    _position += child.transform.position;
                    if (child.childCount > 0)
                    {
                        int below = child.GetComponentsInChildren<Transform>(true).Length - 1;
                        _position += Centroid(child) * below;
                        count += below;
                    }
                }
                _position = _position / count;
            }
            return _position;
        }

        /// <summary>
        /// 获取颜色名称
        /// </summary>
        public string GetColorName(string color)
        {
            // Only the text before the first dot is kept. "T01" gets ".png" back, and other names
            // are returned without an extension, so "T02.jpg" becomes "T02".
            string en = color.Split('.')[0];//T01
            if (en == "T01")
            {
                en = "T01.png";
            }
            return en;
        }

        /// <summary>
        /// 添加健全游戏对象
        /// </summary>
        public GameObject AddEmptyObject(string _name = "Part")
        {
            return new GameObject(_name);
        }

        /// <summary>
        /// 添加带网格的游戏对象
        /// </summary>
        public GameObject AddGameObject(string _name = "Part")
        {
            // MeshShape needs both of these components.
            GameObject obj = new GameObject(_name);
            obj.AddComponent<MeshFilter>();
            obj.AddComponent<MeshRenderer>();
            return obj;
        }

        /// <summary>
        /// 空游戏物体
        /// </summary>
        public GameObject AddEmptyGameObject(string _name = "Part")
        {
            return new GameObject(_name);
        }

        /// <summary>
        /// 父物体名称含特殊字眼
        /// </summary>
        public string ParentAxis(GameObject parent)
        {
            string rot = "";
            // A parent without Children_Data is treated as a top-level model, and its axis is read
            // from GG_Model_Data instead.
            if (!parent.GetComponent<Children_Data>())
            {
                rot = parent.GetComponent<GG_Model_Data>().axis.ToLower();
            }
            else
            {
                rot = parent.GetComponent<Children_Data>().axis.ToLower();
            }
            return rot;
        }
    }
}

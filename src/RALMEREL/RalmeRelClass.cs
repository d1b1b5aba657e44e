/*
 * A component that holds the last design parsed by LoadCADCabinet and lets plain classes start
 * coroutines through this MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Poly2Tri;
using Poly2Tri.Triangulation;
using ClipperLib;

namespace RALMEREL
{
   [AddComponentMenu("柜柜/柜柜对象")]
    public class RalmeRelClass : MonoBehaviour
    {
      [Header("只读变量。这些变量可以在运行时使用")]
      public GG_JSON Json_Data;
      // 供非MonoBehaviour的类启动协程
      public void _StartCoroutine(IEnumerator iEnumerator){
        StartCoroutine(iEnumerator);
      }
    }
  
}

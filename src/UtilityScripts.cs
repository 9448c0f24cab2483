/*
 * A set of stateless static helpers for a Unity app. They cover number remapping, resolution and
 * camel-case string handling, time parsing, lookups up and down the scene hierarchy, thinning
 * session tick data and sizing its value axis, and mesh edge extraction. Two groups are meant to
 * be chained. GetSessionTickDataForOneSessionChartFormat repeatedly calls ResizeToHalf, and
 * GetMaxValueFromPropertyNameAndCollection sets the top value for the same fields. Mesh outlines
 * come from GetMeshEdges, then FindMeshBoundary, then SortMeshEdges, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class UtilityScripts
{
    /// <summary>
    /// Maps a value linearly from one range to another and clamps it to the target range. For
    /// example, 5 in 0..10 mapped to 0..100 gives 50, while 15 would give 150 and is clamped to
    /// 100.
    /// </summary>
    public static float Remap(this float from, float fromMin, float fromMax, float toMin,float toMax)
    {
        var fromAbs  =  from - fromMin;
        var fromMaxAbs = fromMax - fromMin;      
               
        var normal = fromAbs / fromMaxAbs;
 
        var toMaxAbs = toMax - toMin;
        var toAbs = toMaxAbs * normal + toMin;
        return  Mathf.Clamp(toAbs,toMin,toMax);
    }

    public static string ResolutionToString(int width, int height)
    {
        return width + " x " + height;
    }
    
    public static string[] ResolutionFromString(string resolution)
    {
        // Receives a string of a resolution eg. "1776 x 1000" and return an array of string with
        // a width at index 0 and height at index 1 (excluding the " x " text)
        return resolution.Split(" x ");
    }

    /// <summary>
    /// The first pass splits a run of capitals from the word that follows, so "HTMLParser" becomes
    /// "HTML Parser". The second pass splits a lowercase letter from the next non-lowercase
    /// character, so "AvgSpeedSteps" becomes "Avg Speed Steps".
    /// </summary>
    public static string SplitCamelCase(this string str)
    {
        return Regex.Replace(
            Regex.Replace(
                str,
                @"(\P{Ll})(\P{Ll}\p{Ll})",
                "$1 $2"
            ),
            @"(\p{Ll})(\P{Ll})",
            "$1 $2"
        );
    }

    /// <summary>
    /// Echoes the input to the console, then falls back to a zero TimeSpan when it cannot be
    /// parsed, so callers get a value rather than an exception.
    /// </summary>
    public static TimeSpan ParseTimeSpan(string intervalStr)
    {
        Console.Write("{0,20}   ", intervalStr);
        if (TimeSpan.TryParse(intervalStr, out var interval))
        {
            return interval;
        }

        Console.WriteLine(intervalStr + "Can not be parsed as TimeSpan. Returning Empty Lifespan");
        return new TimeSpan();
    }

    public static void FindAndSetActiveParentPanelFromChildObject(GameObject childObject, bool active)
    {
        // GetComponentInParent checks the child itself as well as its ancestors, so a Panel on the
        // object itself also counts.
        if (childObject.GetComponentInParent<Panel>() != null)
        {
            childObject.GetComponentInParent<Panel>().SetPanelActive(active);
            return;
        }
        Debug.LogWarning("A Parent with a Panel component from this child was not found", childObject);
    }

    public static void FindAndCloseParentPopupMenuFromChildObject(GameObject childObj)
    {
        if (childObj.GetComponentInParent<Popup>() != null)
        {
            childObj.GetComponentInParent<Popup>().Close();
            return;
        }
        Debug.Log("Popup Parent on this Child was not found!", childObj);
    }
    
    public static GameObject InstantiateAndParentNewGO(GameObject parent, GameObject prefab)
    {
        var newGo = GameObject.Instantiate(prefab);
        // SetParent keeps the world position, so the local values are recomputed. Zeroing z and
        // resetting the scale to one undoes any depth or scale picked up from the parent.
        newGo.transform.SetParent(parent.transform);
        newGo.transform.localPosition = new Vector3(newGo.transform.localPosition.x, newGo.transform.localPosition.y, 0);
        newGo.transform.localScale = Vector3.one;
        
        return newGo;
    }
    
    public static void DisableGOChildInHierarchyAtIndex(GameObject parentObj, int index)
    {
        // The index counts from the end of the child list. With 5 children, index 0 picks child 4
        // and index 1 picks child 3. The disabled child is then moved to the end of the sibling
        // order.
        var childObj = parentObj.transform.GetChild(parentObj.transform.childCount - index - 1).gameObject;
        childObj.SetActive(false);
        childObj.transform.SetAsLastSibling();
    }

    public static void FindButtonsInGOAndInitializeTheirScrollRect(GameObject obj)
    {
        // GetComponentsInChildren without includeInactive skips buttons on inactive objects and
        // includes obj itself.
        foreach (var tinted in obj.GetComponentsInChildren<TintedButton>())
        {
            tinted.FindCorrectScrollRect();
        }
        
        foreach (var animBttn in obj.GetComponentsInChildren<AnimatedButton>())
        {
            animBttn.FindCorrectScrollRect();
        }
    }

    /// <summary>
    /// Reads a public field, not a property, by name from each item and returns the largest value.
    /// TimeSpan fields are compared as total milliseconds. The maximum starts at 0, so an empty
    /// collection or all-negative values give 0.
    /// </summary>
    public static float GetMaxValueFromPropertyNameAndCollection(string propertyName, dynamic collection)
    {
        if (propertyName == "") return 0;
        float maxValue = 0;
        foreach (var b in collection)
        {
            var objProperty = b.GetType().GetField(propertyName).GetValue(b);
            
            if (objProperty is TimeSpan) // if the object property is a lifeTime - time
            {
                if (maxValue < (float)objProperty.TotalMilliseconds)
                    maxValue = (float)objProperty.TotalMilliseconds;
            }
            else // if the object property is a number - distance, steps
            {
                if (maxValue < Convert.ToSingle(objProperty))
                    maxValue = Convert.ToSingle(objProperty);
            }
        }

        // Percentage fields always report 100 and speed fields report 80, whatever the data holds,
        // so the scale stays fixed across sessions.
        if (propertyName == nameof(SessionDetailOptions.WeightSupport) || propertyName == nameof(SessionDetailOptions.TotalLegActivity) ||
            propertyName == nameof(SessionDetailOptions.LeftLegActivity) || propertyName == nameof(SessionDetailOptions.RightLegActivity) ||
            propertyName == nameof(CompareAllSessionsOptions.AvgWeightSupport)|| propertyName ==  nameof(CompareAllSessionsOptions.AvgTotalLegActivity) ||
            propertyName == nameof(CompareAllSessionsOptions.AvgLeftLegActivity) || propertyName ==  nameof(CompareAllSessionsOptions.AvgRightLegActivity))
        {
            maxValue = 100;
        }
        else if (propertyName == nameof(SessionDetailOptions.SpeedSteps) || propertyName == nameof(CompareAllSessionsOptions.AvgSpeedSteps))
        {
            maxValue = 80;
        }
        
        return maxValue;
    }
    
    /// <summary>
    /// Halves the tick list until it fits the bar count. For example, 300 ticks with 100 bars go
    /// 300, 150, 75. When no halving is needed, the session's own list object is returned.
    /// </summary>
    public static List<Session.SessionTickData> GetSessionTickDataForOneSessionChartFormat(Session session, int maxNumberOfBars)
    {
        var result = session.SessionTickDataList;
        
        while(result.Count > maxNumberOfBars)
        {
            result = ResizeToHalf(result);   
        }

        return result;
    }

    /// <summary>
    /// Adjacent pairs are merged. Distance and steps are running totals, so the merged tick keeps the
    /// later reading's. Percentages and speed are averaged because they are rates. The merged tick
    /// keeps the time of its first reading.
    /// </summary>
    public static List<Session.SessionTickData> ResizeToHalf(List<Session.SessionTickData> origCollection)
    {
        var newCollection = new List<Session.SessionTickData>();
        
        // Integer division drops the last tick of an odd-length list, so 5 ticks become 2 and
        // index 4 is lost.
        var halfCount = origCollection.Count / 2;
        for (int i = 0; i < halfCount; i++)
        {
            Session.SessionTickData item = default(Session.SessionTickData);
            item.TimeOfRecord = origCollection[i * 2].TimeOfRecord; // first of the the two in whole
            item.TrackDistance = origCollection[i * 2+1].TrackDistance;
            item.NumberOfSteps = origCollection[i * 2+1].NumberOfSteps;
            item.WeightSupport = (origCollection[i * 2].WeightSupport + origCollection[i * 2+1].WeightSupport)/2;
            item.TotalLegActivity = (origCollection[i * 2].TotalLegActivity + origCollection[i * 2+1].TotalLegActivity)/2;
            item.LeftLegActivity = (origCollection[i * 2].LeftLegActivity + origCollection[i * 2+1].LeftLegActivity)/2;
            item.RightLegActivity = (origCollection[i * 2].RightLegActivity + origCollection[i * 2+1].RightLegActivity)/2;
            item.SpeedSteps = (origCollection[i * 2].SpeedSteps + origCollection[i * 2+1].SpeedSteps)/2;
            
            newCollection.Add(item);
        }
        
        return newCollection;
    }
    
    public static string GetPropertyName<T>(Expression<Func<T>> propertyLambda)
    {
        // A cast in the lambda body, such as boxing a value-type member to object, wraps the
        // member access in a UnaryExpression, so its operand is unwrapped.
        MemberExpression me = propertyLambda.Body is MemberExpression ? propertyLambda.Body as MemberExpression : (propertyLambda.Body as UnaryExpression).Operand as MemberExpression;

        if (me == null)
        {
            throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
        }

        return me.Member.Name;
    }

    public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
        // Moves the point into pivot-relative space, rotates it by the Euler angles and moves it
        // back.
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }
    
    public struct MeshEdge {
        public Vector3 v1;
        public Vector3 v2;
        public int v1Index;
        public int v2Index;
        /// <summary>
        /// Holds the offset of the triangle's first index in the mesh's triangle array, a multiple
        /// of 3, not the triangle's ordinal. The third triangle stores 6.
        /// </summary>
        public int triangleIndex;
        
        public MeshEdge(Vector3 aV1, Vector3 aV2, int indexV1,int indexV2, int aIndex)
        {
            v1 = aV1;
            v2 = aV2;
            v1Index = indexV1;
            v2Index = indexV2;
            triangleIndex = aIndex;
        }
    }

    public static List<MeshEdge> GetMeshEdges(Mesh mesh)
    {
        var aTriangles = mesh.triangles;
        var aVertices =  mesh.vertices;
        var resultEdges = new List<MeshEdge>();
        
        for(int i = 0; i < aTriangles.Length; i+=3 ) 
        {
            int indexV1 = aTriangles[i];
            int indexV2 = aTriangles[i+1];
            int indexV3 = aTriangles[i+2];
             
            var v1 = aVertices[indexV1];
            var v2 = aVertices[indexV2];
            var v3 = aVertices[indexV3];
         
            // Edges follow the triangle's winding order, so a neighbour that shares an edge and
            // has the same winding lists it reversed.
            resultEdges.Add(new MeshEdge(v1, v2, indexV1, indexV2, i));
            resultEdges.Add(new MeshEdge(v2, v3, indexV2, indexV3, i));
            resultEdges.Add(new MeshEdge(v3, v1, indexV3, indexV1, i));
        }

        return resultEdges;
    }

    public static List<MeshEdge> FindMeshBoundary(this List<MeshEdge> aEdges)
    {
        var edges = new List<MeshEdge>(aEdges);
        var duplicateEdges = new List<MeshEdge>();
        
        for (int i = edges.Count - 1; i >= 0; i--) 
        {
            MeshEdge edge1 = edges[i];
            
            // Edges are matched by vertex position, not index. Faces that share a position through
            // split vertices therefore still count as joined. Each interior edge finds its
            // reverse, so both directions end up in the removal list.
            var duplicates = edges.Where(o => o.v1 == edge1.v2 && o.v2 == edge1.v1).ToList();
            
            if (duplicates.Count > 0)
            {
                foreach (var duplicate in duplicates)
                {
                    duplicateEdges.Add(duplicate); 
                }
            }
        }
        
        foreach (var duplicateEdge in duplicateEdges)
        {
            // Remove deletes one equal entry per call, comparing the struct field by field.
            // Whatever remains has no reversed partner and forms the open boundary.
            edges.Remove(duplicateEdge);
        }
        
        return edges;
    }

    public static List<MeshEdge> SortMeshEdges(this List<MeshEdge> aEdges)
    {
        var resultEdges = new List<MeshEdge>(aEdges);
        // Builds chains greedily. For each position, the later edge that starts where the current
        // one ends is swapped into the next slot. When none exists, the chain breaks there and the
        // next slot keeps whatever edge it already held. Separate boundary loops therefore come
        // out one after another.
        for(int i = 0; i < resultEdges.Count - 2; i++ )
        {
        
            MeshEdge E = resultEdges[i];
            for (int j = i + 1; j < resultEdges.Count; j++) 
            {
                MeshEdge Enext = resultEdges[j];
                if (E.v2 == Enext.v1) 
                {

                    if (j == i + 1)
                    {
                        break;
                    }
                    resultEdges[j] = resultEdges[i + 1];
                    resultEdges[i + 1] = Enext;
                    break;
                }
            }
        }

        return resultEdges;
    }
}

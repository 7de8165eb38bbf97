/*
 * Interpolates the bone scales of a transform hierarchy between two poses recorded in XML, and can
 * record a hierarchy's current scales into such a file. LoadXmls reads six resources once into a
 * shared static list. Get lazily makes one instance per animal that holds the indexes of its two
 * documents. The first ApplyScale matches bones against both documents and fills a per-instance
 * cache of differing scale pairs. Later calls walk only that cache by bone name, so LoadXmls must
 * run before ApplyScale.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Rallaren;


public class HierarchyScaler
{
    private static HierarchyScaler tiger;
    private static HierarchyScaler wolf;
    private static HierarchyScaler bear;

    public int applyScaleInfo1Index;
    public int applyScaleInfo2Index;

    public string saveFileName;
    public Transform saveBoneRootTrans;

    private Dictionary<string, Tuple<Vector3, Vector3>> cache = new Dictionary<string, Tuple<Vector3, Vector3>>();
    private float lerpRate;

    /// <summary>
    /// Order follows fileNames in LoadXmls, and the indexes 0 to 5 set in Get depend on it.
    /// </summary>
    private static List<XmlDocument> scaleInfoXmls = new List<XmlDocument>();

    public static void LoadXmls()
    {
        // Only the first call loads, so later calls never reload.
        if (scaleInfoXmls.Count > 0)
            return;

        var fileNames = new string[] {
                "Xml/TigerCub",
                "Xml/TigerAdult",
                "Xml/wolfCub",
                "Xml/wolfAdult",
                "Xml/bearCub",
                "Xml/bearAdult"
            };

        for (int i = 0, iEnd = fileNames.Length; i < iEnd; i++)
        {
            TextAsset txt = (TextAsset)Resources.Load(fileNames[i]);
            var xml = new XmlDocument();
            xml.LoadXml(txt.text);

            scaleInfoXmls.Add(xml);
        }
    }

    /// <summary>
    /// Instances persist in static fields, so an animal's cache is shared by every caller and is
    /// never cleared. Any other enum value returns null.
    /// </summary>
    public static HierarchyScaler Get(PlayerAnimalType animalType)
    {
        switch (animalType)
        {
            case PlayerAnimalType.Tiger:
                if (tiger == null)
                {
                    tiger = new HierarchyScaler()
                    {
                        applyScaleInfo1Index = 0,
                        applyScaleInfo2Index = 1
                    };
                }

                return HierarchyScaler.tiger;
            case PlayerAnimalType.Wolf:
                if (wolf == null)
                {
                    wolf = new HierarchyScaler()
                    {
                        applyScaleInfo1Index = 2,
                        applyScaleInfo2Index = 3
                    };
                }

                return wolf;
            case PlayerAnimalType.Bear:
                if (bear == null)
                {
                    bear = new HierarchyScaler()
                    {
                        applyScaleInfo1Index = 4,
                        applyScaleInfo2Index = 5
                    };
                }

                return bear;
            default:
                return null;
        }
    }

    /// <summary>
    /// Records every descendant of saveBoneRootTrans, but not the root itself, as nested elements,
    /// each ending with a Scale child, and writes ./Assets/&lt;saveFileName&gt;.xml relative to the
    /// working directory.
    /// </summary>
    public void SaveHierarchyScale()
    {
        if (saveBoneRootTrans == null)
        {
            Debug.LogError("saveBoneRootTrans is null.");
            return;
        }

        var xmlDoc = new XmlDocument();
        xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes"));

        var root = xmlDoc.CreateNode(XmlNodeType.Element, StringConstants.HierarchyScaleInfo, string.Empty);
        xmlDoc.AppendChild(root);

        for (int i = 0, iEnd = saveBoneRootTrans.childCount; i < iEnd; i++)
        {
            var child = saveBoneRootTrans.GetChild(i);
            SaveBoneScale(xmlDoc, child, root);
        }

        xmlDoc.Save("./Assets/" + saveFileName + ".xml");
    }

    private void SaveBoneScale(XmlDocument xmlDoc, Transform bone, XmlNode root)
    {
        // Spaces are removed because XML element names cannot contain them.
        var boneNode = xmlDoc.CreateNode(XmlNodeType.Element, bone.name.Replace(" ", string.Empty), string.Empty);
        root.AppendChild(boneNode);

        for (int i = 0, iEnd = bone.childCount; i < iEnd; i++)
        {
            var child = bone.GetChild(i);
            SaveBoneScale(xmlDoc, child, boneNode);
        }

        var elem = xmlDoc.CreateElement(StringConstants.Scale);
        // "G9" gives nine significant digits per component, enough to round-trip a float.
        elem.InnerText = bone.localScale.ToString("G9");

        boneNode.AppendChild(elem);
    }

    public void ApplyScale(Transform targetTrans, float lerpRate_)
    {
        if (targetTrans == null)
        {
            Debug.LogError("targetTrans is null.");
            return;
        }

        // Both indexes must fall inside the loaded list, which holds only after LoadXmls has run.
        if (scaleInfoXmls.Count <= applyScaleInfo1Index || scaleInfoXmls.Count <= applyScaleInfo2Index)
        {
            Debug.LogError("invalid scaleInfoIndex.");
            return;
        }

        // Kept in a field so both recursive helpers read the same rate.
        lerpRate = lerpRate_;

        // An empty cache marks the first call. If that call found no bones with differing scales,
        // the cache stays empty and every call walks the XML again.
        if (cache.Count <= 0)
        {
            var xml0 = scaleInfoXmls[applyScaleInfo1Index];
            var xml1 = scaleInfoXmls[applyScaleInfo2Index];

            var info0Root = xml0.SelectSingleNode(StringConstants.HierarchyScaleInfo);
            var info1Root = xml1.SelectSingleNode(StringConstants.HierarchyScaleInfo);
            // The target itself is never scaled. Its children are matched against the top-level
            // elements.
            for (int i = 0, iEnd = targetTrans.childCount; i < iEnd; i++)
            {
                var child = targetTrans.GetChild(i);
                SetBoneScaleNotCache(child, info0Root, info1Root);
            }
        }
        else
        {
            for (int i = 0, iEnd = targetTrans.childCount; i < iEnd; i++)
            {
                var child = targetTrans.GetChild(i);
                SetBoneScaleCache(child);
            }
        }
    }

    private void SetBoneScaleNotCache(Transform bone, XmlNode root1, XmlNode root2)
    {
        var boneName = bone.name.Replace(StringConstants.Space, string.Empty);
        var boneNode1 = root1.SelectSingleNode(boneName);
        var boneNode2 = root2.SelectSingleNode(boneName);

        // A bone missing from either document is skipped together with its whole subtree.
        if (boneNode1 == null || boneNode2 == null)
            return;

        for (int i = 0, iEnd = bone.childCount; i < iEnd; i++)
        {
            var child = bone.GetChild(i);
            SetBoneScaleNotCache(child, boneNode1, boneNode2);
        }

        var scale0 = Util.Calc.StringToVector3(boneNode1.SelectSingleNode(StringConstants.Scale).InnerText);
        var scale1 = Util.Calc.StringToVector3(boneNode2.SelectSingleNode(StringConstants.Scale).InnerText);

        // Bones with equal scales are neither cached nor written, so they keep their current
        // localScale.
        if (scale0 == scale1)
            return;

        // Keyed by the unstripped name. Two bones with the same name make Add throw.
        cache.Add(bone.name, new Tuple<Vector3, Vector3>(scale0, scale1));

        // Per-axis lerp, with the rate clamped to 0..1. For example, x going from 1.0 to 2.0 at
        // rate 0.25 gives 1.25.
        bone.localScale = new Vector3(Mathf.Lerp(scale0.x, scale1.x, lerpRate), Mathf.Lerp(scale0.y, scale1.y, lerpRate), Mathf.Lerp(scale0.z, scale1.z, lerpRate));
    }

    private void SetBoneScaleCache(Transform bone)
    {
        // Walks the whole hierarchy and looks bones up only by name, so any bone whose name is in
        // the cache is scaled.
        for (int i = 0, iEnd = bone.childCount; i < iEnd; i++)
        {
            var child = bone.GetChild(i);
            SetBoneScaleCache(child);
        }

        Tuple<Vector3, Vector3> scaleTuple = null;
        if (!cache.TryGetValue(bone.name, out scaleTuple))
            return;

        var scale0 = scaleTuple.Item1;
        var scale1 = scaleTuple.Item2;

        bone.localScale = new Vector3(Mathf.Lerp(scale0.x, scale1.x, lerpRate), Mathf.Lerp(scale0.y, scale1.y, lerpRate), Mathf.Lerp(scale0.z, scale1.z, lerpRate));
    }
}

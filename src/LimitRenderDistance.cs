/*
 * Applies per-layer culling distances to the camera on the same object, turning the inspector list
 * of layer names and distances into the 32-slot array that Camera.layerCullDistances expects; it
 * runs once, in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LayerRenderLimitData
{
    public string LayerName;
    public float RenderDistance = 200;
}
public class LimitRenderDistance : MonoBehaviour
{
    Camera SelfCamera;
    public List<LayerRenderLimitData> RenderLimitData = new List<LayerRenderLimitData>();

    void Awake()
    {
        SelfCamera = GetComponent<Camera>();

        if (SelfCamera != null)
        {
            float[] RenderData = new float[32];
            for (int i = 0; i < RenderLimitData.Count; i++)
            {
                // Layer names are resolved at runtime; a LayerName that matches no layer in the
                // project's layer settings is skipped.
                int layer = LayerMask.NameToLayer(RenderLimitData[i].LayerName);
                if (layer >= 0)
                {
                    // Slots for unlisted layers stay 0, which makes Unity cull them at the far
                    // clip plane; a layer named twice keeps the last entry's distance.
                    RenderData[layer] = RenderLimitData[i].RenderDistance;
                }
            }

            SelfCamera.layerCullDistances = RenderData;
        }
        else
        {
            Debug.LogError("LimitRenderDistance was not attached to a camera!", gameObject);
        }
    }
}

/*
 * Collects materials and meshes made at runtime and destroys them when the GameObject carrying
 * this component is destroyed. Callers register objects through the add methods, and Unity then
 * invokes OnDestroy, which destroys each registered asset and empties both lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MeldeMex
{
    public class CleanupBehaviour : MonoBehaviour
    {
        private List<Material> mMaterials = new List<Material>();
        private List<Mesh> mMeshes = new List<Mesh>();

        public void addMaterial(Material material)
        {
            // The membership check keeps a material from being listed, and so destroyed, twice.
            if (!mMaterials.Contains(material))
            {
                mMaterials.Add(material);
            }
        }

        public void addMaterials(Material[] materials)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                mMaterials.Add(materials[i]);
            }
        }

        public void addMesh(Mesh mesh)
        {
            mMeshes.Add(mesh);
        }

        public void OnDestroy()
        {
            for (int i = 0; i < mMaterials.Count; i++)
            {
                Destroy(mMaterials[i]);
            }
            mMaterials.Clear();

            for (int i = 0; i <  mMeshes.Count; i++)
            {
                Destroy(mMeshes[i]);
            }
            mMeshes.Clear();
        }
    }
}

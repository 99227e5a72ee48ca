/*
 * Runs in edit mode as well as play mode. It writes each group's x and y as _UVOffset into a
 * MaterialPropertyBlock applied to every picture's MeshRenderer. Pictures can then differ without
 * needing separate materials.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PictureManager : MonoBehaviour
{

    [System.Serializable]
    public class PictureGroup
    {
        public float x, y;
        public GameObject[] Pictures;
    }

    public PictureGroup[] groups;

    void Awake()
    {
        MaterialPropertyBlock mPB = new MaterialPropertyBlock();

        foreach (PictureGroup pg in groups)
        {
            foreach (GameObject g in pg.Pictures)
            {
                if (g != null)
                {
                    // One block is shared, so the vector is set again before every
                    // SetPropertyBlock call to give each renderer its own group's offset.
                    mPB.SetVector("_UVOffset", new Vector4(pg.x, pg.y, 0));
                    g.GetComponent<MeshRenderer>().SetPropertyBlock(mPB);
                }
            }
        }
    }
}

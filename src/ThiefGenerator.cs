/*
 * Randomises a thief's look on Awake. Both accessories start hidden, then SetPhysicality picks
 * blend-shape weights on the skinned mesh and may show the ponytail and backpack. It marks the
 * parent Thief female when blend shape 0 is set to 100, and on an invisible level it hides both
 * accessories again.
 */
using UnityEngine;

public class ThiefGenerator : MonoBehaviour
{
    public GameObject PonyTail;
    public GameObject BackPack;

    private void Awake()
    {
        PonyTail.SetActive(false);
        BackPack.SetActive(false);
        SetPhysicality(GetComponentInChildren<SkinnedMeshRenderer>());
    }

    public void SetPhysicality(SkinnedMeshRenderer rend)
    {
        // Sex
        int chance = Random.Range(0, 2);
        // Integer Random.Range excludes the upper bound, so chance is 0 or 1 with equal odds.
        if (chance == 0) { rend.SetBlendShapeWeight(0, 0.0f); }
        if (chance == 1) {
            PonyTail.SetActive(true);
            rend.SetBlendShapeWeight(0, 100.0f);
            // Requires a Thief component on the direct parent transform.
            transform.parent.GetComponent<Thief>().isFemale = true;
        }

        // Breast mass
        float weight = Random.Range(-100.0f, 100.0f);
        // A draw of -30 sets shape 1 to 0 and shape 2 to 30; a draw of 40 sets shape 1 to 40 and
        // shape 2 to 0.
        if (weight < 0.0f)
        {
            rend.SetBlendShapeWeight(1, 0.0f);
            rend.SetBlendShapeWeight(2, -weight);
        }
        else
        {
            rend.SetBlendShapeWeight(1, weight);
            rend.SetBlendShapeWeight(2, 0.0f);
        }

        // BodySize 
        rend.SetBlendShapeWeight(3, Random.Range(0, 101));

        //Bag? (35% chance)
        if (Random.Range(0.0f, 100.0f) > 65.0f)
        {
            BackPack.SetActive(true);
        }

        // This runs after the random picks, so it overrides them for invisible levels.
        if (GameUI.InvisibleLevel == true)
        {
            PonyTail.SetActive(false);
            BackPack.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // The accessories are destroyed together with the generator, and the null checks skip any
        // already destroyed.
        if(BackPack != null) { Destroy(BackPack); }
        if(PonyTail != null) { Destroy(PonyTail); }
    }
}

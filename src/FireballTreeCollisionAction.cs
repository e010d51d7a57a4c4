/*
 * When run, spawns the effect prefab as a child of the assigned tree, removes it after 15 seconds
 * and swaps the tree's renderer material. Awake publishes the component through the static
 * Instance, so the last one to awake is the one reachable there.
 */
using UnityEngine;

public class FireballTreeCollisionAction : TransformAction
{
    public GameObject effectPrefab;
    public GameObject effect { get; set; }
    public GameObject tree { get; set; }
    public Material treeMaterial;
    public bool Enabled = true;

    public static FireballTreeCollisionAction Instance { get; set; }
    void Awake()
    {
        Instance = this;
    }

    protected override void OnRun()
    {
        if (Enabled && effectPrefab != null && tree != null)
        {
            effect = Instantiate(effectPrefab, tree.transform);
            Destroy(effect, 15);

            //Change the Tree Material
            if (treeMaterial != null && tree != null)
            {
                Renderer rend = tree.GetComponent<Renderer>();
                rend.material = treeMaterial;
            }
        }
    }

}

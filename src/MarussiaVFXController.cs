/*
 * Plays a dissolve effect on this object's material. Start caches both shaders and this renderer's
 * material instance, and assigns that same instance to some objects of the parent car skin.
 * PlayVFX restarts a coroutine that swaps in the dissolve shader and drives its progress from 1
 * down to 0 over effectTime. Meanwhile the particle system moves from the start to the end
 * position. The Standard shader is restored afterwards.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MarussiaVFXController : MonoBehaviour
{
    [SerializeField] private ParticleSystem particleSystem;
    [SerializeField] private Vector3 systemStartPos;
    [SerializeField] private Vector3 systemEndPos;
    private Material material;
    private int dissolvePropertyID;
    private Shader VFXShader;
    private Shader StandardShader;
    [SerializeField] private float effectTime = 3f;

    private void Start()
    {
        VFXShader = Shader.Find("THS/TRON_DisolveVFX");
        StandardShader = Shader.Find("Standard");
        particleSystem.Stop();   
        // Reading .material creates a per-renderer instance, which OnDestroy destroys.
        material = GetComponent<MeshRenderer>().material;
        material.shader = StandardShader;
        
        var CarChassisSkin = GetComponentInParent<CarSkin>();
        var objects = CarChassisSkin.skins[5].objectsToEnable;
        // Skips the first and last entries of skin index 5's objects.
        for (int i = 1; i < objects.Length-1; i++)
        {
            objects[i].GetComponent<MeshRenderer>().material = material;
        }

        dissolvePropertyID = Shader.PropertyToID("_DissolveProgress");
    }

    public void PlayVFX()
    {
        // Stopping first makes a repeat call restart from zero instead of running two loops on one
        // material.
        StopAllCoroutines();
        StartCoroutine(VFX());
    }

    IEnumerator VFX()
    {
        material.shader = VFXShader;
        particleSystem.Play();
        float currTime = 0f;
        float effectProgress = 0f;
        while (currTime < effectTime)
        {
            currTime += Time.deltaTime;
            effectProgress = Mathf.InverseLerp(0f, effectTime, currTime);
            // Emission stops after 70% progress, e.g. 2.1 s into a 3 s effect.
            if (effectProgress > 0.7f)
            {
                particleSystem.Stop();
            }

            particleSystem.transform.localPosition = Vector3.Lerp(systemStartPos, systemEndPos, effectProgress);
            material.SetFloat(dissolvePropertyID, 1f - effectProgress);
            yield return null;
        }
        
        material.shader = StandardShader;
    }

    private void OnDestroy()
    {
        Destroy(material);
    }
}

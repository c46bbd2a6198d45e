/*
 * Keeps one static Previewer and switches its camera off each frame while isPainting is false.
 */
using UnityEngine;

public class Previewer : MonoBehaviour
{
    public static Previewer instance;
    public Camera previewerCamera;
    public MeshRenderer[] body;
    public bool isPainting;

    void Awake()
    {
        if(instance != null)
        {
            // The older object is destroyed, so the newest Previewer wins.
            Destroy(instance.gameObject);
        }
        instance = this;
    }
    private void LateUpdate()
    {
        if(!isPainting)
        {
            previewerCamera.enabled = false;
        }
    }
}

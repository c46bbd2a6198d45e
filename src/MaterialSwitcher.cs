/*
 * On start, loads the renderer's material from Resources by name: openGL2Name on OpenGL ES 2
 * devices, openGL3Name on any other graphics API.
 */
using UnityEngine;

public class MaterialSwitcher : MonoBehaviour
{
	public string openGL2Name;

	public string openGL3Name;

	private void Start()
	{
		if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2)
		{
			GetComponent<MeshRenderer>().material = Resources.Load<Material>(openGL2Name);
		}
		else
		{
			GetComponent<MeshRenderer>().material = Resources.Load<Material>(openGL3Name);
		}
	}
}

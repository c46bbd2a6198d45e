/// <summary>
/// Forwards shake requests to the static CameraFX, ignoring them while unset.
/// </summary>
public static class CameraEffect
{
    public static CarCameras CameraFX;

	public static void Shake(UnityEngine.Vector3 power){
		if(CameraFX!=null)
			CameraFX.Shake(power);
	}
}

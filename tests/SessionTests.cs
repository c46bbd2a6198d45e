using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class SessionTests : GameTest
{
	[Fact]
	public void J01_SpawnsSelectedCarWithCooldownsFromPrefs()
	{
		ObscuredPrefs.SetInt("selectedCar", 0);
		ObscuredPrefs.SetInt("selectedSkin0", 0);
		ObscuredPrefs.SetInt(GameScene.CarPrefab + "0spikescd", 3);
		ObscuredPrefs.SetInt(GameScene.CarPrefab + "0blockcd", 3);
		var scene = Spawn(4);
		var car = scene.Car;
		Assert.NotNull(car);
		Assert.True(car.GetComponent<PhotonView>().isMine);
		Assert.Contains(scene.spawner.respawnPosition, p => p.transform.position == car.transform.position);
		Assert.Same(car.transform, CarCameras.instance.target);
		Assert.Same(UIObject.instance.setTouchThrottle, car.GetComponent<MobileArrowCarController>().throttleButton.texture);
		Assert.Same(UIObject.instance.setWheelWheel, car.GetComponent<WheelCarController>().wheelButton);
		Assert.Equal(93, UIObject.instance.playerSpikesBlock.spikesCooldown);
		Assert.Equal(144, UIObject.instance.playerSpikesBlock.blockCooldown);
	}
}

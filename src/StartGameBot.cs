using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Rallaren;
using Random = UnityEngine.Random;

public class StartGameBot : MonoBehaviour
{
	public static bool isBot = false;

	private static PlayerAnimalType animalType;

	/// <summary>
	/// A "-bot" argument joins the server given by the manager's address and "-port" as a player
	/// with no UI: it takes a random animal with its basic skin and no skill, and joins the first
	/// open flock of that animal or makes its own. Otherwise this component does nothing.
	/// </summary>
	void Start()
	{
		String[] arguments = Environment.GetCommandLineArgs();
		for (int i = 0; i < arguments.Length; i++)
		{
			if (arguments[i] == "-bot")
			{
				isBot = true;
				break;
			}
		}

		if (isBot)
		{
			var manager = MyNetworkManager.instance;
			manager.nickName = "Bot" + Random.Range(1000, 10000).ToString();
			manager.playerSessionId = Random.Range(0, int.MaxValue).ToString();
			manager.networkPort = Util.Get.PortFromCommandLineArgs();
			manager.StartClient(null, Util.Get.NetworkConnectionConfig(false));
			// The manager outlives this scene.
			manager.StartCoroutine(EnterGame());
		}
	}

	static IEnumerator EnterGame()
	{
		// Ready once the game scene is loaded; the server answers only ready connections.
		while (!ClientScene.ready)
		{
			yield return null;
		}

		animalType = (PlayerAnimalType)Random.Range(0, 3);
		GameScene.instance.OnSkillChoice(animalType, 0, null);
	}

	public static void OnFlockList(FlockListMessage message)
	{
		var manager = MyNetworkManager.instance;
		for (int i = 0; i < message.flockInfos.Length; i++)
		{
			FlockInfo info = message.flockInfos[i];
			if (info.isPrivate || info.memberLevels.Length >= Constants.maxPlayerFlockMemberCount)
			{
				continue;
			}

			var memberMessage = new StartFlockMemberMessage()
			{
				animalType = animalType,
				nickName = manager.nickName,
				skinIndex = 0,
				selectedFlockSerial = info.serial,
				startLevel = Util.Get.StartLevel(),
				skillTypes = null
			};
			manager.client.Send((short)GameMsgType.StartFlockMember, memberMessage);
			return;
		}

		var masterMessage = new StartFlockMasterMessage()
		{
			animalType = animalType,
			nickName = manager.nickName,
			skinIndex = 0,
			flockName = manager.nickName,
			flockPassword = string.Empty,
			skillTypes = null
		};
		manager.client.Send((short)GameMsgType.StartFlockMaster, masterMessage);
	}
}

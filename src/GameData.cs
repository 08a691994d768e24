/*
 * An editor-created asset naming the asset bundles and the scene bundle that SceneLoader receives
 * for one game setup.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameData", menuName = "Kubb/GameData")]
public class GameData : ScriptableObject
{
	[SerializeField] private List<string> _bundles;
	[SerializeField] private string _sceneBundle;

	public IReadOnlyList<string> Bundles => _bundles;
	public string SceneBundle => _sceneBundle;
}

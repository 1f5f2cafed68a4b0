using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide race state, reachable through the static instance only while this component is
/// enabled. It holds cameras, goal times and time-scale values, and raises the start and goal
/// events when their flags change from false to true.
/// </summary>
public class RaceDatabase : MonoBehaviour
{
	public static RaceDatabase instance = null;

	public delegate void EventHandler();
	public event EventHandler onPlayerGoal;
	public event EventHandler onEnemyGoal;
	public event EventHandler onRaceStart;

	void OnEnable()
	{
		instance = this;
	}
	void OnDisable()
	{
		instance = null;
	}

	public string playerPathName = "PlayerPath";
	public string enemyPathName = "EnemyPath";
	public GameObject uiMainPrefab;
	public float raceTime;

	public GameObject audioListener;
	public GameObject[] raceCameras;

	public GameObject uiMainObject;
	public bool playerWon = false;
	public float playerGoalTime = Mathf.Infinity;
	public float enemyGoalTime = Mathf.Infinity;
	public float enemyPredictionGoalTime = Mathf.Infinity;

	public float gameTimeScale = 1f;
	public float targetGameTimeScale = 1f;
	public float gameTimeScaleSlerpSpeed = 1f;
	
	private Camera _mainCamera;
	public Camera mainCamera {
		get {
			return _mainCamera;
		}
		// Deactivates the previous camera and activates the new one. It broadcasts OnChangeCamera
		// from the new camera with the previous camera, or with itself when there was none.
		set {
			if(_mainCamera != null)
			{
				_mainCamera.gameObject.SetActive(false);
			}
			if(value != null)
			{
				value.gameObject.SetActive(true);
				if(_mainCamera == null)
				{
					value.gameObject.BroadcastMessage("OnChangeCamera", value, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					value.gameObject.BroadcastMessage("OnChangeCamera", _mainCamera, SendMessageOptions.DontRequireReceiver);
				}
			}
			_mainCamera = value;
		}
	}

	public List<GameObject> allCars {
		get
		{
			// Player first, then enemy, each looked up by tag on every access, so missing cars are
			// simply left out.
			List<GameObject> carList = new List<GameObject>();

			GameObject car = playerCar;
			if(car != null) { carList.Add(car); }
			car = enemyCar;
			if(car != null) { carList.Add(car); }

			return carList;
		}
	}
	
	public List<GameObject> driftGuideLineList = new List<GameObject>();
	
	public GameObject playerCar { get {
			return GameObject.FindGameObjectWithTag("Player");
		}
	}
	
	public GameObject enemyCar { get {
			return GameObject.FindGameObjectWithTag("Enemy");
		}
	}

	public RaceUIScript RaceUI { get {
			if(uiMainObject != null)
			{
				return uiMainObject.GetComponent<RaceUIScript>();
			}
			return null;
		}
	}

	protected bool _playerGoaled = false;
	public bool playerGoaled {
		get {
			return _playerGoaled;
		}
		set {
			// The event fires only on a false-to-true change; resetting to false and back to true
			// fires it again.
			if(_playerGoaled == false && value == true)
			{
				if(onPlayerGoal != null) { onPlayerGoal(); }
			}
			_playerGoaled = value;
		}
	}
	protected bool _enemyGoaled = false;
	public bool enemyGoaled {
		get {
			return _enemyGoaled;
		}
		set {
			if(_enemyGoaled == false && value == true)
			{
				if(onEnemyGoal != null) { onEnemyGoal(); }
			}
			_enemyGoaled = value;
		}
	}
	protected bool _raceStarted = false;
	public bool raceStarted {
		get {
			return _raceStarted;
		}
		set {
			if(_raceStarted == false && value == true)
			{
				if(onRaceStart != null) { onRaceStart(); }
			}
			_raceStarted = value;
		}
	}

	public static bool isPlayer(GameObject car)
	{
		return car.tag == "Player";
	}

	public Material debugRoadLineMaterial;

	public void Update()
	{
		// Keeps the sound listener transform following whichever camera is current.
		if(_mainCamera != null)
		{
			SoundManager.audioListnerTransform = _mainCamera.transform;
		}
	}
}

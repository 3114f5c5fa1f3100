/*
 * Keeps one persistent instance that tracks the device's network reachability, checking on a timer
 * driven by Update. The interval is 15 seconds when a LevelController object exists at Awake and 5
 * seconds otherwise, and the first check comes one second after Start. A check either marks the
 * device offline at once or runs the checkConnection coroutine, which reads reachability again at
 * the end of the frame and then sets the checked flag. isConnected is true only after a check has
 * completed and found the device reachable.
 */
using System;
using System.Collections;
using UnityEngine;

public class InternetConnectionManager : MonoBehaviour
{
	public float connectionCheckInterval = 5.0f;
	public float ingameConnectionCheckInterval = 15.0f;
	public float pingTimeOutInSecounds = 1.0f;
	
	public string[] pingUrlList = { "google-public-dns-a.google.com", "www.ebay.com", "facebook.com"  };
	public string[] androidPingUrlList = { "facebook.com", "live.com", "time.is", "en.wikipedia.org/wiki/Blebleble" };

	private static InternetConnectionManager _instance;
	public static InternetConnectionManager Instance
	{
		get
		{
			return _instance != null ? _instance : null;
		}
	}

	private float _connectionCheckTime;
	public float _connectionCheckInterval = 5.0f;
	private bool _internetReachability;
	private bool _isConnected;
	private bool _connectionChecked = false;
	private bool _checkConnectionRunning;

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}

		if (GameObject.Find("LevelController") != null)
		{
			// A duplicate destroys itself, but its Awake still sets the interval on the surviving
			// instance, so the most recently loaded scene decides the interval.
			Instance.setCheckConnectionInterval(ingameConnectionCheckInterval);
		}
		else
		{
			Instance.setCheckConnectionInterval(connectionCheckInterval);
		}
	}

	private void Start()
	{
		_connectionCheckTime = Time.time + 1.0f;
		_checkConnectionRunning = false;
		_connectionChecked = false;
		_internetReachability = true;
		_isConnected = true;
	}

	private void Update()
	{
		if (Time.time >= _connectionCheckTime)
		{
			_connectionCheckTime = Time.time + _connectionCheckInterval;
			
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				_internetReachability = false;
				_connectionChecked = true;
				_isConnected = false;
			}
			else
			{
				_internetReachability = true;
			}

			if (_internetReachability && !_checkConnectionRunning)
			{
				StartCoroutine(checkConnection());
			}
		}
	}

	public bool getInternetReachability()
	{
		return _internetReachability;
	}

	public void setCheckConnectionInterval(float checkIntervalInSeconds)
	{
		_connectionCheckInterval = checkIntervalInSeconds;
	}

	public bool isConnected()
	{
		return (_isConnected && _connectionChecked);
	}
	
	public bool wasConnectionChecked()
	{
		return _connectionChecked;
	}

	public void forceCheckConnection(float delay = 0f)
	{
		_connectionCheckTime = Time.time + delay;
		// Clearing the checked flag makes isConnected false until the next check, which starts
		// after delay seconds.
		_connectionChecked = false;
	}

	public IEnumerator checkConnection(Action isOnlineAction = null, Action isOfflineAction = null)
	{
		// The running flag stops Update from starting a second coroutine while this one waits for
		// the end of the frame.
		_checkConnectionRunning = true;
		yield return CoroutineUtils.General.WaitForEndOfFrame;
		_isConnected = Application.internetReachability != NetworkReachability.NotReachable;

		if (_isConnected && isOnlineAction != null)
		{
			isOnlineAction();
		}
		else if (!_isConnected && isOfflineAction != null)
		{
			isOfflineAction();
		}
		_checkConnectionRunning = false;
		_connectionChecked = true;
	}

	private void netCmd()
	{
	}
}

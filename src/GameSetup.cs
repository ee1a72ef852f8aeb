/*
 * Runs the main menu of a networked multiplayer game. A singleton that persists across scenes
 * loads the player's profile from PlayerPrefs and an HTTP backend, and shows the Facebook picture
 * and friends. It keeps a lobby Client connected on port 4569 and sends pipe-separated CPLAY
 * commands through it, using bet amounts parsed from "N GOLD" text fields. Joining a table or
 * accepting a challenge closes that lobby client, then opens a new Client on the table port after
 * one second. A reachability check reschedules itself every second for as long as the object
 * lives.
 */
using Facebook.Unity;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameSetup : MonoBehaviour {

	public GameObject serverPrefab, clientPrefab;
	public Image profileImage;
	public Text name;
	public Text coins;
	public Text gems;
	/// <summary>
	/// Set in Start. Because the object is kept with DontDestroyOnLoad, this one reference stays
	/// valid across scene loads.
	/// </summary>
	public static GameSetup instance;
	GameObject clientObject;
	/// <summary>
	/// Slot i here fills Names[i]. Empty texts become "Player i+1".
	/// </summary>
	public Text[] NameTexts = new Text[4];
	/// <summary>
	/// The first toggle that is on picks Count: index 0, 1 or 2 gives 2, 3 or 4 players.
	/// </summary>
	public Toggle[] PlayerCountToggles = new Toggle[3];
	public string hostAddress = "203.0.113.10";
	public GameObject loading;
	public GameObject connectionError;
	public GameObject exitScreen;

	public GameObject notificationPanel;
	public GameObject privatePanel;
	/// <summary>
	/// Game size sent to the server. Value 2 reads bet2, other values read bet4, and the private
	/// and challenge paths use 1.
	/// </summary>
	int Players;

	public static int Count = 2;
	public static string[] Names = new string[4];
	private string deviceID;
	int betAmount;
	int betAmountprivate;
	public InputField bet1;
	public InputField bet2;
	public InputField bet4;
	private string tableID;
	public bool isHostofTable = false;
	public InputField tableIdToJoin;

	public string serverURL = "http://game-backend.example/ludo_supreme";
	private string localURL= "192.168.1.117:8080";
	private string loginURL = "/user/login";
	private string loginDetailURL = "/user/detail";
	public Image loadingimage;
	public Image flag;

	public SimpleObjectPool ObjectPool;
	public Image notifyImg;
	// Displays friends retrieved per API call
	public Transform contentPanel;

	// List of all friends retrieved from API call
	List<friends> friendList;

	/// <summary>
	/// Static, and read only when connectToSpawnServer sends a CCHALLANGE message.
	/// </summary>
	static public string friendfbID;
	static public string friendfbname;

	/// <summary>
	/// Lobby client created by connectToServer. Loading, createPrivateTable and
	/// connectToSpawnServer send through it, so connectToServer must have run first.
	/// </summary>
	Client client;
	private void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		instance = this;
		DontDestroyOnLoad(this.gameObject);

		global::PlayGame.cheatActive = false;
		Application.runInBackground = true;
		name.text = PlayerPrefs.GetString("Name");
		deviceID = SystemInfo.deviceUniqueIdentifier;
		
		if (SceneManager.GetActiveScene().name == "MainMenu") {
			deviceID = SystemInfo.deviceUniqueIdentifier;
		}
		// Starts the one-second reachability loop through checkNetwork.
		isConnectedToInternet();

		coins.text = PlayerPrefs.GetInt("Coins").ToString();
		gems.text = PlayerPrefs.GetInt("Gems").ToString();
		bet1.text = "500 GOLD";
		bet2.text = "500 GOLD";
		bet4.text = "500 GOLD";

		// Uses the stored "id", which is 0 if no login has ever saved one.
		StartCoroutine(getDetail());
		if (FB.IsLoggedIn) {
			FB.API("/me/picture?type=square&height=150&width=150", HttpMethod.GET, DisplayProfilePic);
			GetFriendsPlayingThisGame();
		}

		// Players and betAmount are still zero here, so the lobby client starts with game and bet
		// 0.
		connectToServer();
		
	}
	#region UI Callbacks
	private void Update()
	{
		if (Input.GetKey(KeyCode.Escape)) {
			exitScreen.gameObject.SetActive(true);
		}
		
	}
	public void closeGame()
	{
		Application.Quit();
	}
	public void closeExitScreen()
	{
		exitScreen.gameObject.SetActive(false);
	}
	public void PlayGame(int level)
	{
		// LoadScene takes effect on the next frame, so the two updates below still read this
		// scene's toggles and name texts.
		SceneManager.LoadScene(2);
		UpdatePlayerCount();
		UpdatePlayerNames();
	}

	public void loginAsGuest()
	{
		StartCoroutine(loginToDB());
	}

	void DisplayProfilePic(IGraphResult result)
	{
		if (result.Texture != null) {
			// Display the result
			profileImage.sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2());
		}
	}

	// Get Friends playing this game
	public void GetFriendsPlayingThisGame()
	{
		string query = "/me/friends";
		FB.API(query, HttpMethod.GET, result =>
		{
			Debug.Log(result.RawResult);
			JSONNode.Parse(result.RawResult);
			// JsonUtility maps the response into Root, whose data list becomes friendList.
			Root dataJson = JsonUtility.FromJson<Root>(result.RawResult);
			friendList = dataJson.data;
			Debug.Log("Facebook Friends " + friendList.Count);

			populateFriendsList();
		});
	}

	void populateFriendsList()
	{
		// Clean up previous list elements
		foreach (Transform child in contentPanel.transform) {
			Destroy(child.gameObject);
		}

		// Create a list item for each friend in list
		for (int i = friendList.Count - 1; i >= 0; i--) {
			friends friend = friendList[i];
			// Get new object from pool
			GameObject newObj = ObjectPool.GetObject();
			// Set parent and reset scale
			newObj.transform.SetParent(contentPanel, false);

			FriendListItem newObjListing = newObj.GetComponent<FriendListItem>();
			newObjListing.Setup(friend);
		}
	}

	public void Play1VS1(int level)
	{
		SceneManager.LoadScene(level);
	}
	#endregion 

	public void PrivateCreated(string port, int level)
	{
		tableID = port;
		Debug.Log("Table ID = " + port);
		SceneManager.LoadScene(level);

	}

	public void Loading(int game)
	{
		Players = game;
		if (Players == 2) {
			// "1500 GOLD" splits on the space, and int.Parse turns "1500" into 1500. A first token
			// that is not a number throws.
			string[] s = bet2.text.Split(' ');
			betAmount = int.Parse(s[0]);
		}
		else {
			string[] s = bet4.text.Split(' ');
			betAmount = int.Parse(s[0]);
		}
		PlayerPrefs.SetInt("bet", betAmount);
		loading.gameObject.SetActive(true);

		// Field order is name, id, current lobby player count, game size, bet. For example
		// "CPLAY|Name|7|1|4|1500".
		client.send("CPLAY|" + PlayerPrefs.GetString("Name") + "|" + PlayerPrefs.GetInt("id") + "|" + client.players.Count + "|" + Players + "|" + PlayerPrefs.GetInt("bet"));
	}
	public void createPrivateTable()
	{
		loadingimage.gameObject.SetActive(true);
		string[] s = bet4.text.Split(' ');
		betAmountprivate = int.Parse(s[0]);
		Players = 1;
		isHostofTable = true;
		PlayerPrefs.SetInt("bet", betAmountprivate);
		// A private table sends 1 as both the count field and the game size, and this client is
		// marked as host.
		client.send("CPLAY|" + PlayerPrefs.GetString("Name") + "|" + PlayerPrefs.GetInt("id") + "|" + Players + "|" + Players + "|" + PlayerPrefs.GetInt("bet"));

	}

	public void joinPrivateTable()
	{
		loadingimage.gameObject.SetActive(true);
		string[] s = bet4.text.Split(' ');
		betAmountprivate = int.Parse(s[0]);
		Players = 1;
		// Closes the lobby socket and starts the delayed table connection. That coroutine runs on
		// this persistent object, so the scene load below does not stop it.
		connectToSpawnServer(tableIdToJoin.text);
		isHostofTable = false;
		loadingimage.gameObject.SetActive(true);
		
		PlayerPrefs.SetInt("bet", betAmountprivate);
		SceneManager.LoadScene(3);
	}

	public void notifyChallenge(string name,string port,string fbID)
	{
		FB.API("https://graph.facebook.com/v3.0/" + fbID + "/picture?type=square&height=150&width=150", HttpMethod.GET, DisplayNotificationPic);
		Debug.Log("Port " + port);
		// Relies on the third Text among the panel's children holding the message.
		notificationPanel.GetComponentsInChildren<Text>()[2].text = name + " Challenged You!";
		notificationPanel.GetComponent<Animator>().SetBool("notification", true);
		tableID = port;
	}

	void DisplayNotificationPic(IGraphResult result)
	{
		if (result.Texture != null) {
			// Display the result
			notifyImg.sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2());
		}
	}

	public void acceptChallenge()
	{
		Players = 1;
		Debug.Log("Table ID " + tableID);
		// Clearing the flag first stops connectToSpawnServer from sending a CCHALLANGE message
		// when the challenge is being accepted.
		PlayerPrefs.SetInt("challange", 0);
		connectToSpawnServer(tableID);
		isHostofTable = false;
		loadingimage.gameObject.SetActive(true);

		// Uses whatever amount createPrivateTable or joinPrivateTable last parsed, or 0 if neither
		// ran.
		PlayerPrefs.SetInt("bet", betAmountprivate);
		SceneManager.LoadScene(3);
	}

	public void rejectChallenge()
	{
		notificationPanel.GetComponent<Animator>().SetBool("notification", false);
	}

	IEnumerator connectToTable(string port)
	{
		// Lets the end-of-frame Destroy of the lobby client object finish before a new Client is
		// instantiated.
		yield return new WaitForSeconds(1f);
		try {
			GameObject tableClientObject = Instantiate(clientPrefab);
			Client c = tableClientObject.GetComponent<Client>();
			c.clientName = name.text;
			c.id = FindObjectOfType<Client>().players.Count;
			// A port that is not numeric throws here. The catch logs it and returns to scene 1.
			c.connectToServer(hostAddress, int.Parse(port));
		} catch (System.Exception e) {
			Debug.Log(e.Message);
			SceneManager.LoadScene(1);
		}

	}

	#region Updating player count and names
	private void UpdatePlayerNames()
	{
		for (int index = 0; index < NameTexts.Length; index++) {
			Names[index] = NameTexts[index].text == string.Empty ? "Player " + (index + 1) : NameTexts[index].text;
		}
		// In a two-player game, slot 2 takes the same name as slot 1.
		if (Count == 2)
			Names[2] = Names[1];
	}

	public void UpdatePlayerName(int index)
	{
		NameTexts[index].text = "Left";
	}

	private void UpdatePlayerCount()
	{
		// If no toggle is on, Count keeps its previous value.
		for (int index = 0; index < PlayerCountToggles.Length; index++) {
			if (!PlayerCountToggles[index].isOn)
				continue;
			Count = index + 2;
			break;
		}
	}


	/// <summary>
	/// Cancels a pending wait: it hides the loading UI, destroys any Client and reconnects a fresh
	/// lobby client.
	/// </summary>
	public void hideloadingObject(GameObject obj)
	{
		loadingimage.gameObject.SetActive(false);
		obj.SetActive(false);
		if (FindObjectOfType<Client>()) {
			Destroy(FindObjectOfType<Client>().gameObject);
		}
		connectToServer();
	}

	public void disconnectClient()
	{
		Destroy(clientObject);
		Destroy(FindObjectOfType<Client>().gameObject);
	}



	#endregion

	#region Connection to servers
	public void connectToServer()//for create private table request
	{
		// Tears down the old client first, so only one lobby connection is kept by this object.
		if (clientObject) {
			disconnectClient();
		}
		try {
			clientObject = Instantiate(clientPrefab);
			Client c = clientObject.GetComponent<Client>();
			client = c;
			c.clientName = name.text;
			c.id = c.players.Count;
			c.game = Players;
			c.bet = betAmount;
			// Fixed lobby port. Table ports arrive later as strings and go through
			// connectToSpawnServer.
			c.connectToServer(hostAddress, 4569);
		} catch (System.Exception e) {
			Debug.Log(e.Message);
		}
	}
	public void connectToSpawnServer(string port)
	{
		tableID = port;
		Debug.Log("Challange " + PlayerPrefs.GetInt("challange"));
		// Must run before CloseSocket below, because the challenge message goes through the lobby
		// socket. It carries own name and id, the table port, the friend's id and name, and own
		// FBID.
		if (PlayerPrefs.GetInt("challange") == 1) {
			client.send("CCHALLANGE|" + PlayerPrefs.GetString("Name") + "|" + PlayerPrefs.GetInt("id") + "|" + port + "|" + friendfbID + "|" + friendfbname + "|" + PlayerPrefs.GetString("FBID"));
		}
		client.CloseSocket();

		Destroy(clientObject);
		StartCoroutine(connectToTable(port));//for join private table request
	}
	#endregion

	public void assignID(int id)
	{
		// Writes the id to both the Client found in the scene and the static myID.
		FindObjectOfType<Client>().id = id;
		MultiplayerLudoManager.myID = id;
		Debug.Log("Client ID = " + FindObjectOfType<Client>().id + " " + id);
	}

	public int getPlayersCount()
	{

		return Players;
	}

	public string gettableID()
	{
		return tableID;
	}

	public void FBLogout()
	{
		FB.LogOut();
		SceneManager.LoadScene(0);
	}

	public void subBet(InputField bet)
	{
		string[] s = bet.text.Split(' ');
		int value = int.Parse(s[0]);
		// Floor of 500: 1000 becomes 500, while 500 and anything lower stay as they are.
		if (value > 500) {
			value -= 500;
		}
		bet.text = value + " GOLD";
	}

	public void addBet(InputField bet)
	{
		string[] s = bet.text.Split(' ');
		int value = int.Parse(s[0]);
		// No upper bound. Every press adds 500.
		value += 500;
		bet.text = value + " GOLD";
	}

	private void isConnectedToInternet()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			connectionError.SetActive(true);
		}
		else if (connectionError) {
			connectionError.SetActive(false);
		}
		// Each call schedules the next check, so this loop runs for the life of the persistent
		// object.
		StartCoroutine(checkNetwork());
	}

	IEnumerator checkNetwork()
	{
		yield return new WaitForSeconds(1);
		isConnectedToInternet();
	}

	#region Database
	IEnumerator loginToDB()
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");

		// The JSON body is built by string concatenation with the device ID inserted as-is, then
		// ASCII-encoded below.
		var data = "{" + "\"device_id\":\"" + deviceID + "\"}";
		Debug.Log(data);
		var pData = System.Text.Encoding.ASCII.GetBytes(data.ToCharArray());
		WWW www = new WWW(serverURL + loginURL, pData, headers);

		yield return www;
		string jsonString = www.text;
		// Parsed before the error check, so json comes from whatever text came back.
		ROOTJSON json = JsonUtility.FromJson<ROOTJSON>(jsonString);

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("Network Failed");
		}
		if (www.error == null) {

			// Only code 200 saves the token as "token_type accessToken" along with coins, gems and
			// id, then loads scene 1. Other codes without a transport error do nothing.
			if (json.responseCode == 200) {
				PlayerPrefs.SetString("Token", json.token_type + " " + json.accessToken);
				PlayerPrefs.SetInt("Coins", json.user.coins);
				PlayerPrefs.SetInt("Gems", json.user.gems);
				PlayerPrefs.SetInt("id", json.user.id);

				coins.text = PlayerPrefs.GetInt("Coins").ToString();
				gems.text = PlayerPrefs.GetInt("Gems").ToString();
				Debug.Log("Login Successful");

				loading.gameObject.SetActive(false);
				SceneManager.LoadScene(1);

			}
		}
		else {
			// On a transport error, code 400 ends quietly and any other code logs a failure.
			if (json.responseCode == 400) {
				yield break;
			}
			else {
				Debug.Log("Login Failed");
			}

		}
	}
	IEnumerator getDetail()
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		// The numeric id is sent as a JSON string value.
		var data = "{" + "\"id\":\"" + PlayerPrefs.GetInt("id") + "\"}";
		Debug.Log(data);
		var pData = System.Text.Encoding.ASCII.GetBytes(data.ToCharArray());
		WWW www = new WWW(serverURL + loginDetailURL, pData, headers);

		yield return www;


		string jsonString = www.text;
		Debug.Log(www.text);

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("Network Failed");
		}

		if (www.error == null) {
			User json = JsonUtility.FromJson<User>(jsonString);
			Debug.Log("flags/" + json.country_code);
			// Loads the sprite from Resources/flags/<country_code>. A missing file leaves the
			// image with a null sprite.
			flag.GetComponent<Image>().sprite = Resources.Load<Sprite>("flags/" + json.country_code);
			flag.gameObject.SetActive(true);
			// Only coins are refreshed here. The gems display keeps its value from Start or login.
			PlayerPrefs.SetInt("Coins", json.coins);
			coins.text = json.coins.ToString();
			Debug.Log("Login Successful");

			loading.gameObject.SetActive(false);
		}
	}
	#endregion 
}

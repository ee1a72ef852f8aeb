// Scenes 0 "Login" and 1 "MainMenu": GameSetup with every object it reads, and the buttons that call it.
using UnityEngine;
using UnityEngine.UI;

static class MenuScenes
{
    /// <summary>
    /// Built on first use and kept in static fields, so Login and MainMenu share the same two
    /// templates.
    /// </summary>
    static GameObject clientPrefab, friendPrefab;

    public static void Login()
    {
        // Login shows the guest button and starts with the menu inactive.
        Build(true);
    }

    public static void MainMenu()
    {
        // MainMenu skips the guest button and starts with the menu active.
        Build(false);
    }

    static GameObject ClientPrefab()
    {
        // Built only while the cached field is null.
        if (clientPrefab == null)
        {
            var g = new GameObject("Client");
            g.AddComponent<Client>();
            clientPrefab = Engine.Prefab(g);
        }
        return clientPrefab;
    }

    static GameObject FriendPrefab()
    {
        if (friendPrefab == null)
        {
            // A null parent puts the template at the scene root rather than under a canvas.
            var item = Ui.Add<FriendListItem>("FriendItem", null);
            item.gameObject.AddComponent<Image>();
            // The click goes to the item's own HandleClick. An Image is added first because
            // Commands.Clickable reads a button's Image.
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.HandleClick);
            item.name = Ui.Text("FriendName", item.gameObject);
            item.image = Ui.Image("FriendPicture", item.gameObject);
            // The default text "Challenge" lets "click Challenge" find this button by its text.
            item.message = Ui.Text("FriendMessage", item.gameObject, "Challenge");
            friendPrefab = Engine.Prefab(item.gameObject);
        }
        return friendPrefab;
    }

    static GameSetup Build(bool login)
    {
        var gs = new GameObject("GameSetup").AddComponent<GameSetup>();
        // Each value comes from a setting with a fallback. LUDO_HTTP_PORT only shapes the fallback
        // URL: a port of 9000 puts ":9000" before "/ludo_supreme".
        gs.hostAddress = Settings.Get("LUDO_HOST", "127.0.0.1");
        gs.serverURL = Settings.Get("LUDO_SERVER_URL", "http://127.0.0.1:" + Settings.Get("LUDO_HTTP_PORT", "8080") + "/ludo_supreme");
        gs.clientPrefab = ClientPrefab();
        var canvas = Ui.Obj("Canvas", null);
        if (login) Ui.Button("GuestButton", canvas, gs.loginAsGuest);

        // In Login the whole menu subtree is inactive, so Commands neither lists nor finds
        // anything inside it.
        var menu = Ui.Obj("Menu", canvas, !login);
        gs.name = Ui.Text("Name", menu);
        gs.coins = Ui.Text("Coins", menu);
        gs.gems = Ui.Text("Gems", menu);
        gs.flag = Ui.Image("Flag", menu);
        // The flag exists but starts hidden.
        gs.flag.gameObject.SetActive(false);
        gs.profileImage = Ui.Image("ProfilePicture", menu);
        Ui.Button("LogoutButton", menu, gs.FBLogout);

        var count = Ui.Add<ToggleGroup>("PlayerCount", menu);
        // All three share one ToggleGroup, and only Players2 starts on.
        gs.PlayerCountToggles = new[] { Ui.Toggle("Players2", count, true), Ui.Toggle("Players3", count, false), Ui.Toggle("Players4", count, false) };
        gs.NameTexts = new[] { Ui.Text("Player1Name", menu), Ui.Text("Player2Name", menu), Ui.Text("Player3Name", menu), Ui.Text("Player4Name", menu) };
        Ui.Button("PlayButton", menu, () => gs.PlayGame(2));

        // Each bet is an input field plus two buttons that change that same field.
        gs.bet1 = Bet("Bet1", menu, gs);
        gs.bet2 = Bet("Bet2", menu, gs);
        gs.bet4 = Bet("Bet4", menu, gs);
        Ui.Button("PlayOnline2", menu, () => gs.Loading(2));
        Ui.Button("PlayOnline4", menu, () => gs.Loading(4));
        Ui.Button("CreateTable", menu, gs.createPrivateTable);
        gs.tableIdToJoin = Ui.Input("TableId", menu);
        Ui.Button("JoinTable", menu, gs.joinPrivateTable);

        // The pool sits at the scene root and holds the friend template. Friend items go under
        // contentPanel.
        gs.ObjectPool = new GameObject("FriendPool").AddComponent<SimpleObjectPool>();
        gs.ObjectPool.prefab = FriendPrefab();
        gs.contentPanel = Ui.Obj("Friends", menu).transform;

        // Starts inactive. The cancel button passes this very object to hideloadingObject.
        gs.loading = Ui.Obj("Loading", canvas, false);
        Ui.Text("LoadingText", gs.loading, "Waiting for players...");
        Ui.Button("CancelButton", gs.loading, () => gs.hideloadingObject(gs.loading));
        gs.loadingimage = Ui.Image("LoadingImage", canvas);
        // LoadingImage is given the image's own transform, and the object is then hidden until
        // needed.
        gs.loadingimage.gameObject.AddComponent<LoadingImage>().Loading_Image = gs.loadingimage.transform;
        gs.loadingimage.gameObject.SetActive(false);

        // The error and exit screens start inactive.
        gs.connectionError = Ui.Obj("ConnectionError", canvas, false);
        Ui.Text("ConnectionErrorText", gs.connectionError, "No internet connection");

        gs.exitScreen = Ui.Obj("ExitScreen", canvas, false);
        Ui.Text("ExitText", gs.exitScreen, "Do you want to exit?");
        Ui.Button("ExitYes", gs.exitScreen, gs.closeGame);
        Ui.Button("ExitNo", gs.exitScreen, gs.closeExitScreen);

        // The notification panel starts active, with an Animator and accept and reject buttons.
        gs.notificationPanel = Ui.Obj("NotificationPanel", canvas);
        gs.notificationPanel.AddComponent<Animator>();
        Ui.Text("NotificationTitle", gs.notificationPanel, "Challenge");
        Ui.Text("NotificationHint", gs.notificationPanel, "A friend wants to play");
        Ui.Text("NotificationMessage", gs.notificationPanel);
        gs.notifyImg = Ui.Image("NotificationPicture", gs.notificationPanel);
        Ui.Button("AcceptButton", gs.notificationPanel, gs.acceptChallenge);
        Ui.Button("RejectButton", gs.notificationPanel, gs.rejectChallenge);
        return gs;
    }

    /// <summary>
    /// Both closures capture the returned field, so plus and minus change this bet only.
    /// </summary>
    static InputField Bet(string name, GameObject parent, GameSetup gs)
    {
        var bet = Ui.Input(name, parent);
        Ui.Button(name + "Plus", parent, () => gs.addBet(bet));
        Ui.Button(name + "Minus", parent, () => gs.subBet(bet));
        return bet;
    }
}

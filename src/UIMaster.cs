using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking.NetworkSystem;
using ConcGame;

/// <summary>
/// Root of the menus, kept across scenes: shows and hides the menus and overlays as the game's
/// events ask, and sends chat.
/// </summary>
public class UIMaster : MonoBehaviour
{
    public GameServer server;

    public GameObject mainMenu;
    public GameObject selectSkillMenu;
    public GameObject singleplayerMenu;
    public GameObject multiplayerMenu;
    public GameObject replaysMenu;
    public GameObject settingsMenu;
    public GameObject loadingMenu;
    public GameObject connectingMessage;
    public GameObject errorMessage;

    public HUD HUD;
    public EscapeMenu escapeMenu;
    public JumpCompleteOverlay jumpCompleteOverlay;
    public LevelCompleteOverlay levelCompleteOverlay;
    public ReplayOverlay replayOverlay;
    public ChatUI chatUI;
    public InputField chatInput;

    // Run once, on a later frame, after the main menu is up.
    public GameEventManager.EmptyMessage onPostLoadCallback;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        GameEventManager.actionReturnToMainMenu += ReturnToMainMenu;
        GameEventManager.actionSelectSkill += delegate () { selectSkillMenu.SetActive(true); };
        // A watched replay, or the run replayed behind the overlay, ending again: no second overlay or saved replay.
        GameEventManager.actionShowJumpCompleteOverlay += delegate (string msg, GameEventManager.EmptyMessage callback) { if (!Globals.inReplay && !jumpCompleteOverlay.gameObject.activeSelf) jumpCompleteOverlay.ShowOverlay(msg, callback); };
        GameEventManager.actionToggleESCMenu += ToggleESCMenu;
        GameEventManager.actionCloseESCMenu += delegate () { escapeMenu.HideMenu(); };
        GameEventManager.onMapLoadingEvent += ShowLoadingMenu;
        GameEventManager.actionShowLoadingThen += delegate (GameEventManager.EmptyMessage callback)
        {
            ShowLoadingMenu();
            callback();
        };
        GameEventManager.onMapLoadedEvent += delegate ()
        {
            HideMenus();
            loadingMenu.GetComponent<LoadingMenuAnimCallback>().Finish();
            // Multiplayer starts leave this set; the new player's Start reads it.
            Globals.inMainMenu = false;
        };
        GameEventManager.onMapCompletedEvent += delegate (CPMPlayer ply) { levelCompleteOverlay.gameObject.SetActive(true); };
        GameEventManager.onPlayerChat += delegate (string name, string text)
        {
            chatUI.chat.text += (chatUI.chat.text == string.Empty ? "" : "\n") + name + ": " + text;
        };
    }

    void Update()
    {
        if (onPostLoadCallback != null)
        {
            GameEventManager.EmptyMessage callback = onPostLoadCallback;
            onPostLoadCallback = null;
            callback();
        }
    }

    void HideMenus()
    {
        foreach (GameObject menu in new GameObject[] { mainMenu, selectSkillMenu, singleplayerMenu, multiplayerMenu, replaysMenu, settingsMenu, connectingMessage, errorMessage })
            menu.SetActive(false);
    }

    void ReturnToMainMenu()
    {
        if (server.isNetworkActive)
            server.QuitMultiplayer();

        HideMenus();
        foreach (GameObject overlay in new GameObject[] { loadingMenu, escapeMenu.gameObject, jumpCompleteOverlay.gameObject, levelCompleteOverlay.gameObject, replayOverlay.gameObject })
            overlay.SetActive(false);
        mainMenu.SetActive(true);
        Globals.inMainMenu = true;
        MouseLocker.RemoveLock("esc");
        MouseLocker.RemoveLock("jumpComplete");
        MouseLocker.AddLock("menu");
    }

    void ShowLoadingMenu()
    {
        HideMenus();
        loadingMenu.SetActive(true);
    }

    void ToggleESCMenu()
    {
        if (escapeMenu.gameObject.activeSelf)
            escapeMenu.HideMenu();
        else
            escapeMenu.ShowMenu();
    }

    public void ShowMultiplayerMenu()
    {
        HideMenus();
        loadingMenu.SetActive(false);
        multiplayerMenu.SetActive(true);
    }

    /// <summary>
    /// Wired to the chat's send button: the server relays the text to every client.
    /// </summary>
    public void SendChat()
    {
        if (server.client == null)
            return;
        server.client.Send(CustomNetMessages.CHAT, new StringMessage(chatInput.text));
        chatInput.text = string.Empty;
    }
}
